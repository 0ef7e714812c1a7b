/*
 * Supplies a single runtime that owns four built-in connections (none, web, temporary and local),
 * each of which sets its own status and type in its constructor because no landscape entry
 * describes it. The runtime itself loads an empty connection list, creates no temporary landscape
 * service, declines every landscape service in CanHandleService, and maps any service it is asked
 * to turn into a connection onto the "none" connection.
 */
using System;
using System.Collections.Generic;
using com.sap.nw.nwbc.model.landscape;
using com.sap.nw.nwbc.util.win32;
using System.Threading.Tasks;
using com.sap.nw.nwbc.model.api;
using com.sap.nw.nwbc.translation.api;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// A runtime for connections that are maintained and named internally (no connection, web, temporary
    /// and local connections). As these connections do not have a landscape definition
    /// (see <see cref="ILandscapeService"/>), they set a default status and type themselves.
    /// </summary>
    public class SyntheticRuntime : Runtime
    {
        /// <summary>
        /// These initializers read Instance, so the singleton runtime is created while these fields
        /// are first initialized, and all four built-in connections are bound to that same runtime
        /// object.
        /// </summary>
        public static Connection NO_CONNECTION = new Connection("<none>", Instance);
        public static Connection WEB_CONNECTION = new WebConnection("<www>", Instance);
        public static Connection TEMP_CONNECTION = new TempConnection("<temp>", Instance);
        public static Connection LOCAL_CONNECTION = new LocalConnection("<local>", Instance);

        /// <summary>
        /// Of the four built-in connections only this one derives from SyntheticConnection, so the
        /// navigation check in SecurityUtil judges its URLs by the active non-synthetic
        /// connection's whitelist, while the none, temp and local connections are checked against
        /// their own.
        /// </summary>
        public class WebConnection : SyntheticConnection
        {
            public WebConnection(string name, Runtime runtime) : base(name, runtime)
            {
                this.Status = ConnectionStatus.Default(ConnectionState.Offline);
                this.Type = ConnectionType.WEB;
            }
        }

        internal class TempConnection : Connection
        {
            public TempConnection(string name, Runtime runtime) : base(name, runtime)
            {
                this.Status = ConnectionStatus.Default(ConnectionState.Offline);
                this.Type = ConnectionType.TEMP;
            }
        }

        private class LocalConnection : Connection
        {
            public LocalConnection(string name, Runtime runtime) : base(name, runtime)
            {
                this.Status = new ConnectionStatus(ConnectionState.Inactive, "file protocol");
                this.Type = ConnectionType.LOCAL;
            }

            /// <summary>
            /// Builds a fresh one-entry list on every read that admits any file URL; the security
            /// whitelist builder trims, lowercases and parses it like any other entry.
            /// </summary>
            public override IEnumerable<string> Whitelist
            {
                get
                {
                    List<string> result = new List<string>();
                    result.Add("file:///*");
                    return result;
                }
            }

            /// <summary>
            /// A local connection has nothing to connect to, so the request is only logged and
            /// turned into a deactivation.
            /// </summary>
            public override async System.Threading.Tasks.Task Connect(CanvasWindowId windowId)
            {
                Log.Warn("Tried to connect local connection");
                Deactivate();
            }

            public override void Deactivate()
            {
                Log.Warn("Tried to deactivate local connection");
                base.Deactivate();
            }
        }


        public const string SYNTHETIC_NODE_PREFIX = "SYNTH:";

        private static SyntheticRuntime _instance;
        public static SyntheticRuntime Instance
        {
            get
            {
                // Created on first access and reused afterwards; the private constructor keeps any
                // other instance from being made.
                return _instance ?? (_instance = new SyntheticRuntime());
            }
        }

        internal List<Connection> _connections = null;

        private SyntheticRuntime()
        {
            this.Name = "SyntheticRuntime";
        }

        public override List<Connection> Connections
        {
            get
            {
                // Built once on first read from LoadConnections, which yields an empty list here;
                // later reads return that same list object.
                if (this._connections == null)
                    this._connections = LoadConnections();
                return this._connections;
            }
        }

        protected override List<Connection> LoadConnections()
        {
            return new List<Connection>();
        }

        public override ILandscapeService CreateTempLandscapeService(Uri uri, string user, string language, string abapClient, ConnectionType type, string systemId = null, bool addToLocalLandscape = false)
        {
            return null;
        }

        protected override Connection CreateConnection(ILandscapeService service)
        {
            return SyntheticRuntime.NO_CONNECTION;
        }

        protected override bool CanHandleService(ILandscapeService lService)
        {
            return false;
        }
    }
}
