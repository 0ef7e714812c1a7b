/*
 * Names the store a piece of data comes from, ranging from options and favorites to caches and
 * trace.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum DataSource
    {
        None,
        NwbcOptions,
        Favorites,
        History,
        Tabs,
        LocalBcCache,
        EdgeCache,
        Trace
    }
}
