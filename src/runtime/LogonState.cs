/*
 * Possible outcomes of a logon attempt, with NotLoggedIn as the zero default.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum LogonState
    {
        NotLoggedIn,
        LogInFailed,
        UserAborted,
        LoggedIn
    }
}
