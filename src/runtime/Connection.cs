using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using com.sap.nw.nwbc.model.api;
using com.sap.nw.nwbc.model.landscape;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.model.runtime.backend;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// A connection is the access component to a server providing the content. There can be many connections within
    /// a system landscape. The connection knows the server and needs credentials to authenticate the logon process
    /// to the server.
    /// <br/>
    /// The connection interface provides basic information about a connection and it provides operations on the
    /// connection, which can be triggered by the user or by the NWBC model.<br/>
    /// A connection may have the following state and server purpose:
    /// <ul>
    /// <li><see cref="ConnectionState.Online"/>: The connection is online and the runtime know that the server
    ///     is online.
    ///     In this case the user has been authenticated and the connection has granted some privileges.
    /// </li>
    /// <li><see cref="ConnectionState.Offline"/>: The connection is offline and the runtime do not know, if the
    ///     server is online or offline.
    ///     If the state was <b>Online</b> and the server is no longer available, the last state was offline.
    /// </li>
    /// <li><see cref="ConnectionState.Inactive"/>: The connection was never opened. There is no runtime
    ///    information available.
    /// </li>
    /// </ul>
    /// <br/>
    /// Prerequisites from UI:
    /// <ul>
    /// <li>Show the connection purpose: Is it a system (like production or  eLearning) or is it a server in a system
    ///   landscape</li>
    /// <li>Show the connection state for all connections: online, offline or inactive</li>
    /// <li>Show user for all active connections. In connection configuration show the user for the active connection
    ///   and for other connections a predefined user or ”(dynamic user at logon)”.</li>
    /// <li>For inactive connections (for example from a previous user): Disable the subtree for this connection.</li>
    /// </ul>
    /// </summary>
    public class Connection : MarshalByRefObject
    {
        /// <summary>
        /// Raised only by SetStatus, and only when the state value actually changes. Setting the
        /// same state again fires nothing.
        /// </summary>
        public Action<Connection, ConnectionState> ConnectionStateChanged /* ON_STATUS_CHANGED_FROM_SESSION_ID */;
        public Action<Connection, CanvasWindowId, Task<bool>> LogonFinished;

        private readonly Runtime _runtime;
        private ILandscapeService _landscapeService;

        private IBackend _backend;

        protected String _url;
        protected String _language;
        protected String _client;
        protected String _user;
        protected Boolean _isTemporaryConnection;
        protected CanvasWindowId _windowId;

        /// <summary>
        /// A new connection starts Inactive until a constructor or SetStatus changes it.
        /// </summary>
        private ConnectionStatus _status = ConnectionStatus.Default(ConnectionState.Inactive);

        /// <summary>
        /// /* ON_STARTUP_URL */
        /// </summary>
        public Boolean IsExternalStartup { get; set; }
        public string StartupUrl { get; set; }

        /// <property>Type of this connection and thus the main protocol to use.</property>
        public ConnectionType Type { get; set; } /*AH_CONNECTION_TYPE*/

        /// <summary>
        /// Allow this Connection to login
        /// </summary>
        public SncSsoLogonMode SncSsoMode { get; set; } /*AH: SNC_LOGON_MODE_3824, FIORI_IS_SSO_ENABLED_3566*/

        /// <summary>
        /// True, if the connection provides the OSS Mode.
        /// The OSS is a special product line with some additional commands.
        /// </summary>
        public Boolean IsOss { get; set; }

        /// <summary>
        /// The key for the settings to store or retrieve information from the properties sheet
        /// </summary>
        protected String ScopePrefix = "";

        public Connection(String name, Runtime runtime)
        {
            this.Name = name;
            _runtime = runtime;
            _backend = new NullBackend();
        }

        /// <summary>
        /// Assigning LandscapeService first also copies the service's Name and Type onto this
        /// connection. Setting Status then fires ConnectionStateChanged only when the state differs
        /// from Inactive.
        /// </summary>
        public Connection(Runtime runtime, ILandscapeService lService, ConnectionState state = ConnectionState.Inactive)
        {
            _runtime = runtime;
            this.LandscapeService = lService;
            this.Status = ConnectionStatus.Default(state); /* ON_STATUS_CHANGED_FROM_SESSION_ID */
            _backend = new NullBackend();
        }

        /// <property>
        /// Runtime in this connection is used.
        /// </property>
        public Runtime Runtime => _runtime;

        /// <property>
        /// Landscape service to describe this connection.
        /// </property>
        public virtual ILandscapeService LandscapeService
        {
            get => _landscapeService;
            internal set
            {
                // A null service is stored without clearing the Name or Type copied from an
                // earlier service.
                _landscapeService = value;
                if (_landscapeService != null)
                {
                    this.Name = value.Name;
                    this.Type = _landscapeService.Type.ToConnectionType();
                }
            }
        }

        public virtual String Url
        {
            // A locally set value overrides the landscape service value. An empty local value
            // falls back to the service, or to null without one. Language, Client and User follow
            // the same rule.
            get => _url.IsSet() ? _url : _landscapeService?.Url;
            set => _url = value;
        }

        public virtual String Language
        {
            get => _language.IsSet() ? _language : _landscapeService?.Language;
            set => _language = value;
        }

        public virtual String Client
        {
            get => _client.IsSet() ? _client : _landscapeService?.Client;
            set => _client = value;
        }

        public virtual String User
        {
            get => _user.IsSet() ? _user : _landscapeService?.User;
            set => _user = value;
        }

        public virtual String SystemId
        {
            get
            {
                if (_landscapeService == null)
                    return null;

                return _landscapeService.SystemID.IsSet()
                    ? _landscapeService.SystemID
                    : null;
            }
        }

        public virtual String Description
        {
            get
            {
                if (_landscapeService == null)
                    return null;

                return _landscapeService.Description.IsSet()
                    ? _landscapeService.Description
                    : null;
            }
        }
        public virtual String ServerName
        {
            get
            {
                if (_landscapeService == null)
                    return null;
                return _landscapeService.AppServer.IsSet()
                    ? _landscapeService.AppServer
                    : null;
            }
        }

        public virtual String CurrentUser
        {
            get { return ""; }
        }

        /// <summary>
        ///	 If true, then this connection should be visible for all users in JouleAdmin, but not in operator mode
        /// </summary>
        public virtual bool CreatedByAdmin => _landscapeService == null ? false
                                              : RuntimeServices.LandscapeAccess?.IsCreatedByAdmin(_landscapeService.GUID) == true;

        public virtual Boolean IsTemporaryConnection
        {
            /* AH_CONNECTION_IS_MANUAL_CONFIG */
            get
            {
                if (_landscapeService == null)
                    return _isTemporaryConnection;

                // Once the local flag is true it wins. Otherwise the landscape service decides.
                return _isTemporaryConnection
                    ? true
                    : _landscapeService.IsTemporary;
            }
            set => _isTemporaryConnection = value;
        }

        public String ServiceName => _landscapeService?.Name;

        /// <summary>
        /// Current state of the connection. See the state propery in the class Session.
        /// Additionally, notification events are provided, then the state is changed.
        /// </summary>
        /// <code>{state = online: {host: server} rfc_dest: conn}</code>
        public virtual ConnectionStatus Status { get => _status; protected internal set { SetStatus(value.State); _status = value; } }

        public void SetStatus(ConnectionState state)
        {
            if (_status.State != state)
            {
                // A new default status replaces the old one on every change, so earlier Details
                // are discarded. Callers set Details after the change.
                _status = ConnectionStatus.Default(state); /* ON_STATUS_CHANGED_FROM_SESSION_ID */
                ConnectionStateChanged?.Invoke(this, state);
            }
        }

        /// <summary>
        /// Connect to the server.
        /// </summary>
        public virtual async Task Connect(CanvasWindowId windowId)
        {
            _windowId = windowId;
            // This base version only stores the window and marks the connection Online, with no
            // server contact.
            SetStatus(ConnectionState.Online);
        }

        public virtual async Task Connect(SncSsoLogonMode sncssoMode, CanvasWindowId windowId)
        {
            // Unlike the other overload, this one leaves the status unchanged.
            _windowId = windowId;
        }

        public Boolean IsLoggedIn => _status.State == ConnectionState.Online;

        /// <summary>
        /// Disconnect this connection but keep the runtime as active. The state transaction INIT is kept and when
        /// connecting again the connection is activated on the same state. This operation has no influence to
        /// the old page context. They will not be notified. The runtime notify the disconnect, allowing
        /// the UI to deactivate panes and views with lost runtime state.
        /// </summary>
        public virtual void Disconnect(String details = "")
        {
            /* ON_STATUS_CHANGED_FROM_SESSION_ID */
            this.SetStatus(ConnectionState.Offline);
            // Must follow SetStatus, because a state change replaces the status object and would
            // lose Details set before it.
            this.Status.Details = details;
        }

        /// <summary>
        /// Deactivate this connection and destroy state transaction. When connecting again
        /// the runtime has to connect on server side, create a state transaction and send an initial request.
        /// That must look like loading a new IE URL, when daring ActiveX.
        /// This operation has no influence to the old page context. They will not be notified.
        /// </summary>
        public virtual void Deactivate()
        {
            SetStatus(ConnectionState.Inactive);
        }

        /// <summary>
        /// Shut down the runtime dependent resources of this connection and the corresponding sessions.
        /// The connection instances itself are not affected, so new resources or sessions can be created
        /// for this connection when necessary.
        /// This operation is called when the runtime shall be shut down. It has to be
        /// session dependent when all sessions are closed.
        /// </summary>
        public virtual void Shutdown()
        {
            SetStatus(ConnectionState.Inactive);
            // Set after the state change for the same reason as in Disconnect.
            Status.Details = "Connection shut down";
        }

        /// <summary>
        /// Clear all connection data (e.g. passwords). Called when the application exits.
        /// </summary>
        public virtual void ClearAll() { }

        public virtual async Task TrySendLogoffRequest() { }

        public virtual String Name { get; set; }

        public virtual LsapiInfo Lsapi => new LsapiInfo(LsapiConnectionType.Default);

        public virtual Session CreateSession(Node node) => new Session(node);

        /// <property>
        /// This is the directory name where all settings files are stored for a given connection.
        /// This is a combination of the system ID, the landscape GUID and the scope prefix. This
        /// allows us to distinguish the settings by system.
        /// The property is used for resources, settings and themes.
        /// </property>
        public virtual String SettingsScope
        {
            get
            {
                // An unset SystemId or GUID becomes a placeholder, for example "NO-SID_NO-GUID_"
                // when the scope prefix is empty.
                String sid = SystemId.IsSet() ? SystemId : "NO-SID";
                String guid = "NO-GUID";
                if ((LandscapeService != null) && LandscapeService.GUID.IsSet())
                {
                    guid = LandscapeService.GUID;
                }

                String result = "";
                try
                {
                    result = sid + "_" + guid + "_" + ScopePrefix;
                }
                catch (Exception e)
                {
                    /// settings will be read from or saved to dir named NONE
                    /// where all settings will be merged together and not by
                    /// system.
                    result = "NONE_SCOPE";
                    Log.LogException(e, "Getting scope for settings failed");
                }
                return result;
            }
        }

        public virtual IBackend Backend
        {
            // Never returns null. A null backend is answered with a fresh NullBackend on each
            // read.
            get => _backend ?? new NullBackend();
            set => _backend = value;
        }

        public virtual IEnumerable<string> Whitelist => null;

        /// <summary>
        /// Combines Name, SystemId, Client, Url and landscape GUID with the 17/23 scheme, counting
        /// null as 0. Url and Client use the fallback getters, so the hash changes when those
        /// values or the service change.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + (Name != null ? Name.GetHashCode() : 0);
            hash = hash * 23 + (SystemId != null ? SystemId.GetHashCode() : 0);
            hash = hash * 23 + (Client != null ? Client.GetHashCode() : 0);
            hash = hash * 23 + (Url != null ? Url.GetHashCode() : 0);
            hash = hash * 23 + (LandscapeService?.GUID != null ? LandscapeService.GUID.GetHashCode() : 0);
            return hash;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            Connection compare = obj as Connection;
            if (compare == null)
                return false;

            // Equality compares the fields GetHashCode combines, so it also changes whenever
            // those fields change.
            return Name == compare.Name && SystemId == compare.SystemId && Client == compare.Client
                && Url == compare.Url && LandscapeService?.GUID == compare.LandscapeService?.GUID;
        }

        public override String ToString()
        {
            // Output looks like "Connection: off {details} Name [runtime]". Offline shows Details
            // only when they are set.
            var state = Status.State == ConnectionState.Inactive
                ? "dis "
                : Status.State == ConnectionState.Offline
                    ? "off "
                      + (Status.Details.IsSet() ? "{" + Status.Details + "}" : "")
                      + " "
                    : "on ";
            String myType = this.GetType().Name;
            // Throws when Runtime is null, which can happen with either constructor.
            return myType + ": " + state + Name + " [" + this.Runtime.Name + "]";
        }
    }
}
