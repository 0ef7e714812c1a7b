using System;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.cookiestore;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// This exception class is thrown, if a logon procedure is aborted
    /// </summary>
    public class LogonUnsuccessfulException : Exception
    {

        private readonly Connection _connection;
        private readonly LogonState _state;
        private readonly string _reason;

        /// <summary>
        /// The reason becomes the exception message; the connection and state are kept so handlers
        /// can tell which logon failed and how far it got.
        /// </summary>
        public LogonUnsuccessfulException(Connection connection, LogonState state, string reason)
            : base(reason)
        {
            _connection = connection;
            _state = state;
            _reason = reason;
        }

        /// <summary>
        /// This method returns the Actual Connection this is info about
        /// </summary>
        public Connection Connection { get { return _connection; } }

        /// <summary>
        /// Returns the actual state for this connection
        /// </summary>
        public LogonState State { get { return _state; } }
    }

    /// <summary>
    /// This exception class is thrown, if a system info procedure is aborted
    /// </summary>
    public class SystemInfoUnsuccessfulException : Exception
    {
        private readonly Connection _connection;
        private readonly LogonState _state;
        private readonly string _reason;

        /// <summary>
        /// Same shape as the logon exception, but only the connection is exposed; the state is kept
        /// but not readable from outside.
        /// </summary>
        public SystemInfoUnsuccessfulException(Connection connection, LogonState state, string reason)
            : base(reason)
        {
            _connection = connection;
            _state = state;
            _reason = reason;
        }

        /// <summary>
        /// This method returns the Actual Connection this is info about
        /// </summary>
        public Connection Connection { get { return _connection; } }
    }
}
