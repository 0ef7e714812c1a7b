using System;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.model.query;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Allows the configuration of the flags for a navigation into the NWBC.
    /// </summary>
    public class NavigationContext
    {
        private readonly Node _node;
        private LsapiNavMode _navigationMode;

        /// <summary>
        /// Creates a new navigation context object using the specified node.
        /// </summary>
        /// <param name="node">The node on which's navigation this context can be used.</param>
        public NavigationContext(Node node)
        {
            if (node == null)
                throw new ArgumentNullException("node");

            _node = node;
            PutToHistory = true;

            Enabled = true;

            // Starts with the attributes parsed from an empty string instead of null.
            WindowAttributes = WindowOpenAttributes.Parse("");
        }
        /// <summary>
        /// /* ON_CLONE_NAVIGATION_CONTEXT */
        /// </summary>
        public NavigationContext Clone(Node node)
        {
            var result = new NavigationContext(node);
            result.CallingSessionId = CallingSessionId;
            result.DisableSidepanel = DisableSidepanel;
            result.Postbody = Postbody;
            result.ProtectedWork = ProtectedWork;
            result.PutToHistory = PutToHistory;
            result.SuspendCurrentSession = SuspendCurrentSession;
            result.TerminationAttrKey = TerminationAttrKey;
            result.WindowAttributes = WindowAttributes;
            // Copies the raw field, not the NavigationMode property, so the clone resolves the
            // mode against its own node.
            result._navigationMode = _navigationMode;
            result.IsResolved = IsResolved;
            result.Enabled = Enabled;
            result.Tag = Tag;
            result.AutoOpenJoule = AutoOpenJoule;
            result.StartUrl = StartUrl;
            result.FavoriteId = FavoriteId;
            return result;
        }

        /// <property>
        /// The associated node for this context.
        /// </property>
        public Node Node => _node;

        /// <property>
        /// Returns true, if an RFC destination is necessary for this node.
        /// </property>
        public Boolean HasRfcDestination => _node.HasRfcDestination;

        /// <summary>
        /// RFC destination details of this context (may be null).
        /// </summary>
        public RfcDestinationDetails RfcDestinationDetails { get; set; }

        /// <summary>
        /// After a new session was created, the old session has to be killed (suspended).
        /// To locate the right session the calling session ID is used.
        /// If no ID is given, the active session will be used.
        /// </summary>
        public SessionId CallingSessionId { get; set; }

        /// <summary>
        /// Starting in 2.1, the sidepance becomes a property of the session and so is modelled as active or inactive. It is only active for a node, where explicitly a 'show sidepanel' is requested, or where a service or transaction provides a sidepanel. It can temporariy become in active of higher priority panels overlap it.
        /// </summary>
        public Boolean DisableSidepanel { get; set; }

        /// <summary>
        /// Post body parameters to the app, which is called by navigation.
        /// </summary>
        public Postbody Postbody { get; set; }

        /// <summary>
        /// If true, the title and icon will not be beautified (for header-less (office stripe) navigation).
        /// Also screen shots (side panel titles) will be protected for the navigation.
        /// </summary>
        public Boolean ProtectedWork { get; set; }

        /// <summary>
        /// If true, any entry to this navigation should be put to the history.
        /// </summary>
        public Boolean PutToHistory { get; set; }

        /// <summary>
        /// If set to true, the runtime keeps this session always alive (never shut down a session until tab closed).
        /// </summary>
        public Boolean KeepAlive { get; set; }

        /// <summary>
        /// If true, an already left session can be started again (no new session must be started to navigate back to some old page).
        /// </summary>
        public Boolean IsRenavigation { get; set; }

        /// <summary>
        /// If true, the current favorite highlighting should be kept even though it is not a highlighted node.
        /// This is designed to be used together with renavigation.
        /// </summary>
        public Boolean KeepCurrentHighlighting { get; set; }

        /// <summary>
        /// If true, the current session should be suspended and the new session should be shown. If false, the current session will be terminated and the new session will be shown (still a single session case).
        /// </summary>
        public Boolean SuspendCurrentSession { get; set; }

        /// <summary>
        /// transaction argument key entered on the transaction tab
        /// </summary>
        public String TerminationAttrKey { get; set; }

        /// <summary>
        /// The URL used for starting up the NWBC.
        /// If no start URL is used, this will be null.
        /// </summary>
        public string StartUrl { get; set; }

        /// <summary>
        /// Title which is used for starting up the NWBC.
        /// If no start URL is used, this will be null.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Specifies how to open a window in case nav mode is 'new-app-window'. Can be used for sizing, etc.
        /// </summary>
        public WindowOpenAttributes WindowAttributes { get; set; }

        /// <summary>
        /// If this is set to true the resolver of this context is already used so don't resolve again (meaning ask again for type or connection).
        /// Only used for additional test cases.
        /// </summary>
        public Boolean IsResolved { get; set; }

        /// <summary>
        /// true, if the navigation is enabled, false else.
        /// </summary>
        public Boolean Enabled { get; set; }

        public Object Tag { get; set; }

        /// <summary>
        /// If set, then this is the id of a navigation (or the pseudo navigation favorite id of a favorite tile)
        /// to be used as a favorite id for tracking.
        /// </summary>
        public String FavoriteId { get; set; }

        /// <summary>
        /// If Node gets an estimate for calculating position of new Tab
        /// </summary>
        public Boolean ShowNextToCurrentTab { get; set; }

        /// <summary>
        /// When Joule is starting up do not issue the new navigation but just show the Joule window.
        /// </summary>
        public Boolean AutoOpenJoule { get; set; }

        /// <summary>
        /// Specifies a unique ID to identify the browser tab into which a target may be launched.
        /// </summary>
        public String TabId { get; set; }

        public LsapiNavMode NavigationMode
        {
            get
            {
                // Order of precedence: NotSpecified on both sides gives Existing.
                // NewExternalBrowser on either side wins, with the context checked before the
                // node. Then an explicit context mode beats the node mode. For example, node
                // NewTab with context NotSpecified gives NewTab.
                if (_node.NavigationMode == LsapiNavMode.NotSpecified && _navigationMode == LsapiNavMode.NotSpecified)
                    return LsapiNavMode.Existing;

                if (_navigationMode == LsapiNavMode.NewExternalBrowser)
                    return _navigationMode;

                if (_node.NavigationMode == LsapiNavMode.NewExternalBrowser)
                    return _node.NavigationMode;

                if (_node.NavigationMode != LsapiNavMode.NotSpecified && _navigationMode == LsapiNavMode.NotSpecified)
                    return _node.NavigationMode;
                return _navigationMode;
            }
            set { _navigationMode = value; }
        }

        public override String ToString()
        {
            // Shows the raw context mode, not the resolved NavigationMode.
            return String.Format("{0}: {1}", _navigationMode, _node.DisplayName);
        }

        public override Boolean Equals(Object obj)
        {
            var context = obj as NavigationContext;

            if ((context == null) || context.Node == null || this.Node == null || this.GetType() != obj.GetType())
                return false;

            if (Object.ReferenceEquals(this, context))
                return true;

            // Same node reference means equal. Otherwise equal only when node IDs match and both
            // URLs are set and equal, so two nodes without URLs never compare equal.
            if (this.Node == context.Node)
                return true;

            var myUrl = this.Node.Url;
            var otherUrl = context.Node.Url;
            if ((this.Node.Id.Equals(context.Node.Id)) && myUrl.IsSet() && otherUrl.IsSet() && myUrl.Equals(otherUrl))
                return true;

            return false;
        }

        public override Int32 GetHashCode()
        {
            // Hashes only the node ID, which equal contexts always share. Throws if the node ID is
            // null.
            return Node.Id.GetHashCode();
        }
    }
}
