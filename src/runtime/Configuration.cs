/*
 * Builds a settings object from a flat dictionary of string parameters. Initialize maps each known
 * key onto a property or onto a field of the nested BackendSystem, converting version, integer and
 * pair-list values, and leaves unknown keys unused. After the loop it completes a host-relative
 * branding image path with the full host. AdaptFullHost later rewrites the full base URL and host
 * from a URL string. The two ToString overloads render the set values as tab-indented lines,
 * appending to a caller's StringBuilder when one is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
   public class Configuration
    {

        /// <summary>
        /// Private, so instances come only from Initialize. The BackendSystem is created here so
        /// the SYSTEM_* cases can assign its fields without a null check.
        /// </summary>
        private Configuration()
        {
            System = new BackendSystem();
        }

        /// <summary>
        /// Entries are handled in the dictionary's enumeration order, one case per key. A key
        /// absent from the switch has no effect. Conversion failures are not caught: a malformed
        /// version string makes the Version constructor throw, and a non-numeric
        /// SYSTEM_MAX_ALT_MODES or PATCH_LEVEL makes Convert.ToInt32 throw, so no configuration is
        /// returned in those cases.
        /// </summary>
        public static Configuration Initialize(Dictionary<string, string> inParams, Connection connection = null)
        {
            Configuration config = new Configuration();
            foreach (var param in inParams)
            {
                switch (param.Key)
                {
                    case "RUNTIME_VERSION":
                        // When IsSet() rejects the value, RuntimeVersion stays null, which also
                        // makes ToString leave out its line.
                        config.RuntimeVersion = param.Value.IsSet() ? new Version(param.Value) : null;
                        break;
                    case "BASE_URL":
                        config.BaseUrl = param.Value;
                        break;
                    case "FULL_QUALIFIED_BASE_URL":
                        config.FullBaseUrl = param.Value;
                        break;
                    case "FULL_QUALIFIED_HOST":
                        config.FullHost = param.Value;
                        break;
                    case "SYSTEM_ALIAS_LAST_MODIFIED":
                        config.SystemAliasLastModified = param.Value;
                        break;
                    case "SYSTEM_MAX_ALT_MODES":
                        // An unset value gives 0 instead of a conversion attempt.
                        config.MaxAltModes = param.Value.IsSet() ? Convert.ToInt32(param.Value) : 0;
                        break;
                    case "CSS_URL":
                        config.CssUrl = param.Value;
                        break;
                    case "USE_THEMES":
                        config.UseThemes = param.Value;
                        break;
                    case "COCKPIT_TITLE":
                        config.CockpitTitle = param.Value;
                        break;
                    case "BRANDING_IMAGE":
                        config.BrandingImage = param.Value;
                        break;
                    case "BRANDING_URL":
                        config.BrandingUrl = param.Value;
                        break;
                    case "BUSINESS_LINE":
                        config.BusinessLine = param.Value;
                        break;
                    case "INSTALL_DIRECTORY":
                        config.InstallDir = param.Value;
                        break;
                    case "LOGOFF_URL":
                        config.LogOffUrl = param.Value;
                        break;
                    case "SYSTEM_TYPE":
                        // Keys from here through SYSTEM_WEBGUI_PATH fill fields of the
                        // BackendSystem created in the constructor, not properties of this class.
                        config.System.type = param.Value;
                        break;
                    case "SYSTEM_REPOSITORY":
                        config.System.repository = param.Value;
                        break;
                    case "SYSTEM_HOST":
                        config.System.host = param.Value;
                        break;
                    case "SYSTEM_ID":
                        config.System.id = param.Value;
                        break;
                    case "SYSTEM_INSTANCE":
                        config.System.instance = param.Value;
                        break;
                    case "SYSTEM_INSTANCE_NAME":
                        config.System.instance_name = param.Value;
                        break;
                    case "SYSTEM_SERVICE":
                        config.System.service = param.Value;
                        break;
                    case "SYSTEM_RELEASE":
                        config.System.release = param.Value;
                        break;
                    case "SYSTEM_SAP_BASIS":
                        config.System.release_basis = param.Value;
                        break;
                    case "SYSTEM_TROUBLE_SHOOTING_URL":
                        config.System.trouble_shooting_url = param.Value;
                        break;
                    case "SYSTEM_WEBGUI_PATH":
                        config.System.webgui_path = param.Value;
                        break;
                    case "THEME_ATTRIBUTES":
                        // The raw string is split by SplitToValuePairs, so "font=Arial;size=12"
                        // becomes the pairs font:Arial and size:12.
                        config.System.theme_attributes = SplitToValuePairs(param.Value);
                        break;
                    case "PATCH_LEVEL":
                        // As with the alt modes, an unset patch level becomes 0, which ToString
                        // treats as absent.
                        config.PatchLevel = param.Value.IsSet() ? Convert.ToInt32(param.Value) : 0;
                        break;
                    case "GET_ASSOCIATED_APPS":
                        config.AssociatedAppsService = param.Value;
                        break;
                    case "GET_ASSOCIATED_LINKS":
                        config.AssociatedLinksService = param.Value;
                        break;
                    case "GET_ASSOCIATED_SEARCHES":
                        config.AssociatedSearchesService = param.Value;
                        break;
                    case "GET_ASSOCIATED":
                        config.AssociatedService = param.Value;
                        break;
                    case "RESOLVE_SYSTEM_ALIAS":
                        config.ResolveSystemAlias = param.Value;
                        break;
                    case "LIST_SYSTEM_ALIASES":
                        config.ListSystemAliases = param.Value;
                        break;
                    case "EXPAND_HOST":
                        config.ExpandHost = param.Value;
                        break;
                    // retrieving entire theme list as backup if server cache does not contain themes
                    case "GET_THEMES":
                        config.GetThemes = param.Value;
                        break;
                    case "GET_QUERIED_APPLICATIONS":
                        config.GetQueriedApplications = param.Value;
                        break;
                }

            }
            // Runs after the loop, so the result does not depend on whether FULL_QUALIFIED_HOST
            // was enumerated before or after BRANDING_IMAGE. Only a value starting with '/' is
            // treated as host-relative: host part H and image /img/logo.png give H/img/logo.png.
            // If no full host was given, concatenation treats null as empty and the path stays
            // unchanged.
            if (config.BrandingImage != null && config.BrandingImage.StartsWith("/"))
            {
                // branding image is optional, therefore: check for NULL
                config.BrandingImage = config.FullHost + config.BrandingImage;
            }
            return config;
        }

        /// <summary>
        /// FullBaseUrl is assigned before parsing, so it always takes the new URL, while FullHost
        /// is rebuilt from the parsed scheme and authority. Uri.Authority includes the port only
        /// when it differs from the scheme's default, so an https URL on port 443 yields just
        /// scheme, '://' and host. If the Uri constructor throws, for a relative or malformed URL,
        /// the warning is logged and FullHost keeps its previous value.
        /// </summary>
        public void AdaptFullHost(string url)
        {
            this.FullBaseUrl = url;
            try
            {
                var uri = new Uri(url);
                this.FullHost = uri.Scheme + "://" + uri.Authority;
            }
            catch (Exception)
            {
                Log.Warn("Not possible to get Scheme and Authority for : " + url);
            }
        }


        /// <summary>
        /// Pairs are separated by ';' and key from value by the first '='. Entries without '=' are
        /// skipped. Text after a second '=' stays in the value, e.g. "a=b=c" gives a:b=c. A repeated
        /// key keeps its last value.
        /// </summary>
        private static Dictionary<string, string> SplitToValuePairs(string values)
        {
            var valuePairs = new Dictionary<string, string>();
            var valuePairList = values.Split(';');
            foreach (var valuePair in valuePairList)
            {
                if (valuePair.Contains("="))
                {
                    // The limit of 2 yields exactly two parts because the entry is known to
                    // contain '='. An entry "=x" gives the empty key, and "a=" gives a with an
                    // empty value.
                    var keyAndValue = valuePair.Split(new[] { '=' }, 2);
                    string key = keyAndValue[0];
                    string value = keyAndValue[1];
                    valuePairs[key] = value;
                }
            }
            return valuePairs;
        }

        /// <summary>
        /// Passing null makes the overload below start from a new 1024-character builder.
        /// </summary>
        public override string ToString()
        {
            return ToString(null).ToString();
        }

        /// <summary>
        /// Appends to the given builder, or to a new one when null, and returns it so the dump can
        /// be chained or embedded in a larger trace. Null strings, a null version and a zero patch
        /// level are skipped. CssUrl, the service names, SystemAliasLastModified and MaxAltModes
        /// are never written. The system block comes from BackendSystem.ToString, wrapped in
        /// braces.
        /// </summary>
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
                output.AppendLine("\t SYSTEM: {").AppendLine(System.ToString()).AppendLine("\t}");            
            }
            return output;
        }

        /// <summary>
        /// The properties with protected setters are assigned in this class only by Initialize.
        /// BaseUrl, FullBaseUrl, FullHost, CssUrl and UseThemes have public setters and can be
        /// changed after creation, as AdaptFullHost does.
        /// </summary>
        public int PatchLevel { get; protected set; }
        public Version RuntimeVersion { get; protected set; }
        public string BaseUrl { get; set; }
        public string FullBaseUrl { get; set; }
        public string FullHost { get; set; }
        public string CssUrl { get; set; }
        public string UseThemes { get; set; }
        public string CockpitTitle { get; protected set; }
        public string BrandingImage { get; protected set; }
        public string BrandingUrl { get; protected set; }
        public string BusinessLine { get; protected set; }
        public string InstallDir { get; protected set; }
        public string LogOffUrl { get; protected set; }
        public BackendSystem System { get; protected set; }
        public string AssociatedAppsService { get; protected set; }
        public string AssociatedLinksService { get; protected set; }
        public string AssociatedService { get; protected set; }
        public string AssociatedSearchesService { get; protected set; }
        public string ExpandHost { get; protected set; }
        public string ListSystemAliases { get; protected set; }
        public string ResolveSystemAlias { get; protected set; }
        public string SystemAliasLastModified { get; protected set; }
        public string GetThemes { get; protected set; }
        public string GetQueriedApplications { get; protected set; }
        /// <summary>
        /// Zero both when SYSTEM_MAX_ALT_MODES is absent and when its value is unset.
        /// </summary>
        public int MaxAltModes { get; protected set; }

    }
}
