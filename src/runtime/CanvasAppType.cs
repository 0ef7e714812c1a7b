using System;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// The most finegrained level of application types inclunding the HTML5 command (CanvasDartType)
    /// </summary>
    [Serializable]
    public enum CanvasAppType
    {
        // ****************                        
        // ATTENTION: the numbers used here are available in the .js file as well!!!
        // and have to be synchronous
        // ****************  
        
        Empty = (int)CanvasType.Empty | (int)AppType.NONE, // HTML5-CD="sapnwbc:type=Empty" (=0)
        SapguiTransaction = (int)CanvasType.SapGui | (int)AppType.TR, // HTML5-CD="sapnwbc:type=Transaction.sapgui"
        BrowserTransaction = (int)CanvasType.Browser | (int)AppType.TR, // HTML5-CD="sapnwbc:type=Transaction.browser"
        BrowserBSP = (int)CanvasType.Browser | (int)AppType.BSP, // HTML5-CD="sapnwbc:type=BSP.browser"
        BrowserWUI = (int)CanvasType.Browser | (int)AppType.WUI, // HTML5-CD="sapnwbc:type=WUI.browser"
        BrowserURL = (int)CanvasType.Browser | (int)AppType.URL, // HTML5-CD="sapnwbc:type=URL.browser"
        BrowserServiceMap = (int)CanvasType.Browser | (int)AppType.FL, // HTML5-CD="sapnwbc:type=ServiceMap.browser"
        /// <summary>
        /// Browser | NONE equals Browser alone, 4096.
        /// </summary>
        BrowserJoule = (int)CanvasType.Browser | (int)AppType.NONE, // HTML5-CD="sapnwbc:type=Joule.browser"
        BrowserWebDynpro = (int)CanvasType.Browser | (int)AppType.WD, // HTML5-CD="sapnwbc:type=WebDynpro.browser"
        BrowserFiori = (int)CanvasType.Browser | (int)AppType.FLP, // HTML5-CD="sapnwbc:type=Fiori.browser"
        BrowserES = (int)CanvasType.Browser | (int)AppType.ES, // HTML5-CD="sapnwbc:type=ES.browser"
        WPF = (int)CanvasType.WPF | (int)AppType.NONE, // HTML5-CD="sapnwbc:type=Empty.wpf"
        /// <summary>
        /// Same value as WPF (8192), so the two names are aliases and cannot be told apart at
        /// runtime.
        /// </summary>
        WPFServiceMap = (int)CanvasType.WPF | (int)AppType.NONE, // HTML5-CD="sapnwbc:type=ServiceMap.wpf"
        /// <summary>
        /// WPF + 1 = 8193; this sets bit 0, which no AppType flag uses.
        /// </summary>
        BrowserPortalFrameworkPage = (int)CanvasType.WPF + 1    // HTML5-CD="sapnwbc:type=Empty.portal-framework-browser" (=8193) 
    };
}
