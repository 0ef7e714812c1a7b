using System;
using System.Collections.Generic;
using com.sap.nw.nwbc.model.api;
using com.sap.nw.nwbc.model.node;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// A link is a node with the minimal information to display the node: The know how to navigate to the link (Url
    /// and ClientType) and to display the link in the tree (DisplayName).
    /// </summary>
    /// <remarks>
    /// A link is a node and at the same time it is a folder. This means, it can have a Children collection. It depends
    /// on the navigation flags, if the node should be displayed as folder or as link.
    /// </remarks>
    public class Link : MarshalByRefObject, ObjectWithDisplayNameAndUrlAndClientType
    {
        private readonly String _descrirption;
        private readonly String _nodeID;

        private readonly String _displayName;

        private readonly String _url;

        private readonly CanvasAppType _clientType;

        private readonly Node _node;
        private readonly Link _parentCollection;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Collapsed)]
        public IList<Link> Children { get; set; } = new List<Link>();

        /// <summary>
        /// Link for a ‘more data’ entry.
        /// </summary>
        /// <param name="displayName">The display name of ‘more data’ folder.</param>
        /// <param name="node">The node this object belongs to. Attention: Should be a generated node for more data!</param>
        public Link(String displayName, Node node)
            : this("MoreData-ID", displayName, null, CanvasAppType.Empty, node, null)
        {
        }

        /// <summary>
        /// Constructur of a link as a concret tree node (can have children).
        /// </summary>
        /// <param name="nodeID">The uinque node ID.</param>
        /// <param name="displayName">Readable name of the link.</param>
        /// <param name="url">The URL (may be null).</param>
        /// <param name="clientType">The type of canvas (may be <see cref="CanvasAppType.Empty"/>).</param>
        /// <param name="node">The corresponding node.</param>
        /// <param name="parentCollection">The parent carrier node to this node.</param>
        /// <remarks>
        /// (id, dpy, url, client) in edit: ID, DPY, UR, CL and in XML elements and attributes.
        /// (cpy, par, chi in edit, clone and childNodes in model)
        /// </remarks>
        public Link(String nodeID, String displayName, String url, CanvasAppType clientType, Node node, Link parentCollection)
        {
            _nodeID = nodeID;
            _displayName = displayName;
            _url = url;
            _clientType = clientType;
            _node = node;
            _parentCollection = parentCollection;
            // Reads the description from node at once, so a null node throws here even though the
            // other fields accept null.
            _descrirption = node.Description;
        }

        /// <property>
        /// Gets the parent node.
        /// </property>
        public Link Parent
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _parentCollection; }
        }

        /// <property>
        /// Gets the corresponding node to this link.
        /// </property>
        /// <returns>Returns the corresponding node of this link.</returns>
        public Node Node
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _node; }
        }

        /// <property>
        /// Gets the human readable description.
        /// </property>
        public String DisplayName
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _displayName; }
        }
        /// <property>
        /// Gets the unique node ID.
        /// </property>
        public String Id
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _nodeID; }
        }

        /// <property>
        /// Gets the target URL for this link.
        /// </property>
        public String Url
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _url; }
        }

        /// <property>
        /// Gets the kind or app type of this navigation.
        /// </property>
        public CanvasAppType CanvAppType
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _clientType; }
        }

        /// <property>
        /// Gets if this link has a target URL and it should act as a link to navigate to a target.
        /// </property>
        public Boolean HasUrl
        {
            // Both null and empty count as having no URL.
            get { return !String.IsNullOrEmpty(_url); }
        }

        /// <property>
        /// Gets if this link as a children node and it should act as a header only.
        /// </property>
        public Boolean IsLink
        {
            // True whenever Children is empty, whether or not a URL is set. A link with children
            // counts as a folder.
            get { return Children.Count == 0; }
        }

        /// <property>
        /// Gets if this link should be displayed as disabled.
        /// </property>
        public Boolean IsDisabled
        {
            get
            {
                // Always false in this type, so IsEnabled is always true.
                return false;
            }
        }

        public Boolean IsEnabled
        {
            get { return !IsDisabled; }
        }

        public Boolean IsEmphasized
        {
            get
            {
                return false;
            }
        }

        public override String ToString()
        {
            return _displayName
                       + (!HasUrl ? " (only header)" : " (url)")
                       + (Children.Count == 0 ? " (leaf)" : " (folder)");
        }

        public String Description => _descrirption;
    }
}
