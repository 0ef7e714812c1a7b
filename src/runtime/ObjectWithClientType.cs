/*
 * Read-only contract for objects that expose their CanvasAppType to callers.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public interface ObjectWithClientType
    {
        CanvasAppType CanvAppType { get; }
    }
}
