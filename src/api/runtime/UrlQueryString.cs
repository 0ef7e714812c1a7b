using System;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// This object is convenience object for manipulating URL query strings in a way that should
    /// be similar to NVPair (name-value): start with the first string, then append more strings
    /// until you have the resulting query. Note that the string should be a name=value pair in case
    /// of emptiness or other value combinations the results are undefined.
    /// </summary>
    public class UrlQueryString
    {

        private String _query = null;
        
        /// <summary>
        /// Constructs an URL query string, starting with the given name=value pair.
        /// </summary>
        /// <param name="query">the name=value pair</param>
        public UrlQueryString(String query)
        {
            Append(query);
        }

        /// <summary>
        /// Constructs an URL query string, starting from the given one
        /// </summary>
        /// <param name="other">the other URL query string</param>
        protected UrlQueryString(UrlQueryString other)
        {
            // Copies the raw string as is, so a null query in the source stays null here rather
            // than going through Append.
            this._query = other._query;
        }

        /// <summary>
        /// Appends the other URL query string to this one
        /// </summary>
        /// <param name="other">the other query string</param>
        public void Append(UrlQueryString other)
        {
            Append(other._query);
        }

        /// <summary>
        /// Appends the given name=value pair or chained set to this query
        /// </summary>
        /// <param name="query">name=value(s)</param>
        public void Append(String query)
        {
            if (query == null || (query.Length == 0))
            {
                return;
            }

            // Only one leading separator is removed: "&a=b" and "?a=b" both become "a=b".
            if (query.StartsWith("&") || query.StartsWith("?"))
            {
                query = query.Substring(1);
            }

            // The duplicate check compares whole parameters, with "&" around both sides, so "a=1"
            // is still added when the query holds "xa=10"; a skipped value is only logged.
            if (_query != null && ("&" + _query + "&").Contains("&" + query + "&"))
            {
                Log.Warn("Parameter '" + query + "' is already part of query: ", _query);
            }
            else
            {
                // The first pair gets no separator: appending "a=b" then "c=d" gives "a=b&c=d".
                if (_query == null || (_query.Length == 0))
                {
                    _query = "";
                }
                else
                {
                    _query += "&";
                }
                _query += query;
            }
        }

        /// <summary>
        /// Returns the query string
        /// </summary>
        /// <returns>the query string</returns>
        public String AsStringQuery
        {
            get
            {
                return _query;
            }
        }

        /// <summary>
        /// Returns the string representation of this object, which is result of <see cref="AsStringQuery"></see>
        /// </summary>
        /// <returns>the string representation of this query string</returns>
        public override String ToString()
        {
            return AsStringQuery;
        }

        /// <summary>
        /// Sets the query string to null.
        /// </summary>
        public void Empty()
        {
            this._query = null;
        }
        
        /// <summary>
        /// Returns true if this query string object is empty
        /// </summary>
        /// <returns>true if this object is empty</returns>
        public Boolean IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(_query);
            }
        }
    }
}
