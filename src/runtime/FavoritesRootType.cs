/*
 * Names the three roots a favorite can belong to: system, web and Easy Access.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum FavoritesRootType
    {
        System,
        Web,
        EasyAccess
    }
}
