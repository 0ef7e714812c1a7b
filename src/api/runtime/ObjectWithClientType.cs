/*
 * Exposes a read-only CanvAppType, the same member name and type IImmutableNode2 declares.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public interface ObjectWithClientType
	{
		CanvasAppType CanvAppType { get; }
	}
}
