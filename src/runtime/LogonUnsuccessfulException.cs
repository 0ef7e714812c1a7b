/*
 * Exception for a failed logon that carries the Connection involved and the LogonState reached.
 * The reason text also becomes the exception Message.
 */
using System;

namespace com.sap.nw.nwbc.model.runtime
{
    public class LogonUnsuccessfulException : Exception
    {
        private readonly Connection _connection;
        private readonly LogonState _state;
        private readonly string _reason;

        public LogonUnsuccessfulException(Connection connection, LogonState state, string reason) : base(reason)
        {
            _connection = connection;
            _state = state;
            _reason = reason;
        }

        public Connection Connection {
            get { return _connection; }
        }

        public LogonState State {
            get { return _state; }
        }
    }
}
