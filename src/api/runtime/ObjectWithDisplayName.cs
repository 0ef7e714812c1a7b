/*
 * Exposes a read-only DisplayName string, matching the getter of the same name on IImmutableNode2.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public interface ObjectWithDisplayName
	{
		string DisplayName { get; }
	}
}
