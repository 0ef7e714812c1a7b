// Stand-ins for small parts of the shell that hosts the library: system information
// (~.util.info), plug-in descriptions (~.plugin_api), the data context handed to pages
// (~.extension_api.datacontext) and the translated texts (~.translation.api).
using System;
using System.Diagnostics;
using System.Reflection;

namespace com.sap.nw.nwbc.util.info
{
    public static class BasicSystemInformation
    {
        /// <summary>True when the library assembly was built for debugging.</summary>
        public static bool IsDebugBuild =>
            Assembly.GetEntryAssembly()?.GetCustomAttribute<DebuggableAttribute>()?.IsJITTrackingEnabled == true;

        /// <summary>The user agent of the machine's browser control, before the shell adds its own marks.</summary>
        public static string GetOriginalUserAgent() => "Mozilla/5.0 (compatible; MSIE 11.0; " + Environment.OSVersion.VersionString + ")";
    }
}

namespace com.sap.nw.nwbc.plugin_api
{
    /// <summary>Describes a plug-in that the shell loaded.</summary>
    public class ExtensionInfo
    {
        public string ImplementationType { get; set; }
    }
}

namespace com.sap.nw.nwbc.extension_api.datacontext
{
    /// <summary>The data context object that pages see; the shell implements it.</summary>
    public interface IDataContext { }
}

namespace com.sap.nw.nwbc.translation.api
{
    public enum NwbcTextID
    {
        SH_SECURITY_WARNING,
        SH_SECURITY_INVALID_WHITELIST,
    }

    public static class Translation
    {
        /// <summary>No translations ship here: the text id's name followed by the arguments.</summary>
        public static string Get(NwbcTextID id, params object[] args)
            => args == null || args.Length == 0 ? id.ToString() : id + " " + string.Join(" ", args);
    }
}
