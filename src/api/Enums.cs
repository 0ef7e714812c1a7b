/*
 * Converts business line names and application types into the runtime enums used to pick a canvas.
 * The two extension methods chain: an AppType becomes a CanvasAppType, which in turn gives the
 * CanvasType. For example, AppType.TR ends as CanvasType.SapGui, and AppType.WD ends as
 * CanvasType.Browser.
 */
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util;
using BusinessLine = com.sap.nw.nwbc.model.runtime.BusinessLine;

namespace com.sap.nw.nwbc.model.api
{
    public static class Enums
    {
        public static BusinessLine ToBusinessLine(string businessLineString)
        {
            // An unset string gives BL_NONE without logging, while a string that is set but
            // unknown is logged as an error and gives BL_OTHER.
            if (!businessLineString.IsSet())
            {
                return BusinessLine.BL_NONE;
            }

            // Matching is exact and case-sensitive, so "business_suite" falls through to BL_OTHER.
            switch (businessLineString)
            {
                case "BUSINESS_SUITE":
                    return BusinessLine.BL_BUSINESS_SUITE;
                case "BUSINESS_ALL_IN_ONE":
                    return BusinessLine.BL_BUSINESS_ALL_IN_ONE;
                case "SAP":
                    return BusinessLine.BL_SAP;
                case "BUSINESS_BYDESIGN":
                    return BusinessLine.BL_BUSINESS_BYDESIGN;
            }

            Log.Error("Unknown BusinessLine: ", businessLineString);
            return BusinessLine.BL_OTHER;
        }

        public static CanvasType ToCanvasType(this CanvasAppType type)
        {
            // Only the SAP GUI transaction, WPF service map and empty kinds get their own canvas
            // type; every other app type, known or not, maps to Browser.
            switch (type)
            {
                case CanvasAppType.SapguiTransaction:
                    return CanvasType.SapGui;
                case CanvasAppType.WPFServiceMap:
                    return CanvasType.WPF;
                case CanvasAppType.Empty:
                    return CanvasType.Empty;
                default:
                    return CanvasType.Browser;
            }
        }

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
                // Unlisted app types fall back to BrowserURL, the same result as AppType.URL.
                default:
                    return CanvasAppType.BrowserURL;
            }
        }
    }
}
