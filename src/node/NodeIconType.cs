/*
 * Names where a node's icon comes from: the server, a local definition, a favicon tag, or the
 * default.
 */
namespace com.sap.nw.nwbc.model.node
{
    public enum NodeIconType
    {
        ServerDefined,
        LocallyDefined,
        FavIconTag,
        Default
    }
}
