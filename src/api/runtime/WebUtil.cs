using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using com.sap.nw.nwbc.browser;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.cookiestore;
using com.sap.nw.nwbc.util.cache;
using com.sap.nw.nwbc.util.win32;
using System.IO.Compression;
using com.sap.nw.nwbc.util.trace;
using System.Xml;
using System.Collections.Generic;
using System.Net.Http;
using TestContentSimulator = com.sap.nw.nwbc.model.runtime.TestContentSimulator;

using NwbcException = com.sap.nw.nwbc.util.NwbcException;
using WebUtilAmbit = com.sap.nw.nwbc.util.trace.ambit.Ambits.WebUtil;
using com.sap.nw.nwbc.model.api.runtime;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// The WebUtil class does all the HTTP communication with the backend server for
    /// fetching landscape information or wrappers.
    /// It uses the WebRequest and WebResponse classes of the .NET framework.
    /// </summary>
    public class WebUtil
    {
        #region declarations

        /// <summary>
        /// By setting this, the proxy of a created HTTP request is checked against the
        /// proxy detection of the WinHttp API.
        /// </summary>
        public static bool UseWinHttpForProxyDetection = false;

        public static bool UseWinInet { get => _useWinInet; set => _useWinInet = value; }
        private static bool _useWinInet = true;
        private const int _maxRedirectCount = 5;

        public int ReloadCounter;

        #endregion // declarations

        #region static methods

        #region DoWebRequest

        /// <summary>
        /// Do the WebRequest and return the response data. This code is used from
        /// different places. Each caller of this function has to use the WebRequest.Create
        /// method to create the request, this function does the rest. This is not done by
        /// this function, because for different situations different configuration to the
        /// web request are made.
        /// <para></para>
        /// Warning: This method was used to fetch .wcfg-wrapper files up to 6.2,
        /// direct WCFG SSO is not supported anymore in newer versions.
        /// </summary>
        /// <param name="url">The url used to access the resource</param>
        /// <param name="responseData">The fetched data, or null if something went wrong. 
        /// If only the response or the certificates are needed, it is not needed to check the
        /// response data to be non-null.</param>
        /// <returns>True if web request was successful, false otherwise</returns>
        public static bool DoFileWebRequest(string url, out string responseData)
        {
            Uri completeUri = ConvertUtils.CreateUriAndDotEscape(url);

            if (completeUri == null)
            {
                responseData = "Not possible to create uri for url: " + url;
                return false;
            }

            try
            {
                WebRequest request = CreateWebRequest(completeUri);

                WebResponse response = request.GetResponse();
                if (response != null)
                {
                    Stream respStream = response.GetResponseStream();
                    long startTick = Environment.TickCount;
                    Log.Verbose("Reading response from stream ");

                    if (respStream != null)
                    {
                        using (StreamReader reader = new StreamReader(respStream))
                        {
                            responseData = reader.ReadToEnd();
                        }

                        long readTime = Environment.TickCount - startTick;
                        Log.Verbose(@"Reading response from stream done in " + readTime);
                        return true;
                    }
                }

                responseData = null;
            }
            catch (OutOfMemoryException e)
            {
                Log.LogException(e, "DoWebRequest failed");
                responseData = e.Message;
                throw;
            }
            catch (Exception e)
            {
                WebException wex = e as WebException ?? (e.InnerException as WebException);
                Log.LogException(wex ?? e, "DoWebRequest failed");
                LogBodyOfWebException(wex);
                responseData = e.Message;
                throw;
            }

            return false;
        }

        #endregion // DoWebRequest

        #region HTTP


        /// <summary>
        /// Do the <see cref="HttpWebRequest"/> and return the response data. 
        /// This code is used from different places. Each caller of this function has to use the <see cref="WebRequest.Create(String)"/> method to create the request, 
        /// this function does the rest.
        /// <para>
        /// <source lang="cs">
        /// This Methods is the Synchronous method that could should not be used anymore. This method has been altered to
        /// use a postBodyData parameter and might soon be superseeded by the <see cref="WebUtil"/> method that uses WinInet for HTTP requests. 
        /// </source>
        /// </para>
        /// </summary>
        /// <param name="url">The url used to access the resource</param>
        /// <param name="responseData">The fetched data, or null if something went wrong. If only the response or the certificates are needed, it is not needed to check the
        /// <paramref name="response"/>data to be non-null. The <see cref="MemoryStream"/> might be null or empty if the Request was unsuccessful.</param>
        /// <param name="response">The HTTP response, or null if something went wrong.</param>
        /// <param name="connection">The .connection that contains information about waht proxy to user</param>
        /// <param name="requestMethod">Optional HTTP VERB that should be used to make the request like GET,PUT,POST,DELETE.
        /// Currently only GET and POST are supported by the server (SICF service) side if the request is not a service getting/setting parameters via query string</param>
        /// <param name="addSapClientAndNwbcContext">True if sap-client and sap-nwbc-context parameters should be added</param>
        /// <param name="postBodyData">Optional string which allows to POST or PUT a body with the HTTP request</param>
        /// <param name="doFilterSapConetxtId">Optional Hack - For some reason the 'lightweight-SSO' / context interleaving requires that the sap-contextid is dropped when adding cookie headers to a request. (The native WCF cookie management does this filtering)</param>
        /// <param name="requestTimeout">Optional parameter - default 1200000 milliseconds maps to 20 minutes (the default used by Http.SYS for IIS and app pools)</param>
        /// <param name="logWebExceptions">If verbose logging is not activated and this parameter is set to false, exceptions in this method are not logged as errors. This might be used e.g. for failed "ping" requests.</param>
        /// <returns>True if web request was successful, false otherwise</returns>
        private static bool DoHttpRequest(string url, out MemoryStream responseData, out HttpWebResponse response,
                                          Connection connection = null, string requestMethod = null, bool addSapClientAndNwbcContext = false, string postBodyData = null,
                                          bool doFilterSapConetxtId = false, int requestTimeout = 1200000, bool logWebExceptions = true)
        {
            using (new Footprint<WebUtilAmbit>("Do Http Request Url: " + url))
            {
                responseData = new MemoryStream();

                bool redirect, resendWithProxyAuth, repeatWithCertificate;
                int redirectCount = 0;
                Uri uri = null;


                // Each pass repeats the request for a redirect, a proxy-auth resend or a
                // client-certificate retry. redirectCount caps the whole loop at _maxRedirectCount
                // (5) attempts, with the first request counting as one, so at most four follow-ups
                // of any mix are made before the method gives up and returns false.
                do // BP18- do-while-Loop added for handling proxy authentication
                {
                    redirect = resendWithProxyAuth = repeatWithCertificate = false;
                    response = null;
                    // The first pass enhances the caller's url. Later passes start from the
                    // redirect target in uri, which the finally block set, and enhance that
                    // instead. Either way, a query longer than 2000 characters may be moved into
                    // postBodyData before the Uri is built.
                    if (uri == null)
                    {
                        // only enhance first url request
                        if (connection != null)
                        {
                            connection.EnhanceUrl(addSapClientAndNwbcContext, ref url);
                        }
                        CheckUrlLength(ref url, ref postBodyData);
                        uri = ConvertUtils.CreateUriAndDotEscape(url);
                    }
                    else
                    {
                        // check redirected URL for length
                        var redirectUrl = uri.AbsoluteUri;
                        if (connection != null)
                        {
                            connection.EnhanceUrl(addSapClientAndNwbcContext, ref redirectUrl);
                        }
                        CheckUrlLength(ref redirectUrl, ref postBodyData);
                        uri = ConvertUtils.CreateUriAndDotEscape(redirectUrl);
                    }

                    HttpWebRequest request = null;
                    try
                    {
                        request = CreateHttpRequest(uri, postBodyData, connection, requestMethod, doFilterSapConetxtId, requestTimeout);
                        if (request == null)
                        {
                            Log.Error("DoHttpRequest: It was not possible to create request with given data");
                            return false;
                        }

                        // The certificate collection is shared static state. A retry after a TLS
                        // failure picks up the certificates that RepeatWithCertificate stored
                        // there on the previous pass.
                        request.ClientCertificates = WinHttpProxyHelper.ClientCertificates;

                        if (request.RequestUri != null && request.RequestUri.AbsoluteUri.IsSet() && request.RequestUri.AbsoluteUri.Contains("#") && !request.RequestUri.AbsoluteUri.EndsWith("#"))
                        {
                            String fragmentPart = request.RequestUri.AbsoluteUri.Substring(request.RequestUri.AbsoluteUri.IndexOf("#"));
                            Log.Warn("!!!!!!!! Request URL contains \"#\", be aware that all data after \"#\" - \"" + fragmentPart + "\" will be not sent to backend !!!!!!!!");
                        }

                        CommMessageRecorder.Instance.OnHttpRequestStarting(request, postBodyData);

                        // AllowAutoRedirect is false on the request, so a 3xx reply comes back
                        // here as a normal response. The finally block then decides whether to
                        // follow it.
                        response = (HttpWebResponse)request.GetResponse();

                        CommMessageRecorder.Instance.OnHttpResponseReceived(response, request);

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // The body is decompressed only when the server says the encoding is
                            // exactly "gzip". Any other encoding is copied as received.
                            Stream stream = "gzip".Equals(response.ContentEncoding) ? new GZipStream(response.GetResponseStream(), CompressionMode.Decompress) : response.GetResponseStream();

                            {
                                long startTick = Environment.TickCount;
                                Log.Verbose("Reading response from stream ");

                                // This is the only path that returns true. A non-OK status that
                                // throws no exception falls through to the finally block and may
                                // loop or end in false.
                                if (stream != null)
                                {
                                    stream.CopyTo(responseData);
                                    long readTime = Environment.TickCount - startTick;
                                    Log.Verbose(@"Reading response from stream done in " + readTime);
                                    return true;
                                }
                            }
                        }
                    }
                    catch (OutOfMemoryException e)
                    {
                        Log.LogException(e, "DoXmlGzipRequest failed");

                        // On failure the error message is written into responseData as UTF-8
                        // bytes. Callers that read the stream get the message text in place of a
                        // body.
                        byte[] errorMsgBytes = Encoding.UTF8.GetBytes(e.Message);
                        responseData.Write(errorMsgBytes, 0, errorMsgBytes.Length);
                        return false;
                    }
                    catch (WebException e)
                    {
                        HttpWebResponse wexRes = e.Response as HttpWebResponse;
                        CommMessageRecorder.Instance.OnHttpResponseReceived(wexRes, request);

                        // A 407 is expected when a proxy needs credentials, so it is not logged as
                        // an error. Certificate retries also clear this flag when a candidate
                        // issuer is found.
                        bool bLogException = wexRes == null || wexRes.StatusCode != HttpStatusCode.ProxyAuthenticationRequired;
                        if (wexRes == null || wexRes.StatusCode != HttpStatusCode.ProxyAuthenticationRequired)
                        {
                            // A TLS failure with no HTTP response is taken as the server asking
                            // for a client certificate. RepeatWithCertificate searches the user's
                            // store and sets whether another pass is made.
                            if (wexRes == null &&
                                (e.Status == WebExceptionStatus.SecureChannelFailure || e.Status == WebExceptionStatus.TrustFailure))
                            {
                                Log.Warn("The server needs SSL authentication or explicitly requested a client certificate => We have to search for a fitting certificate in the client store");
                                repeatWithCertificate = RepeatWithCertificate(uri, repeatWithCertificate, ref bLogException);
                            }
                        }

                        if (bLogException)
                        {
                            if (logWebExceptions || LogInfrastructure.TraceLevel == TraceLevel.Verbose)
                            {
                                Log.LogException(e, "DoXmlGzipRequest failed");
                                LogBodyOfWebException(e);
                            }
                        }

                        if (wexRes != null)
                        {
                            if (wexRes.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                            {
                                // resend with proxy credentials
                                resendWithProxyAuth = ProxyCredentialsNeeded(connection);
                            }
                            // Closed here, or the error response keeps its connection busy.
                            wexRes.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        WebException wex = e as WebException ?? (e.InnerException as WebException);
                        if (logWebExceptions || LogInfrastructure.TraceLevel == TraceLevel.Verbose)
                        {
                            Log.LogException(wex ?? e, "DoXmlGzipRequest failed");
                            LogBodyOfWebException(wex);
                        }

                        byte[] errorMsgBytes = Encoding.UTF8.GetBytes(e.Message);
                        responseData.Write(errorMsgBytes, 0, errorMsgBytes.Length);
                        return false;
                    }
                    finally
                    {
                        if (response != null)
                        {
                            // PermanentRedirect is not listed, so it neither updates cookies
                            // nor redirects.
                            if (response.StatusCode == HttpStatusCode.OK ||
                                response.StatusCode == HttpStatusCode.Found ||
                                response.StatusCode == HttpStatusCode.TemporaryRedirect ||
                                response.StatusCode == HttpStatusCode.MovedPermanently ||
                                response.StatusCode == HttpStatusCode.SeeOther)
                            {
                                if (connection != null)
                                {
                                    // Cookies from each hop are stored before the redirect is
                                    // followed, so the next request built from the cookie store
                                    // carries them.
                                    connection.UpdateCookieStoreFromResponse(uri, response);
                                }

                                var location = response.Headers["Location"];
                                redirect = response.StatusCode == HttpStatusCode.Found || // We've got a redirect
                                           response.StatusCode == HttpStatusCode.TemporaryRedirect ||
                                           response.StatusCode == HttpStatusCode.MovedPermanently ||
                                           response.StatusCode == HttpStatusCode.SeeOther;
                                var httpsProtocol = uri.Scheme.Equals("https");
                                if (location != null)
                                {
                                    Uri uriCheck = null;
                                    Uri.TryCreate(location, UriKind.Relative, out uriCheck);
                                    if (uriCheck != null && !uriCheck.IsAbsoluteUri)
                                    {
                                        // Workaround for lowercase/uppercase API --> invesitgate later, maybe caused by ICM
                                        var uriWorkaround = new Uri(response.ResponseUri, location);
                                        location = uriWorkaround.OriginalString;
                                    }
                                }

                                if (redirect)
                                {
                                    // If a redirect status arrives with no Location header,
                                    // location stays null and CreateUriAndDotEscape gets null. The
                                    // next pass then works with whatever uri that returns.
                                    uri = ConvertUtils.CreateUriAndDotEscape(location);
                                }
                                var httpProtocol = uri != null && uri.Scheme.Equals("http");
                                if (redirect && httpProtocol && httpsProtocol)
                                {
                                    // A redirect from an https origin to an http target is
                                    // refused. The NwbcException leaves the finally block and
                                    // replaces any pending return or loop. The response is
                                    // closed first, or it keeps its connection busy.
                                    response.Close();
                                    throw new NwbcException("HttpRuntime: protocol switch from HTTPS to HTTP in redirect not allowed. Url: " + uri);
                                }
                            }
                        }

                        if (response != null && redirect && redirectCount + 1 < _maxRedirectCount)
                        {
                            // Only a response that the next pass replaces is closed here. The one
                            // handed to the caller, whose body is already copied into
                            // responseData, is closed when its ResponseData is disposed.
                            response.Close();
                        }
                    }
                } while ((resendWithProxyAuth || redirect || repeatWithCertificate) && ++redirectCount < _maxRedirectCount); // Check MaxRedirect

                return false;
            }
        }

        /// <summary>
        /// Reperforms the client certificate selection in case of failed SSL handshake or client certificate authentication
        /// </summary>
        /// <param name="uri">URI of the server that issued the request</param>
        /// <param name="repeatWithCertificate">Is a re-do necessary?</param>
        /// <param name="bLogException">Is there a need to log an exception (e.g, because another fallback has been found, so that the process does not fail anyway)?</param>
        /// <returns>Whether there is a certificate available and we want to repeat the process</returns>
        private static bool RepeatWithCertificate(Uri uri, bool repeatWithCertificate, ref bool bLogException)
        {
            // The helper fills issuer with the name of an issuer the server accepts. The
            // certificate search runs only when an issuer comes back.
            string issuer = "";
            if (WinHttpProxyHelper.FindClientAuthCertificate(uri, X509FindType.FindByIssuerName, ref issuer))
            {
                if (!string.IsNullOrEmpty(issuer))
                {
                    X509Store st = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                    st.Open(OpenFlags.ReadOnly);

                    X509CertificateCollection certificates = new X509CertificateCollection();

                    Log.Verbose("Try to find client certificate by Issuer Name - '" + issuer + "'");
                    X509Certificate2Collection certs = st.Certificates.Find(X509FindType.FindByIssuerName, issuer, true);

                    if (certs.Count > 0)
                    {
                        Log.Verbose("   Found " + certs.Count + " suitable certificate");

                        // A single match is used as-is, without checking its private key or key
                        // usage. With several matches, each one must have a private key and a
                        // client-authentication extended key usage.
                        if (certs.Count == 1)
                        {
                            certificates.AddRange(certs);
                        }
                        else
                        {
                            // we seem to have multiple certificates for the issuer
                            X509Certificate2Enumerator certEnum = certs.GetEnumerator();
                            while (certEnum.MoveNext())
                            {
                                X509Certificate2 c = certEnum.Current;
                                Log.Verbose("      Check client authentication flag for certificate:", c.Subject);

                                Log.Verbose(@"
*** IMPORTANT *** Sometimes mscorlib throws type resolve errors for some x509Cert.Extensions. That's ok, just ignore the warnings
");

                                if (!c.HasPrivateKey || c.Extensions == null)
                                {
                                    Log.Verbose("        Certificate has no private key - cannot be used");
                                    continue;
                                }

                                X509ExtensionEnumerator xEnum = c.Extensions.GetEnumerator();
                                while (xEnum.MoveNext())
                                {
                                    X509Extension x = xEnum.Current;
                                    if (x.Oid.Value == "2.5.29.37" && HasClientAuthenticationFlag(c, x))
                                    {
                                        certificates.Add(c);
                                        break; // just need to find one client authentication entry
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.Verbose("   No certificate found for issuer");
                    }

                    st.Close();

                    if (certificates.Count > 0)
                    {
                        string subject = "\n";
                        foreach (X509Certificate c in certificates)
                        {
                            subject += c.Subject + "\n";
                        }
                        Log.Verbose("Found the following certificates: ", subject);
                    }
                    else
                    {
                        Log.Warn("Not able to find a suitable client certificate !!!");
                    }

                    // The collection is stored even when it is empty. A later request then sends
                    // no client certificates, and no retry is made.
                    repeatWithCertificate = (certificates.Count > 0);
                    WinHttpProxyHelper.ClientCertificates = certificates;
                    // Exception logging is suppressed only when an issuer was found, whether or
                    // not a certificate matched.
                    bLogException = false;
                }
            }
            return repeatWithCertificate;
        }

        /// <summary>
        /// Checks whether a "Client Authentication" flag is set for the given client certificate
        /// </summary>
        /// <param name="x509Cert2">The certificate in question</param>
        /// <param name="oCE">The extension within the certificate under question</param>
        /// <returns>True if the "Client Authentication" flag could be found for the certificate, false if not.</returns>
        private static bool HasClientAuthenticationFlag(X509Certificate2 x509Cert2, X509Extension oCE)
        {
            using (new Footprint<WebUtilAmbit>("HasClientAuthenticationFlag for " + x509Cert2.Subject))
            {
                bool clAuth = false;
                string Keys = "";
                string Names = "";
                // interpret the certificate extension
                // according to http://support.microsoft.com/kb/954366/en-us

                var eOid = (X509EnhancedKeyUsageExtension)oCE;

                // for all enhanced key usages...
                var eKU = eOid.EnhancedKeyUsages;
                OidEnumerator oe = eKU.GetEnumerator();

                while (oe.MoveNext())
                {
                    Oid p = oe.Current;
                    Keys += p.Value + ", ";
                    Names += p.FriendlyName + ", ";

                    // 1.3.6.1.5.5.7.3.2 is the client-authentication purpose OID. All purposes are
                    // still listed in the log, even after a match.
                    if (p.Value == "1.3.6.1.5.5.7.3.2")
                        clAuth = true;
                }

                Log.Verbose("        Intended Purpose Keys of certificate = " + Keys);
                Log.Verbose("        Intended Purpose Names of certificate = " + Names);

                return clAuth;
            }
        }

        /// <summary>
        /// Log body of WebException, which could not be logged automatically because WebException type is not WebExceptionStatus.SendFailure
        /// </summary>
        /// <param name="wex"></param>
        public static void LogBodyOfWebException(WebException wex)
        {
            LogBodyOfWebException(wex, false);
        }

        /// <summary>
        /// Log body of WebException, which could not be logged automatically because WebException type is not WebExceptionStatus.SendFailure
        /// </summary>
        /// <param name="wex"></param>
        /// <param name="justWarn"></param>
        public static void LogBodyOfWebException(WebException wex, bool justWarn)
        {
            if (wex == null)
            {
                return;
            }

            // ContentLength is -1 when the length is unknown, for example with chunked replies.
            // Such bodies are reported as empty and never read.
            if (wex.Response == null || wex.Response.ContentLength <= 0)
            {
                var msgEmpty = "Body of error response is EMPTY";
                if (justWarn)
                {
                    Log.Warn(msgEmpty);
                }
                else
                {
                    Log.Error(msgEmpty);
                }
                return;
            }

            using (Stream respStream = wex.Response.GetResponseStream())
            {
                if (respStream != null)
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(respStream))
                        {
                            // Reading consumes the response stream of the exception. The body
                            // cannot be read a second time afterwards.
                            string bodyOfResponse = reader.ReadToEnd().Trim();
                            var msg = "Body of error response:\n---------------------------------\n" + bodyOfResponse + "\n---------------------------------";
                            if (justWarn)
                            {
                                Log.Warn(msg);
                            }
                            else
                            {
                                Log.Error(msg);
                            }
                        }

                        return;
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e, "WebUtil: LogBodyOfWebException");
                        return;
                    }
                }

                var msgNoStream = "Body of error response:\n---------------------------------\n<no stream>\n---------------------------------";
                if (justWarn)
                {
                    Log.Warn(msgNoStream);
                }
                else
                {
                    Log.Error(msgNoStream);
                }
            }
        }

        public static bool IsUrlDestination(string path)
        {
            Uri filePathAsUri;
            return IsUrlDestination(path, out filePathAsUri);
        }

        /// <summary>
        /// Check wether landscape was already cached and eventually return the cached landscape file object (<see cref="ISystemLandscapeCollection"/>).
        /// </summary>
        /// <param name="landscapeFilePath">ABSOLUTE landscape file URL/Path</param>
        /// <returns>If landscape path is not cached yet or the cached file is too old <code>null</code> just gets returned. Otherwise the cached landscape file object</returns>
        public static object GetLandscapeFromCache(string landscapeFilePath)
        {
            if (landscapeFilePath != null)
            {
                landscapeFilePath = landscapeFilePath.Trim();
                // A cached entry is returned if its cache file exists. No age check is made here.
                CacheManager cacheManager = CacheManagerFactory.GetCacheManager(CacheManagerType.LANDSCAPE, true, 0);
                NWBCCacheEntry landscapeCfgCacheEntry = cacheManager.GetCacheEntry(landscapeFilePath);
                if (cacheManager.IsCacheFileExistsForEntry(landscapeCfgCacheEntry))
                {
                    return cacheManager.GetContent(landscapeCfgCacheEntry);
                }
            }
            return null;
        }

        /// <summary>
        /// The result is null only when the input is null, and an empty collection otherwise. The
        /// filter matches cookies by the start of their name, case-insensitively after trimming.
        /// </summary>
        private static CookieCollection HackToDoFilterSapConetxtId(IEnumerable<Cookie> cookies)
        {
            var collection = new CookieCollection();
            if (cookies != null)
            {
                foreach (var cookie in cookies)
                {
                    if (!cookie.Name.Trim().ToLowerInvariant().StartsWith("sap-contextid"))
                    {
                        collection.Add(cookie);
                    }
                }
                return collection;
            }
            return null;
        }

        private static WebRequest CreateWebRequest(Uri url)
        {
            try
            {
                return WebRequest.Create(url);
            }
            catch (Exception e)
            {
                Log.LogException(e, "Failed to create web request for :" + url);
            }

            return null;
        }

        internal static void CheckUrlLength(ref string url, ref string requestData)
        {
            using (new Footprint<WebUtilAmbit>($"Checking length of Request Url: " + url))
            {
                try
                {
                    if (url.Length > 2000)
                    {
                        if (!requestData.IsSet())
                        {
                            // datasupply option is missing;
                            // move query away from url into body;
                            // otherwise HTTP request fails
                            var urlLength = url.Length;
                            var idx = url.IndexOf("?");
                            if (idx > 0)
                            {
                                Log<WebUtilAmbit>.Verbose($"Url length '{urlLength}' exceeds 2000 chars. Converting to POST.");
                                requestData = url.Substring(idx + 1);
                                url = url.Substring(0, idx);
                                RuntimeUtil.AddIntentIfNeeded(ref url, ref requestData);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Warn(e, "WebUtil: CheckUrlLength");
                }
            }
        }

        /// <summary>
        /// Creates a <see cref="HttpWebRequest"/> for a given Url (as <see cref="Uri"/> and enhances it with programmatic HTTP headers based on <see cref="Connection"/> configuration and properties.
        /// </summary>
        /// <param name="url">The url used to access the resource as a <see cref="Uri"/>.</param>
        /// <param name="postBodyData">Optional string which allows to post Body data such as Microsoft Web Services or lengthy JSON/XML content</param>
        /// <param name="connection">The .connection that contains information about waht proxy to user</param>
        /// <param name="requestMethod">Optional HTTP VERB that should be used to make the request like GET,PUT,POST,DELETE.
        /// Currently only GET and POST are supported by the server (SICF service) side if the request is not a service getting/setting parameters via query string</param>
        /// <param name="filterSapContextId">Optional Hack - For some reason the 'lightweight-SSO/context interleaving requires that the sap-contextid is dropped when adding cookie headers to a request. (The native WCF cookie management does this filtering.</param>
        /// <param name="requestTimeout">Optional parameter. </param>
        /// <returns>Returns a <c>HttpWebRequest</c> that can be sent to a remote endpoint.</returns>
        private static HttpWebRequest CreateHttpRequest(Uri url, string postBodyData = null, Connection connection = null, string requestMethod = null,
                                                        bool filterSapContextId = false, int requestTimeout = 1200000)
        {
            // Normally, it's just "POST", do we have post data in the request?
            bool hasPostData = postBodyData.IsSet() && postBodyData.Length > 0;

            // Non-HTTP schemes, such as file URIs, yield a request of another type, and null is
            // returned for them.
            WebRequest webRequest = WebRequest.Create(url);

            if (!(webRequest is HttpWebRequest))
            {
                return null;
            }

            var request = (HttpWebRequest)webRequest;

            if (filterSapContextId)
            {
                var cookies = com.sap.nw.nwbc.util.cookiestore.CookieHandler.Instance.GetInternalCookieStore().GetCookiesForUrl(url);
                var filteredCookieCollection = HackToDoFilterSapConetxtId(cookies); // This is to work around some issue with altering of sap-contextid
                request.CookieContainer = new CookieContainer();
                if (cookies != null)
                {
                    // filteredCookieCollection is null exactly when cookies is null, so this check
                    // keeps Add from getting null.
                    request.CookieContainer.Add(filteredCookieCollection);
                }
            }
            else
            {
                var cookieContainer = com.sap.nw.nwbc.util.cookiestore.CookieHandler.Instance.GetInternalCookieStore().GetCookiesForUrlAsContainer(url);
                request.CookieContainer = cookieContainer;
            }

            // Per the comment above, the server gives zipped XML only to this user agent. Changing
            // the string can bring back plain-text replies.
            request.UserAgent = @"SAP NetWeaverBusinessClient";             // Identify as Client - otherwise allowReponseXmlCompressed would not yield zipped XML (return plain text)
            EnhanceWithProxyCredentials(request, connection);

            // BP-16
            request.ProtocolVersion = HttpVersion.Version11;
            request.KeepAlive = true;
            // Redirects are followed by hand in DoHttpRequest, so that cookies are stored per hop
            // and https-to-http switches are refused. MaximumAutomaticRedirections has no effect
            // while auto-redirect is off.
            request.AllowAutoRedirect = false;
            request.MaximumAutomaticRedirections = _maxRedirectCount;

            if (hasPostData)
            {
                // When a body is present, only PUT is kept as given, and every other method
                // becomes POST. Without a body, the given method is used, or GET by default.
                request.Method = requestMethod == "PUT" ? requestMethod : "POST";
            }
            else
            {
                request.Method = requestMethod.IsSet() ? requestMethod : "GET";
            }

            request.Timeout = requestTimeout;
            // impersonate current user
            request.UseDefaultCredentials = true;

            if (connection != null)
            {
                connection.EnhanceRequestWithHeaderSettings(ref request);
            }

            if (UseWinHttpForProxyDetection)
            {
                IWebProxy requestProxy = request.Proxy;
                bool modified = WinHttpProxyHelper.CheckProxyAgainstWinHttp(url, ref requestProxy);

                if (modified)
                {
                    request.Proxy = requestProxy;
                }
            }
            else
            {
                Log.Verbose("Proxy detection without WinHttp. Setting 'UseWinHttpForProxyDetection' is set to false (default)");
            }

            // The body is written last, as it opens the request stream, which fixes the proxy.
            EnhanceRequestWithPostData(postBodyData, ref request);

            return request;
        }

        private static void EnhanceWithProxyCredentials(HttpWebRequest request, Connection connection)
        {
            if (request == null || connection == null)
                return;

            string username;
            SecureString pwd;
            connection.GetProxyCredentials(out username, out pwd);


            // Credentials are taken as absent only when both username and password are null. A
            // username with a null password still builds a NetworkCredential.
            if (username == null && pwd == null)
            {   // no user/pwd
                request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }
            else
            {   // user/pwd available
                request.Proxy.Credentials = new System.Net.NetworkCredential(username, pwd);
            }
        }

        private static void EnhanceRequestWithPostData(string postData, ref HttpWebRequest request)
        {
            if (!string.IsNullOrEmpty(postData))
            {
                byte[] postBytes = Encoding.UTF8.GetBytes(postData);
                Log.Verbose("\t\t Content Length: ", postBytes.Length);

                if (postBytes.Length != 0)
                {
                    request.ContentLength = postBytes.Length;

                    Stream requestStream = request.GetRequestStream();
                    try
                    {
                        requestStream.Write(postBytes, 0, postBytes.Length);
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e, "WebUtil: EnhanceRequestWithPostData");
                        throw;
                    }

                    requestStream.Flush();
                    requestStream.Close();
                }
            }
        }

        private static bool ProxyCredentialsNeeded(Connection connection)
        {
            var proxyCredsNeeded = false;
            string username = null;
            SecureString password = null;

            if (connection != null)
                connection.GetProxyCredentials(out username, out password);

            // ask the user for proxy credentials
            if (connection != null)
            {
                // create some surrogate variables to avoid a NullreferenceException
                // and check if there is a difference in the proxy credentials
                bool accepted;

                string knownUsername = username;
                // The user prompt may change both values through the ref parameters. The original
                // values are kept in username and password so that a change can be detected
                // afterwards.
                SecureString knownPassword = password.IsSet() ? password : null;

                connection.Runtime.GetFoundationEvents().EvUserPasswordNeeded(
                    ref knownUsername,
                    ref knownPassword,
                    out accepted
                    );

                if (accepted)
                {
                    // The SecureString is compared by reference, so any new instance from the
                    // prompt counts as a change, even if the content is the same.
                    if (username != knownUsername || password != knownPassword)
                    {
                        // update the proxy credentials on the configuration
                        if (connection != null) connection.SetProxyCredentials(knownUsername, knownPassword);

                        proxyCredsNeeded = true;
                    }
                }
            }

            return proxyCredsNeeded;
        }

        /// <summary>
        /// Make sure that the content (content of '.wcfg'-wrapper file or xml) of the landscape file (-> landscapeFilePath) is fetched from server if
        /// the path is a URL, not a file. The output parameter <paramref name="filePathAsUri"/> are set accordingly. <paramref name="filePathAsUri"/> object gets initialized only if
        /// path is "http://"- or "https://"-URL otherwise it is just null after calling this method.
        /// </summary>
        /// <param name="path">Landscape path - ABSOLUTE landscape file URL/Path</param>
        /// <param name="filePathAsUri">Out-parameter - is set with path's <see cref="Uri"/> object only if path is a "http://"- or "https://"-URL</param>
        /// <returns><code>true</code> if path is URL of type "http://..."- or "https://..."-types, otherwise <code>false</code></returns>
        private static bool IsUrlDestination(string path, out Uri filePathAsUri)
        {
            filePathAsUri = null;
            try
            {
                // Only absolute http or https URIs count. The result is computed before new
                // Uri(path) runs, and that call only serves to throw for input the parser rejects,
                // which sends control to the log-and-false path.
                bool result = Uri.TryCreate(path, UriKind.Absolute, out filePathAsUri) && (filePathAsUri.Scheme == Uri.UriSchemeHttp || filePathAsUri.Scheme == Uri.UriSchemeHttps);

                var uritest = new Uri(path);
                return result;
            }
            catch (Exception e)
            {
                Log.Verbose(e, "Path is " + path);
            }
            return false;
        }

        public static bool IsUriFileDestination(string landscapeFilePath)
        {
            Uri filePathAsUri;
            // Loopback file URIs, such as local paths, are excluded, so only non-local file URIs
            // pass.
            return Uri.TryCreate(landscapeFilePath, UriKind.Absolute, out filePathAsUri) && filePathAsUri.Scheme == Uri.UriSchemeFile && !filePathAsUri.IsLoopback;

        }

        public static bool FileExists(string filePath)
        {
            try
            {
                filePath = Path.GetFullPath(filePath);

                FileInfo fileInfo = new FileInfo(filePath);
                return fileInfo.Exists;
            }
            catch (Exception)
            {
                Log.Debug("Not possible to create file info for file path: " + filePath);
            }
            return false;
        }

        public static async Task<Tuple<bool, string>> HttpDestinationExists(string landscapeFileOnServerPath)
        {
            try
            {
                if (!IsUrlDestination(landscapeFileOnServerPath))
                {
                    return new Tuple<bool, string>(false, "File does not exists");
                }

                string exceptionText = null;
                Log.Verbose("Verify whether landscape path = " + landscapeFileOnServerPath + " exists ");

                bool toReturn;
                // HEAD with a 30-second timeout and mandatory false, so a non-200 reply does not
                // abort the request. Existence means status 200 only.
                using (var response = await SendHttpRequestAsync(landscapeFileOnServerPath, requestMethod: "HEAD", requestTimeout: 30000, mandatory: false, ignoreCertificateIssues: false))
                {
                    var code = response.StatusCode;

                    toReturn = code == HttpStatusCode.OK;
                    exceptionText = "Response status code is " + code;
                }

                return new Tuple<bool, string>(toReturn, exceptionText);
            }
            catch (Exception e)
            {
                Log.Verbose("Not possible to determine whether destination exists for landscape path = " + landscapeFileOnServerPath + " doesn't exist, exception occured" + e.Message);
                return new Tuple<bool, string>(false, e.Message);
            }
        }

        public static async Task<DateTime?> GetWebResourceLastModified(string url, Connection connection = null, bool addSapClientAndNwbcContext = false, int requestTimeout = 120000, bool ignoreCertificateIssues = false)
        {
            DateTime? result = null;
            try
            {
                using (var response = await SendHttpRequestAsync(url, connection, requestMethod: "HEAD", addSapClientAndNwbcContext: addSapClientAndNwbcContext, requestTimeout: requestTimeout, mandatory: true, ignoreCertificateIssues: ignoreCertificateIssues))
                {
                    result = response.LastModified;
                }
            }
            catch (Exception e)
            {
                Log.Warn("Not possible to get last modified for URL: " + url, e);
            }
            return result;
        }

        /// <summary>
        /// This Method leverages sap/public/bc/nwbc/tagInfo to get the information for the supplied program/screen.
        /// The request is by default modeled as <see cref="HttpWebRequest"/>s and thus uses the wininet api for the transaction.
        /// </summary>
        /// <param name="programName">The program_name query string parameter that specifies the ABAP report ($-Masked program name or likely Function Group of a Dynpro).</param>
        /// <param name="screenNumber">The screen number query string parameter that is the optional subscreen of the report.</param>
        /// <param name="serviceUrl">The URL of the ic-web-rfc-service</param>
        /// <param name="connection">The <see cref="Connection"/> that is the connection to the Backend that is to be queried.</param>
        /// <returns>A string that is supposed to be either an XML string of a TagInformation or an http error message.</returns>
        public static async Task<string> RequestTagInfo(string programName, string screenNumber, string serviceUrl, Connection connection = null)
        {
            if (string.IsNullOrEmpty(serviceUrl))
            {
                Log.Debug("HttpRuntime: FAIL to LOAD RequestTagInfo from server! The connection has invalid URL.");
                return null;
            }

            string strTagInfoRequestParam = null;
            if (serviceUrl.Contains("?"))
            {
                // program_name is joined with '?' or '&' depending on whether a query is already
                // present. The values are appended without URL-encoding.
                strTagInfoRequestParam = serviceUrl.EndsWith("?") ? serviceUrl + "program_name=" + programName : serviceUrl + "&program_name=" + programName;
            }
            else
            {
                strTagInfoRequestParam = serviceUrl + "?program_name=" + programName;
            }

            if (!string.IsNullOrEmpty(screenNumber))
            {
                strTagInfoRequestParam = strTagInfoRequestParam + "&screen_number=" + screenNumber;
            }

            string toReturn;
            using (var response = await SendHttpRequestAsync(strTagInfoRequestParam, connection, requestMethod: "GET", addSapClientAndNwbcContext: true, requestTimeout: 120000, updateNativeCookies: true))
            {
                // null is returned for any status of 300 or above, or for an empty body.
                toReturn = response.IsSuccessful && response.ContentString.IsSet() ? response.ContentString : null;
            }

            return toReturn;
        }


        public static string GetAcceptLanguage()
        {
            Registry registry = new Registry(Microsoft.Win32.Registry.CurrentUser, true);
            return registry.GetString(@"Software\Microsoft\Internet Explorer\International", "AcceptLanguage");
        }

        /// <summary>
        /// Does a HTTP request and returns a response data/status code.
        /// </summary>
        /// <param name="url">The target URI.</param>
        /// <param name="connection">The <see cref="Connection"/> object that is used to inform the ConnectionBackend where to perform the request</param>
        /// <param name="requestMethod">The HTTP Method that is to be used, e.g GET, POST, PUT, DELETE... </param>
        /// <param name="addSapClientAndNwbcContext">If true, the HTTP Headers defined in <see cref="ConnectionGroup"/> will be enhanced on top of the existing headers from <see cref="Connection"/> settings.</param>
        /// <param name="requestData">and optional HTTP Body data string. This might be from a request that uses something like <see cref="HttpWebRequest.ContentType"/> of 'text/xml' to send message body data to a server.</param>
        /// <param name="doFilterSapConetxtId">The doFilterSapContextId parameter is a hack to work around an issue with sap-contextid that a native client uses at times requiring that the parameter is not sent with a cookie container.</param>
        /// <param name="requestTimeout">Optional timeout override in milliseconds. If no value is specified the <see cref="Connection"/> setting will be applied.</param>
        /// <param name="mandatory">Determines if the http request will be aborted if it does not return with HTTP StatusCode 200-OK</param>
        /// <param name="allowProtocolSwitch"></param>
        /// <param name="addResponseCookiesToStore">If the Response of the HTTP Request include HTTP Set-Cookies they will be added to the cookie store if this argument is set to <c>true</c> (default) otherwise they will be discarded.</param>
        /// <param name="updateNativeCookies">Informs the cookiestore to sync it's cookiestore with the native counterpart of this cookiestore if the update has been disabled otherwise. Defaults to true.</param>
        /// <param name="cancellationToken">Optional Cancellation Token
        /// <para>
        /// This Method is still synchronous and should not be used anymore, using the <see cref="SendHttpRequestAsync"/> is the preferred way.
        /// </para>
        /// </param>
        /// <param name="ignoreCertificateIssues">If set to <c>true</c>, invalid certificates for SSL connections will be ignored (e.g. for ping service requests)</param>
        /// <returns></returns>
        public static ResponseData SendHttpRequest(string url,
                                                   Connection connection = null,
                                                   string requestMethod = "GET",
                                                   bool addSapClientAndNwbcContext = false,
                                                   string requestData = null,
                                                   bool doFilterSapConetxtId = false,
                                                   int requestTimeout = 120000,
                                                   bool mandatory = true,
                                                   bool allowProtocolSwitch = false,
                                                   bool addResponseCookiesToStore = true,
                                                   bool updateNativeCookies = true,
                                                   CancellationToken? cancellationToken = null,
                                                   bool ignoreCertificateIssues = false)
        {
            // In simulator mode no network request is made, and the response comes from
            // TestContentSimulator.
            if (TestContentSimulator.UseSimulator)
            {
                return new ResponseData(url, requestData);
            }
            Log.Verbose("Use Win Inet is : " + UseWinInet);
            if (UseWinInet)
            {
                return new ResponseData(SendWinInetHttpRequest(url, connection, requestMethod, addSapClientAndNwbcContext, requestData, requestTimeout, mandatory, allowProtocolSwitch, addResponseCookiesToStore, updateNativeCookies, cancellationToken, ignoreCertificateIssues));
            }

            // The mandatory flag is passed as the logWebExceptions argument of DoHttpRequest, so
            // optional requests do not log web exceptions as errors. The bool result is ignored,
            // and callers judge success from ResponseData.StatusCode.
            DoHttpRequest(url, out MemoryStream responseData, out HttpWebResponse response, connection, requestMethod, addSapClientAndNwbcContext, requestData, doFilterSapConetxtId, requestTimeout, mandatory);
            return new ResponseData(response, responseData);
        }

        /// <summary>
        /// Does an asynchronous HTTP request and returns a <see cref="ResponseData"/> that wraps the results of the request into a
        /// <see cref="HttpWebResponse"/> or a <see cref="WinInetHttpResponse"/> depending on the WebUtil.UseWinInet property value. 
        /// </summary>
        /// <param name="url">The target URI.</param>
        /// <param name="connection">The <see cref="Connection"/> object that is used to inform the ConnectionBackend where to perform the request</param>
        /// <param name="requestMethod">The HTTP Method that is to be used, e.g GET, POST, PUT, DELETE... </param>
        /// <param name="addSapClientAndNwbcContext">If true, the HTTP Headers defined in <see cref="ConnectionGroup"/> will be enhanced on top of the existing headers from <see cref="Connection"/> settings.</param>
        /// <param name="requestData">and optional HTTP Body data string. This might be from a request that uses something like <see cref="HttpWebRequest.ContentType"/> of 'text/xml' to send message body data to a server.</param>
        /// <param name="doFilterSapConetxtId">The doFilterSapContextId parameter is a hack to work around an issue with sap-contextid that a native client uses at times requiring that the parameter is not sent with a cookie container.</param>
        /// <param name="requestTimeout">Optional timeout override in milliseconds. If no value is specified the <see cref="Connection"/> setting will be applied.</param>
        /// <param name="mandatory">Determines if the http request will be aborted if it does not return with HTTP StatusCode 200-OK</param>
        /// <param name="allowProtocolSwitch"></param>
        /// <param name="addResponseCookiesToStore">If the Response of the HTTP Request include HTTP Set-Cookies they will be added to the cookie store if this argument is set to <c>true</c> (default) otherwise they will be discarded.</param>
        /// <param name="updateNativeCookies">Informs the cookiestore to sync it's cookiestore with the native counterpart of this cookiestore if the update has been disabled otherwise. Defaults to true.</param>
        /// <param name="cancellationToken">Optional Cancellation Token</param>
        /// <param name="ignoreCertificateIssues">If set to <c>true</c>, invalid certificates for SSL connections will be ignored (e.g. for ping service requests)</param>
        /// <param name="handleHtml">If set to true and we receive and HTML response rather then an XML response we navigate to the URL with to make a secure connection through the browser. </param>
        /// <returns></returns>
        public static async Task<ResponseData> SendHttpRequestAsync(string url,
                                                         Connection connection = null,
                                                         string requestMethod = "GET",
                                                         bool addSapClientAndNwbcContext = false,
                                                         string requestData = null,
                                                         bool doFilterSapConetxtId = false,
                                                         int requestTimeout = 120000,
                                                         bool mandatory = true,
                                                         bool allowProtocolSwitch = false,
                                                         bool addResponseCookiesToStore = true,
                                                         bool updateNativeCookies = true,
                                                         CancellationToken? cancellationToken = null,
                                                         bool ignoreCertificateIssues = false,
                                                         bool handleHtml = false)
        {

            if (TestContentSimulator.UseSimulator)
            {
                var result = new ResponseData(url, requestData);
                // A simulated BadRequest falls through to a real request, so unsimulated URLs
                // still reach the network.
                if (result.StatusCode != HttpStatusCode.BadRequest)
                {
                    return result;
                }
            }

            if (UseWinInet)
            {
                var winInetResponse = await SendWinInetHttpRequestAsync(url, connection, requestMethod, addSapClientAndNwbcContext, requestData, requestTimeout, mandatory, allowProtocolSwitch, addResponseCookiesToStore, updateNativeCookies, cancellationToken, ignoreCertificateIssues, handleHtml: handleHtml);
                return new ResponseData(winInetResponse);
            }

            // DoHttpRequest blocks, so it runs on a thread-pool thread to keep the caller from
            // blocking.
            return await Task.Run(() =>
            {
                DoHttpRequest(url, out var responseData, out var response, connection, requestMethod,
                              addSapClientAndNwbcContext, requestData, doFilterSapConetxtId, requestTimeout, mandatory);
                return new ResponseData(response, responseData);
            });
        }

        private static async Task<WinInetHttpResponse> SendWinInetHttpRequestAsync(string url,
                                                                                   Connection connection = null,
                                                                                   string requestMethod = "GET",
                                                                                   bool addSapClientAndNwbcContext = false,
                                                                                   string requestData = null,
                                                                                   int timeout = 0,
                                                                                   bool mandatory = true,
                                                                                   bool allowProtocolSwitch = false,
                                                                                   bool addResponseCookiesToStore = true,
                                                                                   bool syncCookiesBeforeSend = true,
                                                                                   CancellationToken? cancellationToken = null,
                                                                                   bool ignoreCertificateIssues = false,
                                                                                   bool handleHtml = false)
        {
            using (new Footprint<WebUtilAmbit>("Send async Http Request Url with WinInet: " + url))
            {
                // only ADD parameter if enhanced URL doesn't have it already
                if (connection != null)
                {
                    // only add parameter if enhanced URL doesn't have it already
                    connection.EnhanceUrl(addSapClientAndNwbcContext, ref url);
                }
                CheckUrlLength(ref url, ref requestData);

                Uri uri = ConvertUtils.CreateUriAndDotEscape(url);
                if (uri == null)
                {
                    return null;
                }

                // check for POST data
                byte[] postBody = null;
                // A non-empty body forces POST unless PUT was asked for, which matches
                // CreateHttpRequest.
                if (requestData.IsSet() && requestData.Length > 0)
                {
                    // PUT must additionally be handled
                    if (requestMethod != "PUT")
                    {
                        requestMethod = "POST";
                    }

                    postBody = Encoding.UTF8.GetBytes(requestData);
                }

                var request = CreateWinInetHttpRequest(uri, connection, requestMethod, postBody);

                CommMessageRecorder.Instance.OnHttpRequestStarting(request);
                // !mandatory is passed as the third flag, so optional requests are not aborted on
                // a non-200 reply.
                var response = await request.SendAsync(timeout, syncCookiesBeforeSend, addResponseCookiesToStore, !mandatory, allowProtocolSwitch, cancellationToken, ignoreCertificateIssues);
                CommMessageRecorder.Instance.OnHttpResponseReceived(response, request);

                //  This tests if the response content type is an html rather then the expect xml format.
                //  In such a case there might be a case of an interleaved authentication in progress from an earlier web request that is invalid.
                //  To recover from this state we navigate the apperent URL in the embedded browser control which should reestablish a consistent handshake between server/client.
                //  In addition the cookie of this initial invalid response is inspected and whether or not the cookie header either contains a "sap-ssolist" cookie ( indication of interleaved authn)
                //
                var retry = false;
                // An HTML reply with status 200 where XML was expected points to an SSO handshake
                // in progress. With handleHtml set, the browser-based downloader is used first, if
                // one is registered.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string responseContentType = response.GetHeader("content-type");
                    if (responseContentType?.Contains("text/html") == true)
                    {
                        if (handleHtml)
                        {
                            Log<WebUtilAmbit>.Verbose($"Request to Url '{uri}' returns HTML instead of expected XML. Probably forms based authentication. Performing XML download in browser.");
                            var task = XmlDownloader?.DownloadXml(uri.AbsoluteUri);
                            if (task != null)
                            {
                                // The browser download is awaited synchronously, and only its text
                                // is returned. Cookies and status from the HTML response are
                                // dropped.
                                task.Wait();
                                string result = task.Result;
                                response.Close();
                                return new WinInetHttpResponse(result);
                            }
                        }
                        foreach (var c in response.Cookies)
                        {
                            var name = c.Cookie.Name;
                            if (name == "sap-ssolist")
                            {
                                retry = true;
                                break;
                            }
                        }
                    }
                }

                // The resend happens only once here, unlike the loop in the synchronous variant.
                if (retry)
                {
                    Log<WebUtilAmbit>.Verbose($"Response for URL '{uri}' seems to be HTML intending to perform roundtrip for SSO handshake. Resending request.");

                    // Note that there will /usually be additional cookies on the answer (which were most possibly also stored on the store automatically)
                    // However, these cookies would be duplicates (which we want to avoid since they might not be updated).
                    // Therefore we first save a list of cookies from this response before sending off a new request:
                    var cookies = new List<CookieData>();
                    cookies.AddRange(response.Cookies);
                    response.Close(); // "The Close method closes the HttpWebResponse instance and releases the underlying memory and network resource (replaces the need for HttpWebResponse.Close())."

                    // Create the request again (which it is a new request)
                    request = CreateWinInetHttpRequest(uri, connection, requestMethod, postBody);

                    CommMessageRecorder.Instance.OnHttpRequestStarting(request);
                    // Cookies are not synced before the resend. The cookies from both responses
                    // are merged into the returned response, and duplicates can remain.
                    response = await request.SendAsync(timeout, syncCookiesBeforeSend: false, addResponseCookiesToStore, !mandatory, allowProtocolSwitch, cancellationToken, ignoreCertificateIssues);
                    CommMessageRecorder.Instance.OnHttpResponseReceived(response, request);

                    // Add the new cookies to the old ones
                    cookies.AddRange(response.Cookies);

                    // Clear the old cookies and re-add the new cookie collection:
                    response.Cookies.Clear();
                    response.Cookies.AddRange(cookies);
                }

                return response;

            }
        }

        private static WinInetHttpResponse SendWinInetHttpRequest(string url,
                                                                  Connection connection = null,
                                                                  string requestMethod = "GET",
                                                                  bool addSapClientAndNwbcContext = false,
                                                                  string requestData = null,
                                                                  int timeout = 0,
                                                                  bool mandatory = true,
                                                                  bool allowProtocolSwitch = false,
                                                                  bool addResponseCookiesToStore = true,
                                                                  bool syncCookiesBeforeSend = true,
                                                                  CancellationToken? cancellationToken = null,
                                                                  bool ignoreCertificateIssues = false)
        {
            using (new Footprint<WebUtilAmbit>("Send Http Request Url with WinInet: " + url))
            {
                WinInetHttpResponse response = null;
                // only ADD parameter if enhanced URL doesn't have it already
                if (connection != null)
                {
                    // only add parameter if enhanced URL doesn't have it already
                    connection.EnhanceUrl(addSapClientAndNwbcContext, ref url);
                }
                CheckUrlLength(ref url, ref requestData);

                Uri uri = ConvertUtils.CreateUriAndDotEscape(url);


                // check for POST data
                byte[] postBody = null;
                if (requestData.IsSet() && requestData.Length > 0)
                {
                    // PUT must additionally be handled
                    if (requestMethod != "PUT")
                    {
                        requestMethod = "POST";
                    }

                    postBody = Encoding.UTF8.GetBytes(requestData);
                }

                //Saving old cookies /////
                //Get the cookie from the header, if it has a 'sap-ssolist' in header it seem to be a HTML response ie: re-execute the same request
                //Create the request again, (it is a new request)
                //Now we should receive a new cookie header, that has the, proper reference
                //Add the new cookies to the old ones (mind that dublicates might happen)
                //Clear the old cookies, and re add the new cookie collection

                List<CookieData> cookies = new List<CookieData>();
                bool handleHTML = true;
                int requestCount = 0;
                // The loop repeats as long as each reply is HTML carrying an sap-ssolist cookie,
                // up to _maxRedirectCount requests in total; the last reply is then returned.
                while (handleHTML)
                {
                    var request = CreateWinInetHttpRequest(uri, connection, requestMethod, postBody);
                    CommMessageRecorder.Instance.OnHttpRequestStarting(request);
                    // uri is not checked for null here, unlike in the async variant.
                    response = request.Send(timeout, syncCookiesBeforeSend, addResponseCookiesToStore, !mandatory, allowProtocolSwitch, cancellationToken, ignoreCertificateIssues);
                    CommMessageRecorder.Instance.OnHttpResponseReceived(response, request);
                    handleHTML = false;
                    if (response.StatusCode == HttpStatusCode.OK && ++requestCount < _maxRedirectCount)
                    {
                        string responseContentType = response.GetHeader("content-type");
                        if (responseContentType?.Contains("text/html") == true)
                        {
                            foreach (var c in response.Cookies)
                            {
                                var name = c.Cookie.Name;
                                if (name == "sap-ssolist")
                                {
                                    handleHTML = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (handleHTML)
                    {
                        Log<WebUtilAmbit>.Verbose($"Response for URL '{uri}' seems to be HTML intending to perform roundtrip for SSO handshake. Resending request.");
                        // Save the existing cookies:
                        cookies.AddRange(response.Cookies);

                        response.Close(); // "The Close method closes the HttpWebResponse instance and releases the underlying memory and network resource (replaces the need for HttpWebResponse.Close())."
                    }
                    else
                    {
                        // Add the old cookes to the cookie pool
                        cookies.AddRange(response.Cookies);
                        // Clear the new cookes and restore the old, which at his points contains well...all the old along with hopefully, new values.
                        response.Cookies.Clear();
                        // The cookies from all passes, earlier ones first, replace those on the
                        // final response. Duplicates are not removed.
                        response.Cookies.AddRange(cookies);
                    }


                }

                return response;

            }
        }

        private static WinInetHttpRequest CreateWinInetHttpRequest(Uri uri, Connection connection, string requestMethod, byte[] postBodyData)
        {
            using (new Footprint())
            {
                var request = new WinInetHttpRequest(uri, requestMethod)
                {
                    PostBody = postBodyData
                };


                // BP-15, BP-16
                // user agent - must not be identical to "Microsoft Internet Explorer
                request.Headers.Add("User-Agent", "SAP NetWeaverBusinessClient");

                request.Headers.Add("Accept-Encoding", "gzip, deflate");
                request.Headers.Add("Cache-Control", "no-cache");

                // keep alive
                request.Flags.Add(Native.InetRequestFlags.INTERNET_FLAG_KEEP_CONNECTION);

                // no cache
                request.Flags.Add(Native.InetRequestFlags.INTERNET_FLAG_PRAGMA_NOCACHE);

                if (connection != null)
                {
                    // Adds the headers in HTTP Connection settings
                    connection.EnhanceRequestWithHeaderSettings(ref request);
                }

                return request;
            }
        }

        public static string GetDomain(string host)
        {
            // Everything from the first dot is returned, including the dot. For example, "a.b.c"
            // gives ".b.c". A host with no dot, or one that starts with a dot, gives "".
            int Pos = host.IndexOf(".");
            if (Pos > 0)
            {
                return host.Substring(Pos);
            }
            else
                return "";
        }

        /// <summary>
        /// Wraps exactly one source: an HttpWebResponse with its copied body, a WinInet response,
        /// or simulator text. The properties check the sources in that order.
        /// </summary>
        public class ResponseData : IDisposable
        {
            private readonly HttpWebResponse _response;
            private readonly WinInetHttpResponse _inetResponse;

            private readonly string _simulatorResponse;
            private readonly bool _simulatorStatusCode;
            private readonly bool _isSimulatorResponse;
            private string _contentString;
            private MemoryStream _contentStream;
            private bool _disposed;
            private bool _disposeContentStream = true;

            public ResponseData(HttpWebResponse response, MemoryStream responseData)
            {
                _response = response;
                _contentStream = responseData;
            }

            public ResponseData(WinInetHttpResponse response)
            {
                _inetResponse = response;
            }

            internal ResponseData(string url, string requestData)
            {
                if (TestContentSimulator.Instance.StoreAllHttpRequests)
                {
                    TestContentSimulator.Instance.HttpRequestUrls.Add(url);
                }

                _simulatorStatusCode = TestContentSimulator.Instance.SimulateRequest(out _simulatorResponse,
                                                                                     url, requestData);
                _isSimulatorResponse = true;
            }

            public virtual HttpStatusCode StatusCode
            {
                get
                {
                    if (_response != null)
                    {
                        return _response.StatusCode;
                    }
                    else if (_inetResponse != null)
                    {
                        return _inetResponse.StatusCode;
                    }
                    else if (_simulatorResponse.IsSet())
                    {
                        if (!_simulatorStatusCode)
                        {
                            // The simulator reports only OK or BadRequest. An empty simulated body
                            // also gives BadRequest, through the last return.
                            return HttpStatusCode.BadRequest;
                        }
                        return HttpStatusCode.OK;
                    }

                    return HttpStatusCode.BadRequest;
                }

            }

            /// <summary>
            /// Any status below 300 counts as success, including 1xx codes.
            /// </summary>
            public bool IsSuccessful => Convert.ToInt32(StatusCode) < 300;

            public string ContentType
            {
                get
                {
                    if (_simulatorResponse.IsSet())
                    {
                        return "xml";
                    }

                    if (_response != null)
                    {
                        if (!_response.ContentType.IsSet())
                        {
                            return "content/unknown";
                        }

                        return _response.ContentType;
                    }
                    else
                    {
                        // Optimized / short-hand call; if expression returns NULL, the second expression is returned
                        return _inetResponse?.GetHeader("Content-Type") ?? "content/unknown";

                    }

                }
            }

            public long ContentLength
            {
                get
                {
                    if (_isSimulatorResponse)
                    {
                        // A simulator response with null text throws here, because
                        // _simulatorResponse is dereferenced.
                        return _simulatorResponse.Length;
                    }
                    else if (GetContentStream() == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return GetContentStream().Length;
                    }
                }
            }

            public string AbortReason => _inetResponse?.AbortReason;

            public DateTime? LastModified
            {
                get
                {
                    if (_response != null)
                    {
                        return _response.LastModified;
                    }
                    else if (_inetResponse != null)
                    {
                        var lastModified = _inetResponse.GetHeader("Last-Modified");
                        if (lastModified.IsSet())
                        {
                            // The Last-Modified header is parsed with the invariant culture's
                            // date rules, as HTTP dates are English.
                            return Convert.ToDateTime(lastModified, System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Cookie collection returned in response
            /// </summary>
            public List<CookieData> Cookies
            {
                get
                {
                    if (_inetResponse != null)
                    {
                        return _inetResponse.Cookies;
                    }

                    return null;
                }
            }

            public string ContentString
            {
                // The text is read once and cached. An empty string is cached when no stream
                // exists, but a read failure leaves the cache null, so the next call tries again.
                get
                {
                    if (_isSimulatorResponse)
                    {
                        return _simulatorResponse;
                    }
                    else if (_contentString == null)
                    {
                        var responseStream = GetContentStream();
                        if (responseStream != null)
                        {
                            Log.Verbose(@"Reading response from stream.");
                            // The reader leaves the content stream open for later GetContentStream calls.
                            using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8, true, 1024, true))
                            {
                                try
                                {
                                    _contentString = reader.ReadToEnd();
                                }
                                catch (Exception e)
                                {
                                    Log.Warn(e, "WebUtil: ContentString");
                                }
                            }
                        }
                        else
                        {
                            _contentString = "";
                        }
                    }

                    return _contentString;
                }
            }

            /// <summary>
            /// Passing takeOwnership true stops Dispose from closing the stream; a later call
            /// without the flag keeps that choice. Position is reset to 0 on every call, so each
            /// caller reads from the start.
            /// </summary>
            public MemoryStream GetContentStream(bool takeOwnership = false)
            {
                _disposeContentStream = _disposeContentStream && !takeOwnership;
                // WinInet bodies are copied into memory on first access, and gzip-encoded ones are
                // decompressed while copying. A failed copy leaves a partial or empty stream that
                // is still returned.
                if (_contentStream == null && StatusCode != HttpStatusCode.BadRequest && _inetResponse != null)
                {
                    _contentStream = new MemoryStream();
                    try
                    {
                        Stream stream = _inetResponse.ContentStream;
                        if ("gzip".Equals(_inetResponse.GetHeader("Content-Encoding")))
                            stream = new GZipStream(stream, CompressionMode.Decompress);

                        stream.CopyTo(_contentStream);
                        stream.Close();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (_contentStream != null)
                {
                    _contentStream.Position = 0;
                }

                return _contentStream;
            }

            ~ResponseData()
            {
                // The finalizer runs Dispose, which closes the wrapped responses if the caller
                // never did.
                Dispose();
            }

            public void Dispose()
            {
                if (!_disposed)
                {
                    _contentString = null;
                    // if the stream has not been taken over
                    if (_contentStream != null && _disposeContentStream)
                    {
                        _contentStream.Dispose();
                    }
                    _response?.Close();
                    _inetResponse?.Close();
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Simple Ping response between client and a remote target URL
        /// </summary>
        public class PingResult
        {
            /// <summary>
            /// Would be used to store gateway + IP
            /// </summary>
            public string Server;
            /// <summary>
            /// URL
            /// </summary>
            public string Url;
            /// <summary>
            /// Response time given in ms
            /// </summary>
            public int ResponseTime;
            /// <summary>
            /// Ping was successfull
            /// </summary>
            public bool Ok;
            /// <summary>
            /// Priority
            /// </summary>
            public int Prio;

            /// <summary>
            /// Debug output
            /// </summary>
            /// <returns>String representation - "Ping to URL { succeeded / failed } after { time } ms."</returns>
            public override string ToString()
            {
                return "Ping to Url '" + Url + "' " + (Ok ? "succeeded" : "failed") + " after " + ResponseTime + " ms.";
            }
        }

        public static async Task<WebUtil.PingResult> Ping(System.Net.Http.HttpClient client, string appServer,
                                              string url, int prio, System.Threading.CancellationToken ct = default)
        {
            int startTick = Environment.TickCount;
            WebUtil.PingResult pr;

            try
            {
                var response = await client.GetAsync(url, ct);
                var responseTime = Environment.TickCount - startTick;
                // A 401 counts as reachable, because the server answered even though it asked for
                // login.
                pr = new WebUtil.PingResult { Server = appServer, Url = url, ResponseTime = responseTime, Ok = response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Unauthorized, Prio = prio };
                response.Dispose();
            }
            catch (Exception e)
            {
                Log.Verbose("Not possible to ping folowing Url: " + url, e);

                // Failed pings still record the time spent until the failure.
                int responseTime = Environment.TickCount - startTick;
                pr = new WebUtil.PingResult { Server = appServer, Url = url, ResponseTime = responseTime, Ok = false, Prio = prio };
            }

            return pr;

        }

        /// <summary>
        /// Define this class in the platform layer in order to download XML via a file download in the browser in case SSO authentication (interleaving) fails.
        /// </summary>
        public interface IXmlDownloader
        {
            Task<string> DownloadXml(string url);
        }

        public static IXmlDownloader XmlDownloader { get; set; }

        /// <summary>
        /// Checks all constraints for valid XMLs as returned in HTTP response.
        /// </summary>
        /// <param name="responseData">to check</param>
        /// <returns>true if responseData is not null and contains valid XML, false otherwise</returns>
        public static bool IsValidXml(WebUtil.ResponseData responseData)
        {
            // Only the Content-Type is checked, not the body. Simulator responses always report
            // "xml".
            return responseData != null && responseData.ContentType.IsSet() && responseData.ContentType.Contains("xml");
        }

        /// <summary>
        /// Parses given string check for the XML constraints that makes string valid XML
        /// </summary>
        /// <param name="xmlAsString">to check</param>
        /// <returns>true if string can be parsed - is XML, false otherwise</returns>
        public static bool IsValidXml(string xmlAsString)
        {
            try
            {
                XmlTextReader xtReader = new XmlTextReader(new StringReader(xmlAsString));
                // External resources and DTDs are not resolved while parsing.
                xtReader.XmlResolver = null;
                xtReader.Read();
                // Only the first node is read. The string counts as XML only if that node's name
                // starts with "xml", meaning it begins with an XML declaration.
                if (!xtReader.Name.StartsWith("xml"))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "HttpRuntimeUtil, XML string is invalid: " + xmlAsString);
                return false;
            }

            return true;
        }

        public static string StripUrl(string url)
        {
            string strippedUrl = "";
            // The scheme prefix is matched case-sensitively. Other schemes are returned unchanged.
            if (url.StartsWith("https://"))
            {
                strippedUrl = url.Substring(8);
            }
            else if (url.StartsWith("http://"))
            {
                strippedUrl = url.Substring(7);
            }
            else
            {
                strippedUrl = url;
            }

            return strippedUrl;
        }

        #endregion // HTTP

        #endregion // static methods
    }
}
