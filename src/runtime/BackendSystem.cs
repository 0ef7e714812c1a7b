/*
 * Holds the descriptive string fields of one backend system, plus a string map of theme
 * attributes, as plain settable properties. Every field starts null until something assigns it.
 * ToString turns the set fields into a text dump for tracing.
 */
using System.Collections.Generic;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.runtime
{
    public class BackendSystem : IBackendSystem
    {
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
        public Dictionary<string, string> theme_attributes { get; set; }

        public override string ToString()
        {
            // Builds a tab-indented dump with one "name<tab>value" line per non-null field and
            // leaves null fields out. last_cache_cleaned is appended unconditionally, so a null
            // value prints the label followed by nothing. Every line after the first starts with a
            // newline, so when type is null the whole output begins with a newline.
            return (this.type != null ? "\t\t type:\t" + this.type : "")
                + (this.repository != null ? "\n\t\t repository:\t" + this.repository : "")
                + (this.host != null ? "\n\t\t host:\t" + this.host : "")
                + (this.id != null ? "\n\t\t id:\t" + this.id : "")
                + (this.instance != null ? "\n\t\t instance:\t" + this.instance : "")
                + (this.service != null ? "\n\t\t service:\t" + this.service : "")
                + (this.release != null ? "\n\t\t release:\t" + this.release : "")
                + (this.release_basis != null ? "\n\t\t release_basis:\t" + this.release_basis : "")
                + (this.trouble_shooting_url != null ? "\n\t\t trouble_shooting_url:\t" + this.trouble_shooting_url : "")
                + (this.webgui_path != null ? "\n\t\t webgui_path:\t" + this.webgui_path : "")
                + (this.theme_attributes != null ? "\n\t\t theme_attributes:\t" + this.theme_attributes.ToString() : "")
                + (this.patch_level != null ? "\n\t\t patch_level:\t" + this.patch_level : "")
                + "\n\t\t last_cache_cleaned:\t" + this.last_cache_cleaned;
        }
    }
}
