/*
 * Three screen states, ordered from NotSupported through Supported to Active.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum SapGuiScreenPersonasStates
    {
        NotSupported,
        Supported,
        Active
    }
}
