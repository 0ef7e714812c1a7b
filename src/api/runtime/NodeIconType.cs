namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Models the priority or source of an icon of a node.
    /// </summary>
    public enum NodeIconType
    {
        /// <summary>
        /// Indicates that the icon is defined locally.
        /// </summary>
        LocallyDefined = 0,

        /// <summary>
        /// Indicates that the icon is defined by the server.
        /// </summary>
        ServerDefined = 1,

        /// <summary>
        /// Indicates that the icon is defined by the FAVICON HTML tag.
        /// </summary>
        FavIconTag = 2,

        /// <summary>
        /// Indicates that the icon is defaulted
        /// </summary>
        Default = 3
    }
}
