/*
 * Scripting states; Undefined is the zero default, separate from Disabled and NotInstalled.
 */
namespace com.sap.nw.nwbc.model.runtime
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
