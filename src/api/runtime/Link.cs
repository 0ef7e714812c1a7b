/*
 * Represents one entry of a node's link list, arranged as a tree of links. Id, display name, url,
 * app type, owning node and parent are fixed at construction, while Children is a settable list
 * whose emptiness decides whether the entry counts as a leaf or a folder. The description is
 * copied from the owning node when the link is built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// An immutable link that belongs to a node. In contrast to node, the link only has an id , not a url
    /// </summary>
    [DebuggerDisplay("{ToString()}")]
    public class Link : MarshalByRefObject, ObjectWithDisplayNameAndUrlAndClientType
    {       
		private readonly string _descrirption;
		private readonly string _nodeID;
        private readonly string _displayName;
        private readonly string _url;
        private readonly CanvasAppType _clientType;
        private readonly Node _node;
        [DebuggerBrowsable(DebuggerBrowsableState.Collapsed)]
   
        public IList<Link> Children { get; set; }
        private readonly Link _parentCollection;

        /// <summary>
        /// Shorthand for a header entry: fixed id MoreData-ID, no url, empty app type and no parent
        /// collection.
        /// </summary>
        public Link(String displayName, Node node) : this("MoreData-ID", displayName, null, CanvasAppType.Empty, node, null)
        {
        }

		public Link(String nodeID, String displayName, String url, CanvasAppType clientType, Node node, Link parentCollection)
        {
			Children = new List<Link>();
			_nodeID = nodeID;
            _displayName = displayName;
            _url = url;
            _clientType = clientType;
            _node = node;
            _parentCollection = parentCollection;
			// Reads node.Description right away, so node must not be null; later changes to the
			// node's description do not reach this link.
			_descrirption = node.Description;
        }

        public Link Parent
        {
            [DebuggerStepThrough]
            get { return _parentCollection; }
        }

        public Node Node
        {
            [DebuggerStepThrough]
            get { return _node; }
        }

        public String DisplayName
        {
            [DebuggerStepThrough]
            get { return _displayName; }
        }

		public String Id
		{
			[DebuggerStepThrough]
			get { return _nodeID; }
		}

        public String Url
        {
            [DebuggerStepThrough]
            get { return _url; }
        }

        public CanvasAppType CanvAppType
        {
            [DebuggerStepThrough]
            get { return _clientType; }
        }

        public bool HasUrl
        {
            get { return !String.IsNullOrEmpty(_url);}
        }

        /// <summary>
        /// True for any entry without children, even one that has no url.
        /// </summary>
        public bool IsLink
        {
            get { return Children.Count == 0; }
        }

        public bool IsDisabled
        {
            get { return false; }
        }

        public bool IsEnabled
        {
            get { return !IsDisabled; }
        }

        public bool IsEmphasized
        {
            get { return false; }
        }

        public override String ToString()
        {
            // For example, a link with a url and no children prints as "name (url) (leaf)", and
            // one without a url but with children as "name (only header) (folder)".
            return _displayName + (HasUrl ? " (url)" : " (only header)") + ((Children.Count == 0) ? " (leaf)" : " (folder)");
        }

		public String Description
		{
			get { return _descrirption; }
		}
	}
}
