using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// This object encapsulates the postbody parameters for a node navigation request.
    /// </summary>
    public class Postbody : UrlQueryString
    {

        /// <summary>Constructor taking the first string query, e.g. "&amp;a=b"</summary>
        public Postbody(String query) : base(query)
        {
        }

        /// <summary>Constructor using another URL query string, e.g. "a=b&amp;c=d"</summary>
        public Postbody(UrlQueryString query) : base(query)
        {
        }

    }
}
