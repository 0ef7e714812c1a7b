namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// For navigation objects (nodes and links) that have a display name, a URL and a client type.
	/// </summary>
	public interface ObjectWithDisplayNameAndUrlAndClientType : ObjectWithDisplayName, ObjectWithUrl, ObjectWithClientType
	{
	}
}
