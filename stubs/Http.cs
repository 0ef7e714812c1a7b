// Stand-in for the shell's WinInet and WinHttp wrappers (~.util), its cookie store
// (~.util.cookiestore) and its message recorder. WinInet is Windows-only, so the request here does
// the same work over .NET's HttpWebRequest; the cookie store keeps one CookieContainer.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using com.sap.nw.nwbc.browser_com.api.cookies;
using com.sap.nw.nwbc.util.cookiestore;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util.win32;

namespace com.sap.nw.nwbc.util
{
    public class CookieData : ICookieData
    {
        public CookieData(Cookie cookie, string cookieHeader)
        {
            Cookie = cookie;
            CookieHeader = cookieHeader;
        }

        public Cookie Cookie { get; set; }

        public string CookieHeader { get; }
    }

    public class WinInetHttpRequest
    {
        public WinInetHttpRequest(Uri uri, string method)
        {
            Uri = uri;
            Method = method ?? HttpRequestMethods.GET;
        }

        public Uri Uri { get; }
        public string Method { get; }
        public byte[] PostBody { get; set; }
        public NameValueCollection Headers { get; } = new NameValueCollection();
        public List<Native.InetRequestFlags> Flags { get; } = new List<Native.InetRequestFlags>();

        public WinInetHttpResponse Send(int timeout, bool syncCookiesBeforeSend, bool addResponseCookiesToStore, bool notMandatory,
            bool allowProtocolSwitch, CancellationToken? cancellation, bool? ignoreCertificateIssues)
        {
            return SendAsync(timeout, syncCookiesBeforeSend, addResponseCookiesToStore, notMandatory, allowProtocolSwitch, cancellation, ignoreCertificateIssues)
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends the request. A reply of any status is returned as it is; a timeout, a cancellation
        /// or a failure to reach the server gives a response whose <see cref="WinInetHttpResponse.AbortReason"/> says why.
        /// Without <c>INTERNET_FLAG_NO_AUTO_REDIRECT</c> redirects are followed here, cookies kept
        /// across the hops; one from HTTPS to HTTP only with <paramref name="allowProtocolSwitch"/>.
        /// </summary>
        public async Task<WinInetHttpResponse> SendAsync(int timeout, bool syncCookiesBeforeSend, bool addResponseCookiesToStore, bool notMandatory,
            bool allowProtocolSwitch, CancellationToken? cancellation, bool? ignoreCertificateIssues)
        {
            var token = cancellation ?? CancellationToken.None;
            var cookieJar = new CookieContainer();
            Uri uri = Uri;
            string method = Method;
            byte[] postBody = PostBody;
            for (int hop = 0; ; hop++)
            {
                if (syncCookiesBeforeSend)
                    foreach (var cookie in CookieHandler.Instance.GetInternalCookieStore().GetCookiesForUrl(uri))
                        cookieJar.Add(cookie);
                var request = CreateRequest(uri, method, timeout, ignoreCertificateIssues, cookieJar);
                HttpWebResponse response;
                using (token.Register(request.Abort))
                using (var timer = new Timer(_ => request.Abort(), null, timeout > 0 ? timeout : Timeout.Infinite, Timeout.Infinite))
                {
                    try
                    {
                        if (postBody != null)
                        {
                            request.ContentLength = postBody.Length;
                            using (var stream = await request.GetRequestStreamAsync().ConfigureAwait(false))
                                await stream.WriteAsync(postBody, 0, postBody.Length).ConfigureAwait(false);
                        }
                        response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false);
                    }
                    catch (WebException e) when (e.Response is HttpWebResponse errorResponse)
                    {
                        response = errorResponse;
                    }
                    catch (WebException e)
                    {
                        string reason = token.IsCancellationRequested ? "cancelled"
                            : e.Status == WebExceptionStatus.Timeout || e.Status == WebExceptionStatus.RequestCanceled ? "timeout after " + timeout + " ms"
                            : e.Status + ": " + e.Message;
                        return Aborted(reason);
                    }
                }

                using (response)
                {
                    if (addResponseCookiesToStore && response.Cookies.Count > 0)
                        CookieHandler.Instance.Add(this, uri, response.Cookies);
                    int status = (int)response.StatusCode;
                    string location = response.Headers[HttpResponseHeader.Location];
                    if (!Flags.Contains(Native.InetRequestFlags.INTERNET_FLAG_NO_AUTO_REDIRECT) && location != null && hop < MaxRedirects
                        && (status == 301 || status == 302 || status == 303 || status == 307 || status == 308))
                    {
                        var target = new Uri(uri, location);
                        if (!allowProtocolSwitch && uri.Scheme == Uri.UriSchemeHttps && target.Scheme == Uri.UriSchemeHttp)
                            return Aborted("redirect from HTTPS to HTTP not allowed: " + target);
                        // As browsers do: a 303, and a 301 or 302 after a POST, go on as GET without a body.
                        if (status == 303 || (status < 303 && method == HttpRequestMethods.POST))
                        {
                            method = HttpRequestMethods.GET;
                            postBody = null;
                        }
                        uri = target;
                        continue;
                    }

                    var body = new MemoryStream();
                    using (var stream = response.GetResponseStream())
                        await stream.CopyToAsync(body).ConfigureAwait(false);
                    string setCookie = response.Headers[HttpResponseHeader.SetCookie];
                    var cookies = response.Cookies.Cast<Cookie>().Select(c => new CookieData(c, setCookie)).ToList();
                    return new WinInetHttpResponse(response.StatusCode, response.Headers, body.ToArray(), cookies, null);
                }
            }
        }

        /// <summary>As many hops as HttpWebRequest follows by default.</summary>
        private const int MaxRedirects = 50;

        private static WinInetHttpResponse Aborted(string reason)
            => new WinInetHttpResponse(HttpStatusCode.BadRequest, new WebHeaderCollection(), new byte[0], new List<CookieData>(), reason);

        private HttpWebRequest CreateRequest(Uri uri, string method, int timeout, bool? ignoreCertificateIssues, CookieContainer cookieJar)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.AllowAutoRedirect = false;
            request.KeepAlive = true;
            if (Flags.Contains(Native.InetRequestFlags.INTERNET_FLAG_NO_CACHE_WRITE) || Flags.Contains(Native.InetRequestFlags.INTERNET_FLAG_PRAGMA_NOCACHE))
                request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
            if (Flags.Contains(Native.InetRequestFlags.INTERNET_FLAG_PRAGMA_NOCACHE))
                request.Headers["Pragma"] = "no-cache";
            if (timeout > 0)
                request.Timeout = request.ReadWriteTimeout = timeout;
            if (ignoreCertificateIssues == true)
                request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            request.ClientCertificates = WinHttpProxyHelper.ClientCertificates;
            request.CookieContainer = cookieJar;
            foreach (string name in Headers)
                SetHeader(request, name, Headers[name]);
            return request;
        }

        private static void SetHeader(HttpWebRequest request, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "user-agent": request.UserAgent = value; break;
                case "content-type": request.ContentType = value; break;
                case "accept": request.Accept = value; break;
                case "referer": request.Referer = value; break;
                case "connection": request.KeepAlive = !"close".Equals(value, StringComparison.OrdinalIgnoreCase); break;
                default: request.Headers[name] = value; break;
            }
        }
    }

    public class WinInetHttpResponse
    {
        private readonly WebHeaderCollection _headers;
        private readonly byte[] _content;

        internal WinInetHttpResponse(HttpStatusCode statusCode, WebHeaderCollection headers, byte[] content, List<CookieData> cookies, string abortReason)
        {
            StatusCode = statusCode;
            _headers = headers;
            _content = content;
            Cookies = cookies;
            AbortReason = abortReason;
        }

        /// <summary>A 200 response with the given text as its body.</summary>
        public WinInetHttpResponse(string content)
            : this(HttpStatusCode.OK, new WebHeaderCollection(), System.Text.Encoding.UTF8.GetBytes(content ?? ""), new List<CookieData>(), null)
        {
        }

        public HttpStatusCode StatusCode { get; }

        public List<CookieData> Cookies { get; }

        public string AbortReason { get; }

        /// <summary>The body as it came, still compressed when the server compressed it.</summary>
        public Stream ContentStream => new MemoryStream(_content, false);

        public string GetHeader(string name) => _headers[name];

        public void Close() { }
    }

    public static class WinHttpProxyHelper
    {
        private static X509CertificateCollection _clientCertificates = new X509CertificateCollection();

        public static X509CertificateCollection ClientCertificates
        {
            get => _clientCertificates;
            set => _clientCertificates = value ?? new X509CertificateCollection();
        }

        /// <summary>
        /// Looks for a valid certificate for client authentication in the current user's personal
        /// store; when there is one, gives the issuer to search by and returns true.
        /// </summary>
        public static bool FindClientAuthCertificate(Uri uri, X509FindType findType, ref string issuer)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                var certificate = store.Certificates.Find(X509FindType.FindByApplicationPolicy, "1.3.6.1.5.5.7.3.2", true)
                    .Cast<X509Certificate2>().FirstOrDefault(c => c.HasPrivateKey);
                if (certificate == null)
                    return false;
                issuer = certificate.GetNameInfo(X509NameType.SimpleName, true);
                return true;
            }
            catch (Exception e) when (e is System.Security.Cryptography.CryptographicException || e is SecurityException)
            {
                Log.Warn(e, "FindClientAuthCertificate");
                return false;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Asks the system proxy settings for the proxy of the URL; when it differs from the given
        /// one, replaces it and returns true.
        /// </summary>
        public static bool CheckProxyAgainstWinHttp(Uri uri, ref IWebProxy proxy)
        {
            IWebProxy systemProxy = WebRequest.GetSystemWebProxy();
            Uri systemChoice = systemProxy.IsBypassed(uri) ? uri : systemProxy.GetProxy(uri);
            Uri currentChoice = proxy == null || proxy.IsBypassed(uri) ? uri : proxy.GetProxy(uri);
            if (systemChoice == currentChoice)
                return false;
            proxy = systemProxy;
            return true;
        }
    }

    /// <summary>Records the HTTP traffic as trace lines.</summary>
    public class CommMessageRecorder
    {
        public static CommMessageRecorder Instance { get; } = new CommMessageRecorder();

        public void OnHttpRequestStarting(HttpWebRequest request, object body = null)
            => Log.Verbose("HTTP ", request.Method, " ", request.RequestUri, body == null ? "" : " with body");

        public void OnHttpRequestStarting(WinInetHttpRequest request)
            => Log.Verbose("HTTP ", request.Method, " ", request.Uri, request.PostBody == null ? "" : " with body");

        public void OnHttpResponseReceived(HttpWebResponse response, HttpWebRequest request)
            => Log.Verbose("HTTP ", request?.RequestUri, " -> ", response == null ? "no response" : ((int)response.StatusCode).ToString());

        public void OnHttpResponseReceived(WinInetHttpResponse response, WinInetHttpRequest request)
            => Log.Verbose("HTTP ", request.Uri, " -> ", response == null ? "no response" : ((int)response.StatusCode) + " " + response.AbortReason);
    }
}

namespace com.sap.nw.nwbc.util.cookiestore
{
    /// <summary>The shell's cookie store: one container for all connections.</summary>
    public class CookieHandler
    {
        public static CookieHandler Instance { get; } = new CookieHandler();

        private readonly ContainerCookieStore _store = new ContainerCookieStore();

        public void Add(object sender, Uri uri, CookieCollection cookies) => _store.Container.Add(uri, cookies);

        public ICookieStore GetInternalCookieStore() => _store;

        private class ContainerCookieStore : ICookieStore
        {
            internal readonly CookieContainer Container = new CookieContainer();

            public string ID { get; set; } = "default";

            public event EventHandler Changed;

            public void Add(Uri uri, Cookie newCookie, string cookieHeader)
            {
                Container.Add(uri, newCookie);
                Changed?.Invoke(this, EventArgs.Empty);
            }

            public List<Cookie> GetCookiesForUrl(Uri uri) => Container.GetCookies(uri).Cast<Cookie>().ToList();

            public SecureString GetCookiesForUrlAsString(Uri uri)
            {
                var text = new SecureString();
                foreach (char c in Container.GetCookieHeader(uri))
                    text.AppendChar(c);
                return text;
            }

            public CookieContainer GetCookiesForUrlAsContainer(Uri uri)
            {
                var container = new CookieContainer();
                container.Add(Container.GetCookies(uri));
                return container;
            }

            public List<Cookie> GetNamedCookiesForUrl(Uri uri, string cookieName)
                => GetCookiesForUrl(uri).Where(c => cookieName == null || c.Name == cookieName).ToList();

            public List<Cookie> GetPrefixCookiesForUrl(Uri uri, string cookiePrefix)
                => GetCookiesForUrl(uri).Where(c => cookiePrefix == null || c.Name.StartsWith(cookiePrefix, StringComparison.Ordinal)).ToList();
        }
    }
}
