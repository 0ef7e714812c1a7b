using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Security;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.cookiestore;
using com.sap.nw.nwbc.util.trace;
using System.Threading.Tasks;
using SncSsoLogonMode = com.sap.nw.nwbc.model.runtime.SncSsoLogonMode;
using com.sap.nw.nwbc.browser_com.api.cookies;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// A connection represents a backend system logon. There can be several active connections.
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class Connection : MarshalByRefObject
    {
        /// <summary>
        /// Returns true when the URL may be loaded in the given connection.
        /// </summary>
        internal delegate bool CheckAgainstWhitelistDelegate(Connection connection, string url);

        public delegate void LogonFinished(Connection connection, CanvasWindowId windowId, Task<bool> loadingSystemInfoAndNavtreeTask);

        private readonly Runtime _runtime;

        /// <summary>
        /// A delegate that allows applications to influence the whitelist checks.
        /// The return value of this delegate determines if URLs are allowed in a connection or not. 
        /// If null (but if there is a whitelist for this connection) then the whitelist checks can't be influenced
        /// If applications want to check URLs against the whitelist, they can use Connection.CheckAgainstWhitelist
        /// </summary>
        internal static CheckAgainstWhitelistDelegate CheckAgainstWhitelist { private get; set; }

        public SncSsoLogonMode SncSsoMode { get; set; }
        public bool IsDefaultClient = false;
        /// <summary>
        /// Trigger Content Changed Events: Important for inplace connects 
        /// </summary>
        public bool TriggerContentChangedEv = false;

        /// <summary>
        /// This event is fired in the connect method after the system info and the navigation tree are loaded
        /// for haneling the startuppage opening or opening the startupapplications
        /// </summary>
        public event LogonFinished UICallBackLogonFinished;
        /// <summary>
        /// Fire the event after the system info and the navigation tree are loaded
        /// </summary>
        /// <param name="loadingSystemInfoAndNavtreeTask">awaitable task for LoadSystemInfo and LoadNavigationTree</param>
        public void FireUICallBackLogonFinished(CanvasWindowId windowId, Task<bool> loadingSystemInfoAndNavtreeTask)
        {
            // The null check avoids a NullReferenceException when no UI handler is subscribed;
            // subscribers run synchronously on the calling thread.
            if (UICallBackLogonFinished != null)
            {
                UICallBackLogonFinished(this, windowId, loadingSystemInfoAndNavtreeTask);
            }
        }

		/// <summary>
		/// A new connection starts Inactive, so IsActive is false until a state change.
		/// </summary>
		private ConnectionStatus _status = ConnectionStatus.Default(ConnectionState.Inactive);
        protected CanvasWindowId _windowId;
        private bool _isTemporaryConnection = false;

        /// <summary>
        /// Name must never be null because ToString and GetHashCode use it directly.
        /// </summary>
        private Connection(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
        }

        public Connection(string name, Runtime runtime)
            : this(name)
        {
            if (runtime == null)
                throw new ArgumentNullException("runtime");
            _runtime = runtime;
        }

        public Runtime Runtime
        {
            get
            {
                return _runtime;
            }
        }

        public virtual string Name { get; set; }

        public virtual string SystemId { get; set; }

        public virtual string Client { get; set; }

        public virtual string Description { get; set; }

        public virtual string ServerName { get; set; }

        public virtual Session Session
        {
            get
            {
                // The base connection has no session; subclasses that own one override this.
                return null;
            }
        }

		public virtual bool UsesWebDispatcher { get; set; }

		public bool IsLoggedIn
        {
            // Only Online counts as logged in; VirtualOnline and TryToConnect do not.
            get { return _status.State == ConnectionState.Online; }
        }

        /// <summary>
        /// The actual status of the connection
        /// </summary>
        public virtual ConnectionStatus Status
        {
            get { return _status; }
            // Status changes replace the whole status object, so code that still holds the old one
            // keeps seeing the old state.
            protected internal set { _status = value; }
        }

        /// <summary>
        /// Calls to the server to get the different system attributes. The result is cached.
        /// </summary>
        /// <param name="param"> system info parameter</param>
        /// <returns>value as string</returns>
        public virtual string GetSysParamValue(SystemInfoParamT param)
        {
            return null;
        }

        /// <summary>
        /// Calls to the server to get the different system attributes. The result is cached.
        /// </summary>
        /// <typeparam name="T">parameter type</typeparam>
        /// <param name="param">system info parameter</param>
        /// <returns>value as T, default (T) if string can't be converted to T</returns>
        public virtual T GetSysParamValueT<T>(SystemInfoParamT param)
        {
            return default(T);
        }

        /// <summary>
        /// Calls to the server to get the different system attributes. The result is cached.
        /// </summary>
        /// <param name="param">system info parameter</param>
        /// <returns>value as bool, false if string is null or result of ("x".Equal (string))</returns>
        public virtual bool GetSysParamValueAsBool(SystemInfoParamT param)
        {
            return false;
        }

        public virtual void ClearAll()
        {
        }

        public virtual string StartupUrl { get; set; }

        /// <summary>
        /// The base version goes straight to Online without talking to a backend; overrides do the
        /// real logon.
        /// </summary>
        public virtual async Task Connect(CanvasWindowId widowId)
        {
            _windowId = widowId;
            SetStatus(ConnectionState.Online);
        }
        /// <summary>
        /// Unlike the other overload, this one does not change the status and ignores the logon
        /// mode argument.
        /// </summary>
        public virtual async Task Connect(SncSsoLogonMode sncssoMode, CanvasWindowId windowId)
        {
            _windowId = windowId;
        }



        public virtual void TryConnect()
        {
            SetStatus(ConnectionState.TryToConnect);
        }

        public virtual void Disconnect()
        {
            SetStatus(ConnectionState.Offline);
        }

        public virtual void Disconnect(string details)
        {
            SetStatus(ConnectionState.Offline);
            // Details are set after SetStatus because SetStatus replaces the status object; in the
            // other order the text would be lost.
            Status.Details = details;
        }

        public virtual void Deactivate()
        {
            SetStatus(ConnectionState.Inactive);
        }

        public virtual void Shutdown()
        {
            // Ends Inactive like Deactivate, but with its own details text instead of the default
            // "Inactive".
            Status = new ConnectionStatus(ConnectionState.Inactive, "Connection shut down");
        }

        public void SetStatus(ConnectionState state)
        {
            Status = ConnectionStatus.Default(state);
        }

        public ICookieStore CookieStore
        {
            // Every connection returns the same shared internal cookie store, not one store per
            // connection.
            get { return CookieHandler.Instance.GetInternalCookieStore(); }
        }

        public virtual Session CreateSession(Node node)
        {
            return new Session(node);
        }

        public virtual async Task<ICollection<Node>> GetNavigationTree()
        {
            return null;
        }

        public virtual async Task<IEnumerable<Node>> GetMenuTree()
        {
            return null;
        }

        public virtual async Task<IEnumerable<Node>> GetHelpTree()
        {
            return null;
        }

        public virtual async Task<IEnumerable<Node>> GetPersonalizationTree()
        {
            return null;
        }

        public override string ToString()
        {
            // Example: an offline connection "Q1" with details "timeout" in runtime "R" gives "off
            // {timeout}  Q1 [R]"; an online one gives "on Q1 [R]". Offline with null details
            // relies on IsSet handling null.
            String statusPart = Status.State == ConnectionState.Inactive ? "dis " :
                                    (Status.State == ConnectionState.Offline ? "off " + (Status.Details.IsSet() ? "{" + Status.Details + "}" : "") + " " : "on ");
            return statusPart + Name + " [" + this.Runtime.Name + "]";
        }

        /// <summary>
        /// The hash depends on Name, which has a public setter, so renaming a connection while it
        /// sits in a hash set or dictionary key makes it unfindable.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Type that defines if the connection is realted to FIORI or SAP Gui
        /// </summary>
        public ConnectionType Type { get; set; }

        /// <summary>
        /// Returns the whether the connection is temporary or not. Temporary connection are
        /// auto-generated to start unknown applications and not to be stored in the users settings.
        /// </summary>
        public bool IsTemporaryConnection
        {
            get
            {
                // An explicit flag wins; otherwise the landscape entry decides, and without one
                // the connection is not temporary.
                if (_isTemporaryConnection) return _isTemporaryConnection;
                return LandscapeService != null && LandscapeService.IsTemporary;
            }
            set { _isTemporaryConnection = value; }
        }

        /// <summary>
        /// This property defines the actual url that serves as a startup point
        /// </summary>
        public virtual string Url { get; set; }

        /// <summary>
        /// The actual Language of the ABAP system. Client specific property.
        /// </summary>
        public virtual string Language { get; set; }
        
        /// <summary>
        /// The name of the actual logged-on user
        /// </summary>
        public virtual string CurrentUser
        {
            get { return ""; }
        }


        /// <summary>
        /// Based on the internal navigation tree a node is determined . Uses <see cref="GetNavigationTree"/>
        /// </summary>
        /// <param name="nodeId">The id defining the node that should be found</param>
        /// <returns><see cref="Node" /> if the node could be exactly identified, otherwise null .</returns>
        public virtual async Task<Node> FindNode(string nodeId)
        {
            return null;
        }

        /// <summary>
        /// Based on the navigation tree check canvas app type and actual url
        /// </summary>      
        /// <param name="canvasAppType">The type of canvas app that is required <see cref="CanvasAppType" /></param>
        /// <param name="url">The url that can be used as a further valiation point. If not speciefied, pass an empty string.</param>
        /// <returns>The matching nodes</returns>
        public virtual List<Node> FindMatchingNodes(CanvasAppType canvasAppType, string url)
        {
            return new List<Node>();
        }

        /// <summary>
        /// Based on the internal link list a link is determined . Uses <see cref="Link"/>
        /// </summary>
        /// <param name="linkId">The id defining the link that should be found</param>
        /// <returns><see cref="Link" /> if the link could be exactly identified, otherwise null .</returns>
        public virtual Link FindLink(string linkId)
        {
            return null;
        }


        public virtual IEnumerable<Cookie> GetCookies(string url)
        {
            yield break;
        }

        public virtual IEnumerable<Cookie> GetCookies(string url, string cookieName)
        {
            yield break;
        }

        public virtual CookieContainer GetCookieContainer(Uri url)
        {
            return null;
        }

        public virtual void GetProxyCredentials(out string proxyUser, out SecureString proxyPassword)
        {
            proxyUser = null;
            proxyPassword = null;
        }

        public virtual void SetProxyCredentials(string user, SecureString password)
        {
        }

        public virtual void UpdateCookieStoreFromResponse(Uri uri, HttpWebResponse response)
        {
        }

        public virtual IEnumerable<string> Whitelist
        {
            get { return null; }
        }

        /// <summary>
        /// Always usually set if connection is connected - used for connection recovery
        /// </summary>
        public virtual ILandscapeItem LandscapeService { get; internal set; }

		public virtual bool CreatedByAdmin
		{
			get { return false; }
		}


        public virtual void EnhanceRequestWithHeaderSettings(ref HttpWebRequest request)
        {

        }

        public virtual void EnhanceUrl(bool addSapClientAndNwbcContext, ref string url)
        {

        }

		internal virtual void EnhanceRequestWithHeaderSettings(ref WinInetHttpRequest request)
		{

		}

        public virtual async Task<bool> ResolveAndNavigate(NavigationResolvingRequest resolvingRequestData)
        {
            return false;
        }

        public virtual string[] BaseUrlPrefixes
        {
            // Path prefixes that mark a URL as belonging to the NWBC/UI2 service; a new array is
            // built on each read.
            get { return new string[] { "/ui2/nwbc", "/sap/bc/ui2/nwbc", "/nwbc", "/sap/bc/nwbc" };}
        }

        public virtual LsapiInfo Lsapi
        {
            get
            {
                // Only Type is derived from the connection; Version and FeatureBits keep the
                // LsapiInfo defaults.
                LsapiInfo result = new LsapiInfo
                    {
                        Type = ConvertToLsapiConnectionType(Type),
                    };
                return result;
            }
        }


        protected LsapiConnectionType ConvertToLsapiConnectionType(ConnectionType type)
        {
            if (type == ConnectionType.FIORI)
            {
                return LsapiConnectionType.FLP;
            }
            else if (type == ConnectionType.SAPGUI)
            {
                return LsapiConnectionType.SAPGUI;
            }
            // Any connection type other than FIORI and SAPGUI maps to Default.
            return LsapiConnectionType.Default;
        }

        public string ParentLandscapeServiceGuid { get; internal set; }
    }
}
