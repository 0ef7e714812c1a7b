/*
 * Three connection kinds; an unset field reads as Default, the zero value.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum LsapiConnectionType
    {
        Default,
        FLP,
        SAPGUI
    }
}
