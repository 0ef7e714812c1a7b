/*
 * Exception for a failed retrieval of system information that keeps the Connection, a LogonState
 * and the reason, which also becomes the Message. Only the Connection is exposed as a property.
 */
using System;

namespace com.sap.nw.nwbc.model.runtime
{
    public class SystemInfoUnsuccessfulException : Exception
    {
        private readonly Connection _connection;
        private readonly LogonState _state;
        private readonly string _reason;

        public SystemInfoUnsuccessfulException(Connection connection, LogonState state, string reason) : base(reason)
        {
            _connection = connection;
            _state = state;
            _reason = reason;
        }

        public Connection Connection
        {
            get { return _connection; }
        }
    }
}
