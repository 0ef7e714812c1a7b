/*
 * Three keys for runtime context lookups; GetAssociatedApps is the zero default.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum RuntimeContextKey
    {
        GetAssociatedApps,
        GetGuiTags4Screen,
        Ext2Int
    }
}
