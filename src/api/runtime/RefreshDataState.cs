/*
 * Three refresh scopes, from none through the same system to all; NoRefresh is zero.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public enum RefreshDataState
	{
		NoRefresh,
		RefreshSameSystem,
		RefreshAll
	}
}
