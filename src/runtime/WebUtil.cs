using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using com.sap.nw.nwbc.browser;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.cache;
using com.sap.nw.nwbc.util.cookiestore;
using com.sap.nw.nwbc.util.trace;
using AmbitWebUtil = com.sap.nw.nwbc.util.trace.ambit.Ambits.WebUtil;
using InetRequestFlags = com.sap.nw.nwbc.util.win32.Native.InetRequestFlags;

namespace com.sap.nw.nwbc.model.runtime
{
	public class WebUtil
	{
		private const int _maxRedirectCount = 5;

		public int ReloadCounter;

		public static bool EnableHttpTrace { get; set; }

		public static bool UseWinHttpForProxyDetection = false;

		private static bool _useWinInet = true;

		public static bool UseWinInet
		{
			get
			{ return _useWinInet; }
			set
			{ _useWinInet = value; }
		}

		public static bool DoFileWebRequest(string url, out string responseData)
		{
			Uri uri = url.CreateUriAndDotEscape();
			if (uri == null)
			{
				responseData = "Not possible to create uri for url: " + url;
				return false;
			}

			try
			{
				WebRequest request = CreateWebRequest(uri);
				WebResponse webResponse = request.GetResponse();

				if (webResponse != null)
				{
					Stream responseStream = webResponse.GetResponseStream();

					long ticksStream = Environment.TickCount;
					Log.Verbose("Reading response from stream ");
					if (responseStream != null)
					{
						using (StreamReader reader = new StreamReader(responseStream))
						{
							responseData = reader.ReadToEnd();
						}

						var duration = Environment.TickCount - ticksStream;

						Log.Verbose("Reading response from stream done in " + duration);
						return true;
					}
				}
				responseData = null;
			}
			catch (OutOfMemoryException ex)
			{
				Log.LogException(ex, "DoWebRequest failed");
				responseData = ex.Message;

				throw;
			}
			catch (Exception ex)
			{
				WebException webEx = ex as WebException ?? ex.InnerException as WebException;
				Log.LogException(webEx ?? ex, "DoWebRequest failed");
				LogBodyOfWebException(webEx);
				responseData = ex.Message;

				throw;
			}

			return false;
		}

		/// <summary>
		/// HttpWebRequest path. Returns true only for a 200 whose body was copied into
		/// responseData. The loop repeats for proxy credentials, for redirects or for a client
		/// certificate, up to _maxRedirectCount passes (5) in total. On a failure the exception
		/// message is written into responseData as UTF-8 text.
		/// </summary>
		private static bool DoHttpRequest(string url, out MemoryStream responseData, out HttpWebResponse response,
			Connection connection = null, string requestMethod = null, bool addSapClientAndNwbcContext = false,
			string requestData = null, bool doFilterSapConetxtId = false,
			int requestTimeout = 1200000, bool logWebExceptions = true)
		{
			using (new Footprint<AmbitWebUtil>("Do Http Request Url: " + url))
			{
				responseData = new MemoryStream();

				bool repeatWithProxyCredentials;
				bool repeatWithRedirect;
				bool repeatWithCertificate;
				int requestCounter = 0;

				Uri uri = null;
				Connection conn = connection;
				do
				{
					repeatWithProxyCredentials = false;
					repeatWithRedirect = false;
					repeatWithCertificate = false;
					response = null;

					// The first pass uses the caller's URL. Later passes take the redirect or the
					// same URI and run it through EnhanceUrl and CheckUrlLength again, so the
					// query parameters and the GET-to-POST switch are applied again on every hop.
					if (uri == null)
					{
						RuntimeServices.Connections?.EnhanceUrl(addSapClientAndNwbcContext, conn, ref url);
						CheckUrlLength(ref url, ref requestData);
						uri = url.CreateUriAndDotEscape();
					}
					// otherwise = use existing URI
					else
					{
						string url2 = uri.AbsoluteUri;
						RuntimeServices.Connections?.EnhanceUrl(addSapClientAndNwbcContext, conn, ref url2);
						CheckUrlLength(ref url2, ref requestData);
						uri = url2.CreateUriAndDotEscape();
					}

					HttpWebRequest request = null;

					try
					{
						// Create a new HttpWebRequest object to the mentioned URL.
						request = CreateHttpRequest(uri, requestData, conn, requestMethod, doFilterSapConetxtId, requestTimeout);
						if (request == null)
						{
							Log.Error("DoHttpRequest: It was not possible to create request with given data");
							return false;
						}
						// The certificates come from a static shared field, so one chosen by
						// RepeatWithCertificate is also sent on every later request in the
						// process.
						request.ClientCertificates = WinHttpProxyHelper.ClientCertificates;
						if (request.RequestUri != null && request.RequestUri.AbsoluteUri.IsSet() && request.RequestUri.AbsoluteUri.Contains("#") && !request.RequestUri.AbsoluteUri.EndsWith("#"))
						{
							Log.Warn("!!!!!!!! Request URL contains \"#\", be aware that all data after \"#\" - \"" + request.RequestUri.AbsoluteUri.Substring(request.RequestUri.AbsoluteUri.IndexOf("#")) + "\" will be not sent to backend !!!!!!!!");
						}

						CommMessageRecorder.Instance.OnHttpRequestStarting(request, requestData);
						// AllowAutoRedirect is false, so a 3xx comes back here as a response
						// rather than being followed. The finally block then records its cookies
						// and works out the next URI.
						response = (HttpWebResponse)request.GetResponse();
						CommMessageRecorder.Instance.OnHttpResponseReceived(response, request);

						if (response.StatusCode == HttpStatusCode.OK)
						{
							Stream stream = "gzip".Equals(response.ContentEncoding) ?
								new GZipStream(response.GetResponseStream(), CompressionMode.Decompress) :
								response.GetResponseStream();

							// Get the stream associated with the response.
							long ticksStream = Environment.TickCount;
							Log.Verbose("Reading response from stream ");
							if (stream != null)
							{
								stream.CopyTo(responseData);

								var duration = Environment.TickCount - ticksStream;

								Log.Verbose("Reading response from stream done in " + duration);
								return true;
							}
						}
					}
					catch (OutOfMemoryException ex)
					{
						Log.LogException(ex, "DoXmlGzipRequest failed");
						byte[] data = Encoding.UTF8.GetBytes(ex.Message);
						responseData.Write(data, 0, data.Length);
						return false;
					}
					catch (WebException ex)
					{
						HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
						CommMessageRecorder.Instance.OnHttpResponseReceived(errorResponse, request);
						// A 407 is not logged as an error because it leads to a credential prompt
						// and a repeat instead.
						bool logException = errorResponse == null || errorResponse.StatusCode != HttpStatusCode.ProxyAuthenticationRequired;

						// Try to find a suitable SSL client authentication certificate
						if (errorResponse == null && (ex.Status == WebExceptionStatus.SecureChannelFailure || ex.Status == WebExceptionStatus.TrustFailure))
						{
							Log.Warn("The server needs SSL authentication or explicitly requested a client certificate => We have to search for a fitting certificate in the client store");
							repeatWithCertificate = RepeatWithCertificate(uri, repeatWithCertificate, ref logException);
						}

						if (logException)
						{
							if (logWebExceptions || LogInfrastructure.TraceLevel == System.Diagnostics.TraceLevel.Verbose)
							{
								Log.LogException(ex, "DoXmlGzipRequest failed");
								LogBodyOfWebException(ex);
							}
						}

						// Check whether we have to enter a proxy password and repeat the request
						if (errorResponse != null)
						{
							if (errorResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
							{
								repeatWithProxyCredentials = ProxyCredentialsNeeded(connection);
							}
							// Closed here, or the error response keeps its connection busy.
							errorResponse.Close();
						}
					}
					catch (Exception ex)
					{
						WebException webEx = ex as WebException ?? ex.InnerException as WebException;
						if (logWebExceptions || LogInfrastructure.TraceLevel == System.Diagnostics.TraceLevel.Verbose)
						{
							Log.LogException(webEx ?? ex, "DoXmlGzipRequest failed");
							LogBodyOfWebException(webEx);
						}
						byte[] data = Encoding.UTF8.GetBytes(ex.Message);
						responseData.Write(data, 0, data.Length);
						return false;
					}
					finally
					{
						#region finding cookies from result
						// Runs on success and on WebException alike. Only a response returned
						// normally reaches this point, because a WebException response lives in
						// errorResponse, so cookies and redirects from error responses are never
						// handled here.
						if (response != null)
						{
							if (response.StatusCode == HttpStatusCode.OK ||
								response.StatusCode == HttpStatusCode.Found ||
								response.StatusCode == HttpStatusCode.TemporaryRedirect ||
								response.StatusCode == HttpStatusCode.MovedPermanently ||
								response.StatusCode == HttpStatusCode.SeeOther)
							{
								if (response.Cookies != null && response.Cookies.Count > 0)
								{
									CookieHandler.Instance.Add(null, uri, response.Cookies);
								}

								#region check for redirects
								string redirectedUrl = response.Headers["Location"];
								repeatWithRedirect = response.StatusCode == HttpStatusCode.Found ||
									response.StatusCode == HttpStatusCode.TemporaryRedirect ||
									response.StatusCode == HttpStatusCode.MovedPermanently ||
									response.StatusCode == HttpStatusCode.SeeOther;
								// Remembered before uri is replaced, so the downgrade check below
								// compares the old scheme with the new one.
								bool wasHttps = uri.Scheme.Equals("https");

								if (redirectedUrl != null)
								{
									// Relative URL must be merged to cover the case when redirected to relative URL
									Uri relativeUrl;
									Uri.TryCreate(redirectedUrl, UriKind.Relative, out relativeUrl);
									if (relativeUrl != null && !relativeUrl.IsAbsoluteUri)
									{
										Uri absoluteRedirectedUri = new Uri(response.ResponseUri, redirectedUrl);
										redirectedUrl = absoluteRedirectedUri.OriginalString;
									}
								}

								if (repeatWithRedirect)
								{
									uri = redirectedUrl.CreateUriAndDotEscape();
								}

								// Throwing inside finally replaces any pending return value, so
								// the caller receives an NwbcException instead of false. The
								// response is closed first, or it keeps its connection busy.
								if (repeatWithRedirect && uri != null && uri.Scheme.Equals("http") && wasHttps)
								{
									response.Close();
									throw new NwbcException("HttpRuntime: protocol switch from HTTPS to HTTP in redirect not allowed. Url: " + uri);
								}
								#endregion
							}
						}

						// Only a response that the next pass replaces is closed here; the one
						// handed to the caller is closed when its ResponseData is disposed.
						if (response != null && repeatWithRedirect && requestCounter + 1 < _maxRedirectCount)
						{
							response.Close();
						}
						#endregion
					}

					requestCounter++;

				} while ((repeatWithProxyCredentials || repeatWithRedirect || repeatWithCertificate) && requestCounter < _maxRedirectCount);
				return false;
			}
		}

		/// <summary>
		/// Asks WinHttpProxyHelper for the issuer the server expects and searches the current
		/// user's personal store for valid certificates from that issuer. When there is exactly
		/// one, it is used as found; with several, only those with a private key and the TLS
		/// client-authentication usage are kept. The result replaces the shared client
		/// certificates, and true is returned if any were found.
		/// </summary>
		private static bool RepeatWithCertificate(Uri uri, bool repeatWithCertificate, ref bool bLogException)
		{
			string issuer = "";
			if (WinHttpProxyHelper.FindClientAuthCertificate(uri, X509FindType.FindByIssuerName, ref issuer))
			{
				if (!string.IsNullOrEmpty(issuer))
				{
					X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
					store.Open(OpenFlags.ReadOnly);
					X509CertificateCollection certificateCollection = new X509CertificateCollection();
					Log.Verbose("Try to find client certificate by Issuer Name - '" + issuer + "'");
					// The final argument, true, limits the search to certificates that pass chain
					// validation, so expired or untrusted ones are skipped.
					X509Certificate2Collection collection = store.Certificates.Find(X509FindType.FindByIssuerName, issuer, true);
					if (collection.Count > 0)
					{
						Log.Verbose("   Found " + collection.Count + " suitable certificate");
						if (collection.Count == 1)
						{
							certificateCollection.AddRange(collection);
						}
						else
						{
							// iterate through the collection of certificates and try to pick the one with Client Authentication
							X509Certificate2Enumerator enumerator = collection.GetEnumerator();
							while(enumerator.MoveNext())
							{
								X509Certificate2 x509Cert = enumerator.Current;

								Log.Verbose("      Check client authentication flag for certificate:", x509Cert.Subject);

								Log.Verbose("\r\n\r\n===IMPORTANT===> Sometimes mscorlib throws type resolve errors for some x509Cert.Extensions. That's ok, just ignore the warnings\r\n");

								if (!x509Cert.HasPrivateKey || x509Cert.Extensions == null)
								{
									// A certificate without a private key is useless
									Log.Verbose("        Certificate has no private key - cannot be used");
								}
								else
								{
									// Check all existing extensions of the certificate
									X509ExtensionEnumerator extensionEnumerator = x509Cert.Extensions.GetEnumerator();
									while(extensionEnumerator.MoveNext())
									{
										X509Extension x509Ext = extensionEnumerator.Current;
										if (x509Ext.Oid.Value == "2.5.29.37") // X509EnhancedKeyUsageExtension
										{
											// Enhanced key usage - check whether the flag is set
											if (HasClientAuthenticationFlag(x509Cert, x509Ext))
											{
												// Yeah, found a certificate we can use
												certificateCollection.Add(x509Cert);
												// This break only leaves the extension loop, so the
												// next certificate in the collection is still
												// examined and several suitable certificates may be
												// added.
												break;
											}
										}
									}
								}
							}
						}
					}
					else
					{
						Log.Verbose("   No certificate found for issuer");
					}
					store.Close();

					if (certificateCollection.Count > 0)
					{
						string certificates = "\n";
						foreach (X509Certificate certificate in certificateCollection)
						{
							certificates += certificate.Subject + "\n";
						}
						Log.Verbose("Found the following certificates: ", certificates);
					}
					else
					{
						Log.Warn("Not able to find a suitable client certificate !!!");
					}

					// Start this function with another certificate
					repeatWithCertificate = certificateCollection.Count > 0;

					// Change the client certificates and repeat the request
					WinHttpProxyHelper.ClientCertificates = certificateCollection;

					// First occurance is always a misconfiguration
					bLogException = false;
				}
			}
			return repeatWithCertificate;
		}

		/// <summary>
		/// Returns true when the enhanced key usage list contains the TLS client-authentication
		/// OID; the full list is logged either way. The cast assumes the extension OID was already
		/// checked to be enhanced key usage.
		/// </summary>
		private static bool HasClientAuthenticationFlag(X509Certificate2 x509Cert2, X509Extension oCE)
		{
			using (new Footprint<AmbitWebUtil>("HasClientAuthenticationFlag for " + x509Cert2.Subject))
			{
				bool bOk = false;

				string oIDs = "";
				string sNames = "";

				X509EnhancedKeyUsageExtension oExt = (X509EnhancedKeyUsageExtension)oCE;
				OidCollection oOIDs = oExt.EnhancedKeyUsages;
				OidEnumerator enumerator = oOIDs.GetEnumerator();
				while(enumerator.MoveNext())
				{
					Oid oOID = enumerator.Current;
					oIDs += oOID.Value + ", ";
					sNames += oOID.FriendlyName + ", ";
					if (oOID.Value == "1.3.6.1.5.5.7.3.2") // TLS Client Authentication
					{
						bOk = true;
					}
				}
				Log.Verbose("        Intended Purpose Keys of certificate = " + oIDs);
				Log.Verbose("        Intended Purpose Names of certificate = " + sNames);
				return bOk;
			}
		}

		public static void LogBodyOfWebException(WebException wex)
		{
			LogBodyOfWebException(wex, false);
		}

		public static void LogBodyOfWebException(WebException wex, bool justWarn)
		{
			if (wex == null)
			{
				return;
			}
			// ContentLength is -1 for chunked or unknown-length bodies, so those bodies are
			// reported as empty and never read.
			if (wex.Response == null || wex.Response.ContentLength <= 0)
			{
				string msg = "Body of error response is EMPTY";
				if (justWarn)
				{
					Log.Warn(msg);
				}
				else
				{
					Log.Error(msg);
				}
				return;
			}

			using (var stream = wex.Response.GetResponseStream())
			{
				if (stream != null)
				{
					try
					{
						using (var sr = new StreamReader(stream))
						{
							var body = sr.ReadToEnd().Trim();
							var errorMsg = "Body of error response:\n" +
										   "---------------------------------\n" + body +
										   "\n---------------------------------";
							if (justWarn)
							{
								Log.Warn(errorMsg);
							}
							else
							{
								Log.Error(errorMsg);
							}
						}
					}
					catch (Exception e)
					{
                        Log.Warn(e, "WebUtil: LogBodyOfWebException");
					}
				}
				else
				{
					var errorMsg = "Body of error response:\n" +
								   "---------------------------------\n" + "<no stream>" +
								   "\n---------------------------------";
					if (justWarn)
					{
						Log.Warn(errorMsg);
					}
					else
					{
						Log.Error(errorMsg);
					}
				}
			}
		}

		/// <summary>
		/// Determines if path is URL
		/// </summary>
		/// <param name="path">URL, File or UNC Path</param>
		/// <returns>true if destinatioin is URL, otherwise false</returns>
		public static bool IsUrlDestination(string path)
		{
			if (path == null || !path.IsSet())
			{
				return false;
			}

			Uri filePathAsUri;
			return IsUrlDestination(path, out filePathAsUri);
		}

		/// <summary>
		/// Get landscape object from cache
		/// </summary>
		/// <param name="landscapeFilePath">path to URL</param>
		/// <returns>landscape object</returns>
		public static object GetLandscapeFromCache(string landscapeFilePath)
		{
			if (landscapeFilePath != null)
			{
				landscapeFilePath = landscapeFilePath.Trim();
				var cacheMgr = CacheManagerFactory.GetCacheManager(CacheManagerType.CONNECTION_LANDSCAPE, true, 0);
				var cacheEntry = cacheMgr.GetCacheEntry(landscapeFilePath);
				if (cacheMgr.IsCacheFileExistsForEntry(cacheEntry))
				{
					return cacheMgr.GetContent(cacheEntry);
				}
			}

			return null;
		}

		/// <summary>
		/// Keeps every cookie whose name, after trimming and lowercasing, does not start with
		/// "sap-contextid". A null input gives null.
		/// </summary>
		private static CookieCollection HackToDoFilterSapConetxtId(IEnumerable<Cookie> cookies)
		{
			var cookieCollection = new CookieCollection();
			if (cookies != null)
			{
				foreach (var cookie in cookies)
				{
					if (!cookie.Name.Trim().ToLowerInvariant().StartsWith("sap-contextid"))
					{
						cookieCollection.Add(cookie);
					}
				}
				return cookieCollection;
			}
			return null;
		}

		private static WebRequest CreateWebRequest(Uri url)
		{
			try
			{
				WebRequest request = WebRequest.Create(url);
				return request;
			}
			catch (Exception ex)
			{
				Log.LogException(ex, "Failed to create web request for :" + url);
			}
			return null;
		}

		internal static void CheckUrlLength(ref string url, ref string requestData)
		{
			using (new Footprint<AmbitWebUtil>("Checking length of Request Url: " + url))
			{
				try
				{
					// The check only applies when requestData is still empty, so an existing body
					// is never overwritten.
					if (url.Length > 2000 && !requestData.IsSet())
					{
						int startIndex = url.IndexOf("?");
						if (startIndex > 0)
						{
							Log<AmbitWebUtil>.Verbose("Url length '" + url.Length + "' exceeds 2000 chars. Converting to POST.");
							requestData = url.Substring(startIndex + 1);
							url = url.Substring(0, startIndex);

							BaseUrlUtil.AddIntentIfNeeded(ref url, ref requestData);
						}
					}
				}
				catch (Exception e)
				{
                    Log.Warn(e, "WebUtil: CheckUrlLength");
                }
			}
		}

		private static HttpWebRequest CreateHttpRequest(Uri url, string postBodyData = null, Connection connection = null,
			string requestMethod = null, bool filterSapContextId = false, int requestTimeout = 1200000)
		{
			// Any non-empty body forces POST, or PUT when PUT was requested. Otherwise the
			// caller's method is used, defaulting to GET.
			bool isPost = postBodyData.IsSet() && postBodyData.Length > 0;

			WebRequest webRequest = WebRequest.Create(url);
			HttpWebRequest request = webRequest as HttpWebRequest;
			if( request == null)
			{
				return null;
			}

				// Set the CookieContainer (needed to send cookies in GET request, and cookies needed from response)
			if (filterSapContextId)
			{
				IEnumerable<Cookie> cookies = CookieHandler.Instance.GetInternalCookieStore().GetCookiesForUrl(url);
				CookieCollection cookieCollection = HackToDoFilterSapConetxtId(cookies);

				request.CookieContainer = new CookieContainer();
				if (cookies != null)
				{
					request.CookieContainer.Add(cookieCollection);
				}
			}
			else
			{
				CookieContainer cookieContainer = CookieHandler.Instance.GetInternalCookieStore().GetCookiesForUrlAsContainer(url);
				request.CookieContainer = cookieContainer;
			}

			request.UserAgent = "SAP NetWeaverBusinessClient";

			// enhance request with proxy credentials from connection
			EnhanceWithProxyCredentials(request, connection);

			request.ProtocolVersion = HttpVersion.Version11;
			request.KeepAlive = true;
			// Redirects are followed by DoHttpRequest so it can store cookies and refuse
			// HTTPS-to-HTTP switches. MaximumAutomaticRedirections has no effect while this is
			// false.
			request.AllowAutoRedirect = false;
			request.MaximumAutomaticRedirections = _maxRedirectCount;

			if (isPost)
			{
				request.Method = "PUT" == requestMethod ? requestMethod : "POST";
			}
			else
			{
				request.Method = requestMethod.IsSet() ? requestMethod : "GET";
			}

			request.Timeout = requestTimeout;
			request.UseDefaultCredentials = true; // NTLM or Kerberos

			// Add Custom Headers
			if (connection != null)
			{
				RuntimeServices.Connections?.EnhanceRequestWithHeaderSettings(connection, ref request);
			}

			if (UseWinHttpForProxyDetection)
			{
				var proxy = request.Proxy;
				// The WinHttp result is used when CheckProxyAgainstWinHttp changed the proxy.
				if (WinHttpProxyHelper.CheckProxyAgainstWinHttp(url, ref proxy))
				{
					request.Proxy = proxy;
				}
			}
			else
			{
				Log.Verbose("Proxy detection without WinHttp. Setting 'UseWinHttpForProxyDetection' is set to false (default)");
			}

			// Enhance Request with Post Data, after the proxy is settled, as it opens the request stream
			EnhanceRequestWithPostData(postBodyData, ref request);

			return request;
		}

		private static void EnhanceWithProxyCredentials(HttpWebRequest request, Connection connection)
		{
			string user = null;
			System.Security.SecureString password = null;
			if (request == null || connection == null)
			{
				return;
			}
			RuntimeServices.Connections?.GetProxyCredentials(connection, out user, out password);
			// When no credentials are stored, the process's Windows credentials are sent to the
			// proxy.
			if (user == null && password == null)
			{
				request.Proxy.Credentials = CredentialCache.DefaultCredentials;
				return;
			}
			request.Proxy.Credentials = new NetworkCredential(user, password);
		}

		private static void EnhanceRequestWithPostData(string postData, ref HttpWebRequest request)
		{
			// Add POST Body data to request
			if (!string.IsNullOrEmpty(postData))
			{
				byte[] formData = Encoding.UTF8.GetBytes(postData);

				Log.Verbose("\t\t Content Length: ", formData.Length);

				if (formData.Length != 0)
				{
					request.ContentLength = formData.Length;
					Stream requestStream = request.GetRequestStream();
					try
					{
						requestStream.Write(formData, 0, formData.Length);
					}
					catch (Exception ex)
					{
                        Log.Warn(ex, "WebUtil: EnhanceRequestWithPostData");
                        throw;
                    }
					requestStream.Flush();
					requestStream.Close();
				}
			}
		}

		/// <summary>
		/// Checks whether the server needs proxy credentails and in such a case opens a password entry dialog.
		/// </summary>
		/// <returns><c>true</c> if proxy credentials were missing and provided, otherwise <c>false</c>.</returns>
		private static bool ProxyCredentialsNeeded(Connection connection)
		{
			bool repeatWithProxyCredentials = false;
			string user = null;
			System.Security.SecureString password = null;
			if (connection != null)
			{
				RuntimeServices.Connections?.GetProxyCredentials(connection, out user, out password);
				bool confirmed;
				string tmpUser = user;
				System.Security.SecureString tmpPassword = password.IsSet() ? password : null;
				RuntimeServices.UiCallbacks.UserPasswordNeeded(ref tmpUser, ref tmpPassword, out confirmed);
				if (confirmed)
				{
					// The password is compared by reference, so an unchanged SecureString instance
					// returned by the dialog counts as unchanged.
					if (user != tmpUser || password != tmpPassword)
					{
						RuntimeServices.Connections?.SetProxyCredentials(connection, tmpUser, tmpPassword);
						repeatWithProxyCredentials = true;
					}
				}
			}
			return repeatWithProxyCredentials;
		}

		private static bool IsUrlDestination(string path, out Uri filePathAsUri)
		{
			filePathAsUri = null;

			if (path == null || !path.IsSet())
			{
				return false;
			}

			try
			{
				// Only absolute http or https URIs count. The extra Uri constructor throws for
				// input that TryCreate rejects, and that exception lands in the catch, which also
				// returns false.
				bool result = Uri.TryCreate(path, UriKind.Absolute, out filePathAsUri) &&
							  (filePathAsUri.Scheme == Uri.UriSchemeHttp ||
							   filePathAsUri.Scheme == Uri.UriSchemeHttps);

				var test = new Uri(path);
				return result;
			}
			catch (Exception ex)
			{
				Log.Verbose(ex, "Path is " + path);
				// Usually this exception will be thrown in case 'path' is a pure file path.
				// That's why we catch this exception here and will consider it only as a 'File path' and not as a certain error.
			}

			return false;
		}

		/// <summary>
		/// Determines whether landscape path is File or Unc Path
		/// </summary>
		/// <param name="landscapeFilePath"></param>
		public static bool IsUriFileDestination(string landscapeFilePath)
		{
			Uri uri;
			// A file URI on a remote host counts as a share, such as \\server\share\x.xml; local
			// paths like C:\x.xml are loopback and are excluded.
			return (Uri.TryCreate(landscapeFilePath, UriKind.Absolute, out uri) &&
				uri.Scheme == Uri.UriSchemeFile && !uri.IsLoopback);
		}

		/// <summary>
		/// Determines whether http destination (URL) exists, retruns true if yes, otherwise false.
		/// Second paramater retruns description of the problem.
		/// </summary>
		/// <param name="landscapeFileOnServerPath">landscape path either on http server or file system</param>
		public static async Task<Tuple<bool, string>> HttpDestinationExists(string landscapeFileOnServerPath)
		{
			try
			{
				if (!IsUrlDestination(landscapeFileOnServerPath))
				{
					return new Tuple<bool, string>(false, "File does not exist");
				}
				string msg = null;
				Log.Verbose("Verify whether landscape path = " + landscapeFileOnServerPath + " exists ");
				
				// A HEAD request with a 30 s timeout that does not treat failure as mandatory.
				// Only a 200 means the file exists; the WinInet abort reason, when set, replaces
				// the status text in the message.
				var responseData = await SendHttpRequestAsync(landscapeFileOnServerPath, null,
					HttpRequestMethods.HEAD, false, null, false, 30000, false, ignoreCertificateIssues: false);
				bool result;
				using (responseData)
				{
					var responseStatusCode = responseData.StatusCode;
					result = responseStatusCode == HttpStatusCode.OK;
					msg = responseData.AbortReason.IsSet()
						? responseData.AbortReason
						: "Response status code is " + responseStatusCode;

				}
				return new Tuple<bool, string>(result, msg);
			}
			catch (Exception ex)
			{
				Log.Verbose("Not possible to determine whether destination exists for landscape path = " + 
					landscapeFileOnServerPath + " doesn't exist, exception occured" + ex.Message);
				return new Tuple<bool, string>(false, ex.Message);
			}			
		}

		public static async Task<DateTime?> GetWebResourceLastModified(string url, Connection connection = null, 
			bool addSapClientAndNwbcContext = false, int requestTimeout = 120000,
			bool ignoreCertificateIssues = false)
		{
			DateTime? lastModifiedDateTime = null;
			try
			{
				var responseData = await SendHttpRequestAsync(url, connection, HttpRequestMethods.HEAD, addSapClientAndNwbcContext, null,
					false, requestTimeout, true, ignoreCertificateIssues: ignoreCertificateIssues);
				using (responseData)
				{
					lastModifiedDateTime = responseData.LastModified;
				}
			}
			catch (Exception ex)
			{
				Log.Warn("Not possible to get last modified for URL: " + url, ex);
			}
			return lastModifiedDateTime;
		}

		public static async Task<string> RequestTagInfo(string programName, string screenNumber, string serviceUrl, Connection connection = null)
		{
			if (string.IsNullOrEmpty(serviceUrl))
			{
				Log.Debug("HttpRuntime: FAIL to LOAD RequestTagInfo from server! The connection has invalid URL.");
				return null;
			}

			string url = null;
			// The query separator is chosen so that "s", "s?" and "s?a=1" become
			// "s?program_name=", "s?program_name=" and "s?a=1&program_name=". The values are
			// appended without URL encoding.
			if (serviceUrl.Contains("?"))
			{
				url = serviceUrl.EndsWith("?") ? serviceUrl + "program_name=" + programName : serviceUrl + "&program_name=" + programName;
			}
			else
			{
				url = serviceUrl + "?program_name=" + programName;
			}

			if (!string.IsNullOrEmpty(screenNumber))
			{
				url += "&screen_number=" + screenNumber;
			}

			var responseData = await SendHttpRequestAsync(url, connection, HttpRequestMethods.GET, true);

			using (responseData)
			{
				return responseData.IsSuccessful && responseData.ContentString.IsSet() ? responseData.ContentString : null;
			}
		}

		/// <summary>
		/// Use <see cref="WebBrowser.AcceptLanguage"/> instead.
		/// </summary>
		[Obsolete]
        public static string GetAcceptLanguage()
        {
			Registry registry = new Registry(Microsoft.Win32.Registry.CurrentUser, true, null);
            string lang = registry.GetString("Software\\Microsoft\\Internet Explorer\\International", "AcceptLanguage");
			return lang;
        }

        public static ResponseData SendHttpRequest(string url, Connection connection = null, 
			string requestMethod = HttpRequestMethods.GET, bool addSapClientAndNwbcContext = false, string requestData = null, 
			bool doFilterSapConetxtId = false, int requestTimeout = 120000,
			bool mandatory = true, bool allowProtocolSwitch = false, bool addResponseCookiesToStore = true, bool updateNativeCookies = true,
			CancellationToken? cancellationToken = null, bool? ignoreCertificateIssues = null)
		{
			// Handle simulator request
			if(TestContentSimulator.UseSimulator)
			{
				return new ResponseData(url, requestData);
			}

			Log.Verbose("Use Win Inet is : " + UseWinInet);
			// decide whether to use HttpWebRequest or WinInet API
			if (UseWinInet)
			{
				return new ResponseData(SendWinInetHttpRequest(url, connection, requestMethod, addSapClientAndNwbcContext, requestData,
					requestTimeout, mandatory, allowProtocolSwitch, addResponseCookiesToStore, updateNativeCookies, cancellationToken, ignoreCertificateIssues));
			}
			else
			{
				MemoryStream memoryStream;
                HttpWebResponse response;
				DoHttpRequest(url, out memoryStream, out response, connection, requestMethod, addSapClientAndNwbcContext, requestData,
					doFilterSapConetxtId, requestTimeout, mandatory);
				return new ResponseData(response, memoryStream);
			}
		}

		public static async Task<ResponseData> SendHttpRequestAsync(string url, Connection connection = null, 
			string requestMethod = HttpRequestMethods.GET, bool addSapClientAndNwbcContext = false, string requestData = null, 
			bool doFilterSapConetxtId = false, int requestTimeout = 120000,
			bool mandatory = true, bool allowProtocolSwitch = false, bool addResponseCookiesToStore = true, bool updateNativeCookies = true, 
			CancellationToken? cancellationToken = null, bool? ignoreCertificateIssues = null, bool handleHtml = false)
		{
			// Handle simulator request
			// In fact this condition is not needed since Response BadRequest is returned in case UseSimulator is true.
			// The condition will be used, in case simulator will be able to handle/simulate requests.
			if(TestContentSimulator.UseSimulator)
			{
				ResponseData responseData = new ResponseData(url, requestData);
				if (responseData.StatusCode != HttpStatusCode.BadRequest)
				{
					return responseData;
				}
			}

			// decide whether to use HttpWebRequest or WinInet API
			if (UseWinInet)
			{
				var winInethttpResponse = await SendWinInetHttpRequestAsync(url, connection, requestMethod, addSapClientAndNwbcContext, requestData,
					requestTimeout, mandatory, allowProtocolSwitch, addResponseCookiesToStore, updateNativeCookies, cancellationToken, ignoreCertificateIssues, handleHtml);
				var responseData = new ResponseData(winInethttpResponse);
				LogResponseIfNeeded(url, connection, responseData);
				return responseData;
			}
			else
			{
				var responseData = await Task.Run(() =>
				{
					MemoryStream memoryStream;
					HttpWebResponse response;
					DoHttpRequest(url, out memoryStream, out response, connection, requestMethod, addSapClientAndNwbcContext, requestData,
						doFilterSapConetxtId, requestTimeout, mandatory);
					return new ResponseData(response, memoryStream);
				});
				LogResponseIfNeeded(url, connection, responseData);
				return responseData;
			}			
		}

		private static void LogResponseIfNeeded(string url, Connection connection, WebUtil.ResponseData respData)
		{

			try
			{
				if (connection == null || url == null || !url.IsSet() || respData == null)
				{
					return;
				}
				// The response bodies of these service paths are traced only when EnableHttpTrace
				// is on. The URL is lowercased first, so matching ignores case.
				var getThemeServiceName = "~api/getthemes";
				var getQueryApplicationsServiceName = "~api/getqueriedapplications";
				var getAssociatedAppsServiceName = "~api/getassociatedapps";
				var getResourcesOfScreenServiceName1 = "~api/get_gui_tags4screen";
				var getResourcesOfScreenServiceName2 = "~api/getguitags4screen";
				var requestTicketService = "~api/getsysteminfo";
				var solutionScreensTicketIssuer = "ticketissuer";
				var ext2intService = "nwbc_ext2int";
				var logoffService = "icf/logoff";
				url = url.ToLower();
				// log the response of the service request 
				if (EnableHttpTrace)
				{
					if (url.Contains(getThemeServiceName) || url.Contains(getQueryApplicationsServiceName) || 
						url.Contains(getAssociatedAppsServiceName) || url.Contains(requestTicketService) || 
						url.Contains(solutionScreensTicketIssuer) || url.Contains(getResourcesOfScreenServiceName1) || 
						url.Contains(getResourcesOfScreenServiceName2) || url.Contains(ext2intService) || 
						url.Contains(logoffService))
					{
						var contentString = respData.ContentString;
						if (IsValidXml(respData.ContentString))
						{
							var doc = new XmlDocument();
							var sw = new StringWriter();
							doc.LoadXml(respData.ContentString);
							doc.Save(sw);
							contentString = sw.ToString();
							sw.Flush();
							sw.Close();
						}
						Log.Verbose("The response of the service request " + url + " is \n" + contentString);
					}

				}
			}
			catch (Exception)
			{
				Log.Verbose("Not possible to log response for url request : " + url);
			}
		}

		private static async Task<WinInetHttpResponse> SendWinInetHttpRequestAsync(string url, Connection connection = null, string requestMethod = HttpRequestMethods.GET, bool addSapClientAndNwbcContext = false, string requestData = null, int timeout = 0, bool mandatory = true, bool allowProtocolSwitch = false, bool addResponseCookiesToStore = true, bool syncCookiesBeforeSend = true, CancellationToken? cancellationToken = null, bool? ignoreCertificateIssues = null, bool handleHtml = false)
		{
			using (new Footprint<AmbitWebUtil>("Send async Http Request Url with WinInet: " + url))
			{
				// perform connection url enhancement
				RuntimeServices.Connections?.EnhanceUrl(addSapClientAndNwbcContext, connection, ref url);

				// check url length
				CheckUrlLength(ref url, ref requestData);

				// Create Uri
				Uri uri = url.CreateUriAndDotEscape();
				if (uri == null)
				{
					return null;
				}

				// prepare request data
				byte[] postBody = null;
				// A non-empty body turns every method except PUT into POST, so a caller's GET or
				// DELETE with data goes out as POST. The same rule is applied in CreateHttpRequest
				// and SendWinInetHttpRequest.
				if (requestData.IsSet() && requestData.Length > 0)
				{
					if (requestMethod != HttpRequestMethods.PUT)
					{
						requestMethod = HttpRequestMethods.POST;
					}
					postBody = Encoding.UTF8.GetBytes(requestData);
				}

				// create winInetRequest with url and method
				bool redirected = false;
				int redirectCount = 0;
				WinInetHttpResponse response = null;
				do
				{
					redirected = false;
					WinInetHttpRequest winInetRequest = CreateWinInetHttpRequest(uri, connection, requestMethod, postBody);

					// Redirects are handled here, not automatically by WinInet
					winInetRequest.Flags.Add(InetRequestFlags.INTERNET_FLAG_NO_AUTO_REDIRECT);
					

					CommMessageRecorder.Instance.OnHttpRequestStarting(winInetRequest);

					// call winInet request; a redirect response it replaces is closed first
					response?.Close();
					response = await winInetRequest.SendAsync(timeout, syncCookiesBeforeSend, addResponseCookiesToStore, !mandatory, allowProtocolSwitch, cancellationToken, ignoreCertificateIssues);

					CommMessageRecorder.Instance.OnHttpResponseReceived(response, winInetRequest);

					bool repeat = false;
					// An HTML 200 where XML was expected usually means a login page. The browser
					// download is tried first when handleHtml is set; if it is not set, or
					// XmlDownloader is null, the code falls through to the SSO cookie check.
					if (response.StatusCode == HttpStatusCode.OK)
					{
						string contentType = response.GetHeader("content-type");
                        if (contentType?.Contains("text/html") == true)
						{
							if (handleHtml)
							{
								Log<AmbitWebUtil>.Verbose(
								$"Request to Url '{uri}' returns HTML instead of expected XML. Probably forms based authentication. Performing XML download in browser.");
								var xmlDownloadTask = XmlDownloader?.DownloadXml(uri.AbsoluteUri);
								if (xmlDownloadTask != null)
								{
									// Blocks the async method until the browser download finishes;
									// the HTML response is closed before the new response object
									// replaces it.
									xmlDownloadTask.Wait();
									var xmlContent = xmlDownloadTask.Result;
									response.Close();
									return new WinInetHttpResponse(xmlContent);
								}
							}
							
							foreach (var cookie in response.Cookies)
							{
								string name = cookie.Cookie.Name;
								if(name == "sap-ssolist")
								{
									repeat = true;
									break;
								}
							}
						}
					}
					else if (response.StatusCode > HttpStatusCode.Ambiguous && response.StatusCode < HttpStatusCode.BadRequest)
					{
						//handle redirects 
						var redirectUrl = response.GetHeader("Location");
						if (redirectUrl != null)
						{
							Log<AmbitWebUtil>.Verbose($"Response for URL '{uri}' redirects to '{redirectUrl}'.");
							Uri redirectUri = null;
							// Resolved against the request URI, which keeps an absolute Location as it is
							// (Mono takes a rooted path such as "/x" for an absolute file URI on its own).
							Uri.TryCreate(uri, redirectUrl, out redirectUri);

							if (redirectUri != null)
							{
								// When the switch is refused, redirected stays false, so the 3xx
								// response itself is returned to the caller and no error is
								// raised.
								if(!allowProtocolSwitch && uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.InvariantCultureIgnoreCase) && redirectUri.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.InvariantCultureIgnoreCase))
								{
									Log<AmbitWebUtil>.Warn($"Failed to send WinInet request to '{uri}':  Protocol switch from HTTPS to HTTP in redirect not allowed. Redirect Url: '{redirectUri}'.");
								}
								else
								{
									redirected = true;
									uri = redirectUri;
									
									// After 303 the follow-up is always a GET without a body;
									// other 3xx codes resend the same method and body to the new
									// URI.
									if (response.StatusCode == HttpStatusCode.SeeOther)
									{
										requestMethod = HttpRequestMethods.GET;
										postBody = null;
									}
								}
							}
						}
					}

					// Only a single extra round trip is made, and it does not re-enter the
					// redirect check: if the repeated response is itself a redirect, it is
					// returned as is. Cookies are not synchronised again before this send, so only
					// the handshake's own cookies carry over through WinInet.
					if (repeat)
					{
						Log<AmbitWebUtil>.Verbose($"Response for URL '{uri}' seems to be HTML intending to perform roundtrip for SSO handshake. Resending request.");
						// store INIT-Login response cookies
						var cookies = new List<CookieData>();
						cookies.AddRange(response.Cookies);
						// Resend Request
						response.Close();
						winInetRequest = CreateWinInetHttpRequest(uri, connection, requestMethod, postBody);
						CommMessageRecorder.Instance.OnHttpRequestStarting(winInetRequest);
						response = await winInetRequest.SendAsync(timeout, false, addResponseCookiesToStore, !mandatory, allowProtocolSwitch, cancellationToken, ignoreCertificateIssues);
						CommMessageRecorder.Instance.OnHttpResponseReceived(response, winInetRequest);
						// merge new and stored cookies
						cookies.AddRange(response.Cookies);
						response.Cookies.Clear();
						response.Cookies.AddRange(cookies);
					}

				} while (redirected && ++redirectCount < _maxRedirectCount);


				return response;
			}
		}

		

		private static WinInetHttpResponse SendWinInetHttpRequest(string url, Connection connection = null,
			string requestMethod = HttpRequestMethods.GET, bool addSapClientAndNwbcContext = false, string requestData = null,
			int timeout = 0, bool mandatory = true,
			bool allowProtocolSwitch = false, bool addResponseCookiesToStore = true, bool syncCookiesBeforeSend = true, CancellationToken? cancellationToken = null, bool? ignoreCertificateIssues = null)
		{
			using (new Footprint<AmbitWebUtil>("Send Http Request Url with WinInet: " + url))
			{
				WinInetHttpResponse wininethttpResponse = null;

				// perform connection url enhancement
				RuntimeServices.Connections?.EnhanceUrl(addSapClientAndNwbcContext, connection, ref url);

				// check url length
				CheckUrlLength(ref url, ref requestData);

				// Create Uri
				Uri uri = url.CreateUriAndDotEscape();

				// prepare request data
				byte[] postBody = null;
				if (requestData.IsSet() && requestData.Length > 0)
				{
					if (requestMethod != HttpRequestMethods.PUT)
					{
						requestMethod = HttpRequestMethods.POST;
					}
					postBody = Encoding.UTF8.GetBytes(requestData);
				}

				// create winInetRequest with url and method
				List<CookieData> cookies = new List<CookieData>();
				// The loop repeats as long as every response is an HTML 200 carrying
				// "sap-ssolist", up to _maxRedirectCount passes in total. Unlike the async version,
				// it neither follows redirects nor checks whether the URI is null.
				bool resetCookies = true;
				int requestCounter = 0;
				while (resetCookies)
				{
					WinInetHttpRequest winInetRequest = CreateWinInetHttpRequest(uri, connection, requestMethod, postBody);

					CommMessageRecorder.Instance.OnHttpRequestStarting(winInetRequest);

					// call winInet request
					wininethttpResponse = winInetRequest.Send(timeout, syncCookiesBeforeSend,
						addResponseCookiesToStore, !mandatory, allowProtocolSwitch, cancellationToken, ignoreCertificateIssues);

					CommMessageRecorder.Instance.OnHttpResponseReceived(wininethttpResponse, winInetRequest);

					resetCookies = false;
					if (wininethttpResponse.StatusCode == HttpStatusCode.OK && ++requestCounter < _maxRedirectCount)
					{
						string contentType = wininethttpResponse.GetHeader("content-type");
						if (contentType != null && contentType.Contains("text/html"))
						{
                            foreach (var cookie in wininethttpResponse.Cookies)
							{
								if (cookie.Cookie != null && cookie.Cookie.Name == "sap-ssolist")
								{
									resetCookies = true;
									break;
								}
							}
						}
					}

					if (resetCookies)
					{
						Log<AmbitWebUtil>.Verbose($"Response for URL '{uri}' seems to be HTML intending to perform roundtrip for SSO handshake. Resending request.");
						// store INIT-Login response cookies
						cookies.AddRange(wininethttpResponse.Cookies);
						// Resend Request
						wininethttpResponse.Close();
					}
					else
					{
						// merge new and stored cookies
						cookies.AddRange(wininethttpResponse.Cookies);
						wininethttpResponse.Cookies.Clear();
						wininethttpResponse.Cookies.AddRange(cookies);
					}

                }


                return wininethttpResponse;
			}
		}

		private static WinInetHttpRequest CreateWinInetHttpRequest(Uri uri, Connection connection, string requestMethod, byte[] postBodyData)
		{
			using (new Footprint())
			{
				// Create Request
				WinInetHttpRequest winInetRequest = new WinInetHttpRequest(uri, requestMethod) { PostBody = postBodyData };
                winInetRequest.Headers.Add("User-Agent", "SAP NetWeaverBusinessClient");
                winInetRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
                winInetRequest.Headers.Add("Cache-Control", "no-cache");
                winInetRequest.Flags.Add(InetRequestFlags.INTERNET_FLAG_NO_CACHE_WRITE);
                winInetRequest.Flags.Add(InetRequestFlags.INTERNET_FLAG_PRAGMA_NOCACHE);

				if (connection != null)
				{
					RuntimeServices.Connections?.EnhanceRequestWithHeaderSettings(connection, ref winInetRequest);
				}
				
				return winInetRequest;
			}
		}

		/// <summary>
		/// Extracts domain from host. For example host myApp.com returns .com
		/// </summary>
		/// <param name="host">This URL host</param>
		/// <returns>extracted URL domain</returns>
		public static string GetDomain(string host)
		{
			// Cuts at the first dot: "app.example.com" gives ".example.com", not ".com". A host
			// with no dot, or one starting with a dot, gives "".
			int domainStart = host.IndexOf(".");
			if (domainStart > 0)
			{
				string domain = host.Substring(domainStart);
				return domain;
			}

			return "";
		}

		public class PingResult
		{
			public string Server;
			public string Url;
			public int ResponseTime;
			public bool Ok;
			public int Prio;

			public override string ToString()
			{
				return "Ping to Url '" + Url + "' " + (Ok ? "succeeded" : "failed") + " after " +
					ResponseTime + " ms.";
			}
		}

		/// <summary>
		/// Sends an HTTP GET request as asynchronous operation.
		/// </summary>
		/// <param name="client">A HttpClient to be used.</param>
		/// <param name="appServer">the A Server</param>
		/// <param name="url">the URL</param>
		/// <param name="prio">the Prio</param>
		/// <param name="ct">the Cancellation Token</param>
		/// <returns>result of the ping</returns>
		public static async Task<PingResult> Ping(System.Net.Http.HttpClient client, string appServer, string url, int prio,
			CancellationToken ct = default(CancellationToken))
		{
			var ticks = Environment.TickCount;
			try
			{
				var resp = await client.GetAsync(url, ct);
				ticks = Environment.TickCount - ticks;
				// A 401 counts as reachable, since the server answered; only network errors and
				// other failing codes mark the ping as failed.
				var result = new PingResult {Server = appServer, Url = url, ResponseTime = ticks, Ok = resp.IsSuccessStatusCode || resp.StatusCode.Equals(HttpStatusCode.Unauthorized), Prio = prio};
				resp.Dispose();
				return result;
			}
			catch (Exception ex)
			{
				Log.Verbose("Not possible to ping folowing Url: " + url, ex);
				ticks = Environment.TickCount - ticks;
				return new PingResult {Server = appServer, Url = url, ResponseTime = ticks, Ok = false, Prio = prio};
			}
		}

		/// <summary>
		/// Checks whether the given response was successful and the content type is XML.
		/// </summary>
		/// <param name="responseData">The HTTP response data to be checked</param>
		/// <returns>true if the response was successful and has XML content,false otherwise</returns>
		public static bool IsValidXml(ResponseData responseData)
		{
			return responseData != null && responseData.ContentType.IsSet() &&
			       responseData.ContentType.Contains("xml");
		}

		/// <summary>
		/// Checks whether the given content is valid XML.
		/// </summary>
		/// <param name="xmlAsString">XML content to be checked</param>
		/// <returns>true if XML is valid,false otherwise</returns>
		public static bool IsValidXml(string xmlAsString)
		{
			try
			{
				var xmlReader = new XmlTextReader(new StringReader(xmlAsString));
				xmlReader.Read();
				// Only content that starts with an XML declaration passes, because the first node
				// must be named "xml". A well-formed document without a declaration is rejected.
				if (!xmlReader.Name.StartsWith("xml"))
				{
					return false;
				}
			}
			catch (Exception e)
			{
				Log.Verbose("Error occurs: " + e.Message + " \n Not possible to validate xml string: \n" + xmlAsString);
				// Usually this exception will be thrown in case we want to verify whether content is xml or not, but it does not contain xml
				return false;
			}
			return true;
		}

		public static string StripUrl(string url)
		{
			string strippedUrl = "";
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

		public static IXmlDownloader XmlDownloader { get; set; }

		public interface IXmlDownloader
		{
			Task<string> DownloadXml(string url);
		}


		/// <summary>
		/// Defines http response data wrapper
		/// </summary>
		public class ResponseData : IDisposable
		{
			readonly HttpWebResponse _response;
			readonly WinInetHttpResponse _inetResponse; 
			readonly string _simulatorResponse;
			readonly bool _simulatorStatusCode;
			readonly bool _isSimulatorResponse;
			string _contentString;
			MemoryStream _contentStream;
			bool _disposed;
			bool _disposeContentStream = true;

			#region response decorator
			public ResponseData(HttpWebResponse response, MemoryStream responseData)
			{
				_response = response;
				_contentStream = responseData;
			}

			public ResponseData(WinInetHttpResponse response)
			{
				_inetResponse = response;
			} 
			#endregion

			#region simulator
			internal ResponseData(string url, string requestData)
			{
				if (TestContentSimulator.Instance.StoreAllHttpRequests)
				{		
					TestContentSimulator.Instance.HttpRequestUrls.Add(url);
				}
				_simulatorStatusCode = TestContentSimulator.Instance.SimulateRequest(out _simulatorResponse, url, requestData);
				_isSimulatorResponse = true;
			} 
			#endregion

			/// <summary>
			/// HTTP response status code.
			/// </summary>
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
						// A simulator failure or an empty simulator answer maps to BadRequest. The
						// WinInet path also returns BadRequest when the response is null, so
						// callers cannot tell a failed send from a real 400.
						return _simulatorStatusCode ? HttpStatusCode.OK : HttpStatusCode.BadRequest;
					}
					return HttpStatusCode.BadRequest;
				}
			}

			/// <summary>
			/// Indicates whether the request was a success. True when status code is &lt; 300
			/// </summary>
			public bool IsSuccessful
			{
				// Everything below 300 counts as success, including 1xx codes and the BadRequest
				// fallback excluded, so 204 is successful while any redirect is not.
				get { return Convert.ToInt32(StatusCode) < 300; }
			}

			/// <summary>
			/// Retrieves HTTP response content type.
			/// </summary>
			public string ContentType
			{
				get
				{
					// for simulation
					if(_simulatorResponse.IsSet())
					{
						return "xml";
					}
					if (_response != null)
					{
						return _response.ContentType.IsSet() ? _response.ContentType : "content/unknown";
					}
					else
					{
						string contType = _inetResponse?.GetHeader("Content-Type");
						return contType ?? "content/unknown";
					}
				}
			}

			/// <summary>
			/// Retrieves HTTP response content length.
			/// </summary>
			public long ContentLength
			{
				get
				{
					// for simulation
					if (_isSimulatorResponse)
					{
						return _simulatorResponse.Length;			
					}
					else
					{ 
						// The length is that of the decoded body; reading it on a WinInet response
						// triggers the full download and gzip decoding.
						return GetContentStream() == null ? 0 : GetContentStream().Length;
					}
				}
			}

			/// <summary>
			/// AbortReason if the request was aborted or <c>null</c>.
			/// Only for WinInet requests.
			/// </summary>
			public string AbortReason
			{
				get { return _inetResponse?.AbortReason; }
			}

			/// <summary>
			/// Retrieves HTTP response last modified header value.
			/// </summary>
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
						string lastModified = _inetResponse.GetHeader("Last-Modified");
						if (lastModified.IsSet())
						{
							// Parses with the invariant culture, as HTTP dates are English, not
							// strictly as an RFC 1123 date; a value that cannot be parsed throws a
							// FormatException.
							return Convert.ToDateTime(lastModified, System.Globalization.CultureInfo.InvariantCulture);
						}
					}
					return null;
				}
			}

			/// <summary>
			/// For WinInet only; otherwise <code>null</code>. Allows to access the received cookies.
            /// If there were requests needed before getting the respond (POST, or redirects), 
            /// the cookies of all those requests are stored inside a list in temporarily stored order (order of requests)
            /// except if the latest request change the already stored cookie (changes it's value), 
            /// in this case the change will be stored inside list as NEW cookie (the new value is NOT compared against previously
            /// stored value under same Name and Path values only)!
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

			/// <summary>
			/// Retrieves HTTP response as String, this operation will read whole response.
			/// </summary>
			public string ContentString
			{
				get
				{
					// for simulation
					if (_isSimulatorResponse)
					{
						return _simulatorResponse;
					}
					else if (_contentString == null)
					{
						MemoryStream responseStream = GetContentStream();
						if (responseStream != null)
						{
							Log.Verbose("Reading response from stream.");
							// read stream; the reader leaves the stream open for later GetContentStream calls
							StreamReader reader = new StreamReader(responseStream, Encoding.UTF8, true, 1024, true);
							try
							{
								// ReadToEnd runs only once; the string is cached.
								_contentString = reader.ReadToEnd();
							}
							catch (Exception ex)
							{
                                Log.Warn(ex, "WebUtil: ContentString");
                            }
							finally
							{
								reader.Close();
							}
						}
						else
							_contentString = "";
					}

					return _contentString;
				}
			}

			/// <summary>
			/// Retrieves the content stream. If WinInet is used the response is read and decompressed from gzip.
			/// </summary>
			/// <param name="takeOwnership">pass <c>true</c> to take control over the stream (it will then not be disposed).<c>false</c>. Default is <c>false</c>.</param>
			/// <returns>MemoryStream</returns>
			public MemoryStream GetContentStream(bool takeOwnership = false)
			{
				// Once a caller took ownership, a later call without the flag keeps it.
				_disposeContentStream = _disposeContentStream && !takeOwnership;

				/* read the stream from WinInet Response */
				if (_contentStream == null && StatusCode != HttpStatusCode.BadRequest && _inetResponse != null)
				{
					_contentStream = new MemoryStream();
					Stream contentStream;
					try
					{
						contentStream = _inetResponse.ContentStream;
						if ("gzip".Equals(_inetResponse.GetHeader("Content-Encoding")))
						{
							contentStream = new GZipStream(contentStream, CompressionMode.Decompress);
						}
						// Get the stream associated with the response.
						contentStream.CopyTo(_contentStream);
						contentStream.Close();
					}
					catch (Exception)
					{
						// ignore 
					}
				}

				/* read the stream from HttpWebResponse or if takeowner ship = true */
				if (_contentStream != null)
				{
					// Rewound on every call so each reader starts at the beginning.
					_contentStream.Position = 0;
				}

				return _contentStream;
			}

			/// <summary>
			/// The finaliser calls the same Dispose, so it may close managed responses from the
			/// finaliser thread.
			/// </summary>
			~ResponseData()
			{
				Dispose();
			}

			/// <summary>
			/// Dispose allocated content
			/// </summary>
			public void Dispose()
			{
				if (_disposed == false)
				{
					_contentString = null;
					if (_contentStream != null && _disposeContentStream)
					{
						_contentStream.Dispose();
					}
					if (_response != null)
					{
						_response.Close();
					}
					if (_inetResponse != null)
					{
						_inetResponse.Close();
					}
					_disposed = true;
				}
			}
		}
    }
}
