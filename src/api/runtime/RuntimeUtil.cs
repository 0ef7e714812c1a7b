using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using com.sap.nw.nwbc.browser;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util.trace.ambit;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>This class contains static framework methods.</summary>
    public class RuntimeUtil
    {
        /// <summary>SAPGUI installation required since version 7.30 patchlevel 0</summary>
        public const int MinSapguiVersion = 7300;

        /// <summary>SAPGUI installation required since version 7.30 patchlevel 0</summary>
        public const int MinSapguiPatchlevel = 0;

        /// <summary>
        /// Parameter prefix for launching transaction views through the launchpad with the Windows
        /// GUI.
        /// </summary>
        public static string EpFlpTransactionViewPrefix = "$Roundtrip=true&Technique=SSF&GuiType=WinGui";
        public static bool FlpPollingTimeoutRaised = false;

        private static List<Connection> _subConnections = new List<Connection>();

        internal static readonly Dictionary<string, string> ResolvedServers = new Dictionary<string, string>();
        

        /// <summary>Searches for the provided query parameter within the provided URL and returns the value
        /// of this parameter.</summary>
        /// <param name="url">The URL.</param>
        /// <param name="paramName">The name of the query parameter.</param>
        /// <returns>Value of the query parameter or <c>null</c>.</returns>
        public static string GetUrlParameterValue(string url, string paramName)
        {
            try
            {
                // Any parse failure is logged and turns into null, the same answer as an absent
                // parameter.
                Uri uri = ConvertUtils.CreateUriAndDotEscape(url);
                if (uri != null)
                {
                    NameValueCollection query = ConvertUtils.ParseQueryString(uri.Query, false);
                    return query.Get(paramName);
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Failed searching parameter in the URL in BrowserStuff.ContainsUrlParameter");
            }

            return null;
        }

        /// <summary>
        /// Retrieve the flp version (in major.minor.patch format) from a given flp url,
        /// look up the value of sap-shell parameter in the url.
        /// if exists, then we will parse this param to get the flp version.
        /// </summary>
        public static FlpVersion GetFlpVersionFromUrl(string url)
        {
            string flpVersionString = GetUrlParameterValue(url, "sap-shell");
            // Without a sap-shell parameter no version object is made and the caller gets null.
            if (flpVersionString.IsSet())
            {
                return GetFlpVersion(flpVersionString);
            }

            return null;
        }

        /// <summary>
        /// get FlpVersion by flp version string
        ///  the valid formated flp version string:
        /// 1.105.2.20210811143901-201907311041,  1.105.2.20210811143901-201907311041
        /// 1.56.33.20190131132532-201907311041,  1.103.2.20190131132532-201907311041
        /// valid flp version string
        /// </summary>
        public static FlpVersion GetFlpVersion(string flpVersionString)
        {
            if (flpVersionString.IsSet())
            {
                return new FlpVersion(flpVersionString);
            }

            return null;
        }
        
        /// <summary>
        /// adds a parameter p to a given URL
        /// </summary>
        /// <param name="url">the url</param>
        /// <param name="p">the parameter</param>
        public static void AddUrlParameter(ref string url, string p)
        {
            string extendedParam;
            // The separator depends on what is there: "?" when no query exists, nothing right
            // after a trailing "?", "&" otherwise.
            if (url.Contains("?") == false)
            {
                extendedParam = "?" + p;
            }
            else if (url.EndsWith("?"))
            {
                extendedParam = p;
            }
            else
            {
                extendedParam = "&" + p;
            }

            // The parameter goes in front of the first fragment so it stays in the query; "a#x"
            // plus "p=1" gives "a?p=1#x".
            if (url.Contains("#") == false)
            {
                url = url + extendedParam;
            }
            else
            {
                // Replace hits every "#", so a URL with more than one gets the parameter before
                // each.
                url = url.Replace("#", extendedParam + "#");
                //In case "#" is added at the end of the url , we should not have "?&" instead of "?".
                if (url.Contains("?&"))
                {
                    // "a?#x" would become "a?&p=1#x"; this turns it back into "a?p=1#x".
                    url = url.Replace("?&", "?");
                }
            }
        }

        /// <summary>
        /// If url contains queryParam value replaces it with newParamValue
        /// otherwise appends the parameter to the url
        /// 
        /// </summary>
        /// <param name="url">the url</param>
        /// <param name="paramName">the parameter</param>
        /// <param name="newParamValue">new value of the parameter</param>
        public static void AddOrReplaceUrlParameter(ref string url, string paramName, string newParamValue)
        {
            if (url.Contains("?") == false)
            {
                string extendedParam = "?" + paramName + "=" + newParamValue;
                if (url.Contains("#") == false)
                {
                    url = url + extendedParam;
                }
                else
                {
                    url = url.Replace("#", extendedParam + "#");
                }
            }
            else
            {
                try
                {
                    // System.Uri needs an absolute URL; a relative one throws, is logged, and
                    // leaves the URL unchanged.
                    System.Uri uri = new System.Uri(url);
                    NameValueCollection query = ConvertUtils.ParseQueryString(uri.Query, false);

                    string originalParamName = paramName;
                    // The lookup ignores case, and the key spelled as in the URL is used so the
                    // text replace below finds it.
                    string paramValue = GetQuery(query, paramName, ref originalParamName);

                    // An empty value counts as absent, so the parameter is appended again rather
                    // than replaced.
                    if (!string.IsNullOrEmpty(paramValue))
                    {
                        string previousParamAndValue = originalParamName + "=" + paramValue;
                        // Plain text replace of "name=value" also changes longer parameters ending
                        // in the same text and any repeated copy.
                        url = url.Replace(previousParamAndValue, originalParamName + "=" + newParamValue,
                                          StringComparison.OrdinalIgnoreCase);
                    }
                    else
                    {
                        if (url.Contains("#") == false)
                        {
                            url = url + "&";
                            url = url + paramName + "=" + newParamValue;
                        }
                        else
                        {
                            string p = "&";
                            p = p + paramName + "=" + newParamValue + "#";
                            url = url.Replace("#", p);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, "Failed replace parameter in the URL in BrowserStuff.AddOrReplaceUrlParameter");
                }
            }
        }


        private static string GetQuery(NameValueCollection query, string searchParamName, ref string originalParamName)
        {
            // NameValueCollection lookup ignores case, so this returns the value for any spelling
            // of the name.
            string paramValue = query.Get(searchParamName);

            foreach (var key in query.AllKeys)
            {
                // Picks the first key whose lower-case form and value both match, giving the exact
                // spelling used in the URL.
                if (!string.IsNullOrEmpty(key) &&
                    key.ToLowerInvariant() == searchParamName.ToLowerInvariant() && query[key] == paramValue)
                {
                    originalParamName = key;
                    break;
                }
            }

            return paramValue;
        }


        /// <summary>
        /// Only null, empty strings and DBNull count as empty; zero, false and other objects do
        /// not.
        /// </summary>
        internal static bool IsObjectNullOrEmpty(object obj)
        {
            if (obj == null) return true;
            else if (obj is string) return string.IsNullOrEmpty((string) obj);
            else if (obj is DBNull) return string.IsNullOrEmpty(obj.ToString());

            return false;
        }


        internal static string DecodedNwbcContextValueFromUrl(string url)
        {
            if (String.IsNullOrEmpty(url))
                return null;
            
            string startToken = "sap-nwbc-context=";

	          // Search is case sensitive and takes the first match, so "x-sap-nwbc-context=" would
	          // match too.
	          int startIndex = url.IndexOf(startToken);
            if (startIndex < 0)
                return null;
            startIndex += startToken.Length;
            
            int endIndex = url.IndexOf("&", startIndex);
            // The value runs to the next "&" or the end of the URL; a "#" fragment is not cut off.
            string encodedNwbcContext = endIndex >= 0 ? url.Substring(startIndex, endIndex- startIndex) : url.Substring(startIndex);
            
            return ConvertUtils.UrlDecode(encodedNwbcContext);
        }

        /// <summary>Returns <c>true</c> if the minimal SAPGUI version which is required is installed.</summary>
        /// <returns><c>true</c> if the minimal SAPGUI version which is required is installed.</returns>
        public static bool IsRequiredSapguiVersionInstalled
        {
            get
            {
                int version, patchLevel;

                RuntimeUtil.GetSapGuiVersion(out version, out patchLevel);
                // The patch level only matters on the minimum version itself; any newer version
                // passes whatever its patch level.
                if (version == RuntimeUtil.MinSapguiVersion)
                {
                    return patchLevel >= RuntimeUtil.MinSapguiPatchlevel;
                }
                else
                {
                    return version > RuntimeUtil.MinSapguiVersion;
                }
            }
        }

        /// <summary>Returns the version and patchlevel information for the SAPGUI installation.</summary>
        /// <param name="version">Base version.</param>
        /// <param name="patchlevel">Patchlevel.</param>
        public static void GetSapGuiVersion(out int version, out int patchlevel)
        {
            try
            {
                string sapSystemPath = SapGuiDir;
                // No installation reports version 0, which always fails the required version
                // check.
                if (sapSystemPath == null)
                {
                    Log.Debug("SAPGUI is not installed");
                    version = 0;
                    patchlevel = 0;
                    return;
                }

                String sapFrontDll = Path.Combine(sapSystemPath, "sapfront.dll");
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(sapFrontDll);

                // The file's major part is read as the whole version number, such as 7300 for
                // 7.30, and the build part as the patch level.
                version = versionInfo.FileMajorPart; //7300
                patchlevel = versionInfo.FileBuildPart; //80
            }
            catch (Exception exception)
            {
                Log.LogException(exception, "Failed to determine installed SAP GUI version");
                version = 0;
                patchlevel = 0;
            }
        }

        /// <summary>Returns the installation directory or SAPGUI as string.</summary>
        /// <returns>Installation directory or <c>null</c> if not installed.</returns>
        public static String SapGuiDir
        {
            get
            {
                Registry registry = new Registry(Microsoft.Win32.Registry.LocalMachine, true);
                // The native key is tried first and the 32-bit view under Wow6432Node only when
                // that gives nothing.
                string sapGuiDir = registry.GetString(@"SOFTWARE\SAP\SAP Shared", @"SAPsysdir");
                if (!sapGuiDir.IsSet())
                {
                    sapGuiDir = registry.GetString(@"SOFTWARE\Wow6432Node\SAP\SAP Shared", @"SAPsysdir");
                }
                return sapGuiDir;
            }
        }

        private static bool _showNoSncnoSsoMenu = false;

        /// <summary>
        /// Set ShowNoSncnoSsoMenu variable in registry.
        /// </summary>
        public static bool ShowNoSncnoSsoMenu
        {
            get
            {
                // Only a true value is cached; false is read again from the registry on each call.
                if (_showNoSncnoSsoMenu)
                {
                    return _showNoSncnoSsoMenu;
                }

                Registry registry = new Registry(Microsoft.Win32.Registry.LocalMachine, true);
                string noSncnoSsoMenu =
                    registry.GetString(@"SOFTWARE\Wow6432Node\SAP\SAPLogon\Options", @"ShowNoSNCNoSSOMenu");

                _showNoSncnoSsoMenu = noSncnoSsoMenu.IsSet() && noSncnoSsoMenu.Equals("1");
                return _showNoSncnoSsoMenu;
            }
            internal set
            {
                // Clears the cache so the next read takes the newly written registry value.
                _showNoSncnoSsoMenu = false;
                Registry registry = new Registry(Microsoft.Win32.Registry.LocalMachine, true);
                registry.SetString(@"SOFTWARE\Wow6432Node\SAP\SAPLogon\Options", @"ShowNoSNCNoSSOMenu", value ? "1" : "0");
            }
        }

        private static bool _hideSncnoSsoMenu = false;

        /// <summary>
        /// Show or hide SNCnoSSO in SAP GUI  Registry.
        /// </summary>
        public static bool HideSncnoSsoMenu
        {
            get
            {
                if (_hideSncnoSsoMenu)
                {
                    return _hideSncnoSsoMenu;
                }

                Registry registry = new Registry(Microsoft.Win32.Registry.LocalMachine, true);
                string hideSncSsoMenu = registry.GetString(@"SOFTWARE\Wow6432Node\SAP\SAPLogon\Options", @"HideSNCNoSSOMenu");

                // Unlike ShowNoSncnoSsoMenu, the result is never stored, so the cache field stays
                // false and every read goes to the registry.
                return hideSncSsoMenu.IsSet() && hideSncSsoMenu.Equals("1");
            }
            internal set
            {
                _hideSncnoSsoMenu = false;
                Registry registry = new Registry(Microsoft.Win32.Registry.LocalMachine, true);
                registry.SetString(@"SOFTWARE\Wow6432Node\SAP\SAPLogon\Options", @"HideSNCNoSSOMenu", value ? "1" : "0");
            }
        }

        /// <summary>
        /// For OSS counting purposes, always add SAP NWBC for Desktop
        /// </summary>
        public static List<Connection> SubConnections
        {
            get { return RuntimeUtil._subConnections; }
        }


        public static bool AreBothUrlsDifferent(string firstUrl, string secondUrl)
        {
            // Missing URLs count as not different.
            if (!firstUrl.IsSet() || !secondUrl.IsSet())
                return false;

            // An unparseable URL throws here, before the try block, so the caller sees the
            // exception.
            var fUri = new Uri(firstUrl);
            if (!fUri.IsWellFormedOriginalString())
                return false;
            // Only the first URL must be http or https; the second may use any scheme.
            if (!fUri.Scheme.Equals(Uri.UriSchemeHttp) && !fUri.Scheme.Equals(Uri.UriSchemeHttps))
                return false;
            // Comparison is on scheme, host and port only, so paths and queries never make URLs
            // different.
            var fUrl = fUri.Scheme + "://" + fUri.Host + ":" + fUri.Port;

            var sUri = new Uri(secondUrl);
            if (!sUri.IsWellFormedOriginalString())
                return false;
            var sUrl = sUri.Scheme + "://" + sUri.Host + ":" + sUri.Port;
            
            try
            {
                if (sUrl.Equals(fUrl))
                    return false;
            }
            catch (Exception ex)
            {
                Log.LogException(ex, "Exception while comparing two urls: " + firstUrl + "; " + secondUrl);
            }

            return true;
        }
      
        /// <summary>Tries to find a connection for the provided URL.</summary>
        /// <param name="url">URL to find connection for.</param>
        /// <param name="connections">Collection of connections which are checked against the provided URL.</param>
        /// <param name="ignoreAbsolutePath">If <c>true</c>, the first connection on the same host with a matching client is returned.</param>
        /// <returns>Connection or <c>null</c> if none could be resolved.</returns>
        public static Connection FindConnectionByUrl(string url, IEnumerable<Connection> connections, bool ignoreAbsolutePath = false)
        {
            using (Footprint footprint = new Footprint())
            {
                try
                {
                    Log<Ambits.Runtime>.Verbose("Try to find connection for the following URL: ", url);

                    // A relative or malformed URL throws, is logged below, and gives null.
                    Uri urlUri = new Uri(url);

                    // check if RES URL --> original URL cannot be determined
                    if ("res".Equals(urlUri.Scheme, StringComparison.InvariantCultureIgnoreCase) ||
                        "ls-ibn".Equals(urlUri.Scheme, StringComparison.InvariantCultureIgnoreCase))
                    {
                        footprint.SetResult("<null>");
                        return null;
                    }

                    string urlAuthority = urlUri.GetLeftPart(UriPartial.Authority).ToLowerInvariant();

                    //Resolve hostname to make sure we always have the same domain naming throughout the methods
                    string resolvedServer = RuntimeUtil.GetResolvedServer(urlUri);
                    string localClient = ParseClient(urlUri);

                    Log<Ambits.Runtime>.Verbose("Searching through all connections....");

                    // Search through all connections
                    foreach (Connection c in connections)
                    {
                        string cUrl = c.Url;

                        try
                        {
                            // connection must not have null url
                            if (cUrl == null)
                            {
                                Log<Ambits.Runtime>.Warn("Connection '" + c.Name + "' has no URL specified!");
                                continue;
                            }

                            Log<Ambits.Runtime>.Verbose("Name = " + c.Name + "; URL = " + cUrl);

                            // A connection matches by either the URL's authority or the
                            // DNS-resolved host with its port, so short and full host names both
                            // fit; another port or a longer host name does not.
                            Uri cUri = new Uri(cUrl);
                            bool sameHost = cUri.GetLeftPart(UriPartial.Authority).ToLowerInvariant() == urlAuthority ||
                                            (cUri.Scheme + "://" + cUri.Host + ":" + cUri.Port).ToLowerInvariant() == resolvedServer;
                            if (!sameHost)
                            {
                                Log<Ambits.Runtime>.Verbose("Host does not fit !!!");
                                continue;
                            }

                            // With ignoreAbsolutePath the first connection on the host whose
                            // client fits is returned, whatever its path.
                            if (ignoreAbsolutePath && TryToValidateClient(c, localClient))
                            {
                                return c;
                            }


                            string cAbsUrlPath = new Uri(cUrl).AbsolutePath;
                            string urlAbsPath = urlUri.AbsolutePath;

                            if (c.Type == ConnectionType.ABAP)
                            {
                                // For ABAP, the path up to "/~canvas" is the connection part; a
                                // match at index 0 is not treated as a canvas path.
                                int index = urlAbsPath.IndexOf("/~canvas");

                                if (index > 0)
                                {
                                    urlAbsPath = urlAbsPath.Substring(0, index);
                                    // In case it is only connection with the same URL. I.e. ABAP based BW, Portal case.
                                    if (cAbsUrlPath.ToLowerInvariant().StartsWith(urlAbsPath.ToLowerInvariant()) &&
                                        TryToValidateClient(c, localClient))
                                    {
                                        footprint.SetResult(c);
                                        return c;
                                    }
                                }
                                // In case of ABAP based connections and localClient is provided by sap-client URL parameter the connection info of matching connection is returned.
                                else if (cAbsUrlPath.ToLowerInvariant().StripTrailingSlashes() == urlAbsPath.ToLowerInvariant().StripTrailingSlashes() &&
                                         TryToValidateClient(c, localClient))
                                {
                                    return c;
                                }
                            }
                            else
                            {
                                // Other connection types need an exact path match, ignoring case
                                // only.
                                if (cAbsUrlPath.ToLowerInvariant().Equals(urlAbsPath.ToLowerInvariant()))
                                {
                                    footprint.SetResult(c);
                                    return c;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // One bad connection URL is logged and skipped so the search goes on
                            // with the rest.
                            Log<Ambits.Runtime>.LogException(ex, "Exception while matching connection '" + c.Name + "', url: " + cUrl);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log<Ambits.Runtime>.LogException(e, "Failed to find connection for url: " + url);
                }

                footprint.SetResult("<null>");
                return null;
            }
        }

        private static bool TryToValidateClient(Connection connection, string client)
        {
            if (connection == null)
            {
                return false;
            }

            // A client counts as matching when either side has none; only two set, different
            // clients reject.
            if (client.IsSet() && connection.Client.IsSet())
            {
                return connection.Client.Equals(client) ? true : false;
            }

            return true;
        }
        
        internal static string GetResolvedServer(Uri uri)
        {
            // The cache is a plain Dictionary without locking, so calls from several threads at
            // once can clash.
            if (ResolvedServers.ContainsKey(uri.Host))
                return ResolvedServers[uri.Host];

            string result = uri.GetLeftPart(UriPartial.Authority).ToLowerInvariant();
            try
            {
                TimeSpan timeout = TimeSpan.FromSeconds(2);
                Task<string> resolvedHostTask = ResolveServerAsync(uri.Host);
                // DNS waits at most two seconds; on timeout or error the unresolved authority is
                // cached and returned.
                if (!resolvedHostTask.Wait(timeout))
                {
                    //dns query timed out
                    throw new TimeoutException();
                }
                else if (resolvedHostTask.IsCompleted)
                {
                    string resolvedHost = resolvedHostTask.Result;
                    // The port is always written, while the unresolved form omits default ports,
                    // so the two forms can differ for one host.
                    result = uri.Scheme + "://" + resolvedHost + ":" + uri.Port;
                    result = result.ToLowerInvariant();
                }
            }
            catch (Exception ex)
            {
                Log<Ambits.Runtime>.Error("Failed to resolve hostname '" + uri.Host + "': " + ex.Message);
            }

            if (!ResolvedServers.ContainsKey(uri.Host))
            {
                ResolvedServers.Add(uri.Host, result);
            }

            return result;
        }

        /// <summary>
        /// Added delay in milliseconds before the DNS lookup, used to provoke the timeout path.
        /// </summary>
        internal static int TestDelay = 0; //ms

        private static Task<string> ResolveServerAsync(string hostName)
        {
            return Task.Run(() =>
            {
                if (TestDelay > 0)
                {
                    Thread.Sleep(TestDelay);
                }

                return System.Net.Dns.GetHostEntry(hostName).HostName;
            });
        }



        /// <summary>Extracts the client property from the given URL.</summary>
        /// <param name="uri">The URL.</param>
        /// <returns>Client or an empty string, if the information is not set.</returns>
        public static string ParseClient(Uri uri)
        {
            try
            {
                if (!uri.Query.IsSet())
                {
                    return "";
                }

                string systemParam = uri.Query.ToLowerInvariant();
                int indexOf = systemParam.IndexOf("sap-client=", StringComparison.Ordinal);
                if (indexOf >= 0)
                {
                    // Takes exactly three characters after "sap-client=", the length of a client
                    // number; a shorter rest throws and gives "".
                    return systemParam.Substring(indexOf + "sap-client=".Length, 3);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                Log<Ambits.Runtime>.LogException(e, "Parsing of sap-client failed for nwbc url: " + uri);
                return "";
            }
        }


        /// <summary>
        /// Resolve Portal SapGui Target using the sap:// shortcut approach. 
        /// </summary>
        /// <param name="targetNode">The node whose URL delivers the shortcut.</param>
        /// <param name="connection">The connection used for the request.</param>
        /// <param name="runtimeEvents">Receives the navigation.</param>
        /// <param name="doNavigate">If <c>true</c>, the navigation is started.</param>
        /// <returns>Whether the target is a SAP GUI target, and the navigation context.</returns>
        public static async Task<KeyValuePair<bool, NavigationContext>> ResolvePortalSapGuiTarget(Node targetNode,
            Connection connection, IRuntimeEvents runtimeEvents, bool doNavigate = true)
        {
            string targetUrl = targetNode.Url;

            bool isSapGuiTarget = false;
            NavigationContext context = null;
            string data = null;

            using (WebUtil.ResponseData responseData = await WebUtil.SendHttpRequestAsync(targetUrl, connection, "GET"))
            {
                data = responseData.ContentString;
                // Any successful non-empty response is taken as shortcut content.
                isSapGuiTarget = responseData.IsSuccessful && data.IsSet();
            }

            if (isSapGuiTarget)
            {
                string tempFilePath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The shortcut always goes to the same file, so each call overwrites the last one.
                string tempDir = Path.Combine(tempFilePath, "SAP\\NWBC\\Temp\\");
                tempFilePath = tempDir + "shortcut.sap";
                SystemUtil.SaveString(data, tempFilePath, tempDir);
                MutableNode dummyNode = CreateDummyNode(connection, targetNode);
                var session = runtimeEvents.GetSapGuiShortCutSession(tempFilePath);
                // The tab opens in a new window keyed by the node id and carries the GUI session
                // as its tag.
                context = new NavigationContext(dummyNode)
                {
                    NavigationMode = LsapiNavMode.NewTab,
                    WindowAttributes = { WindowId = new WindowId(dummyNode.Id) },
                    PutToHistory = true,
                    Enabled = false,
                    Tag = session,
                    StartUrl = targetUrl
                };
                if (doNavigate)
                {
                    runtimeEvents.OnNavigate(context);
                }
            }

            return new KeyValuePair<bool, NavigationContext>(isSapGuiTarget, context);
        }

        /// <summary>
        /// Dummy icons are created for SAP GUI nvigation targets.
        /// </summary>
        public static MutableNode CreateDummyNode(Connection connection, Node targetNode)
        {
            MutableNode dummyNode = new MutableNode(connection, targetNode.DisplayName, targetNode.Id, targetNode.Url, CanvasAppType.SapguiTransaction) {
                DetermineDisplayNameLater = true
            };
            return dummyNode;

        }


        /// <summary>
        /// method used get the URL of a connection.
        /// </summary>
        /// <param name="connection">the connection</param>
        /// <returns>the URL</returns>
        public static string GetConnectionUrl(Connection connection)
        {
            // A connection without a name yields null even when it has a URL.
            if (!connection.Name.IsSet())
            {
                return null;
            }

            return connection.Url;
        }


        /// <summary>
        /// Add parameters to the url. Possibly splits  parameters by # symbol and prepends it with & .    
        /// Also adds the intent sap-client and sap-language url parameters.     
        /// 
        /// </summary>
        public static void AddIntentIfNeeded(ref string url, ref string longUrl)
        {
            if (!url.IsSet() || !longUrl.IsSet())
                return;

            try
            {
                int startAt = longUrl.IndexOf("#");

                // Needs a "#" after the first character; none, or one at the start, leaves both
                // URLs unchanged.
                if (startAt <= 0)
                {
                    return;
                }

                string intent = longUrl.Substring(startAt);
                // The fragment is added with AddUrlParameter, so it follows "?" or "&" rather than
                // a plain "#".
                AddUrlParameter(ref url, intent);
                // From here longUrl lacks its fragment, and the caller sees this shortened value.
                longUrl = longUrl.Substring(0, startAt);

                int indexClient = longUrl.IndexOf("sap-client=");
                if (indexClient >= 0)
                {
                    // 14 characters hold "sap-client=" plus a three-character client, as in
                    // "sap-client=100"; a shorter rest throws and the remaining steps are skipped.
                    var sapClient = longUrl.Substring(indexClient, 14);
                    AddUrlParameter(ref url, sapClient);
                }

                int indexLanguage = longUrl.IndexOf("sap-language=");
                if (indexLanguage >= 0)
                {
                    // 15 characters keep "sap-language=" plus two letters, such as
                    // "sap-language=EN".
                    var sapLanguage = longUrl.Substring(indexLanguage, 15);
                    AddUrlParameter(ref url, sapLanguage);
                }

                int indexUiLanguage = longUrl.IndexOf("sap-ui-language=");
                // 18 characters keep "sap-ui-language=" plus two letters.
                if (indexUiLanguage >= 0)
                {
                    var sapUiLanguage = longUrl.Substring(indexUiLanguage, 18);
                    AddUrlParameter(ref url, sapUiLanguage);
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Eception occured while adding intent to url: " + url);
            }
        }

        /// <summary>
        /// get network parameters to use for creating portal Session.
        ///
        ///  param sap-nwbc-connection-type ,  param sap-nwbc-login-url
        /// </summary>
        /// <param name="connection">the connection object containing all the necessary information</param>
        /// <returns>the part of the URL</returns>
        public static string GetConnectionTypeAndUrl(Connection connection)
        {
            // Both parts start with "&", so the result is meant to follow an existing query; the
            // login URL is escaped, so its own query stays within the parameter.
            var result = (null == connection)? null :
                "&sap-nwbc-connection-type=" + connection.Type.ToBackendConnectionType() +
                "&sap-nwbc-login-url=" + Uri.EscapeDataString(connection.Url);

            return result;
        }
    }
}
