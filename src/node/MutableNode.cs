using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.util;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using com.sap.nw.nwbc.util.trace;
using System;

namespace com.sap.nw.nwbc.model.node
{
    /// <summary>
    /// Valid to changed node object. Can either wrap an immutable node objec, or support all features directly.
    /// When proxy: only link to immutable node and class is used to record changes. When retrieved getting values
    /// check backward link.
    /// Otherwise wrap node completely and entire class must support appropriate behaviour.
    /// </summary>
    public class MutableNode : Node, IMutableNode2, IImmutableNode2
    {
        /// <summary>
        /// Shared by all instances and incremented without locking, so ids generated from several
        /// threads at once can collide.
        /// </summary>
        private static int __nextFreeNumber = 1;
        protected bool _isNavigationNode = false;

        /// <summary>
        /// Keeps a caller-supplied id as is; only an unset id gets the prefix plus the next counter
        /// value, e.g. the third generated id ends in 3.
        /// </summary>
        private static string GenerateId(string id)
        {
            if (!id.IsSet())
            {
                return MUTABLE_ID_PREFIX + __nextFreeNumber++;
            }
            else
            {
                return id;
            }
        }

        public bool IsNavigationNode
        {
            get { return _isNavigationNode; }
        }

        /// <summary>
        /// Wraps an existing node. Its connection and id are reused, and every property falls back
        /// to it until changed locally through Change.
        /// </summary>
        public MutableNode(Node node) : this(node.Connection, node.Id)
        {
            _node = node;
            // A wrapped backend node always counts as a navigation node; a wrapped MutableNode
            // passes on its own flag.
            if (node is MutableNode)
            {
                if ((node as MutableNode).IsNavigationNode)
                    _isNavigationNode = true;
            }
            else
            {
                _isNavigationNode = true;
            }
            // Carries over the deferred display name state so that UpdateDisplayName still works
            // on the wrapper.
            if (node is MutableNode)
                this.DetermineDisplayNameLater = (node as MutableNode).DetermineDisplayNameLater;
        }

        /// <summary>
        /// Not overwriting node...
        /// </summary>
        private readonly Node _node;

        // displayname
        private bool _displayNameSet;
        private string _displayName;

        // description
        private bool _descriptionSet;
        private string _description;

        // navigation mode
        private bool _navModeSet;
        private LsapiNavMode _navMode;

        // url
        private bool _urlSet;
        private string _url;

        // canvasAppType
        private bool _canvasAppTypeSet;
        private com.sap.nw.nwbc.model.runtime.CanvasAppType _canvasAppType;

        //rfcDestinationName
        private string _rfcDestinationName = null;

        /// <summary>
        /// Constructor for a new navigation node. A random id will be generated.
        /// </summary>
        public MutableNode(Connection connection, string id) : base(connection, GenerateId(id))
        {
        }

        // iconurl
        private bool _iconUrlSet;
        private string _iconUrl;

        private readonly Node _parent;

        // children
        private readonly List<Link> _links = new List<Link>();
        private List<Node> _children = new List<Node>();

        // service map icon url
        private bool _serviceMapIconUrlSet;
        private string _serviceMapIconUrl;

        // isServiceMap
        private bool? _isServiceMap = null;
        private bool? _isHidden = null;
        private bool? _isDisabled = null;
        private bool? _isEmphasized = null;
        private bool? _isRarelyUsed = null;
        private bool? _isSingleTopLevel = null;

        // side panel applications
        private IList<Node> _sidePanelApplications = null;
        private bool _sidePanelApplicationsSet;

        // links
        private bool _linksSet;

        public MutableNode(Connection connection, string displayName, string id, string url, CanvasAppType canvasAppType, string flpUrl)
            : base(connection, GenerateId(id))
        {
            // Display name falls back to the url, then to a single space, so it is never null or
            // empty on these constructors.
            Change.DisplayName = displayName.IsSet() ? displayName : url.IsSet() ? url : " ";
            Change.Url = url;
            Change.CanvAppType = canvasAppType;
            FlpUrl = flpUrl;
        }

        public MutableNode(Connection connection, string displayName, string id, string url, CanvasAppType canvasAppType)
            : base(connection, GenerateId(id))
        {
            Change.DisplayName = displayName.IsSet() ? displayName : url.IsSet() ? url : " ";
            Change.Url = url;
            Change.CanvAppType = canvasAppType;
        }

        /// <summary>
        /// Constructor for a new child/sibling navigation node. A random id will be generated.
        /// </summary>
        public MutableNode(Connection connection, Node parent, string displayName, string id, string url, CanvasAppType canvasAppType) : this(connection, displayName, id, url, canvasAppType)
        {
            _parent = parent;
        }

        /// <summary>
        /// As an internal node to hold "children"
        /// </summary>
        public MutableNode(Connection connection, Node parent, string displayName, string id, string url, CanvasAppType canvasAppType, bool isNavigationNode) : this(connection, parent, displayName, id, url, canvasAppType)
        {
            _isNavigationNode = isNavigationNode;
        }

        /// <summary>
        /// General constructor...
        /// </summary>
        public MutableNode(Connection connection, Node parent, string displayName, string id, string url, CanvasAppType canvasAppType, bool isNavigationNode, IList<Node> children) : this(connection, parent, displayName, id, url, canvasAppType, isNavigationNode)
        {
            // Copies the list so later changes to the caller's list do not reach this node; a null
            // list throws here.
            _children = children.ToList();
        }

        /// <summary>
        /// Use this object to "change" values of this node. Some nodes might be proxies to immutable nodes returned by the backend..
        /// </summary>

        public IMutableNode2 Change
        {
            // Returns this node itself; the explicit interface members behind it record local
            // overrides.
            get { return this; }
        }

        #region Use internal values if set or proxy if other is set
        string IMutableNode2.DisplayName
        {
            // Each proxied property follows one rule: a local value wins once set, even if set to
            // null; otherwise the wrapped node's value is used; without a wrapped node the local
            // field is returned.
            get { return _displayNameSet || _node == null ? _displayName : _node.DisplayName; }
            set { _displayName = value; _displayNameSet = true; }
        }
        public override string DisplayName
        {
            get { return ((IMutableNode2)this).DisplayName; }
        }
        string IMutableNode2.Description
        {
            get { return _descriptionSet || _node == null ? _description : _node.Description; }
            set { _description = value; _descriptionSet = true; }
        }
        public override string Description
        {
            get { return ((IMutableNode2)this).Description; }
        }
        string IMutableNode2.Url
        {
            get { return _urlSet || _node == null ? _url : _node.Url; }
            set { _url = value; _urlSet = true; }
        }
        public override string Url
        {
            get { return ((IMutableNode2)this).Url; }
        }

        public string FlpUrl { get; set; }

        CanvasAppType IMutableNode2.CanvAppType
        {
            get { return _canvasAppTypeSet || _node == null ? _canvasAppType : _node.CanvAppType; }
            set { _canvasAppType = value; _canvasAppTypeSet = true; }
        }

        #region Rfc Destination
        public override bool HasRfcDestination
        {
            get { return RfcDestinationSystemName.IsSet(); }
        }

        public override string RfcDestinationSystemName
        {
            // Unlike the other overrides, there is no set flag here, so an unset or empty local
            // value always falls back to the wrapped node.
            get { return _rfcDestinationName.IsSet() || _node == null ? _rfcDestinationName : _node.RfcDestinationSystemName; }
            set { _rfcDestinationName = value; /* do not support setting proxy for now */ }
        }
        #endregion Rfc Destination

        LsapiNavMode IMutableNode2.NavigationMode
        {
            get { return _navModeSet || _node == null ? _navMode : _node.NavigationMode; }
            set { _navMode = value; _navModeSet = true; }
        }
        public override LsapiNavMode NavigationMode { get { return ((IMutableNode2)this).NavigationMode; } }


        public override CanvasAppType CanvAppType
        {
            get { return ((IMutableNode2)this).CanvAppType; }
        }

        public override Node Parent
        {
            // With a wrapped node the parent passed to a constructor is ignored.
            get { return _node != null ? _node.Parent : _parent; }
        }

        public override bool ChildrenLoaded
        {
            // An unwrapped node holds its children in memory, so they count as loaded.
            get { return _node == null || _node.ChildrenLoaded; }
        }

        public override async Task<IList<Node>> GetChildren()
        {
            if (_node != null)
                return await _node.GetChildren();
            return _children.AsReadOnly();
        }

        List<Node> IMutableNode2.Children
        {
            // Wrapped nodes get their children from the wrapped node, so direct access throws
            // rather than returning a list that would be ignored.
            get { return _node == null ? _children : throw new NwbcException("Children are immutable as MutableNode contains wrapped node."); }
            set { if (_node == null) _children = value; else throw new NwbcException("Children are immutable as MutableNode contains wrapped node."); }
        }

        public override async Task<IList<Link>> GetLinks()
        {
            // Locally added link collections replace, not extend, those of the wrapped or backend
            // node.
            if (_links.Count > 0)
                return _links.AsReadOnly();
            if (_node != null)
                return await _node.GetLinks();
            // Without a wrapped node the backend is searched by id; if nothing is found, an empty
            // read-only list is returned.
            Node found = await Connection.Backend.FindNode(Id);
            return found != null ? await found.GetLinks() : new List<Link>().AsReadOnly();
        }

        /// <summary>
        /// There is a difference if side panel apps were set or not.
        /// When they were not set, the add-ons are executed to see if there are any.
        /// Otherwise to check, if they were set, simply check that value.
        /// </summary>
        /// <returns></returns>
        async Task<IList<Node>> IMutableNode2.GetSidePanelApplications()
        {
            if (_sidePanelApplicationsSet)
                return _sidePanelApplications;
            if (_node != null)
                return await _node.GetSidePanelApplications();
            Node found = await Connection.Backend.FindNode(Id);
            return found != null ? await found.GetSidePanelApplications() : new List<Node>().AsReadOnly();
        }

        void IMutableNode2.SetSidePanelApplications(IList<Node> value)
        {
            // A null value is stored as an empty list so that "set to nothing" stays distinct from
            // "never set".
            _sidePanelApplications = value ?? new List<Node>().AsReadOnly();
            _sidePanelApplicationsSet = true;
        }

        bool IMutableNode2.IsServiceMap
        {
            // Nullable flags mark "not overridden" with null; without a wrapped node an unset flag
            // reads as false.
            get { return _isServiceMap.HasValue ? _isServiceMap.Value : _node != null && _node.IsServiceMap; }
            set { _isServiceMap = value; }
        }
        public override bool IsServiceMap
        {
            get { return ((IMutableNode2)this).IsServiceMap; }
        }

        string IMutableNode2.ServiceMapIconURL
        {
            get { return _serviceMapIconUrlSet || _node == null ? _serviceMapIconUrl : _node.ServiceMapIconURL; }
            set { _serviceMapIconUrl = value; _serviceMapIconUrlSet = true; }
        }

        public override string ServiceMapIconURL { get { return ((IMutableNode2)this).ServiceMapIconURL; } }
        #endregion

        #region comes from node
        public override async Task<bool> HasChildren()
        {
            return _node != null ? await _node.HasChildren() : _children.Count > 0;
        }

        /// <summary>
        /// Here also there is one difference: this method asks the node itself whether a node has side panel applications.
        /// Hence there are no side panel applications defined, the node must be asked (not just check properties).
        /// </summary>
        /// <returns></returns>
        public override async Task<IList<Node>> GetSidePanelApplications()
        {
            return await ((IMutableNode2)this).GetSidePanelApplications();
        }

        bool IMutableNode2.IsHidden
        {
            get { return _isHidden.HasValue ? _isHidden.Value : _node != null && _node.IsHidden; }
            set { _isHidden = value; }
        }
        public override bool IsHidden { get { return ((IMutableNode2)this).IsHidden; } }

        bool IMutableNode2.IsDisabled
        {
            get { return _isDisabled.HasValue ? _isDisabled.Value : _node != null && _node.IsDisabled; }
            set { _isDisabled = value; }
        }
        public override bool IsDisabled { get { return ((IMutableNode2)this).IsDisabled; } }


        bool IMutableNode2.IsEmphasized
        {
            get { return _isEmphasized.HasValue ? _isEmphasized.Value : _node != null && _node.IsEmphasized; }
            set { _isEmphasized = value; }
        }
        public override bool IsEmphasized { get { return ((IMutableNode2)this).IsEmphasized; } }

        bool IMutableNode2.IsRarelyUsed
        {
            get { return _isRarelyUsed.HasValue ? _isRarelyUsed.Value : _node != null && _node.IsRarelyUsed; }
            set { _isRarelyUsed = value; }
        }
        public override bool IsRarelyUsed { get { return ((IMutableNode2)this).IsRarelyUsed; } }

        bool IMutableNode2.IsSingleTopLevel
        {
            get { return _isSingleTopLevel.HasValue ? _isSingleTopLevel.Value : _node != null && _node.IsSingleTopLevel; }
            set { _isSingleTopLevel = value; }
        }
        public override bool IsSingleTopLevel { get { return ((IMutableNode2)this).IsSingleTopLevel; } }
        #endregion

        /// <summary>
        /// default is false, to by-pass this checkt
        /// </summary>
        public bool DetermineDisplayNameLater { get; set; }

        /// <summary>
        /// update (not simply change) displayname. Only works when DetermineDisplayNameLater is true.
        /// </summary>
        public void UpdateDisplayName(string title)
        {
            // Only the first update after DetermineDisplayNameLater is set goes through; later
            // calls log a warning and do nothing.
            if (!this.DetermineDisplayNameLater)
            {
                Log.Warn("Cannot update displayname, already set");
                return;
            }
            _displayName = title;
            _displayNameSet = true;
            this.DetermineDisplayNameLater = false;
        }

        /// <summary>
        /// Call only when no node wrapped..
        /// </summary>
        /// <param name="child"></param>
        public void AddChild(Node child)
        {
            // Children added here would never be read while a node is wrapped, since GetChildren
            // asks the wrapped node.
            if (_node != null)
                throw new ArgumentException("cannot add child if wrapping node");
            _children.Add(child);
        }

        /// <summary>
        /// add collection to link collections (no override)
        /// </summary>
        public void AddLinkCollection(Link linkCollection)
        {
            _links.Add(linkCollection);
        }
    }
}
