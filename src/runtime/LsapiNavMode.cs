/*
 * Navigation modes with fixed numeric values; NotSpecified is zero, so an unset field reads as
 * NotSpecified.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum LsapiNavMode
    {
        NotSpecified = 0,
        Inplace = 1,
        NewTab = 2,
        NewAppWindowHeaderless = 3,
        NewShellWindow = 333,
        NewExternalBrowser = 444,
        SidePanel = 777,
        Existing = 888
    }
}
