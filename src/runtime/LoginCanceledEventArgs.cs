/*
 * Carries the reason text for a canceled login to event handlers.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public class LoginCanceledEventArgs
    {
        public string Reason { get; set; }

        public LoginCanceledEventArgs(string reason)
        {
            Reason = reason;
        }
    }
}
