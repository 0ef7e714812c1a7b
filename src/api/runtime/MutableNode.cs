/*
 * Provides a Node that either wraps an existing node or stands alone. While wrapping, each
 * property read passes through to the wrapped node until a value is written through Change, the
 * IMutableNode2 view; a per-value flag or nullable field records whether that write happened. A
 * standalone node answers from its own fields, keeps its children in an internal list, and for
 * links and side panel applications looks up the node with the same Id on its Connection. Ids left
 * empty are generated from a static counter, and children can only be edited when nothing is
 * wrapped.
 */
using com.sap.nw.nwbc.model.api.runtime;
using System;
using System.Diagnostics;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace com.sap.nw.nwbc.model.api.runtime
{

    /// <summary>
    /// This immutable Node-wrapper wraps a node in such a way that it can be copied even though no node-instance with
    /// the same id already exists in the system. 
    /// </summary>
    /// <remarks>E.g. the applications tab needs to show a list of nodes with the same ids than the node in the navigation
    /// tree, but even if none of the nodes in the navigation tree is a node that applications tab would be connected to. 
    /// MutableNode has two chnage states, this prevents modifying semantics and reduces code.
    /// ISP principle is not completely fullfilled but this prevents introducing legacy interfaces and more breaking changes.
    /// More responsiblity is given to this class</remarks>
    [DebuggerDisplay("{ToString()}")]
    public class MutableNode: Node, IMutableNode2
	{
        /// <summary>
        /// indicates wether the node has been read from the navigation tree or not.
        /// provided for convenience here since MutableNode can neither call Runtime.AddNode nor NodesAdded.
        /// </summary>
        protected bool  _isNavigationNode;

        /// <summary>
        /// Shared by all instances; it increases by one for each generated id.
        /// </summary>
        private static int __nextFreeNumber = 1;

        private readonly  Node _node;

        /// <summary>
        /// Returns id unchanged when IsSet accepts it; otherwise builds a fresh id from
        /// MUTABLE_ID_PREFIX and the counter, so the first generated id ends in 1 and the next in
        /// 2.
        /// </summary>
        static String GenerateId(String id)
        {
            if (!id.IsSet())
            {
                return (MUTABLE_ID_PREFIX + (__nextFreeNumber++));
            }
            return id;
        }

        public bool IsNavigationNode
        {
            get { return _isNavigationNode; }
        }

        /// <summary>
        /// Each value below that has a paired Set flag reads from the wrapped node until the flag
        /// is true; writing null through Change still sets the flag and hides the wrapped value.
        /// </summary>
        private bool _displayNameSet;
        private String _displayName;
        private bool _descriptionSet;
        private String _description;
        private bool _navModeSet;
        private LsapiNavMode _navMode;
        private bool _urlSet;
        private String _url;
        private bool _canvasAppTypeSet;
        private CanvasAppType _canvasAppType;
        /// <summary>
        /// Has no flag: a value that IsSet rejects falls back to the wrapped node, so this field
        /// cannot hide a wrapped destination.
        /// </summary>
        private String _rfcDestinationName;
        private bool _iconUrlSet;
        private String _iconUrl;
        /// <summary>
        /// Used only when nothing is wrapped; a wrapping node reports the wrapped node's parent
        /// instead.
        /// </summary>
        private readonly Node _parent;
        private bool _serviceMapIconUrlSet;
        private String _serviceMapIconUrl;

        #region constructors
        /// <summary>
        /// Wraps an existing node, reusing its connection and id and marking the result as a
        /// navigation node; if the wrapped node is itself a MutableNode, its
        /// DetermineDisplayNameLater flag is carried over.
        /// </summary>
        public MutableNode(Node node): this(node.Connection, node.Id)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            _node = node;
            _isNavigationNode = true;
            if(node is MutableNode)
            {
                DetermineDisplayNameLater = (node as MutableNode).DetermineDisplayNameLater;
            }
        }

        /// <summary>
        /// Link collections added through AddLinkCollection; once non-empty they take precedence in
        /// GetLinks over every other source.
        /// </summary>
        readonly List<Link> _links = new List<Link>();
        private List<Node> _children = new List<Node>();

        public MutableNode(Connection connection, String id): base (connection, GenerateId(id))
        {            
        }

        public MutableNode(Connection connection,  String displayName, String id, String url, CanvasAppType canvasAppType)
			: base(connection, GenerateId(id))
		{
			// The display name falls back to the url and then to a single space; for example, no
			// name and url "x" gives "x", and neither set gives " ".
			Change.DisplayName = displayName.IsSet() ? displayName : url.IsSet() ? url : " ";
            Change.Url = url;
			Change.CanvAppType = canvasAppType;
		}

        public MutableNode(Connection connection, Node parent, String displayName, String id, String url, CanvasAppType canvasAppType)
			: this(connection, displayName, id, url, canvasAppType)
		{
            _parent = parent;
		}

        public MutableNode(Connection connection, Node parent, String displayName, String id, String url, CanvasAppType canvasAppType, bool isNavigationNode)
            : this(connection, parent, displayName, id, url, canvasAppType)
        {
            _isNavigationNode = isNavigationNode;
        }

        public MutableNode(Connection connection, Node parent, String displayName, String id, String url, CanvasAppType canvasAppType, bool isNavigationNode, IList<Node> children)
            : this(connection, parent, displayName, id, url, canvasAppType, isNavigationNode)
        {
            // Copies the given list, so later changes to the caller's list do not affect this
            // node; a null list makes ToList throw.
            _children = children.ToList();
        }
        #endregion

        /// <summary>
        /// Returns this same object typed as IMutableNode2, so writes made through Change override
        /// the wrapped node's values from then on.
        /// </summary>
        public IMutableNode2 Change
        {
            get { return this; }
        }

        #region IMutableNode Members
        
        String IMutableNode2.DisplayName
        {
            get
            {
                // An unset name reads through to the wrapped node; with nothing wrapped, an unset
                // name stays null.
                return !_displayNameSet && _node != null ? _node.DisplayName : _displayName;
             }
            set
            {
                _displayName = value;
                _displayNameSet = true;
            }
        }

        public override String DisplayName
        {
            get { return ((IMutableNode2) this).DisplayName; }
        }

        String IMutableNode2.Description
        {
            get { return !_descriptionSet && _node != null ? _node.Description : _description; }
            set
            {
                _description = value;
                _descriptionSet = true;
            }
        }

        public override String Description
        {
            get { return ((IMutableNode2)this).Description; }
        }

        String IMutableNode2.Url
        {
            get { return !_urlSet && _node != null ? _node.Url : _url; }
            set
            {
                _url = value;
                _urlSet = true;
            }
        }

        public override String Url
        {
            get { return ((IMutableNode2)this).Url; }
        }
      
        CanvasAppType IMutableNode2.CanvAppType
        {
            get { return !_canvasAppTypeSet && _node != null ? _node.CanvAppType : _canvasAppType; }
            set
            {
                _canvasAppType = value;
                _canvasAppTypeSet = true;
            }
        }

        /// <summary>
        /// Reads the property rather than the field, so a destination inherited from the wrapped
        /// node also counts.
        /// </summary>
        public override bool HasRfcDestination
        {
            get { return RfcDestinationSystemName.IsSet(); }
        }

        public override String RfcDestinationSystemName
        {
            get { return !_rfcDestinationName.IsSet() && _node != null ? _node.RfcDestinationSystemName : _rfcDestinationName; }
            set { _rfcDestinationName = value; }
        }

        public override LsapiNavMode NavigationMode
        {
            get { return ((IMutableNode2) this).NavigationMode; }
        }

        LsapiNavMode IMutableNode2.NavigationMode
        {
            get { return !_navModeSet && _node != null ? _node.NavigationMode : _navMode; }
            set
            {
                _navMode = value;
                _navModeSet = true;
            }
        }

        public override CanvasAppType CanvAppType
        {
            get { return ((IMutableNode2) this).CanvAppType; }
        }

        public override Node Parent
        {
            get
            {
                return _node != null ? _node.Parent : _parent;
            }
        }

        public override bool ChildrenLoaded
        {
            // A standalone node always reports its children as loaded, because they are held in
            // memory.
            get { return _node == null || _node.ChildrenLoaded; }
        }

        public override async Task<System.Collections.Generic.IList<Node>> GetChildren()
        {
            if (_node != null)
            {
                return await _node.GetChildren();
            }
            // Returns a read-only view over the live list, so children added later through
            // AddChild appear in it.
            return _children.AsReadOnly();
        }

		List<Node> IMutableNode2.Children
		{
			get
			{
				if (_node != null)
				{
					// Both the getter and the setter refuse access while wrapping, so the wrapped
					// node's children are never replaced or edited through this node.
					throw new NwbcException("Children are immutable as MutableNode contains wrapped node.");
				}
				return _children;
			}
			set
			{
				if (_node != null)
				{
					throw new NwbcException("Children are immutable as MutableNode contains wrapped node.");
				}
				_children = value;
			}
		}

        public override async Task<IList<Link>> GetLinks()
        {
            // Lookup order: links added locally, then the wrapped node's links, then those of the
            // node found by Id on the connection, and an empty read-only list if no node is found.
            if (_links.Count > 0)
            {
                return _links.AsReadOnly();
            }

            if (_node != null)
            {
                return await _node.GetLinks();
            }
            // A standalone node takes its links from the node with the same id, so a copy shows
            // the same links as the node it was made from.
            Node node = await Connection.FindNode(Id);
            if (node == null)
            {
                return new List<Link>().AsReadOnly();
            }
            return await node.GetLinks();
        }

        bool IMutableNode2.IsServiceMap
        {
            // The nullable fields behind these flags follow the same rule as the Set flags: null
            // reads through to the wrapped node, or gives false when nothing is wrapped.
            get { return _isServiceMap.HasValue ? _isServiceMap.Value : _node != null && _node.IsServiceMap; }
            set { _isServiceMap = value; }
        }

        public override bool IsServiceMap
        {
            get { return ((IMutableNode2)this).IsServiceMap; }
        }

        String IMutableNode2.ServiceMapIconURL
        {
            get { return !_serviceMapIconUrlSet && _node != null ? _node.ServiceMapIconURL : _serviceMapIconUrl; }
            set
            {
                _serviceMapIconUrl = value;
                _serviceMapIconUrlSet = true;
            }
        }

        public override string ServiceMapIconURL
        {
            get
            {
                return ((IMutableNode2)this).ServiceMapIconURL;
            }
        }

        public override async Task<bool> HasChildren()
        {
            // A standalone node answers from its in-memory list without loading anything.
            return _node != null ? await _node.HasChildren() : _children.Count > 0;
        }

        #endregion

        #region additional helper functions

        public bool DetermineDisplayNameLater
        {
            get;
            set;
        }

        public void UpdateDisplayName(String title)
        {
            // Only a node flagged for deferred naming accepts a title; because the flag is cleared
            // below, a second call is refused with a warning.
            if (!DetermineDisplayNameLater)
            {
                Log.Warn("Cannot update displayname, already set");
                return;
            }
            _displayName = title;
            _displayNameSet = true;
            DetermineDisplayNameLater = false;
        }

        public void AddChild(Node child)
		{
            if (_node != null)
			{
                // Refused while wrapping, because a wrapping node's children come from the wrapped
                // node.
                throw new ArgumentException("cannot add child if wrapping node");
			}
			_children.Add(child);
		}

		public void AddLinkCollection(Link linkCollection)
		{
			// There is no wrapping check here, so added collections are returned by GetLinks even
			// when a node is wrapped.
			_links.Add(linkCollection);
		}
		#endregion

	
        #region ISidePanelApplicationsAccessor implementation
        
        async Task<IList<Node>> IMutableNode2.GetSidePanelApplications()
        {
            // Same order as GetLinks: an explicitly set list wins even when it is empty, then the
            // wrapped node, then the node found by Id on the connection.
            if (_sidePanelApplicationsSet)
            {
                return _sidePanelApplications;
            }

            if (_node != null)                 
            {
                return await _node.GetSidePanelApplications();
            }

            Node node = await Connection.FindNode(Id);
            if (node == null)
            {
                return new List<Node>().AsReadOnly();
            }

            return await node.GetSidePanelApplications();
        }

        /// <summary>
        /// Updates the list of side panel applications of this node.
        /// </summary>
        /// <param name="value">A collections of nodes that represent the side panel applications</param>
        void IMutableNode2.SetSidePanelApplications(IList<Node> value)
        {
            // Null is stored as an empty read-only list, and setting the flag lets even that empty
            // list override the wrapped node.
            _sidePanelApplications = value ?? new List<Node>().AsReadOnly();
            _sidePanelApplicationsSet = true;
        }

        #endregion

        #region Overrides of Node

        public override async Task<IList<Node>> GetSidePanelApplications()
        {
            // Routes through the explicit interface member, so callers using either Node or
            // IMutableNode2 get the same result.
            return await ((IMutableNode2) this).GetSidePanelApplications();
        }

        private IList<Node> _sidePanelApplications;
        private bool _sidePanelApplicationsSet;

        #endregion

        #region Overrides of Node

        bool IMutableNode2.IsHidden
        {
            get { return _isHidden.HasValue ? _isHidden.Value : _node != null  && _node.IsHidden; }
            set { _isHidden = value; }
        }

        public override bool IsHidden
        {
            get { return ((IMutableNode2) this).IsHidden; }
        }

        #endregion

        #region Overrides of Node

        bool IMutableNode2.IsDisabled
        {
            get { return _isDisabled.HasValue ? _isDisabled.Value : _node != null && _node.IsDisabled; }
            set { _isDisabled = value; }
        }

        public override bool IsDisabled
        {
            get { return ((IMutableNode2)this).IsDisabled; }
        }

        #endregion

        #region Overrides of Node

        bool IMutableNode2.IsEmphasized
        {
            get { return _isEmphasized.HasValue ? _isEmphasized.Value : _node != null && _node.IsEmphasized; }
            set { _isEmphasized = value; }
        }

        public override bool IsEmphasized
        {
            get { return ((IMutableNode2)this).IsEmphasized; }
        }

        #endregion

        #region Overrides of Node

        bool IMutableNode2.IsRarelyUsed
        {
            get { return _isRarelyUsed.HasValue ? _isRarelyUsed.Value : _node != null && _node.IsRarelyUsed; }
            set { _isRarelyUsed = value; }
        }

        public override bool IsRarelyUsed
        {
            get { return ((IMutableNode2)this).IsRarelyUsed; }
        }

        #endregion

        #region Overrides of Node

        bool IMutableNode2.IsSingleTopLevel
        {
            get { return _isSingleTopLevel.HasValue ? _isSingleTopLevel.Value : (_node != null && _node.IsSingleTopLevel); }
            set { _isSingleTopLevel = value; }
        }

        public override bool IsSingleTopLevel
        {
            get { return ((IMutableNode2)this).IsSingleTopLevel; }
        }

        #endregion

        /// <summary>
        /// Null means the value has not been written through Change, so the matching property reads
        /// through to the wrapped node.
        /// </summary>
        private bool? _isServiceMap;
        private bool? _isHidden;
        private bool? _isDisabled;
        private bool? _isEmphasized;
        private bool? _isRarelyUsed;
        private bool? _isSingleTopLevel;
    }
}
