/*
 * Kinds of persisted data, with None as the zero default value.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public enum PersistedDataType
	{
		None,
		NwbcOptions,
		Favorites,
		Recents,
		Tabs,
		LocalBcCache,
		ChromiumCache,
		EdgeCache,
		Trace
	}
}
