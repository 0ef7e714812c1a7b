/*
 * Holds the backend system description as plain settable fields behind ISystem, filled key by key
 * by the configuration loader, and formats them into a tab-indented trace block.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.systeminfo
{
    public class System : ISystem
    {
        #region ISystem Members

        public string type { get; set; }
        public string repository { get; set; }
        public string host { get; set; }
        public string id { get; set; }
        public string instance { get; set; }
        public string instance_name { get; set; }
        public string service { get; set; }
        public string release { get; set; }
        public string release_basis { get; set; }
        public string trouble_shooting_url { get; set; }
        public string patch_level { get; set; }
        public string webgui_path { get; set; }
        public string last_cache_cleaned { get; set; }

        /// <summary>
        /// Filled from a "k1=v1;k2=v2" string, with one entry per pair that contains an equals
        /// sign.
        /// </summary>
        public Dictionary<string, string> theme_attributes { get; set; }

        #endregion

        /// <see cref="Object.ToString"/>
        public override string ToString()
        {
            // Each non-null field becomes a "label:<tab>value" line. Only the type line lacks a
            // leading newline, so a null type makes the text start with a line break.
            // last_cache_cleaned is always written, with an empty value when null, and
            // theme_attributes contributes the dictionary's own ToString result rather than its
            // entries.
            return
                (type != null ? "\t\t type:\t" + type : "") +
                (repository != null ? "\n\t\t repository:\t" + repository : "") +
                (host != null ? "\n\t\t host:\t" + host : "") +
                (id != null ? "\n\t\t id:\t" + id : "") +
                (instance != null ? "\n\t\t instance:\t" + instance : "") +
                (service != null ? "\n\t\t service:\t" + service : "") +
                (release != null ? "\n\t\t release:\t" + release : "") +
                (release_basis != null ? "\n\t\t release_basis:\t" + release_basis : "") +
                (trouble_shooting_url != null ? "\n\t\t trouble_shooting_url:\t" + trouble_shooting_url : "") +
                (webgui_path != null ? "\n\t\t webgui_path:\t" + webgui_path : "") +
                (theme_attributes != null ? "\n\t\t theme_attributes:\t" + theme_attributes : "") +
                (patch_level != null ? "\n\t\t patch_level:\t" + patch_level : "") +
                "\n\t\t last_cache_cleaned:\t" + last_cache_cleaned;
        }
    }
}
