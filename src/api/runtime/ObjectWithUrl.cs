/*
 * Exposes a read-only Url string, matching the getter of the same name on IImmutableNode2.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public interface ObjectWithUrl
	{
		string Url { get; }
	}
}
