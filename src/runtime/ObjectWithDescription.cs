/*
 * Read-only contract for objects that expose a description string to callers.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public interface ObjectWithDescription
    {
        string Description { get; }
    }
}
