/*
 * Exposes a read-only Description string, matching the getter of the same name on IImmutableNode2.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public interface ObjectWithDescription
	{
		string Description { get; }
	}
}
