/*
 * Parameterless delegate that returns an untyped object result to its caller.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public delegate object ScriptHandler();
}
