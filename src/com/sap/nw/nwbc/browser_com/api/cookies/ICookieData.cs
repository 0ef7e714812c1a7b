using System.Net;

namespace com.sap.nw.nwbc.browser_com.api.cookies
{
    /// <summary>
    /// This interface describes all the data necessary to represent a CookieData in the CookieStore
    /// </summary>
    public interface ICookieData
    {
        /// <summary>
        /// Provides access to the cookie object this CookieData object was created for
        /// </summary>
        Cookie Cookie { get; set; }

        /// <summary>
        /// Provides access to the header string as it was sent by the server
        /// </summary>
        string CookieHeader { get; }

    }
}
