using System;
using com.sap.nw.nwbc.model.api;
using com.sap.nw.nwbc.model.landscape;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Enumerations used in the runtime context.
    /// </summary>
    public static class Enums
    {
        public static BusinessLine ToBusinessLine(String businessLineString)
        {
            // A null or unset string gives BL_NONE. Any unknown text is logged and mapped to
            // BL_OTHER.
            if (!businessLineString.IsSet())
                return BusinessLine.BL_NONE;

            /* AH_BUSINESS_LINE */
            switch (businessLineString)
            {
                case "BUSINESS_SUITE": return BusinessLine.BL_BUSINESS_SUITE;
                case "BUSINESS_ALL_IN_ONE": return BusinessLine.BL_BUSINESS_ALL_IN_ONE;
                case "SAP": return BusinessLine.BL_SAP;
                case "BUSINESS_BYDESIGN": return BusinessLine.BL_BUSINESS_BYDESIGN;
                default:
                    Log.Error(new object[]{"Unknown BusinessLine: ",businessLineString});
                    return BusinessLine.BL_OTHER;
            }
        }

        /// <summary>
        /// Converts the given CanvasAppType to the deprecated CanvasType.
        /// </summary>
        public static CanvasType ToCanvasType(this CanvasAppType type)
        {
            switch (type)
                {
                    case CanvasAppType.SapguiTransaction:
                        return CanvasType.SapGui;

                    case CanvasAppType.WPF:
                        return CanvasType.WPF;

                    case CanvasAppType.Empty:
                        return CanvasType.Empty;

                    // BrowserJoule and every other browser variant end up as Browser through this
                    // case or the default.
                    case CanvasAppType.BrowserJoule:
                        return CanvasType.Browser;

                    default: /* ON_CANT_DETERMINE_CANVAS_TYPE */
                        return CanvasType.Browser;
                }
        }

        /// <summary>
        /// Converts from one app type enum to the other.
        /// </summary>
        /// <param name="type">Scalar app type to convert.</param>
        /// <returns>Returns the corresponding NWBC browser app type.</returns>
        public static CanvasAppType ToCanvasAppType(this AppType type)
        {
            switch (type)
            {
                case AppType.BSP:
                    return CanvasAppType.BrowserBSP;

                case AppType.ES:
                    return CanvasAppType.BrowserES;

                case AppType.FL:
                    return CanvasAppType.BrowserServiceMap;

                case AppType.NONE:
                    return CanvasAppType.Empty;

                case AppType.TR:
                    return CanvasAppType.SapguiTransaction;

                case AppType.URL:
                    return CanvasAppType.BrowserURL;

                case AppType.WD:
                    return CanvasAppType.BrowserWebDynpro;

                case AppType.FLP:
                    return CanvasAppType.BrowserFiori;

                case AppType.WUI:
                    return CanvasAppType.BrowserWUI;

                // Unknown app types fall back to a plain browser URL app.
                default: /* ON_CANT_DETERMINE_CANVAS_TYPE */
                    return CanvasAppType.BrowserURL;
            }
        }

        /// <summary>
        /// Converts an NWBC landscape connection type enum to the deprecated ConnectionType
        /// enum.
        /// </summary>
        /// <param name="x">The NWBC landscape connection type enum value.</param>
        /// <returns>Returns the deprecated ConnectionType.</returns>
        public static ConnectionType ToConnectionType(this NwbcConnectionTypeID x)
        {
            // All three SAPGUI variants collapse into one SAPGUI value, so converting back with
            // ToConnectionTypeID always gives plain SAPGUI and loses the shortcut or favorite
            // distinction.
            switch (x)
            {
                case NwbcConnectionTypeID.PortalSuite:
                    return ConnectionType.PORTAL_SUITE;

                case NwbcConnectionTypeID.R3:
                    return ConnectionType.ABAP;

                case NwbcConnectionTypeID.SAPGUI:
                    return ConnectionType.SAPGUI;

                case NwbcConnectionTypeID.SAPGUI_SHORTCUT:
                    return ConnectionType.SAPGUI;

                case NwbcConnectionTypeID.SAPGUI_FAVORITE:
                    return ConnectionType.SAPGUI;

                case NwbcConnectionTypeID.FIORI:
                    return ConnectionType.FIORI;

                // Unknown IDs are treated as ABAP, which mirrors the R3 default in
                // ToConnectionTypeID.
                default: 
                    return ConnectionType.ABAP;
            }
        }

        /// <summary>
        /// Converts the deprecated ConnectionType enum to an NWBC landscape connection
        /// type enum.
        /// </summary>
        /// <param name="x">The deprecate ConnectionType.</param>
        /// <returns>Returns the NWBC landscape connection type enum.</returns>
        public static NwbcConnectionTypeID ToConnectionTypeID(this ConnectionType x)
        {
            switch (x)
            { 
                case ConnectionType.PORTAL_SUITE:
                    return NwbcConnectionTypeID.PortalSuite;

                case ConnectionType.ABAP:
                    return NwbcConnectionTypeID.R3;

                case ConnectionType.SAPGUI:
                    return NwbcConnectionTypeID.SAPGUI;

                case ConnectionType.FIORI:
                    return NwbcConnectionTypeID.FIORI;

                default:
                    return NwbcConnectionTypeID.R3;
            }
        }
    }
}
