/*
 * Adds no behaviour of its own; both constructors pass straight through to UrlQueryString.
 */
namespace com.sap.nw.nwbc.model.query
{
    public class Postbody : UrlQueryString
    {
        public Postbody(string query) : base(query) { }

        public Postbody(UrlQueryString query) : base(query) { }
    }
}
