using System;
using System.Collections.Generic;
using System.Net;
using System.Security;

namespace com.sap.nw.nwbc.browser_com.api.cookies
{
    /// <summary>
    /// This interfaces describes a CookieStore to manage all received cookies from the server. 
    /// </summary>
    public interface ICookieStore
    {   
        /// <summary>
        /// Add a single cookie to the store. This methods takes the given URL and cookie object. 
        /// Exact behavior may vary depending on the platform.
        /// </summary>
        /// <param name="uri">The URL on which base the cookie was received.</param>
        /// <param name="newCookie">The cookie to add.</param>
        /// <param name="cookieHeader">The original cookie header (as a string)</param>
        void Add(Uri uri, Cookie newCookie, string  cookieHeader);

        /// <summary>
        /// Returns a collection of cookies that match the given address without copying them.
        /// </summary>
        /// <param name="uri">The URL to find cookies for.</param>
        /// <returns>A collection of cookies that match the given address</returns>
        List<Cookie> GetCookiesForUrl(Uri uri);

        /// <summary>
        /// Returns a SecureString that represents the cookies for the given uri.
        /// </summary>
        /// <param name="uri">The URl to find cookies for</param>
        /// <returns>An empty SecureString or a SecureString representing the attached cookies.</returns>
        SecureString GetCookiesForUrlAsString(Uri uri);

        /// <summary>
        /// Returns a CookieContainer that represent the cookies for the given uri.
        /// </summary>
        /// <param name="uri">The URL to find cookies for.</param>
        /// <returns>An empty CookeContainer or a CookieContainer representing the attached cookies.</returns>
        CookieContainer GetCookiesForUrlAsContainer(Uri uri);

        /// <summary>
        /// Returns a collection of cookies for a given URL that match the given cookie name.
        /// </summary>
        /// <param name="uri">The URL to find cookies for.</param>
        /// <param name="cookieName">The cookie name to search for.(if null return all cookies)</param>
        /// <returns>A collection of cookies that match the given URL and name or an empty collection.</returns>
        List<Cookie> GetNamedCookiesForUrl(Uri uri, string cookieName);

        /// <summary>
        /// Returns a collection of cookies for a given URL that match the given cookie prefix.
        /// </summary>
        /// <param name="uri">The URL to find cookies for.</param>
        /// <param name="cookiePrefix">The cookie name to search for.(if null return all cookies)</param>
        /// <returns>A collection of cookies that match the given URL and cookie prefix or an empty collection.</returns>
        List<Cookie> GetPrefixCookiesForUrl(Uri uri, string cookiePrefix);

        /// <summary>
        /// Provides access to the public string ID of this CookieStore
        /// </summary>
        string ID { get; set; }

        /// <summary>
        /// Provides access to a string containing all cookies in the store encded as a HttpCookieParameters structure.
        /// </summary>
        /// <returns>A HttpCookieParameters string if there are Cookies in the store, an empty string if the store is empty.</returns>
        string ToString();

        /// <summary>
        /// Notifies listeners of changes to the CookieStore
        /// </summary>
        event EventHandler Changed;
    }

    /// <summary>
    /// Describes a collection of CookieStore objects.
    /// </summary>
    public interface ICookieStoreCollection
    {
        /// <summary>
        /// Add a CookieStore object to the collection
        /// </summary>
        /// <param name="store">The store object to add</param>
        void AddCookieStore(ICookieStore store);

        /// <summary>
        /// Acquire a CookieStore
        /// </summary>
        /// <param name="id">The unique identifier for this store</param>
        /// <returns>The cookie store that is described by the given ID</returns>
        ICookieStore GetCookieStore(string id);

        /// <summary>
        /// Change the ID of a store in the collection. This allows a store to mimic another, while remaining independent.
        /// </summary>
        /// <param name="oldId">The old id</param>
        /// <param name="newId">The new if that needs to be mapped (ensure there is a Store with the newId already)</param>
        bool ChangeId(string oldId, string newId);

        /// <summary>
        /// Returns a list of all items in this collection
        /// </summary>
        List<ICookieStore> Items {
            // The interface gives this list no setter. Within this interface, stores enter only
            // through AddCookieStore and leave only through Remove or RemoveAll. Each store in the
            // list carries its own ID, which ChangeId can remap to the ID of another store.
            get;
        }

        /// <summary>
        /// Returns the number of store objects in the collection
        /// </summary>
        int Count { get;}

        /// <summary>
        /// Remove a store with a given id
        /// </summary>
        /// <param name="id">ID of the store to remove.</param>
        /// <returns>Bool indicating whether a store was removed or not.</returns>
        bool Remove(string id);
        
        /// <summary>
        /// Remove all CookieStores from the collection.
        /// </summary>
        /// <returns>true if one or more stores were removed or false otherwise.</returns>
        bool RemoveAll();
    }

    /// <summary>
    /// Internal interface for methods that only the CookieConnectionManager is intended to call
    /// </summary>
    public interface ICookieStoreInternal
    {
        /// <summary>
        /// Acquire a CookieStore
        /// </summary>
        /// <param name="id">The unique identifier for this store</param>
        /// <returns>The cookie store that is described by the given ID</returns>
        ICookieStore GetCookieStore(string id);

        /// <summary>
        /// Returns a collection of CookieData objects for the given URL. Not all properties are necessarily copied from the underlying cookies.
        /// </summary>
        /// <param name="uri">The URL for which to return cookies</param>
        /// <returns>
        /// Matching CookieData objects. A new List object is returned every time, but the CookieData objects themselves are references.
        /// </returns>
        List<ICookieData> GetCookieDatasForUrl(Uri uri);

        /// <summary>
        /// Returns all cookies in all stores
        /// </summary>
        /// <returns>
        /// A list of all CookieData objects in all stores
        /// </returns>
        List<ICookieData> GetAllCookies();
    }
}
