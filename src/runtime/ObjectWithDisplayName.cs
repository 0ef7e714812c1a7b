/*
 * Read-only contract for objects that expose a name meant for display.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public interface ObjectWithDisplayName
    {
        string DisplayName { get; }
    }
}
