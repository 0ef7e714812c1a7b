using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Collection of extension methods for URL query strings
    /// </summary>
    public static class BasicExtensionMethods
    {

        /// <summary>
        /// returns true if the url query string object exists and is not empty
        /// </summary>
        public static Boolean IsSet(this UrlQueryString x)
        {
            // Treats null the same as empty so callers can test without a separate null check.
            return x != null && !x.IsEmpty;
        }
    }
}
