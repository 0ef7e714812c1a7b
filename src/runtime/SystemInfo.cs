/*
 * Turns the backend's system-info XML into three settings objects and a list of white-list
 * entries, then answers single-value lookups by enum key. Parse walks the XML once with a
 * forward-only reader. It collects leaf element names and their text into one shared dictionary,
 * clears that dictionary when a CONFIGURATION, USER_INFO or GENERAL_BUFFER_INFO section opens, and
 * hands it to that section's Initialize when the section closes. A WHITE_LIST section is instead
 * given to WhiteList.Parse on the same reader. GetValue maps each SystemInfoParamT to a field of
 * Configuration or UserInfo, or to URLPrefix, which callers set separately.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;
using System.Text.Json;

namespace com.sap.nw.nwbc.model.runtime
{
    public class SystemInfo
    {
        /// <summary>
        /// Element names that mark sections of the reply. Parse compares them with string Equals,
        /// which is ordinal and case-sensitive, so a section name in other case is treated as an
        /// ordinary leaf element.
        /// </summary>
        private static readonly String kABAPXML_CONFIGURATION = "CONFIGURATION";
        private static readonly String kABAPXML_USERINFO = "USER_INFO";
        private static readonly String kABAPXML_WHITELIST = "WHITE_LIST";
        private static readonly String kABAPXML_GENERAL_BUFFER_INFO = "GENERAL_BUFFER_INFO";

        // metadata
        private Configuration _configuration;
        /// <summary>
        /// These three start as the objects built by the constructor. Parse replaces one only when
        /// it meets the closing tag of the matching section, so a reply that lacks a section keeps
        /// the constructor's version.
        /// </summary>
        private UserInfo _userInfo;
        /// <summary>
        /// Unlike the other sections, this list gets no default: it stays null unless the XML
        /// contains a WHITE_LIST element.
        /// </summary>
        private List<WhiteList> _whiteList;
        private ServerCachingInfo _serverCachingInfo;

        public SystemInfo()
        {
            // One empty dictionary is shared by all three Initialize calls, so each section starts
            // from what its Initialize builds with no parameters. Configuration also gets no
            // connection here.
            Dictionary<String, String> dummy = new Dictionary<String, String>(0);
            _userInfo = UserInfo.Initialize(dummy); // create an empty user
            _configuration = Configuration.Initialize(dummy, null); // create an empty Configuration
            _serverCachingInfo = ServerCachingInfo.Initialize(dummy); // create an empty ServerCache
        }

        public UserInfo UserInfo
        {
            get
            {
                return _userInfo;
            }
        }

        public Configuration Configuration
        {
            get
            {
                return _configuration;
            }
        }

        public ServerCachingInfo ServerCachingInfo
        {
            get
            {
                return _serverCachingInfo;
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by a caller are visible
        /// through later calls. The value is null when the reply had no WHITE_LIST element.
        /// </summary>
        public List<WhiteList> WhiteListEntries
        {
            get
            {
                return _whiteList;
            }
        }

        /// <summary>
        /// Parse never fills this. It is read back only by GetValue for SIP_URL_PREFIX.
        /// </summary>
        public String URLPrefix
        {
            get;
            set;
        }

        public override String ToString()
        {
            return ToString(null).ToString();
        }

        /// <summary>
        /// Appends to the caller's builder, or to a new one with capacity 1024 when null is passed.
        /// The sections are written in the order Configuration, UserInfo, ServerCachingInfo, and
        /// the resulting builder is returned. The white list is not printed.
        /// </summary>
        public StringBuilder ToString(StringBuilder output)
        {
            if (output == null)
            {
                output = new StringBuilder(1024);
            }

            output.AppendLine("SystemInfo {");
            output = this.Configuration.ToString(output);
            output.AppendLine();
            output = this.UserInfo.ToString(output);
            output.AppendLine();
            output = this.ServerCachingInfo.ToString(output);
            output.Append("}");
            return output;
        }

        /// <summary>
        /// Returns null when the XML is malformed, after logging the whole input. Otherwise it
        /// returns a SystemInfo in which each section missing from the XML keeps its constructor
        /// default. The connection is passed only to Configuration.Initialize.
        /// </summary>
        public static SystemInfo Parse(string xml, Connection connection = null)
        {
            var inParams = new Dictionary<string, string>();
            string key = null;
            SystemInfo result = new SystemInfo();

            try
            {
                // At verbose tracing the input is loaded again into an XmlDocument and written
                // back to a string for the log. A malformed document already throws XmlException
                // here, before the reader loop, and ends in the same catch below.
                if (LogInfrastructure.TraceLevel == TraceLevel.Verbose)
                {
                    XmlDocument document = new XmlDocument();
                    StringWriter stringWriter = new StringWriter();

                    document.LoadXml(xml);
                    document.Save(stringWriter);

                    String docString = stringWriter.ToString();
                    Log.Verbose(docString);

                    stringWriter.Flush();
                    stringWriter.Close();
                }

                using (XmlTextReader xTR = new XmlTextReader(new StringReader(xml)))
                {
                    // With Ignore, the reader skips a DOCTYPE declaration instead of processing
                    // it, and the rest is read as plain elements and text.
                    xTR.DtdProcessing = DtdProcessing.Ignore;
                    while (xTR.Read())
                    {
                        switch (xTR.NodeType)
                        {
                            case XmlNodeType.Element:
                                // key always holds the name of the latest start element, and a
                                // following Text node is stored under it. This relies on each
                                // value being the text of its own leaf element.
                                key = xTR.Name;

                                if (kABAPXML_CONFIGURATION.Equals(key)
                                    || kABAPXML_USERINFO.Equals(key)
                                    || kABAPXML_GENERAL_BUFFER_INFO.Equals(key))
                                {
                                    // Opening a section drops whatever the previous section
                                    // collected, so values never carry over between sections. key
                                    // is also cleared, so text that comes before the section's
                                    // first child element is not stored.
                                    inParams.Clear();
                                    key = null;
                                }
                                else if (kABAPXML_WHITELIST.Equals(key))
                                {
                                    // WhiteList.Parse advances this same reader up to the closing
                                    // WHITE_LIST tag. This loop therefore resumes after the list
                                    // and never sees the list's item elements.
                                    result._whiteList = WhiteList.Parse(xTR);
                                }

                                break;
                            case XmlNodeType.EndElement:

                                // A section is built from everything gathered since it opened, at
                                // the moment its closing tag is reached. If a section appears
                                // twice, the second opening clears the dictionary and the later
                                // closing replaces the earlier object.
                                if (kABAPXML_CONFIGURATION.Equals(xTR.Name))
                                {
                                    result._configuration = Configuration.Initialize(inParams, connection);
                                }
                                else if (kABAPXML_USERINFO.Equals(xTR.Name))
                                {
                                    result._userInfo = UserInfo.Initialize(inParams);
                                }
                                else if (kABAPXML_GENERAL_BUFFER_INFO.Equals(xTR.Name))
                                {
                                    result._serverCachingInfo = ServerCachingInfo.Initialize(inParams);
                                }

                                break;
                            case XmlNodeType.Text:
                                // Within one section, the first text seen for a name wins. A
                                // repeated element keeps its earlier value and the later one is
                                // dropped, instead of Add throwing on the duplicate key.
                                if (key != null && !inParams.ContainsKey(key))
                                {
                                    inParams.Add(key, xTR.Value);
                                }

                                break;
                            case XmlNodeType.Document:
                                // ignore empty line
                                break;
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                // Only XmlException is handled: the raw reply is written into the log between
                // bracket markers. Any other exception type passes to the caller.
                Log.LogException(e, "Failed to parse XML! Server provides the following SystemInfo 'XML' data:[[[\r\n"
                    + xml + "\r\n]]]");
                return null;
            }
            return result;
        }

        /// <summary>
        /// Returns the looked-up value boxed as object. It returns null when the source is unset,
        /// when the enum member is not handled, or when the lookup throws. Every exception raised
        /// inside the switch is logged as a warning and turned into null rather than passed on.
        /// </summary>
        public Object GetValue(SystemInfoParamT param)
        {
            Object value = null;

            #region Get value dependent on parameter.
            try
            {
                // this is the baseUrl (without sys_subinfo etc)
                String fullHost = Configuration?.FullHost;

                // fullHost is read once, before the switch, and shared by the trouble-shooting
                // URL, host, port and protocol cases.
                switch (param)
                {
                    case SystemInfoParamT.SIP_SYSTEM_ID:
                        value = Configuration?.System?.id;
                        break;     // from OverallConfig
                    case SystemInfoParamT.SIP_SYSTEM_HOST:
                        value = Configuration?.System?.host;
                        break;
                    case SystemInfoParamT.SIP_SYSTEM_TYPE:
                        value = Configuration?.System?.type;
                        break;
                    case SystemInfoParamT.SIP_SYSTEM_REPOSITORY:
                        value = Configuration?.System?.repository;
                        break;
                    case SystemInfoParamT.SIP_SYSTEM_INSTANCE:
                        value = Configuration?.System?.instance;
                        break;
                    case SystemInfoParamT.SIP_SYSTEM_INSTANCE_NAME:
                        value = Configuration?.System?.instance_name;
                        break;
                    case SystemInfoParamT.SIP_SYSTEM_SERVICE:
                        value = Configuration?.System?.service;
                        break;
                    case SystemInfoParamT.SIP_SYSTEM_RELEASE:
                        value = Configuration?.System?.release;
                        break;
                    case SystemInfoParamT.SIP_SYSTEM_SAP_BASIS:
                        value = Configuration?.System?.release_basis;
                        break;
                    case SystemInfoParamT.SIP_ABAP_RUNTIME_VERSION:
                        // RuntimeVersion is returned in its string form, for example a Version
                        // with major 7 and minor 5 gives "7.5". A null version stays null.
                        System.Version version = Configuration?.RuntimeVersion;
                        value = version != null ? version.ToString() : null;
                        break;
                    case SystemInfoParamT.SIP_BUSINESS_LINE:
                        value = Configuration?.BusinessLine;
                        break;
                    case SystemInfoParamT.SIP_INSTALL_DIRECTORY:
                        value = Configuration?.InstallDir;
                        break;
                    case SystemInfoParamT.SIP_BRANDING_IMAGE:
                        value = Configuration?.BrandingImage;
                        break;
                    case SystemInfoParamT.SIP_BRANDING_URL:
                        value = Configuration?.BrandingUrl;
                        break;

                    case SystemInfoParamT.SIP_SYSTEM_TROUBLE_SHOOTING_URL:
                        {
                            String url = Configuration?.System?.trouble_shooting_url;
                            // The test is a case-insensitive check for a leading "http", which
                            // also matches "https". Anything else counts as relative and gets
                            // fullHost put in front by plain concatenation, with no separator
                            // added: fullHost "h" and url "/x" give "h/x". When fullHost is null
                            // the concatenation leaves url unchanged.
                            if (url != null && !url.ToLowerInvariant().StartsWith("http"))
                            {
                                // url is relative, please extend w. host of connection
                                url = fullHost + url;
                            }
                            value = url;
                        }
                        break;

                    case SystemInfoParamT.WEBGUI_BASE_URL:
                        value = Configuration?.System?.webgui_path;
                        break;
                    case SystemInfoParamT.SIP_FULL_QUALIFIED_BASE_URL:    // "pseudo constant':
                        value = Configuration?.FullBaseUrl;
                        break;
                    case SystemInfoParamT.SIP_BASE_URL:    // "pseudo constant':
                        value = Configuration?.BaseUrl;
                        break;
                    case SystemInfoParamT.SIP_FUll_HOST:
                        value = fullHost;
                        break;
                    case SystemInfoParamT.SIP_FUll_HOST_ONLY:
                        // Only the host name is returned, without scheme or port. A fullHost that
                        // passes IsSet but is not an absolute URI makes the Uri constructor throw,
                        // and the catch below turns that into a logged null.
                        if (fullHost.IsSet())
                        {
                            value = new Uri(fullHost).Host;
                        }
                        break;

                    case SystemInfoParamT.SIP_THEME_ATTRIBUTES:
                        value = Configuration?.System?.theme_attributes;
                        break;
                    case SystemInfoParamT.SIP_THEME:
                        value = UserInfo?.Theme;
                        break;
                    case SystemInfoParamT.SIP_USE_THEMES:
                        value = Configuration?.UseThemes;
                        break;
                    case SystemInfoParamT.SIP_CSSURL:
                        value = Configuration?.CssUrl;
                        break;

                    case SystemInfoParamT.SIP_SERVER_PORT:
                        if (fullHost.IsSet())
                        {
                            // When fullHost names no port, Uri.Port gives the scheme's default, so
                            // an https host without a port yields "443".
                            value = new Uri(fullHost).Port.ToString() ?? "";
                        }
                        break;

                    case SystemInfoParamT.SIP_PROTOCOL:    // better use GHOST_VAR$SIP_PROTOCOL
                        if (fullHost.IsSet())
                        {
                            // Uri reports the scheme in lower case, for example "https".
                            value = new Uri(fullHost).Scheme ?? "";
                        }
                        break;

                    case SystemInfoParamT.SYSTEM_ALIAS_LAST_MODIFIED:
                        value = Configuration?.SystemAliasLastModified;
                        break;

                    case SystemInfoParamT.SIP_IS_ACC_MODE:
                        // The bool properties of UserInfo come back boxed as bool. They are null
                        // only when UserInfo itself is null.
                        value = UserInfo?.IsAccessibilityMode;
                        break;
                    case SystemInfoParamT.SIP_IS_RTL:
                        value = UserInfo?.IsRtl;
                        break;
                    case SystemInfoParamT.SIP_LANGUAGE:
                        value = UserInfo?.Language;
                        break;
                    case SystemInfoParamT.SIP_CLIENT:
                        value = UserInfo?.Client;
                        break;
                    case SystemInfoParamT.SIP_USER:
                        value = UserInfo?.User;
                        break;
                    case SystemInfoParamT.SIP_USER_SURNAME:
                        value = UserInfo?.SurName;
                        break;
                    case SystemInfoParamT.SIP_FULL_NAME:
                        value = UserInfo?.FullName;
                        break;
                    case SystemInfoParamT.SIP_USER_EMAIL:
                        value = UserInfo?.Email;
                        break;

                    case SystemInfoParamT.SIP_ASS_APP_SERVICE:
                        value = Configuration?.AssociatedAppsService;
                        break;
                    case SystemInfoParamT.SIP_GET_THEMES_SERVICE:
                        value = Configuration?.GetThemes;
                        break;
                    case SystemInfoParamT.SIP_RESOLVE_SYS_ALIAS:
                        value = Configuration?.ResolveSystemAlias;
                        break;
                    case SystemInfoParamT.SIP_LOGOFF_URL:
                        value = Configuration?.LogOffUrl;
                        break;
                    case SystemInfoParamT.SIP_URL_PREFIX:
                        value = URLPrefix;
                        break;
                    case SystemInfoParamT.SIP_COCKPIT_TITLE:
                        value = Configuration?.CockpitTitle;
                        break;
                    case SystemInfoParamT.SIP_ASS_LINK_SERVICE:
                        value = Configuration?.AssociatedLinksService;
                        break;
                    case SystemInfoParamT.SIP_GET_QUERIED_APP_SERVICE:
                        value = Configuration?.GetQueriedApplications;
                        break;
                    case SystemInfoParamT.SIP_DEFAULT_CONTEXT:
                        value = UserInfo?.DefaultContext;
                        break;
                    case SystemInfoParamT.SIP_DEFAULT_CONTEXT_ORIGIN:
                        value = UserInfo?.DefaultContextOrigin;
                        break;
                    case SystemInfoParamT.SIP_WELCOME_MESSAGE:
                        value = UserInfo?.WelcomeMessage;
                        break;
                    case SystemInfoParamT.SIP_ROLES_TIME_STAMP:
                        value = UserInfo?.RolesTimeStamp;
                        break;
                    case SystemInfoParamT.SIP_ROLES_KEY:
                        value = UserInfo?.RolesKey;
                        break;
                    case SystemInfoParamT.SIP_CHARSET:
                        value = UserInfo?.Charset;
                        break;
                    case SystemInfoParamT.SIP_TIME_ZONE:
                        value = UserInfo?.TimeZone;
                        break;
                    case SystemInfoParamT.SIP_DATE_FORMAT:
                        value = UserInfo?.DateFormat;
                        break;
                    case SystemInfoParamT.SIP_TIME_FORMAT:
                        value = UserInfo?.TimeFormat;
                        break;
                    case SystemInfoParamT.SIP_DECIMAL_NOTATION:
                        value = UserInfo?.DecimalNotation;
                        break;
                    case SystemInfoParamT.SIP_SAP_MENU_KEY:
                        value = UserInfo?.SapMenuKey;
                        break;
                    case SystemInfoParamT.SIP_SAP_MENU_NAME:
                        value = UserInfo?.SapMenuName;
                        break;
                    case SystemInfoParamT.SIP_SAP_MENU_TIME_STAMP:
                        value = UserInfo?.SapMenuTimeStamp;
                        break;
                    case SystemInfoParamT.SIP_FAV_MENU_KEY:
                        value = UserInfo?.FavoritesMenuKey;
                        break;
                    case SystemInfoParamT.SIP_FAV_TIME_STAMP:
                        value = UserInfo?.FavoritesTimeStamp;
                        break;
                    case SystemInfoParamT.SIP_SHOW_TRANS_CODE:
                        value = UserInfo?.ShowTransactionCodes;
                        break;
                    case SystemInfoParamT.SIP_LANGUAGE_BCP:
                        value = UserInfo?.LanguageBcp;
                        break;

                    case SystemInfoParamT.MAX_ALT_MODES:
                        value = Configuration?.MaxAltModes;
                        break;

                    // Any enum member not listed above ends here. The exception is caught just
                    // below, so the caller only sees null and a warning in the log.
                    default:
                        throw new ArgumentOutOfRangeException("Unknown SysParamT: " + param.ToString());
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Not possible to provide value for parameter: " + param.ToString());
            }
            #endregion
            return value;
        }
    }
}
