/*
 * Two kinds of navigation request; TargetNavigation is the zero default.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum NavigationRequestType
    {
        TargetNavigation,
        OBN
    }
}
