/*
 * Builds a query string by joining parameters with "&". A leading "&" or "?" is dropped from each
 * appended part, and exact repeats are skipped. The text stays null until something non-empty is
 * appended, and Empty resets it to null.
 */
using com.sap.nw.nwbc.util.trace;
using System;

namespace com.sap.nw.nwbc.model.query
{
    public class UrlQueryString
    {
        private string _query;

        public UrlQueryString(string query)
        {
            Append(query);
        }

        protected UrlQueryString(UrlQueryString other)
        {
            // Copies the text as it is, without the prefix stripping or duplicate check that
            // Append applies.
            _query = other._query;
        }

        public void Append(UrlQueryString other)
        {
            Append(other._query);
        }

        public void Append(string query)
        {
            if (String.IsNullOrEmpty(query))
                return;

            // Only one leading character is removed, so "?a=1" is stored as "a=1".
            if (query.StartsWith("&") || query.StartsWith("?"))
                query = query.Substring(1);

            // Only a whole-parameter repeat is skipped: "&" around both sides keeps "id=1" from
            // matching inside "id=10" or "userid=1".
            if (_query != null && ("&" + _query + "&").Contains("&" + query + "&"))
            {
                Log.Warn("Parameter '" + query + "' is already part of query: ", _query);
                return;
            }

            // The separator is added only when text already exists: appending "a=1" and then
            // "&b=2" yields "a=1&b=2".
            if (String.IsNullOrEmpty(_query))
                _query = "";
            else
                _query = _query + "&";
            _query = _query + query;
        }

        /// <returns>Null if empty</returns>
        public string AsStringQuery
        {
            get { return _query; }
        }

        public override string ToString()
        {
            return AsStringQuery;
        }

        public void Empty()
        {
            _query = null;
        }

        public bool IsEmpty
        {
            get { return String.IsNullOrEmpty(_query); }
        }
    }
}
