namespace com.sap.nw.nwbc.model.landscape
{
    /// <summary>
    /// Connection types that are supported by the 
    /// connection framework (parts defined in SapLogon.exe's header for interopability reasons))
    /// </summary>
    public enum NwbcConnectionTypeID
    {
        
        /// for NetWeaver BCBrowser only (it corresponds with R/3 used in classic NW BCbrowser)
        R3,
        /// for OEM module (embedded mode only)
        PortalSuite,
        /// for OEM module (embedded mode only)
        SAPGUI,
        /// in addition to SAPGUI (OEM only)
        SAPGUI_SHORTCUT,
        /// in addition to SAPGUI (OEM only)
        SAPGUI_FAVORITE,
        /// only for Fiori launchpad
        FIORI
    }
}
