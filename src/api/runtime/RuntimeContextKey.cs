/*
 * Keys naming runtime context lookups, numbered implicitly from zero in declared order.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public enum RuntimeContextKey
	{
		GetAssociatedApps,
		GetGuiTags4Screen,
		Ext2Int,
	}
}
