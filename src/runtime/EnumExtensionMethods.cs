/*
 * Extension methods that turn loosely typed values into navigation-mode enums and map values
 * between the LsapiNavMode and EpcmNavMode enums, CanvasAppType to AppType, and ConnectionType to
 * a backend integer. The two Parse methods take a dummy receiver only so they can be called as
 * extensions on the enum type. The two mode mappings are not inverses, so a round trip can change
 * the value. All members are stateless apart from the private static tester field.
 */
using System;
using System.Diagnostics;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    public static class EnumExtensionMethods
    {
        private class TestClass
        {
            public TestClass()
            {
                using (new Footprint())
                {
                }
            }

            [Conditional("DEBUG")]
            private static void DoTest()
            {
                Trace.Assert(true);
                // These assertions expect the ToAppType mask to keep only the app type part:
                // browser and SAP GUI transactions both give TR, and WPF gives NONE.
                Trace.Assert(CanvasAppType.BrowserBSP.ToAppType() == AppType.BSP);
                Trace.Assert(CanvasAppType.BrowserTransaction.ToAppType() == AppType.TR);
                Trace.Assert(CanvasAppType.BrowserURL.ToAppType() == AppType.URL);
                Trace.Assert(CanvasAppType.BrowserWebDynpro.ToAppType() == AppType.WD);
                Trace.Assert(CanvasAppType.BrowserWUI.ToAppType() == AppType.WUI);
                Trace.Assert(CanvasAppType.SapguiTransaction.ToAppType() == AppType.TR);
                Trace.Assert(CanvasAppType.WPF.ToAppType() == AppType.NONE);
            }
        }

        /// <summary>
        /// Initialized once with the class; its constructor only opens and disposes a Footprint.
        /// </summary>
        private static TestClass __tester = new TestClass();

        /// <summary>
        /// Parses a LsapiNavMode as string or int value
        /// </summary>
        /// <param name="dummy"></param>
        /// <param name="lsapiMode">may be string or int</param>
        /// <returns></returns>
        public static LsapiNavMode Parse(this LsapiNavMode dummy, Object lsapiMode)
        {
            // Starts at 0, so null, other types such as Int64, and text that is not a number all
            // give (LsapiNavMode)0.
            Int32 framework = 0;
            if (lsapiMode is String)
            {
                // A failed TryParse leaves framework at 0 and only logs a warning; the method
                // never throws.
                if (!Int32.TryParse((String)lsapiMode, out framework))
                    Log.Warn("Conversion to LsapiNavMode failed: " + lsapiMode);
            }
            else if (lsapiMode is Int32)
            {
                framework = (Int32)lsapiMode;
            }
            // The cast is not checked against defined members, so "99" yields (LsapiNavMode)99.
            return (LsapiNavMode)framework;
        }

        /// <summary>
        /// Convert EpcmNavMode to LsapiNavMode
        /// </summary>
        public static LsapiNavMode ToLsapiNavMode(this EpcmNavMode x)
        {
            // Several modes collapse into one. Both inplace variants give Inplace, both headerless
            // variants give NewAppWindowHeaderless, and SHOW_HIDDEN gives NotSpecified.
            switch (x)
            {
                case EpcmNavMode.SHOW_INPLACE:
                    return LsapiNavMode.Inplace;

                case EpcmNavMode.SHOW_EXTERNAL:
                    return LsapiNavMode.NewTab;

                case EpcmNavMode.SHOW_EXTERNAL_PORTAL:
                    return LsapiNavMode.NewShellWindow;

                case EpcmNavMode.SHOW_EXTERNAL_HEADERLESS:
                    return LsapiNavMode.NewAppWindowHeaderless;

                case EpcmNavMode.SHOW_INPLACE_UNCHANGED_FRAMEWORK:
                    return LsapiNavMode.Inplace;

                case EpcmNavMode.SHOW_HIDDEN:
                    return LsapiNavMode.NotSpecified;

                case EpcmNavMode.SHOW_INPLACE_SIDEPANEL:
                    return LsapiNavMode.SidePanel;

                case EpcmNavMode.SHOW_EMBEDDED_EXTERNAL_HEADERLESS:
                    return LsapiNavMode.NewAppWindowHeaderless;

                case EpcmNavMode.NotSpecified:
                    return LsapiNavMode.NotSpecified;

                // Values with no case, including undefined numbers produced by Parse, open in a
                // new tab.
                default:
                    return LsapiNavMode.NewTab;
            }
        }

        /// <summary>
        /// Parses a EpcmNavMode as string, int or short value.
        /// </summary>
        /// <param name="dummy"></param>
        /// <param name="epcmMode">may be string, int or EpcmType</param>
        /// <returns></returns>
        public static EpcmNavMode Parse(this EpcmNavMode dummy, Object epcmMode)
        {
            // Starts at NotSpecified for null, other types and text that is no number.
            Int32 framework = (Int32)EpcmNavMode.NotSpecified;
            if (epcmMode is String)
            {
                // Unlike the LsapiNavMode overload, failed text keeps NotSpecified instead of 0.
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
                // An Int16 is widened to Int32, so short values go through the same cast as int
                // values.
                framework = (Int16)epcmMode;
            }
            return (EpcmNavMode)framework;
        }

        /// <summary>
        /// Convert LsapiNavMode to EpcmNavMode
        /// </summary>
        public static EpcmNavMode ToEpcmNavMode(this LsapiNavMode x)
        {
            // Only four modes have a case. SidePanel, NotSpecified and any other value become
            // SHOW_EXTERNAL. For example, SHOW_INPLACE_SIDEPANEL goes to SidePanel and then comes
            // back as SHOW_EXTERNAL.
            switch (x)
            {
                case LsapiNavMode.Inplace:
                    return EpcmNavMode.SHOW_INPLACE;

                case LsapiNavMode.NewTab:
                    return EpcmNavMode.SHOW_EXTERNAL;

                case LsapiNavMode.NewAppWindowHeaderless:
                    return EpcmNavMode.SHOW_EXTERNAL_HEADERLESS;

                case LsapiNavMode.NewShellWindow:
                    return EpcmNavMode.SHOW_EXTERNAL_PORTAL;

                default:
                    return EpcmNavMode.SHOW_EXTERNAL;
            }
        }


        /// <summary>
        /// convert CanvasAppType to AppType. AppTypes are part of CanvasAppType
        /// AND with 0x47E filters the app type bits.
        /// </summary>
        /// <param name="canvasAppType"></param>
        /// <returns></returns>
        public static AppType ToAppType(this CanvasAppType canvasAppType) => (AppType)((UInt32)canvasAppType & 0x47E);

        /// <summary>
        /// Gives fixed codes 0, 1 and 2 for ABAP, FIORI and SAPGUI. Any other type, such as
        /// PORTAL_SUITE, returns -1, so callers must handle that negative result.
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
