namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Connection types that are supported by the connection framework
    /// </summary>
    public enum ConnectionType {
        /// <summary>
        /// Values start at 0, jump to 2 for ABAP and then count up, so PORTAL_SUITE is 3 and FIORI
        /// is 10.
        /// </summary>
        NONE,
        // backend connection
        ABAP = 2, 
        PORTAL_SUITE, 
        WEB,
        TEMP,
        LOCAL,
        SAPGUI, 
        ABAP_WITHOUT_LOGIN,
        PORTAL_WITHOUT_LOGIN,
        // fiori
        FIORI
    }
}
