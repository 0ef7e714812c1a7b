using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// A helper class for Fiori Launchpad utilities
    /// </summary>
    public class FlpUtil
    {
        /// <summary>
        /// Prefix for Transactions provided by Fiori Tiles
        /// </summary>
        public static string EpFlpTransactionViewPrefix = "$Roundtrip=true&Technique=SSF&GuiType=WinGui";

        /// <summary>
        /// A simple status variable to be informed about detached FLP window polling timeout detection.
        /// </summary>
        public static bool FlpPollingTimeoutRaised = false;
    }
}
