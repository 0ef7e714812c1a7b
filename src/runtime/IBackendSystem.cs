/*
 * Holds a backend system's identity and release details as plain settable strings: type,
 * repository, host, id, instance, service, both release values, troubleshooting URL, patch level
 * and web GUI path.
 */
using System;

namespace com.sap.nw.nwbc.model.runtime
{
    public interface IBackendSystem
    {
        System.String type { get; set; }
        System.String repository { get; set; }
        System.String host { get; set; }
        System.String id { get; set; }
        System.String instance { get; set; }
        System.String service { get; set; }
        System.String release { get; set; }
        System.String release_basis { get; set; }
        System.String trouble_shooting_url { get; set; }
        System.String patch_level { get; set; }
        System.String webgui_path { get; set; }
    }
}
