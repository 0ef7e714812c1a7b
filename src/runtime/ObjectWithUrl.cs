/*
 * Read-only contract for objects that expose a URL string to callers.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public interface ObjectWithUrl
    {
        string Url { get; }
    }
}
