namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Implemented by navigation objects (nodes and links) that carry a display name, a URL and a
    /// client type.
    /// </summary>
    public interface ObjectWithDisplayNameAndUrlAndClientType : ObjectWithDisplayName, ObjectWithUrl, ObjectWithClientType
    {
    }
}
