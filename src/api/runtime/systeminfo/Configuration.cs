using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.systeminfo
{
    /// <summary>
    /// This class is built only through Initialize, from the backend's key/value settings. Unknown
    /// keys are silently ignored.
    /// </summary>
    public class Configuration
    {
        private Configuration()
        {
            System = new model.api.runtime.systeminfo.System();
        }

        public static Configuration Initialize(Dictionary<string, string> inParams, Connection connection = null)
        {
            Configuration config = new Configuration();

            foreach(KeyValuePair<string, string> setting in inParams)
            {
                switch (setting.Key)
                {
                    case "RUNTIME_VERSION":
                        // An unset value clears the version. A malformed value makes the Version
                        // constructor throw, which aborts the whole Initialize call.
                        config.RuntimeVersion = setting.Value.IsSet() ? new Version(setting.Value) : null;
                        break;
                    case "BASE_URL":
                        config.BaseUrl = setting.Value;
                        break;
                    case "FULL_QUALIFIED_BASE_URL":
                        // Behind a web dispatcher, the backend's own address is replaced by the
                        // connection url. The continue skips the rest of this setting only, and is
                        // equivalent to break.
                        if (connection != null && connection.UsesWebDispatcher)
                        {
                            config.FullBaseUrl = connection.Url;
                            continue;
                        }
                        config.FullBaseUrl = setting.Value;
                        break;
                    case "FULL_QUALIFIED_HOST":
                        if (connection != null && connection.UsesWebDispatcher)
                        {
                            config.FullHost = GetSchemePlusAuthorityFromUrl(connection);
                            continue;
                        }
                        config.FullHost = setting.Value;
                        break;
                    case "SYSTEM_ALIAS_LAST_MODIFIED":
                        config.SystemAliasLastModified = setting.Value;
                        break;
                    case "SYSTEM_MAX_ALT_MODES":
                        // An unset value gives 0. Non-numeric or overflowing text throws from
                        // Convert.ToInt32.
                        config.MaxAltModes = setting.Value.IsSet() ? Convert.ToInt32(setting.Value) : 0;
                        break;
                    case "CSS_URL":
                        config.CssUrl = setting.Value;
                        break;
                    case "USE_THEMES":
                        config.UseThemes = setting.Value;
                        break;
                    case "COCKPIT_TITLE":
                        config.CockpitTitle = setting.Value;
                        break;
                    case "BRANDING_IMAGE":
                        config.BrandingImage = setting.Value;
                        break;
                    case "BRANDING_URL":
                        config.BrandingUrl = setting.Value;
                        break;
                    case "BUSINESS_LINE":
                        config.BusinessLine = setting.Value;
                        break;
                    case "INSTALL_DIRECTORY":
                        config.InstallDir = setting.Value;
                        break;
                    case "LOGOFF_URL":
                        config.LogOffUrl = setting.Value;
                        break;
                    case "SYSTEM_TYPE":
                        config.System.type = setting.Value;
                        break;
                    case "SYSTEM_REPOSITORY":
                        config.System.repository = setting.Value;
                        break;
                    case "SYSTEM_HOST":
                        config.System.host = setting.Value;
                        break;
                    case "SYSTEM_ID":
                        config.System.id = setting.Value;
                        break;
                    case "SYSTEM_INSTANCE":
                        config.System.instance = setting.Value;
                        break;
                    case "SYSTEM_INSTANCE_NAME":
                        config.System.instance_name = setting.Value;
                        break;
                    case "SYSTEM_SERVICE":
                        config.System.service = setting.Value;
                        break;
                    case "SYSTEM_RELEASE":
                        config.System.release = setting.Value;
                        break;
                    case "SYSTEM_SAP_BASIS":
                        config.System.release_basis = setting.Value;
                        break;
                    case "SYSTEM_TROUBLE_SHOOTING_URL":
                        config.System.trouble_shooting_url = setting.Value;
                        break;
                    case "SYSTEM_WEBGUI_PATH":
                        config.System.webgui_path = setting.Value;
                        break;
                    case "THEME_ATTRIBUTES":
                        config.System.theme_attributes = SplitToValuePairs(setting.Value);
                        break;
                    case "PATCH_LEVEL":
                        // The same rules as for MaxAltModes apply: an unset value gives 0, and
                        // malformed text throws.
                        config.PatchLevel = setting.Value.IsSet() ? Convert.ToInt32(setting.Value) : 0;
                        break;
                    case "GET_ASSOCIATED_APPS":
                        config.AssociatedAppsService = setting.Value;
                        break;
                    case "GET_ASSOCIATED_LINKS":
                        config.AssociatedLinksService = setting.Value;
                        break;
                    case "GET_ASSOCIATED_SEARCHES":
                        config.AssociatedSearchesService = setting.Value;
                        break;
                    case "GET_ASSOCIATED":
                        config.AssociatedService = setting.Value;
                        break;
                    case "RESOLVE_SYSTEM_ALIAS":
                        config.ResolveSystemAlias = setting.Value;
                        break;
                    case "LIST_SYSTEM_ALIASES":
                        config.ListSystemAliases = setting.Value;
                        break;
                    case "EXPAND_HOST":
                        config.ExpandHost = setting.Value;
                        break;
                    case "GET_THEMES":
                        config.GetThemes = setting.Value;
                        break;
                    case "GET_QUERIED_APPLICATIONS":
                        config.GetQueriedApplications = setting.Value;
                        break;
                    default:
                        break;
                }
            }
            if (config.BrandingImage != null && config.BrandingImage.StartsWith("/"))
            {
                config.BrandingImage = config.FullHost + config.BrandingImage;
            }
            return config;
        }

        private static String GetSchemePlusAuthorityFromUrl(Connection connection)
        {
            try
            {
                Uri uri = new Uri(connection.Url);
                return uri.Scheme + "://" + uri.Authority;
            }
            catch (Exception)
            {
                Log.Warn("Not possible to get Scheme and Authority for : " + connection.Url);
            }
            return null;
        }

        private static Dictionary<String, String> SplitToValuePairs(String values)
        {
            Dictionary<string, string> themeAttributes = new Dictionary<string, string>();

            // The input is parsed as "k1=v1;k2=v2". Tokens without '=' are skipped. In "a=b=c"
            // "b=c" is kept as the value. A repeated key keeps its last value, and a null input
            // throws.
            string[] valueTokens = values.Split(';');
            foreach (string valueToken in valueTokens)
            {
                if (valueToken.Contains("="))
                {
                    string[] valuePair = valueToken.Split(new[] { '=' }, 2);
                    themeAttributes[valuePair[0]] = valuePair[1];
                }
            }

            return themeAttributes;
        }

        public override String ToString()
        {
            return ToString(null).ToString();
        }
        
        /// <summary>
        /// Adds information about this SystemInfo Object to the given StringBuilder
        /// </summary>
        /// <param name="output">The StringBuilder to append to</param>
        public StringBuilder ToString(StringBuilder output)
        {
            if (output == null)
            {
                output = new StringBuilder(1024);
            }

            if (RuntimeVersion != null)
            {
                output.Append("\t RuntimeVersion:\t").AppendLine(RuntimeVersion.ToString());
            }

            // A patch level of 0 is treated as unset and left out of the output.
            if (PatchLevel != 0)
            {
                output.Append("\t PatchLevel:\t").AppendLine(PatchLevel.ToString());                
            }

            if (FullBaseUrl != null)
            {
                output.Append("\t fullURL:\t").AppendLine(FullBaseUrl);
            }

            if (FullHost != null)
            {
                output.Append("\t host:\t").AppendLine(FullHost);
            }

            if (BaseUrl != null)
            {
                output.Append("\t url:\t").AppendLine(BaseUrl);
            }

            if (CockpitTitle != null)
            {
                output.Append("\t CockpitTitle:\t").AppendLine(CockpitTitle);
            }

            if (BrandingImage != null)
            {
                output.Append("\t BrandingImage:\t").AppendLine(BrandingImage);
            }

            if (UseThemes != null)
            {
                output.Append("\t UseThemes:\t").AppendLine(UseThemes);
            }

            if (BrandingUrl != null)
            {
                output.Append("\t BrandingUrl:\t").AppendLine(BrandingUrl);
            }

            if (BusinessLine != null)
            {
                output.Append("\t BusinessLine:\t").AppendLine(BusinessLine);
            }

            if (InstallDir != null)
            {
                output.Append("\t InstallDir:\t").AppendLine(InstallDir);
            }

            if (LogOffUrl != null)
            {
                output.Append("\t LogOffUrl:\t").AppendLine(LogOffUrl);
            }

            if (System != null)
            {
                // Configuration always creates a System, so in practice this block is always
                // printed.
                output.AppendLine("\t SYSTEM: {").AppendLine(System.ToString()).AppendLine("\t}");
            }
            return output;
        }

        /// <summary>
        /// The current patch level of the runtime.
        /// </summary>
        public int PatchLevel { get; protected set; }

        /// <summary>
        /// The current major.minor version as System.Version
        /// e.g. "1.0"
        /// </summary>
        public Version RuntimeVersion { get; protected set; }

        /// <summary>
        /// The full URL to access the nwbc on the system.
        /// </summary>
        public string BaseUrl { get; set; }
     	
     	/// <summary>
        /// The full URL to access the nwbc on the system.
        /// </summary>
        public string FullBaseUrl { get; set; }

        /// <summary>
        /// The full qualified host for building URls.
        /// </summary>
        public string FullHost { get; set; }

        /// <summary>
        /// The URL to talk to adobes flash stylesheet service.
        /// Flash can only handle style sheets if they are on the
        /// same domain as his container app (and nowadays on the same port as well).
        /// </summary>
        public string CssUrl { get; set; }

        /// <summary>
        /// TRUE if the client has requested to use themes,
        /// otherwise FALSE or NULL.
        /// </summary>
        public string UseThemes { get; set; }

        /// <summary>
        /// Custom title to be set as the cockpits title.
        /// </summary>
        public string CockpitTitle { get; protected set; }

        /// <summary>
        /// Custom branding image used as company logo
        /// </summary>
        public string BrandingImage { get; protected set; }

        /// <summary>
        /// Custom url hyperlink for the branding image.
        /// </summary>
        public string BrandingUrl { get; protected set; }

        /// <summary>
        /// Custom business line
        /// </summary>
        public string BusinessLine { get; protected set; }

        /// <summary>
        /// The physical directory where the nwbc resides.
        /// </summary>
        public string InstallDir { get; protected set; }

        /// <summary>
        /// The URL to access the logoff service of the nwbc.
        /// </summary>
        public string LogOffUrl { get; protected set; }

        /// <summary>
        /// The system data filled by the backend.
        /// </summary>
        public System System
        {
            get;
            protected set;
        }

        /// <summary>
        /// The url of the service providing information about associated apps.
        /// </summary>
        public String AssociatedAppsService { get; protected set; }

        /// <summary>
        /// The url of the service providing information about associated links to applications.
        /// </summary>
        public String AssociatedLinksService { get; protected set; }

        /// <summary>
        /// The url of the service providing information about associations (apps+links+searches)
        /// </summary>
        public String AssociatedService { get; protected set; }

        /// <summary>
        /// The url of the service providing information about associated searches.
        /// </summary>
        public String AssociatedSearchesService { get; protected set; }

        /// <summary>
        /// The url of the service providing information about the querying host
        /// </summary>
        public String ExpandHost { get; protected set; }

        /// <summary>
        /// The url of the service providing all aliases for the current system.
        /// </summary>
        public String ListSystemAliases { get; protected set; }

        /// <summary>
        /// The url of the service providing the mapping for the current host to an alias.
        /// </summary>
        public String ResolveSystemAlias { get; protected set; }

        /// <summary>
        /// The Last Modified timestamp of the query SYSTEM_ALIASES.
        /// </summary>
        public String SystemAliasLastModified { get; protected set; }

        /// <summary>
        /// The url of the service providing available themes.
        /// </summary>
        public String GetThemes { get; protected set; }

        /// <summary>
        /// The url of the service providing queried applications
        /// </summary>
        public String GetQueriedApplications { get; protected set; }

        /// <summary>
        /// Gets the maximum number of alternative modes of the system.
        /// </summary>
        public Int32 MaxAltModes { get; protected set; }
    }
}
