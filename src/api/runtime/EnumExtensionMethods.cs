using System;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Conversions of this tree's navigation and connection enums; runtime/EnumExtensionMethods.cs
    /// holds the same for the other tree's enums.
    /// </summary>
    public static class EnumExtensionMethods
    {
        /// <summary>
        /// Parses a EpcmNavMode as string, int or short value; anything else, or text that is no
        /// number, gives NotSpecified.
        /// </summary>
        public static EpcmNavMode Parse(this EpcmNavMode dummy, Object epcmMode)
        {
            Int32 framework = (Int32)EpcmNavMode.NotSpecified;
            if (epcmMode is String)
            {
                if (Int32.TryParse((String)epcmMode, out Int32 parsed))
                    framework = parsed;
                else
                    Log.Warn("Conversion to EpcmNavMode failed: " + epcmMode);
            }
            else if (epcmMode is Int32)
            {
                framework = (Int32)epcmMode;
            }
            else if (epcmMode is Int16)
            {
                framework = (Int16)epcmMode;
            }
            return (EpcmNavMode)framework;
        }

        /// <summary>
        /// Convert EpcmNavMode to LsapiNavMode; unknown modes open in a new tab.
        /// </summary>
        public static LsapiNavMode ToLsapiNavMode(this EpcmNavMode x)
        {
            switch (x)
            {
                case EpcmNavMode.SHOW_INPLACE:
                case EpcmNavMode.SHOW_INPLACE_UNCHANGED_FRAMEWORK:
                    return LsapiNavMode.Inplace;
                case EpcmNavMode.SHOW_EXTERNAL_PORTAL:
                    return LsapiNavMode.NewShellWindow;
                case EpcmNavMode.SHOW_EXTERNAL_HEADERLESS:
                case EpcmNavMode.SHOW_EMBEDDED_EXTERNAL_HEADERLESS:
                    return LsapiNavMode.NewAppWindowHeaderless;
                case EpcmNavMode.SHOW_HIDDEN:
                case EpcmNavMode.NotSpecified:
                    return LsapiNavMode.NotSpecified;
                case EpcmNavMode.SHOW_INPLACE_SIDEPANEL:
                    return LsapiNavMode.SidePanel;
                default:
                    return LsapiNavMode.NewTab;
            }
        }

        /// <summary>
        /// Returns 0, 1 or 2 for ABAP, FIORI and SAPGUI. PORTAL_SUITE and others give -1.
        /// </summary>
        public static int ToBackendConnectionType(this ConnectionType x)
        {
            switch (x)
            {
                case ConnectionType.ABAP:
                    return 0;
                case ConnectionType.FIORI:
                    return 1;
                case ConnectionType.SAPGUI:
                    return 2;
                default:
                    return -1;
            }
        }
    }
}
