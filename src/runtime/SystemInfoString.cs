/*
 * Selects system info fields, singly or as combined pairs in either order.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum SystemInfoString
    {
        System,
        User,
        Client,
        Language,
        UserLanguage,
        SystemClient,
        UserLanguageAndSystemClient,
        SystemClientAndUserLanguage
    }
}
