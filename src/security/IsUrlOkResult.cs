namespace com.sap.nw.nwbc.model.security
{
    /// <summary>
    /// Result of checking a URL against the whitelist. Only Ok signals an accepted URL, and Unknown
    /// means that no check could be made.
    /// </summary>
    public enum IsUrlOkResult
    {
        /// <summary>
        /// The URL is risky (e.g. it allows code execution).
        /// </summary>
        Risky,
        /// <summary>
        /// The URL is invalid.
        /// </summary>
        UrlInvalid,
        /// <summary>
        /// The URL parameter is either null or empty.
        /// </summary>
        UrlEmpty,
        /// <summary>
        /// The URL is considered benigh.
        /// </summary>
        Ok,
        /// <summary>
        /// The URL could not be validated because the whitelist is missing.
        /// </summary>
        Unknown
    };
}
