/*
 * Pairs a ConnectionState with a free-text details string, and derives from MarshalByRefObject so
 * it can be used across application domain boundaries by reference. Default builds a status with a
 * fixed display text for each of the six known states and throws for any other value. ToString
 * renders the state name followed by the details in braces when details are set.
 */
using System;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.runtime {
    public class ConnectionStatus : MarshalByRefObject {
        /// <summary>
        /// The state is readonly and fixed at construction, while Details stays writable afterward.
        /// </summary>
        private readonly ConnectionState _state;

        public ConnectionState State {
            get { return _state; }
        }

        public string Details { get; set; }

        public ConnectionStatus(ConnectionState state, string details) {
            _state = state;
            Details = details;
        }

        public static ConnectionStatus Default(ConnectionState state) {
            switch (state) {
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
            }

            // Reached only for values outside the six cases above, such as an integer cast to
            // ConnectionState that matches no member.
            throw new ArgumentException("Unknown ConnectionState: " + state);
        }

        public override string ToString() {
            // Example: Online with Details "Connected" gives "Online {Connected}", while Online
            // with unset details gives just "Online".
            return State + (Details.IsSet() ? " {" + Details + "}" : "");
        }
    }
}
