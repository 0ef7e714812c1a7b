/*
 * Connection kinds with fixed integer values; 1 is unused, so NONE is 0 and ABAP is 2.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public enum ConnectionType
	{
		NONE = 0,
		ABAP = 2,
		PORTAL_SUITE = 3,
		WEB = 4,
		TEMP = 5,
		LOCAL = 6,
		SAPGUI = 7,
		ABAP_WITHOUT_LOGIN = 8,
		PORTAL_WITHOUT_LOGIN = 9,
		FIORI = 10
	}
}
