using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Helperclass for a node to determine what session and what client to open 
    /// and if additional parameters should be passed to the url when the node is navigated to. 
    /// </summary>
    public class NavigationContext
    {
        private readonly Node _node;
        private LsapiNavMode _navigationMode;

        /// <summary>
        /// Defaults: recorded to history, enabled, and window attributes parsed from an empty
        /// string.
        /// </summary>
        public NavigationContext(Node node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            _node = node;
            PutToHistory = true;
            Enabled = true;
            WindowAttributes = WindowOpenAttributes.Parse("");
        }

        /// <summary>
        /// Copies the navigation settings onto a new node; RfcDestinationDetails,
        /// KeepCurrentHighlighting and Title are not copied and keep their defaults.
        /// </summary>
        public NavigationContext Clone(Node node)
        {
            NavigationContext ret = new NavigationContext(node);
            ret.CallingSessionId = CallingSessionId;
            ret.DisableSidepanel = DisableSidepanel;
            ret.Postbody = Postbody;
            ret.ProtectedWork = ProtectedWork;
            ret.PutToHistory = PutToHistory;
            ret.SuspendCurrentSession = SuspendCurrentSession;
            ret.TerminationAttrKey = TerminationAttrKey;
            ret.WindowAttributes = WindowAttributes;
            ret._navigationMode = _navigationMode;
            ret.IsResolved = IsResolved;
            ret.Enabled = Enabled;
            ret.Tag = Tag;
            ret.StartUrl = StartUrl;
            return ret;
        }

        public Node Node
        {
            get { return _node; }
        }

        public bool HasRfcDestination
        {
            get { return _node.HasRfcDestination; }
        }

        public RfcDestinationDetails RfcDestinationDetails { get; set; }

        public SessionId CallingSessionId { get; set; }

        public bool DisableSidepanel { get; set; }

        public Postbody Postbody { get; set; }

        public bool ProtectedWork { get; set; }

        public bool PutToHistory { get; set; }
        /// <summary>
        /// Set this flag if content highlighting should be kept in the target view.
        /// </summary>
        public bool KeepCurrentHighlighting { get; set; }

       
        /// <summary>
        /// If set to true all sesssions will be suspended/made inactive.
        /// <remarks>In practice this property is only used for the history mode</remarks>
        /// </summary>
        public bool SuspendCurrentSession { get; set; }


        /// <summary>
        /// This property is only used when the node navigation mode is set to LsapiNavMode.NewSessionWithExitOption 
        /// </summary>
        public String TerminationAttrKey { get; set; }


        /// <summary>
        /// This property is only used when the node navigation mode is set to LsapiNavMode.NewFrame 
        /// </summary>
        public String StartUrl { get; set; }

        /// <summary>
        /// This property is only used when the node navigation mode is set to LsapiNavMode.NewFrame 
        /// </summary>
        public String Title { get; set; }

        public WindowOpenAttributes WindowAttributes { get; set; }

        public bool IsResolved { get; set; }

        public bool Enabled { get; set; }

        public object Tag { get; set; }
       
        #region Evaluation of navigation mode

        /// <summary>
        /// final navigation mode might not be changed on application tab if NAV_NODE is used.
        /// </summary>
        public LsapiNavMode NavigationMode
        {
            // Order of precedence: both undefined gives Existing; NewExternalBrowser from this
            // context, then from the node, wins; otherwise the node's mode is used only when this
            // context left its mode undefined, and an explicit context mode wins.
            get
            {
                if (_node.NavigationMode == LsapiNavMode.NotSpecified && _navigationMode == LsapiNavMode.NotSpecified)
                {                    
                    return LsapiNavMode.Existing;
                }
                else if (_navigationMode == LsapiNavMode.NewExternalBrowser)
                {
                    return _navigationMode;
                }
                else if (_node.NavigationMode == LsapiNavMode.NewExternalBrowser)
                {
                    return _node.NavigationMode;
                } 
                else if (_node.NavigationMode != LsapiNavMode.NotSpecified && _navigationMode == LsapiNavMode.NotSpecified)
                {
                    return _node.NavigationMode;
                }
                else 
                {
                    return _navigationMode;
                }
            }
            set { _navigationMode = value; }
        }

        #endregion
        

        public override string ToString()
        {
            // Shows the mode set on this context, not the computed NavigationMode, so it may read
            // Undefined.
            return String.Format("{0}: {1}", _navigationMode, _node.DisplayName);
        }
    }
}
