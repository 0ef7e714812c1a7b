/*
 * Treats a null query string and an empty one alike as not set.
 */
namespace com.sap.nw.nwbc.model.query
{
    public static class BasicExtensionMethods
    {
        public static bool IsSet(this UrlQueryString x)
        {
            return x != null && !x.IsEmpty;
        }
    }
}
