/*
 * Holds a connection's state together with free-form detail text. The state is fixed when the
 * object is built, but Details stays writable, so Connection.Disconnect(string) swaps in a fresh
 * status through Default and then overwrites its text. Default gives each known state a standard
 * text, and ToString joins state and details for the debugger display.
 */
using System;
using com.sap.nw.nwbc.util;
using System.Diagnostics;

namespace com.sap.nw.nwbc.model.api.runtime
{
    [DebuggerDisplay("{ToString()}")]
    public class ConnectionStatus : MarshalByRefObject
    {
        /// <summary>
        /// Readonly, so changing the state means building a new status object rather than changing
        /// this one.
        /// </summary>
        private readonly ConnectionState _state;

        public ConnectionState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Settable after construction; Connection.Disconnect(string) relies on this to replace the
        /// standard text set by Default.
        /// </summary>
        public String Details { get; set; }

        public ConnectionStatus(ConnectionState state, String details)
        {
            _state = state;
            Details = details;
        }

        /// <summary>
        /// Each call builds a new status with the standard text for the state; a state value
        /// outside the known six throws ArgumentException.
        /// </summary>
        public static ConnectionStatus Default(ConnectionState state)
        {
            switch (state)
            {
                case ConnectionState.Inactive:
                    return new ConnectionStatus(state, "Inactive");
                case ConnectionState.Offline:
                    return new ConnectionStatus(state, "Disconnected");
                case ConnectionState.Online:
                    return new ConnectionStatus(state, "Connected");
                case ConnectionState.TryToConnect:
                    return new ConnectionStatus(state, "Try to connect");
                case ConnectionState.ShutingDown:
                    return new ConnectionStatus(state, "Shutting down");
                case ConnectionState.VirtualOnline:
                    return new ConnectionStatus(state, "Virtual Online");
                default:
                    throw new ArgumentException("Unknown ConnectionState: " + state);
            }
        }

        public override String ToString()
        {
            // For example, a status from Default(Offline) prints as Offline {Disconnected} when
            // IsSet accepts the text; otherwise only the state name is printed.
            return State + (Details.IsSet() ? " {" + Details + "}" : "");
        }
    }
}
