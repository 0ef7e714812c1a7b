/*
 * SAP GUI scripting states, with Undefined as the zero default value.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public enum SapGuiScriptingState
	{
		Undefined,
		Disabled,
		Running,
		NotRunning,
		Recording,
		NotInstalled
	}
}
