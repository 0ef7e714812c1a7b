/*
 * Carries a ConnectionStatus with a login event and declares the matching handler delegate; the
 * status cannot be replaced once the args are built.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class LoginEventArgs: EventArgs
    {
        private readonly ConnectionStatus _status;

        public LoginEventArgs(ConnectionStatus status)
        {
            _status = status;
        }

        public ConnectionStatus Status
        {
            get { return _status; }
        }
    }

	public delegate void LoginEventHandler(object sender, LoginEventArgs e);
}
