using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using com.sap.nw.nwbc.model.api.windowexternal;
using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.node
{
    /// <summary>
    /// <para>
    /// Base class of all nodes. A node represents a navigation target. 
    /// </para>
    /// <para>
    /// Nodes are immutable with respect to their identity (i.e. their ID). 
    /// The ID must not change after a <see cref="Node"/> object has been constructed.
    /// </para>
    /// </summary>
    public abstract class Node : MarshalByRefObject, ObjectWithDisplayNameAndUrlAndClientType, IRenderingHints
    {
        private Connection _connection;
        private readonly string _id;
        protected Icons _iconUris = new Icons();
        private RfcDestinationDetails _rfcDetails;

        /// <summary>
        /// Mutable IDs of nodes start with this prefix.
        /// </summary>
        public const string MUTABLE_ID_PREFIX = "mutable#";

        /// <summary>
        /// Prefix of node IDs that are results of executing quick launch entries.
        /// </summary>
        public const string QL_ID_PREFIX = "QL:";

        /// <summary>
        /// This prefix is used to mark general nodes
        /// </summary>
        public const string OBN_ID_PREFIX = "OBN:";

        /// <summary> 
        /// Prefix for nodes that have been produced by dynamic navigation components in the backend
        /// </summary> 
        public const string NAV_ID_PREFIX = "NAV:";

        /// <summary> 
        /// Prefix for nodes that are defined - but not necessarily currently available - on 
        /// the page of a WPF (native) application. 
        /// ID = WPF:[classname of ControlModel] ':' [GUID] 
        /// (external beta: 7.30-SP10, cloud release: 1711c [no other system dependency]) 
        /// </summary> 
        public const string WPF_ID_PREFIX = "WPF:";

        /// <summary>
        /// Reflects the current node's display name. See <see cref="ObjectWithDisplayName.DisplayName"/> for an explanation.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Reflects the current node's description. See <see cref="ObjectWithDisplayName.Description"/> for an explanation.
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// Get the URL of the object's instance or navigation target.
        /// </summary>
        /// <seealso cref="ObjectWithUrl.Url"/>
        public abstract string Url { get; }

        /// <summary>
        /// Get the type of the node (synchronous, asynchronous, Windows ...).
        /// </summary>
        public abstract CanvasAppType CanvAppType { get; }

        /// <summary>
        /// Set if the node has a RFC destination specific object ID. 
        /// </summary>
        public abstract bool HasRfcDestination { get; }

        /// <summary>
        /// The node's parent; may be <c>null</c> if this node is a root node.
        /// </summary>
        public abstract Node Parent { get; }

        /// <summary>
        /// Returns <c>true</c> if children have already been resolved by calling <see cref="GetChildren"/>.
        /// </summary>
        public abstract bool ChildrenLoaded { get; }

        /// <summary>
        /// Resolves this node's direct children. 
        /// </summary>
        /// <returns>A <see cref="Task"/> yielding a collection of this node's children.</returns>
        public abstract Task<IList<Node>> GetChildren();

        /// <summary>
        /// Get links contained in the node. May return <c>null</c>.
        /// </summary>
        /// <returns></returns>
        public abstract Task<IList<Link>> GetLinks();

        /// <summary>
        /// Initializes the base node.
        /// </summary>
        /// <param name="connection">The node's connection</param>
        /// <param name="id">Node ID. This must not be a null reference or blank.</param>
        protected Node(Connection connection, string id)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            // An id for which IsSet is false is reported as ArgumentNullException too.
            if (!id.IsSet())
            {
                throw new ArgumentNullException("id");
            }

            _connection = connection;
            // _id is readonly, so this is the only place the identity is set, as the class summary
            // requires.
            _id = id;
        }

        /// <summary>
        /// Counts the node itself plus each ancestor: a root is 1, its child is 2, and null is 0.
        /// </summary>
        protected static int GetLevel(Node node)
        {
            if (node == null) { return 0; }
            int level = 0;
            while (node != null)
            {
                node = node.Parent;
                level++;
            }
            return level;
        }

        public static async Task<Node> FirstVisibleChild(Node parent)
        {
            // Returns null for a null parent, a parent without children, or one whose children are
            // all hidden or rarely used.
            if (parent != null && await parent.HasChildren())
            {
                // Skip hidden and rarely used entries and get first visible node.
                foreach (var node in (await parent.GetChildren()))
                {
                    if (!node.IsHidden && !node.IsRarelyUsed)
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        public virtual async Task<Node> GetNodeForNavigation()
        {
            Node navigateTo = this;
            string url = navigateTo.Url;
            var level = GetLevel(navigateTo);
            var root = navigateTo;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            // Starting at a root (level 1), two descent steps are allowed. When the root
            // IsSingleTopLevel, the count starts one higher, so only one step is allowed.
            if (root.IsSingleTopLevel)
            {
                level++;
            }
            // Descends through first visible children until a node has a URL, but only while the
            // level is at most 2. If no visible child exists, the last node reached is returned
            // even without a URL.
            while (!url.IsSet() && level <= 2)
            {
                var node = await FirstVisibleChild(navigateTo);
                if (node != null)
                {
                    navigateTo = node;
                    url = navigateTo.Url;
                    level++;
                }
                else
                {
                    break;
                }
            }

            return navigateTo;
        }

        /// <summary>
        /// Get/Set the node's connection.
        /// </summary>
        public Connection Connection
        {
            // Equality and GetHashCode depend on Connection. Replacing it on a node that is held
            // in a hash set or used as a dictionary key leaves that node unfindable.
            set
            {
                _connection = value;
            }
            get
            {
                return _connection;
            }
        }

        /// <summary>
        /// Only relevant for nodes with <see cref="HasRfcDestination"/> of <c>true</c>, otherwise
        /// always returns <c>null</c>. Get/set the RFC destination details for the R/3 backend.
        /// </summary>
        public RfcDestinationDetails RfcDetails
        {
            get
            {
                // Stored details stay hidden while HasRfcDestination is false.
                if (HasRfcDestination)
                {
                    return _rfcDetails;
                }
                return null;
            }
            set
            {
                // A value set while HasRfcDestination is false is dropped, not kept for later.
                if (HasRfcDestination)
                {
                    _rfcDetails = value;
                }
            }
        }

        /// <summary>
        /// Get the node's unique ID.
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
        }

        #region Misc node info

        public virtual LsapiNavMode NavigationMode { get { return LsapiNavMode.NotSpecified; } }

        public virtual async Task<string> GetTechnicalInfo(TechnicalInfoMode renderingMode)
        {
            var builder = new StringBuilder();

            // The two XML-snippet modes get an empty string from this base. Other modes also load
            // the children, which may resolve them for the first time.
            if (renderingMode != TechnicalInfoMode.SpecialFlagsXmlSnippet
                && renderingMode != TechnicalInfoMode.SpecialPropertiesXmlSnippet)
            {
                builder.AppendLine(ToString());

                var children = await GetChildren();
                builder.AppendLine("Children: " + (children != null ? children.Count : 0));
            }
            return builder.ToString();
        }
        #endregion

        #region ToString and hashing and equality
        public sealed override string ToString()
        {
            // With no connection the middle part is empty, e.g. "Name [: id ]".
            return DisplayName + " [" + Connection?.ToString() + ": " + Id + " ]";
        }

        /// <summary>
        /// Null checks use ReferenceEquals and object casts, since == on Node here would recurse
        /// into this operator.
        /// </summary>
        public static bool operator ==(Node a, Node b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Two distinct connections still count as the same when both have a landscape service
            // with equal, non-null GUIDs.
            bool areLandscapeEntriesEqual =
                a.Connection.LandscapeService != null &&
                b.Connection.LandscapeService != null &&
                // The IDs and the queries can both be NULL "if there is no Navigation ... Link to connect with" (see SPC nwbc_model.idd)
                a.Connection.LandscapeService.GUID != null &&
                a.Connection.LandscapeService.GUID.Equals(b.Connection.LandscapeService.GUID);

            bool areConnectionReferencesEqual = ReferenceEquals(a.Connection, b.Connection);

            // IDs are compared ordinally and case-sensitively.
            return
                // the connection has to be the same (or a equivalent LS entry has to be specified)
                (areConnectionReferencesEqual || areLandscapeEntriesEqual) &&
                // the ids of the nodes have to be the same
                a.Id == b.Id;
        }

        public static bool operator !=(Node a, Node b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            Node other = obj as Node;

            // This runs the overloaded operator, which returns at its null checks before touching
            // Connection.
            if (other == null)
            {
                return false;
            }

            return (this == other);
        }

        public sealed override int GetHashCode()
        {
            // unchecked lets the sum and product wrap instead of throwing in a checked build.
            unchecked
            {
                int hash = 17;

                // the landscape GUID, else the connection, as nodes with equal GUIDs are equal
                var service = Connection.LandscapeService;
                hash = hash + (service != null && service.GUID != null ? service.GUID.GetHashCode() : Connection.GetHashCode());
                return hash * 21 + Id.GetHashCode();
            }
        }
        #endregion

        /// <summary>
        /// May trigger child resolution. A null result from GetChildren counts as having no
        /// children.
        /// </summary>
        public virtual async Task<bool> HasChildren()
        {
            var children = await GetChildren();
            return (children != null) && (children.Count > 0);
        }

        public virtual async Task<IList<Node>> GetSidePanelApplications()
        {
            // Default implementation, only relevant for child classes
            return null;
        }

        public virtual bool IsEasyAccessFavorite { get; set; }

        public virtual bool IsFavorite { get; set; }

        public virtual Icons IconUris { get { return _iconUris; } }

        [System.Diagnostics.DebuggerDisplay("{(IsHidden) ? \"hidden \" : \"\"}{(IsDisabled) ? \"disabled \" : \"\"}{(IsEmphasized) ? \"emphasized\" : \"\"}",
            Name = "Is... ui flags")]
        public virtual bool IsHidden { get { return false; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public virtual bool IsDisabled { get { return false; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public virtual bool IsEmphasized { get { return false; } }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public virtual bool IsRarelyUsed { get { return false; } }

        public virtual bool IsSingleTopLevel { get { return true; } }

        public virtual string RfcDestinationSystemName { get; set; }

        private static HashSet<string> _ignorableQueryParams;

        private static HashSet<string> IgnorableQueryParams
        {
            get
            {
                // Built on first use. Concurrent first calls may each build a set; the last one
                // stored wins, and all hold the same keys.
                if (_ignorableQueryParams == null)
                {
                    var ignorable = new HashSet<string>();

                    ignorable.Add("sap-language");
                    ignorable.Add("sap-theme");
                    ignorable.Add("sap-themeroot");
                    ignorable.Add("sap-nwbc-context");
                    ignorable.Add("sap-nwbc-menu-type");
                    // published only once filled, so a concurrent first call never sees a partial set
                    _ignorableQueryParams = ignorable;
                }

                return _ignorableQueryParams;
            }
        }

        public abstract bool IsServiceMap { get; }
        public abstract string ServiceMapIconURL { get; }

        /// <summary>
        /// Decides whether this node "matches" for a given questioner.
        /// EPCM API "isCurrentApp" is an example.
        /// </summary>
        /// <param name="canvasAppType"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool Matches(CanvasAppType canvasAppType, string url)
        {
            if (canvasAppType != CanvAppType)
            {
                return false;
            }

            // An empty URL on either side never matches, even when both are empty.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(Url))
            {
                return false;
            }

            try
            {
                // Both URLs are decoded before parsing, so the percent-encoded and plain forms of
                // one URL compare equal.
                string url1 = ConvertUtils.UrlDecode(url);
                string url2 = ConvertUtils.UrlDecode(Url);
                Uri uri1 = new Uri(url1);
                Uri uri2 = new Uri(url2);

                // strip parameters from URL for comparing
                if (!uri1.LocalPath.Equals(uri2.LocalPath))
                {
                    return false;
                }

                Dictionary<string, string> queryParams1 = GetQueryParameters(uri1);
                Dictionary<string, string> queryParams2 = GetQueryParameters(uri2);

                // Only keys present in both URLs and not ignorable are compared, so a parameter
                // found on one side only does not prevent a match.
                foreach (KeyValuePair<string, string> pair in queryParams2)
                {
                    if (!IgnorableQueryParams.Contains(pair.Key)
                        && queryParams1.ContainsKey(pair.Key)
                        && !queryParams1[pair.Key].Equals(pair.Value))
                    {
                        // Convert.ToDecimal parses with the current culture and throws on
                        // non-numeric text. A throw falls through to a mismatch.
                        try
                        {
                            // Numerically equal values count as equal, so "1" and "1.0" match.
                            if (Convert.ToDecimal(pair.Value).Equals(Convert.ToDecimal(queryParams1[pair.Key])))
                            {
                                continue;
                            }
                        }
                        catch (Exception)
                        {
                            // do nothing
                        }
                        return false;
                    }
                }
            }
            catch (UriFormatException)
            {
                // Relative or otherwise unparsable URLs end up here and are compared as raw,
                // undecoded strings, ignoring case.
                if (url.Equals(Url, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        private static Dictionary<string, string> GetQueryParameters(Uri uri)
        {
            Dictionary<string, string> queryParams = new Dictionary<string, string>();
            // A URI without a query gives an empty dictionary.
            if (uri != null && uri.Query != null && uri.Query.Trim().Length > 0)
            {
                string[] pairs = uri.Query.Split('&');
                foreach (string param in pairs)
                {
                    // is it blank?
                    if (param.Trim().Length == 0)
                    {
                        continue;
                    }

                    int posDelimiter = param.IndexOf('=');
                    // A pair with no '=' or with an empty key ends parsing: pairs read before it
                    // are kept and the rest are dropped. Only the first '=' splits, so a value may
                    // itself contain '='.
                    if (posDelimiter <= 0)
                    {
                        Log.Error("Malformed query string in URI '" + uri.OriginalString + "'.");
                        break;
                    }
                    string key = param.Substring(0, posDelimiter);
                    // Uri.Query keeps the leading '?', so it sticks to the first key only.
                    if (key.StartsWith("?"))
                    {
                        key = key.Substring(1);
                    }
                    // Splitting an HTML-escaped query on '&' leaves "amp;" at the start of the
                    // next key, so "?a=1&amp;b=2" still yields the keys a and b.
                    if (key.StartsWith("amp;"))
                    {
                        key = key.Substring(4);
                    }
                    string value = param.Substring(posDelimiter + 1);
                    // For a repeated key the first value wins. Values are not decoded here.
                    if (!queryParams.ContainsKey(key))
                    {
                        queryParams.Add(key, value);
                    }
                }
            }
            return queryParams;
        }

        #region Node path helper methods
        // get a path description (may be used for saving node information as text)
        public virtual string DisplayPath
        {
            get
            {
                // Prepends each ancestor's name, giving "Root > Parent > Node".
                string ret = DisplayName;
                for (Node current = Parent; current != null; current = current.Parent)
                {
                    ret = current.DisplayName + " > " + ret;
                }
                return ret;
            }
        }
        #endregion
    }

    public static class Nodes
    {
        public static Node EMPTY = new MutableNode(SyntheticRuntime.NO_CONNECTION, null, "<empty node>", null, "", CanvasAppType.Empty);
    }

    public static class NodeExtensions
    {
        public static IMutableNode2 MutableClone(this Node node)
        {
            return new MutableNode(node);
        }
        public static MutableNode ToNode(this Link link)
        {
            return new MutableNode(link.Node.Connection, link.Node, link.DisplayName, link.Node.Id, link.Url, link.CanvAppType);
        }
    }
}
