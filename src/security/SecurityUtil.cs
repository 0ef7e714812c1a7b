/*
 * Decides whether a browser navigation or a GUI URL may be opened, either by matching it against a
 * per-connection whitelist of wildcard URL patterns or, for the GUI case, by asking Windows for
 * the URL's IE security zone. IsUrlOkUsingNwbcWhitelist lets a few fixed URL kinds through, then
 * calls IsUrlOkInternal, which parses the candidate into a ParsedUrl and asks each FuzzyParsedUrl
 * entry returned by GetWhitelist whether it matches. GetWhitelist builds each connection's list
 * once from its Whitelist strings, substitutes an allow-all entry when none parse, adds an entry
 * for the application server host, and caches the list and an emptiness flag in two static
 * dictionaries until ClearWhiteList empties them. Helpers read whitelist lines from an ini-style
 * file and format structured entries into the pattern text that FuzzyParsedUrl parses.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.translation.api;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util.trace.ambit;
using com.sap.nw.nwbc.util.win32;
using System.IO;

namespace com.sap.nw.nwbc.model.security
{
    /// <summary>
    /// Set of static methods to provide security features.
    /// It manages white lists for NWBC connections and GUI connections.
    /// </summary>
    public static class SecurityUtil
    {
        /// <summary>
        /// Per-thread guard that is set while a connection's Whitelist property is read, so a
        /// GetWhitelist call reentered from that read on the same thread gets an allow-all list
        /// instead of recursing.
        /// </summary>
        [ThreadStatic]
        static private bool __stackOverFlowPrevention;

        private const string JAVASCRIPT_URL_PREFIX = "javascript:";

        /// <summary>
        /// When true, GetWhitelist only reports through its out parameter that a warning box would
        /// have been shown, instead of opening a native message box.
        /// </summary>
        public static bool UnitTestMode { get; set; } = false;

        private class Security : Ambit { } // Utilized in footprints/logs associated with this class.

        /// <summary>
        /// Parsed whitelists per connection, filled by GetWhitelist and emptied by ClearWhiteList.
        /// </summary>
        static private readonly Dictionary<Connection, List<FuzzyParsedUrl>> WHITE_LISTS = new Dictionary<Connection, List<FuzzyParsedUrl>>();

        /// <summary>
        /// Records for each cached connection whether none of its own entries were usable, that is,
        /// whether the allow-all entry was substituted; IsWhiteListEmpty reads it.
        /// </summary>
        static private readonly Dictionary<Connection, bool> _isWhiteListEmpty = new Dictionary<Connection, bool>();

        /// <summary>
        /// All four must appear in the lowercased javascript URL for IsJavascriptWndClosingUrl to
        /// accept it.
        /// </summary>
        static private readonly string[] JSCRIPT_DSM_WINDOW_CLOSING_INDICATORS = new string[] { "javascript", "document.close()", "settimeout", "window.close()" };

        /// <summary>
        /// A simple but effective security checker for URL contained in IE's BeforeNavigate event.
        /// </summary>
        /// <param name="url">URL to be checked</param>
        /// <param name="conn">Connection whose white lists should be used for checks</param>
        /// <returns><see cref="IsUrlOkResult.Ok"/> if navigation to URL is regarded to be safe, another result otherwise</returns>
        public static IsUrlOkResult IsUrlOkUsingNwbcWhitelist(string url, Connection conn) // (NAVIGATION)
        {
            // Stays Unknown unless the active-connection check below assigns it, so a synthetic
            // connection with no usable active connection yields Unknown rather than Risky.
            IsUrlOkResult urlResult = IsUrlOkResult.Unknown;

            using (Footprint<Security> footprint = new Footprint<Security>(null, "connectionName=", conn.Name, " url=", url))
            {
                // Empty and blank-page URLs are let through before the URL is lowercased.
                if (!url.IsSet() || url.ToLowerInvariant() == "about:blank")
                {
                    footprint.SetResult("OK, harmless url");
                    return IsUrlOkResult.Ok;
                }
                // Everything below, including the whitelist match, works on the lowercased URL;
                // whitelist entries are lowercased when built, so both sides compare in lower
                // case.
                url = url.ToLowerInvariant();

                if (url.StartsWith("res://nwbc.exe"))
                {
                    footprint.SetResult("OK, harmless url");
                    return IsUrlOkResult.Ok;
                }

                if (url.StartsWith("chrome"))
                {
                    footprint.SetResult("OK, harmless url");
                    return IsUrlOkResult.Ok;
                }

                // some activeX is generating much javascript with some window.close() and we have to take care of this
                if (IsJavascriptWndClosingUrl(url))
                {
                    footprint.SetResult("OK, harmless url");
                    return IsUrlOkResult.Ok;
                }
                // For a synthetic connection the URL is judged only by the whitelist of the active
                // non-synthetic connection; the synthetic connection's own whitelist is never
                // consulted.
                if (conn is SyntheticConnection) // (see Note 1808694)
                {
                    Connection activeConnection = RuntimeServices.Connections.ActiveConnection;
                    if (activeConnection != null && !(activeConnection is SyntheticConnection))
                    {
                        urlResult = IsUrlOkInternal(activeConnection, url);
                        if (urlResult == IsUrlOkResult.Ok)
                        {
                            footprint.SetResult("OK, harmless url (allowed by: " + activeConnection.Name + ")");
                            return IsUrlOkResult.Ok;
                        }
                    }

                    // Returns whatever non-Ok result the active connection's check gave (Risky,
                    // Unknown or a parse result), or Unknown when there was no such connection,
                    // despite the footprint text.
                    footprint.SetResult("RISKY (no active connection permits it)");
                    return urlResult;
                }

                urlResult = IsUrlOkInternal(conn, url);
                footprint.SetResult(urlResult);
                return urlResult;
            }
        }

        /// <summary>
        /// Returns Ok for the first whitelist entry whose Matches reports Matching, Risky when none
        /// does, the exception's own result when the URL cannot be parsed, and Unknown on any other
        /// failure during matching.
        /// </summary>
        private static IsUrlOkResult IsUrlOkInternal(Connection conn, string url)
        {
            using (Footprint<Security> footprint = new Footprint<Security>(null, "connectionName=", conn.Name, " url=", url))
            {
                // Builds and caches the list on first use for this connection; this call sits
                // outside the try, so its exceptions are not turned into Unknown below.
                List<FuzzyParsedUrl> whiteList = GetWhitelist(conn);
                try
                {
                    ParsedUrl candidate = new ParsedUrl(url);
                    foreach (FuzzyParsedUrl whitelistEntry in whiteList)
                    {
                        UrlComparison urlComparison = whitelistEntry.Matches(candidate);
                        if (urlComparison == UrlComparison.Matching)
                        {
                            footprint.SetResult("OK, covered by: " + whitelistEntry);
                            return IsUrlOkResult.Ok;
                        }
                    }
                }
                catch (UrlParseException ex)
                {
                    Log.Error("Failed to parse URL: ", ex.Message);
                    return ex.IsUrlOkResult;
                }
                catch (Exception e)
                {
                    Log.Error("Failed to check URL: ", e.Message);
                    return IsUrlOkResult.Unknown;
                }

                return IsUrlOkResult.Risky;
            }
        }

        /// <summary>
        /// <para>
        /// This method is responsible for providing an associated whitelist for the given <paramref name="conn"/>.
        /// If one was already built, it is returned from <see cref="WHITE_LISTS"/>.
        /// </para>
        /// <para>
        /// Otherwise the whitelist is built from the entries of the connection. If there are none, an allow-all
        /// entry is used. An entry for the used application server is always added. The result is stored in
        /// <see cref="WHITE_LISTS"/>.
        /// </para>
        /// 
        /// <seealso cref="GetWhitelist(Connection, out bool)"/>
        /// </summary>
        /// <param name="conn">connection to get the white list for.</param>
        /// <returns>a list with the parsed whitelist entries.</returns>
        internal static List<FuzzyParsedUrl> GetWhitelist(Connection conn)
        {
            // The discarded flag could only report invalid entries on the call that builds the
            // list.
            return GetWhitelist(conn, out var ignored);
        }

        /// <summary>
        /// <para>
        /// This methods works as its 'sister' <see cref="GetWhitelist(Connection)"/>, including the following differences:
        /// 1) in case of invalid entries in the whitelist of the <see cref="Connection"/> it displays a message box to warn the user; and 2) in unit test mode, instead of showing the box, it indicates via the `OUT` parameter that a warning box would have been shown.
        /// </para>
        ///
        /// <seealso cref="GetWhitelist(Connection)"/>
        /// </summary>
        internal static List<FuzzyParsedUrl> GetWhitelist(Connection conn, out bool warningBoxShown)
        {
            using (Footprint<Security> footprint = new Footprint<Security>(null, "connectionName=", conn.Name))
            {
                // Only the call that actually builds the list can set this to true; calls served
                // from the cache always report false.
                warningBoxShown = false;

                List<FuzzyParsedUrl> whiteList = new List<FuzzyParsedUrl>();

                // Each connection's list is built once; after ClearWhiteList it is rebuilt on the
                // next lookup.
                if (!WHITE_LISTS.ContainsKey(conn))
                {
                    //Prevent endless loop:
                    if (__stackOverFlowPrevention)
                    {
                        whiteList.Add(new FuzzyParsedUrl("*://*:*/*"));
                        return whiteList;
                    }

                    try
                    {
                        __stackOverFlowPrevention = true;

                        // A null whitelist is treated as empty; each entry is trimmed and
                        // lowercased before parsing, and blank entries are skipped.
                        foreach (string wlEntry in conn.Whitelist ?? new List<string>())
                        {
                            string line = wlEntry.Trim().ToLowerInvariant();
                            if (line.IsSet())
                            {
                                try
                                {
                                    whiteList.Add(new FuzzyParsedUrl(line));
                                    Log<Security>.Verbose("added whitelist entry: ", line);
                                }
                                catch (Exception e)
                                {
                                    if (UnitTestMode)
                                    {
                                        warningBoxShown = true;
                                    }
                                    else
                                    {
                                        Native.MessageBox(
                                            IntPtr.Zero,
                                            Translation.Get(NwbcTextID.SH_SECURITY_INVALID_WHITELIST, line),
                                            Translation.Get(NwbcTextID.SH_SECURITY_WARNING),
                                            0);
                                        Log<Security>.Error("Error while parsing whitelist: " , e.Message);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Reset in finally so an exception while enumerating the entries cannot
                        // leave this thread stuck returning allow-all lists.
                        __stackOverFlowPrevention = false;
                    }

                    if (whiteList.Count == 0)
                    {
                        // This is an add-on to preserve old behavior:
                        // If whitelist is not specified by IDM and there were not entries added via special setting,
                        // add the AllowAll whitelist entry
                        Log<Security>.Debug("Adding AllowAll whitelist entry (as no entries explicitly specified) for '" + conn.Name + "'");
                        _isWhiteListEmpty[conn] = true;
                        whiteList.Add(new FuzzyParsedUrl("*"));
                    }
                    else
                    {
                        _isWhiteListEmpty[conn] = false;
                    }

                    // This is an add-on to preserve old behavior:
                    // Automatically add a whitelist entry for the NWBC server (but then prevent recursion!)
                    string loginUrl = conn.Url;
                    try
                    {
                        Uri uri = new Uri(loginUrl);
                        string host = uri.Host;
                        string hostUrl = conn.Backend.GetSysParamValue(SystemInfoParamT.SIP_FULL_QUALIFIED_BASE_URL);
                        if (hostUrl.IsSet())
                        {
                            host = new Uri(hostUrl).Host;
                        }
                        string wlEntry = "*://" + host + ":*/*";
                        Log<Security>.Debug("Adding default whitelist entry for used application server '" + conn.Name + "': ", wlEntry);
                        whiteList.Add(new FuzzyParsedUrl(wlEntry));
                    }
                    catch (Exception e)
                    {
                        Log.Warn("Failed to parse loginUrl (from connection setup): ", loginUrl, " - ", e.Message);
                    }

                    footprint.SetResult(whiteList.Count + " whitelist entries added");
                    // Cached even when the server entry could not be added, so the list is not
                    // rebuilt on later calls.
                    WHITE_LISTS[conn] = whiteList;
                }

                return WHITE_LISTS[conn];
            }
        }

        /// <summary>
        /// Check if the whitelist (source) is empty or not. This is useful to check if its results should be
        /// considered to provide a decision over a given source.
        /// 
        /// <seealso cref="GetWhitelist(Connection)"/>
        /// </summary>
        /// <param name="connection">a connection to get the white list for.</param>
        /// <returns>whether no whitelist entries were specified.</returns>
        public static bool IsWhiteListEmpty(Connection connection)
        {
            // Called first so that the emptiness flag for this connection has been recorded before
            // it is read.
            GetWhitelist(connection);
            bool isEmpty;
            // A missing flag, as after a reentrant lookup that cached nothing, counts as empty.
            return !_isWhiteListEmpty.TryGetValue(connection, out isEmpty) || isEmpty;
        }

        /// <summary>
        /// Removes all <see cref="WHITE_LISTS"/> entries in Dictionary caused by the lack of a proper destroy life-cycle implementation
        /// </summary>
        public static void ClearWhiteList()
        {
            // Both dictionaries are cleared together, so the next GetWhitelist call rebuilds the
            // list and its emptiness flag.
            if (WHITE_LISTS.Count > 0)
            {
                WHITE_LISTS.Clear();
                _isWhiteListEmpty.Clear();
            }
        }

        /// <summary>
        /// 	Check if the given <i>url</i> can be accepted by the Internet Explorer (IE) <i>zone model</i>, i.e. whether
        /// 	it belongs to the local machine, intranet or trusted sites zone.
        /// </summary>
        /// <param name="url">
        /// 	The URL to be checked.
        /// </param>
        /// 
        /// <returns>
        /// 	true if the domain of <i>url</i> is regarded to be safe, false otherwise
        /// </returns>
        public static bool IsSapguiUrlOkUsingIeZoneModel(Connection conn, string url)
        {
            using (Footprint<Security> footprint = new Footprint<Security>(null, "connectionName=", conn.Name, " url=", url))
            {
                Zone zone = InternetSecurityManager.GetIeZone(url);
                // Relies on the Zone order: LocalMachine, Intranet and Trusted lie below Internet,
                // so Internet and Untrusted give false; conn is used only for tracing.
                bool result = zone < Zone.Internet;
                footprint.SetResult(result);
                return result;
            }
        }

        /// <summary>
        /// Reads the whitelist patterns for one id from an ini-style file made of bracketed blocks;
        /// a missing file or an unset id yields an empty list.
        /// </summary>
        public static List<string> GetWhitelistFromFile(string whiteListId)
        {
            List<string> result = new List<string>();

            if (string.IsNullOrEmpty(whiteListId))
            {
                Log.Warn("Given whiteListId is not set");
                return result;
            }

            string whiteListDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            whiteListDirectory = Path.Combine(whiteListDirectory, "SAP\\NWBC\\Whitelist");
            // ".ini" is appended to the folder path, so the file read is Whitelist.ini in that
            // folder's parent under the common application data directory.
            string whiteListFile = whiteListDirectory + ".ini";
            if (File.Exists(whiteListFile))
            {
                try
                {
                    Log.Verbose("Using whitelist file: ", whiteListFile);
                    string[] lines = File.ReadAllLines(whiteListFile);
                    // Lines are collected only while the most recent block header is "[*]" or "["
                    // + whiteListId + "]"; lines before any header are ignored.
                    bool usablePart = false;
                    foreach (string l in lines)
                    {
                        string line = l.Trim();
                        //collect all data based on given whiteListId - see Note 1690363
                        if (line.StartsWith("["))
                        {
                            if (line.EndsWith("]"))
                            {
                                //trim spaces around the header information - (take care: "[\t x \t ]" is another type of blank)
                                while (line.Length > 1 && line[1] == ' ') line = "[" + line.Substring(2);
                                while (line.Length > 1 && line[line.Length - 2] == ' ') line = line.Substring(0, line.Length - 2) + "]";
                                // After the spaces (not tabs) inside the brackets are removed, "[
                                // ABC ]" becomes "[ABC]" and matches id "ABC"; the comparison is
                                // case-sensitive.
                                if (line == "[*]" || line == "[" + whiteListId + "]")
                                {
                                    Log.Verbose("Relevant block header found: ", line);
                                    usablePart = true;
                                }
                                else
                                {
                                    Log.Verbose("Non-relevant block header found: ", line);
                                    usablePart = false;
                                }
                            }
                            else
                            {
                                // A line that starts with "[" but does not end with "]" closes the
                                // current block, so following patterns are dropped until the next
                                // valid header.
                                Log.Warn("Ignoring invalid block header: ", line);
                                usablePart = false;
                            }
                        }
                        else if (line.StartsWith(";"))
                            Log.Verbose("Comment found: ", line);
                        else if (line.Length == 0)
                            Log.Verbose("Ignoring empty line");
                        else if (usablePart)
                        {
                            Log.Verbose("Relevant pattern found: ", line);
                            // Patterns are returned trimmed but otherwise unchanged, in file
                            // order, with duplicates kept.
                            result.Add(line);
                        }
                        else
                            Log.Verbose("Ignoring non-relevant pattern: ", line);
                    }
                }
                catch (Exception e)
                {
                    // A read failure is logged and the lines gathered up to that point are still
                    // returned.
                    Log.Warn(e, "NwbcConnection: GetWhitelistFromFile");
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a whitelist pattern (as understood by <see cref="FuzzyParsedUrl"/>) from the parts of the given entry.
        /// </summary>
        /// <param name="whiteListEntry">entry with protocol, host, port and path.</param>
        /// <returns>the whitelist pattern.</returns>
        public static string FormatWhiteListPattern(WhiteList whiteListEntry)
        {
            using (Footprint<com.sap.nw.nwbc.util.trace.ambit.Verbose> footprint = new Footprint<com.sap.nw.nwbc.util.trace.ambit.Verbose>(null, "protocol=", whiteListEntry.Protocol, " host=", whiteListEntry.Host, " port=", whiteListEntry.Port, " path=", whiteListEntry.Url))
            {
                // The protocol is cut at its first colon and lowercased, so "HTTPS:" and "https"
                // both give "https"; an unset protocol becomes the "*" wildcard.
                string protocol = whiteListEntry.Protocol;
                if (!protocol.IsSet())
                {
                    protocol = "*";
                }
                else
                {
                    int colonPosition = protocol.IndexOf(":");
                    if (colonPosition >= 0)
                    {
                        protocol = protocol.Substring(0, colonPosition);
                    }
                }
                protocol = protocol.ToLowerInvariant();

                string host = whiteListEntry.Host ?? "";
                host = host.ToLowerInvariant();
                // A trailing colon on the host is dropped, e.g. "srv01:" becomes "srv01".
                if (host.EndsWith(":"))
                {
                    host = host.Substring(0, host.Length - 1);
                }

                string port = whiteListEntry.Port;
                if (!port.IsSet())
                {
                    port = "*";
                }
                else if (port != "*")
                {
                    ushort portNumber;
                    if (ushort.TryParse(port, out portNumber))
                    {
                        port = (portNumber == 0) ? "*" : portNumber.ToString();
                    }
                    else
                    {
                        Log.Error("Ignoring whitelist entry (invalid port specified): ", whiteListEntry);
                        port = "-1";
                    }
                }

                string path = whiteListEntry.Url;
                // An unset path or "/" becomes the wildcard "*", so the entry covers every path.
                if (!path.IsSet() || path == "/")
                {
                    path = "*";
                }
                path = path.ToLowerInvariant();

                bool isHostProtocol = ParsedUrl.IsHostProtocol(protocol);
                if (isHostProtocol)
                {
                    // For host protocols the path is appended after an explicit "/", so its
                    // leading slashes are removed first.
                    path = StripLeadingSlashes(path);
                }

                string pattern;
                if (isHostProtocol)
                {
                    pattern = protocol + "://" + host + ":" + port + "/" + path;
                }
                else if (protocol == "mailto")
                {
                    pattern = host.IsSet() ? protocol + ":" + path + "@" + host : protocol + ":" + path;
                }
                else if (protocol == "file")
                {
                    // File patterns are passed through Uri canonicalization with their wildcards
                    // kept.
                    pattern = CanonicalizeFileUrl(protocol + ":///" + path);
                }
                else if (protocol == "*")
                {
                    // A wildcard protocol with a host gives a host-style pattern; without a host,
                    // e.g. path "*", it gives "*:*".
                    if (host.IsSet())
                    {
                        path = StripLeadingSlashes(path);
                        pattern = protocol + "://" + host + ":" + port + "/" + path;
                    }
                    else
                    {
                        pattern = protocol + ":" + path;
                    }
                }
                else
                {
                    pattern = protocol + ":" + path;
                }

                footprint.SetResult(pattern);
                return pattern;
            }
        }

        private static string StripLeadingSlashes(string path)
        {
            // Removes every leading slash, e.g. "//a/b" becomes "a/b".
            while (path.StartsWith("/"))
            {
                path = path.Substring(1);
            }
            return path;
        }

        /// <summary>
        /// Canonicalizes a file URL while keeping its wildcards.
        /// </summary>
        /// <param name="uri">file URL, may contain wildcards.</param>
        /// <returns>the canonical URL in lower case, or an "&lt;invalid:...&gt;" marker.</returns>
        public static string CanonicalizeFileUrl(string uri)
        {
            // placeholder for wildcards that does not occur in the URL
            string wildcardPlaceholder = "z";
            while (uri.Contains(wildcardPlaceholder))
            {
                wildcardPlaceholder += "z";
            }

            try
            {
                uri = uri.Replace("*", wildcardPlaceholder);
                // The wildcards are hidden while Uri canonicalizes the URL and restored
                // afterwards.
                uri = new Uri(uri).AbsoluteUri;
                uri = uri.Replace(wildcardPlaceholder, "*");
            }
            catch (Exception e)
            {
                // Text that Uri cannot parse yields an "<invalid:...>" marker instead of an
                // exception.
                uri = "<invalid:" + e.Message + ">";
            }
            return uri.ToLowerInvariant();
        }

        /// <summary>
        /// Checks whether the given URL is a javascript URL that closes the window.
        /// </summary>
        public static bool IsJavascriptWndClosingUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            url = url.ToLowerInvariant();
            // The URL must start with "javascript:" and contain every indicator, ignoring case;
            // e.g. "javascript:document.close();setTimeout('window.close()',10)" qualifies, while
            // one without document.close() does not.
            if (!url.StartsWith(JAVASCRIPT_URL_PREFIX))
            {
                return false;
            }
            foreach (string indicator in JSCRIPT_DSM_WINDOW_CLOSING_INDICATORS)
            {
                if (!url.Contains(indicator))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get the IE zone (<see cref="Zone"/>) of the given <i>url</i>, making use of the Windows API.
        /// </summary>
        /// <param name="url">URL to be checked.</param>
        /// <returns>the <i>zone</i> of the given <i>url</i>, e.g., intranet (LAN) or internet (WAN).</returns>
        public static Zone GetZone(string url)
        {
            return InternetSecurityManager.GetIeZone(url);
        }

        /// <summary>
        /// this class encapsulates the internet zone management on NWBC.
        /// </summary>
        public class InternetSecurityManager
        {
            private static IInternetSecurityManager __internetSecurityManager;

            /// <summary>
            /// COM security manager created from its class id on first use and reused by every
            /// later zone lookup.
            /// </summary>
            private static IInternetSecurityManager Instance
            {
                get
                {
                    if (__internetSecurityManager is null)
                    {
                        var objectType = Type.GetTypeFromCLSID(Guids.CLSID_InternetSecurityManager);
                        object newInstance = Activator.CreateInstance(objectType);
                        __internetSecurityManager = (IInternetSecurityManager) newInstance;
                    }

                    return __internetSecurityManager;
                }
            }
            
            /// <summary>
            /// Get the IE zone of the given <i>url</i>.
            /// </summary>
            /// <param name="url">http, https or file URL.</param>
            /// <returns>the zone of the given <i>url</i>.</returns>
            public static Zone GetIeZone(string url)
            {
                using (Footprint<Security> footprint = new Footprint<Security>(null, "url=", url))
                {
                    // Flags 0 ask for the default mapping; the zone number returned is cast
                    // straight to Zone.
                    Instance.MapUrlToZone(url, out var zoneUintFormat, 0);

                    Zone zone = (Zone) zoneUintFormat;
                    footprint.SetResult(zone);
                    return zone;
                }
            }
        }
        /// <summary>
        /// IsUrlOkInternal treats only Matching as a pass; each other value names the check that
        /// failed first in FuzzyParsedUrl.Matches.
        /// </summary>
        internal enum UrlComparison
        {
            Matching,
            ProtocolMismatch,
            FuzzyHostMismatch,
            HostMismatch,
            FuzzyPortMismatch,
            PathMismatch,
            FuzzyPathMismatch
        }

        /// <summary>
        /// IE Zone's enumerator
        /// </summary>
        public enum Zone : uint
        {
            /// <summary>
            /// Values are ordered from most to least trusted, which the less-than test in
            /// IsSapguiUrlOkUsingIeZoneModel relies on.
            /// </summary>
            LocalMachine = 0, // "My Computer" Zone
            Intranet, // Intranet Zone
            Trusted, // Trusted sites Zone
            Internet, // Internet Zone
            Untrusted // Restricted sites Zone
        }

        /// <summary>
        /// Splits a URL into protocol, host, port and path strings for whitelist comparison; Uri
        /// parses it where it can, and a manual parser handles wildcard patterns Uri rejects.
        /// </summary>
        internal class ParsedUrl
        {
            internal readonly string Protocol;
            internal readonly string Host;
            internal readonly string Port;
            internal readonly string AbsolutePath;

            public ParsedUrl(string url)
            {
                if (url == null)
                {
                    // The exception carries UrlEmpty, which IsUrlOkInternal returns as its result.
                    throw new UrlParseException(IsUrlOkResult.UrlEmpty, "url");
                }
                if (url.Trim() == "*")
                {
                    // A bare "*" is expanded to a fully wildcarded URL, so host, port and path all
                    // come out as wildcards.
                    url = "*://*:*/*";
                }
                try
                {
                    try
                    {
                        Uri uri = new Uri(url);
                        Protocol = uri.Scheme;
                        Host = uri.Host;
                        // Uri reports a negative port for schemes without one, and that becomes
                        // the empty string.
                        Port = (uri.Port < 0) ? "" : uri.Port.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        if (Protocol == "mailto")
                        {
                            AbsolutePath = uri.UserInfo;
                        }
                        else
                        {
                            AbsolutePath = uri.AbsolutePath;
                        }
                        return;
                    }
                    catch (Exception e)
                    {
                        DebugUtil.IgnoreException(e, "Could not parse url: " + url);
                    }

                    // Fallback for text that Uri rejects, such as a pattern with a "*" scheme.
                    int p = url.IndexOf("://", StringComparison.InvariantCulture);
                    if (p <= 0)
                    {
                        // Without "://", a "protocol:rest" form is accepted with wildcard host and
                        // port; a missing or empty protocol throws.
                        int i = url.IndexOf(":", StringComparison.InvariantCulture);
                        if (i <= 0)
                        {
                            throw new UrlParseException(IsUrlOkResult.UrlInvalid, "Invalid URL. Protocol missing: " + url);
                        }
                        Protocol = url.Substring(0, i).ToLowerInvariant();
                        // Protocols that need "://" (http, https, ftp, file) are rejected in this
                        // short form.
                        if (IsColonSlashSlashProtocol(Protocol))
                        {
                            throw new UrlParseException(IsUrlOkResult.UrlInvalid, "Invalid URL. Invalid protocol end marker: " + url);
                        }
                        Host = "*";
                        Port = "*";
                        AbsolutePath = url.Substring(i + 1).ToLowerInvariant();
                        return;
                    }
                    string prot = url.Substring(0, p).ToLowerInvariant();
                    Protocol = prot;
                    string remaining = url.Substring(p + "://".Length);
                    if (IsHostProtocol(prot) || prot == "*")
                    {
                        int pathStart = remaining.IndexOf('/');
                        string domain;
                        string path;
                        // No slash, or a slash right after "://", leaves the whole remainder as
                        // the domain and "/" as the path.
                        if (pathStart <= 0)
                        {
                            domain = remaining;
                            path = "/";
                        }
                        else
                        {
                            domain = remaining.Substring(0, pathStart);
                            path = remaining.Substring(pathStart);
                        }
                        int portSeparator = domain.IndexOf(':');
                        string host;
                        string port;
                        if (portSeparator >= 0)
                        {
                            host = domain.Substring(0, portSeparator);
                            port = domain.Substring(portSeparator + 1);
                            if (port.Length == 0)
                            {
                                throw new UrlParseException(IsUrlOkResult.UrlInvalid, "Invalid URL. Port separator without port: " + url);
                            }
                        }
                        else
                        {
                            host = domain;
                            // Default ports when none is written: "80" for http, "443" for https,
                            // "*" for the wildcard protocol and empty for ftp.
                            switch (prot)
                            {
                            case "http":
                                port = "80";
                                break;
                            case "https":
                                port = "443";
                                break;
                            case "*":
                                port = "*";
                                break;
                            default:
                                port = "";
                                break;
                            }
                        }
                        int queryStart = path.IndexOf('?');
                        if (queryStart >= 0)
                        {
                            path = path.Substring(0, queryStart);
                        }
                        if (path.EndsWith("/"))
                        {
                            path = path.Substring(0, path.Length - 1);
                        }
                        if (path == "")
                        {
                            path = "/";
                        }
                        Host = host;
                        Port = port;
                        AbsolutePath = path;
                    }
                    else
                    {
                        // Other protocols written with "://" keep everything after it as the path,
                        // with wildcard host and port.
                        Host = "*";
                        Port = "*";
                        AbsolutePath = remaining;
                    }
                }
                finally
                {
                    if (AbsolutePath != null)
                    {
                        // Backslashes become forward slashes in every path, so Windows-style and
                        // URL-style paths compare equal; the null check covers parses that threw
                        // before a path was set.
                        AbsolutePath = AbsolutePath.Replace("\\", "/");
                    }
                }
            }

            internal static bool IsColonSlashSlashProtocol(string p)
            {
                return (p == "http" || p == "https" || p == "ftp" || p == "file");
            }

            internal static bool IsHostProtocol(string p)
            {
                return (p == "http" || p == "https" || p == "ftp");
            }

            public override string ToString()
            {
                if (IsColonSlashSlashProtocol(Protocol) || Protocol == "*")
                {
                    return Protocol + "://" + Host + (Port.IsSet() ? ":" + Port : "") + AbsolutePath;
                }
                if (Protocol == "mailto")
                {
                    return Protocol + ":" + AbsolutePath + (Host.IsSet() ? "@" + Host : "");
                }
                return Protocol + ":" + AbsolutePath;
            }
        }

        /// <summary>
        /// Whitelist entry whose host may start with "*", whose port may be exactly "*" and whose
        /// path may end in "*"; the constructor throws ArgumentException for any other wildcard
        /// position, which GetWhitelist reports as an invalid entry.
        /// </summary>
        internal class FuzzyParsedUrl : ParsedUrl
        {
            private readonly bool _isFuzzyHost = false;
            private readonly bool _isFuzzyPort = false;
            private readonly bool _isFuzzyPath = false;

            public FuzzyParsedUrl(string url) : base(url)
            {
                // LastIndexOf finds any later "*", so "*.a*.corp" is rejected even though it
                // starts with a wildcard.
                int wildCardPosition = Host.LastIndexOf("*", StringComparison.InvariantCulture);
                if (wildCardPosition >= 0)
                {
                    if (wildCardPosition != 0)
                    {
                        throw new ArgumentException("Invalid whitelist entry. Host wildcard not at beginning: " + url);
                    }
                    this._isFuzzyHost = true;
                }

                int portWildCardPosition = Port.IndexOf("*", StringComparison.InvariantCulture);
                if (portWildCardPosition >= 0)
                {
                    if (Port.Length > 1)
                    {
                        throw new ArgumentException("Invalid whitelist entry. If port contains wildcard, it must be exclusive: " + url);
                    }
                    this._isFuzzyPort = true;
                }

                string path = AbsolutePath;
                if (path == "/")
                {
                    path = "/*";
                }
                int pathWildCardPosition = path.IndexOf("*", StringComparison.InvariantCulture);
                if (pathWildCardPosition >= 0)
                {
                    if (pathWildCardPosition != path.Length - 1)
                    {
                        throw new ArgumentException("Invalid whitelist entry. Path wildcard not at end: " + url);
                    }
                    this._isFuzzyPath = true;
                }
            }

            public UrlComparison Matches(ParsedUrl parsedUrl)
            {
                string candidatePort = parsedUrl.Port;

                if (Protocol != "*" && Protocol != parsedUrl.Protocol)
                {
                    if (Protocol == "http" && parsedUrl.Protocol == "https")
                    {
                        candidatePort = Port;
                    }
                    else
                    {
                        return UrlComparison.ProtocolMismatch;
                    }
                }
                string candidatePath = parsedUrl.AbsolutePath;
                bool isMailTo = Protocol == "mailto";
                // Host and port are compared only for http, https, ftp, wildcard and mailto
                // entries; entries of other protocols, such as file, are matched on the path
                // alone.
                if (IsHostProtocol(Protocol) || Protocol == "*" || isMailTo)
                {
                    if (_isFuzzyHost)
                    {
                        string domain = Host;
                        bool hostMatches;
                        // "*.corp.local" matches "corp.local" and any subdomain but not
                        // "xcorp.local"; "*corp.local" matches any host ending in "corp.local",
                        // and a bare "*" matches every host.
                        if (domain.StartsWith("*."))
                        {
                            domain = domain.Substring(2);
                            hostMatches = parsedUrl.Host == domain || parsedUrl.Host.EndsWith("." + domain);
                        }
                        else
                        {
                            domain = domain.Substring(1);
                            hostMatches = parsedUrl.Host.EndsWith(domain);
                        }
                        if (!hostMatches)
                        {
                            return UrlComparison.FuzzyHostMismatch;
                        }
                    }
                    else if (Host != parsedUrl.Host)
                    {
                        return UrlComparison.HostMismatch;
                    }
                    // The port is not compared for mailto entries or wildcard ports; otherwise the
                    // strings must be equal, so "80" against "8080" fails.
                    if (!_isFuzzyPort && !isMailTo && Port != candidatePort)
                    {
                        return UrlComparison.FuzzyPortMismatch;
                    }
                }

                string whitelistedPath = AbsolutePath;
                if (_isFuzzyPath)
                {
                    // wildcard path
                    string wlFuzzyPath = whitelistedPath.Substring(0, whitelistedPath.Length - 1);
                    bool wlPathEndsWithSlash = wlFuzzyPath.EndsWith("/");
                    bool candidatePathHasPrefixLength = candidatePath.Length == whitelistedPath.Length - 1;
                    if (wlPathEndsWithSlash && candidatePathHasPrefixLength && !wlFuzzyPath.StartsWith(candidatePath))
                    {
                        return UrlComparison.FuzzyPathMismatch;
                    }
                    else if (wlFuzzyPath != "/" && !candidatePath.StartsWith(wlFuzzyPath))
                    {
                        return UrlComparison.FuzzyPathMismatch;
                    }
                }
                else
                {
                    // exact path - see use case for JCo in SWITMDOMMODE-1475
                    if (whitelistedPath != candidatePath)
                    {
                        return UrlComparison.PathMismatch;
                    }
                }

                return UrlComparison.Matching;
            }
        }
    }

    [Serializable]
    class UrlParseException : Exception
    {
        /// <summary>
        /// Result that IsUrlOkInternal returns when the candidate cannot be parsed, e.g. UrlEmpty
        /// or UrlInvalid.
        /// </summary>
        internal IsUrlOkResult IsUrlOkResult;
        internal string ErrorMessage;

        public UrlParseException(IsUrlOkResult isUrlOkResult, string errorMessage) : base(errorMessage)
        {
            this.IsUrlOkResult = isUrlOkResult;
            this.ErrorMessage = errorMessage;
        }
    }
}
