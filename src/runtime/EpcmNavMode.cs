namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// from ESF JavaScript constants => com.sap.epcm.Api.js
    /// e.g. used for Work Protect Mode
    /// </summary>
    public enum EpcmNavMode
    {
        SHOW_INPLACE,
        SHOW_EXTERNAL,
        SHOW_EXTERNAL_PORTAL,
        SHOW_EXTERNAL_HEADERLESS,
        SHOW_EMBEDDED_EXTERNAL_HEADERLESS,
        SHOW_INPLACE_UNCHANGED_FRAMEWORK,
        SHOW_HIDDEN,
        SHOW_INPLACE_SIDEPANEL = 77,

        // BCBrowser internal types
        NotSpecified = 99
    }
}
