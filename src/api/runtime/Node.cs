using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public abstract class Node : MarshalByRefObject, ObjectWithDisplayNameAndUrlAndClientType, IRenderingHints
    {
        public const String MUTABLE_ID_PREFIX = "mutable#";

        public const String QL_ID_PREFIX = "QL:";

        public const String OBN_ID_PREFIX = "OBN:";

        public const String NAV_ID_PREFIX = "NAV:";

        public abstract String DisplayName { get; }

        public abstract String Description { get; }

        public abstract String Url { get; }

        public abstract CanvasAppType CanvAppType { get; }

        public abstract Boolean HasRfcDestination { get; }

        public abstract Node Parent { get; }

        public abstract Boolean ChildrenLoaded { get; }

        public abstract Task<IList<Node>> GetChildren();

        public abstract Task<IList<Link>> GetLinks();

        public abstract Boolean IsServiceMap { get; }

        public abstract String ServiceMapIconURL { get; }

        private Connection _connection;

        private readonly String _id;

        /// <summary>
        /// A node's icon URIs
        /// </summary>
        protected Icons _iconUris = new Icons();

        /// <summary>
        /// protected constructor to ensure derived classes call this one
        /// </summary>
        /// <param name="connection">the connection this menu item belongs to</param>
        /// <param name="id">the id of the node</param>
        protected Node(Connection connection, String id)
        {
            // An id counts as unset when IsSet() is false, and that case throws even though the id
            // is not null.
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            if (!id.IsSet())
            {
                throw new ArgumentNullException("id");
            }
            this._connection = connection;
            this._id = id;
        }

        /// <summary>
        /// Root Node is 0, top node is 1 etc
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        protected static int GetLevel(Node node)
        {
            // A root node with no parent counts as level 1, since the loop counts the node itself;
            // only null gives 0.
            if (node == null)
            {
                return 0;
            }

            int level = 0;
            while (node != null)
            {
                node = node.Parent;
                level++;
            }
            return level;
        }

        /// <summary>
        /// Returns the first child recursively which is visible
        /// </summary>
        /// <param name="parent">the top node</param>
        /// <returns>the first child to be visible or null</returns>
        public static async Task<Node> FirstVisibleChild(Node parent)
        {
            // HasChildren loads the children, so later GetChildren calls are expected to return
            // the loaded list.
            if (parent != null && await parent.HasChildren() /* can load */)
            {

                IList<Node> nodes = await parent.GetChildren();
                foreach (Node child in nodes)
                {
                    if (!child.IsHidden && !child.IsRarelyUsed)
                    {
                        return child;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the node for navigation
        /// </summary>
        /// <returns>the node to be used for navigation</returns>
        public virtual async Task<Node> GetNodeForNavigation()
        {

            Node navigateTo = this;
            String navigationUrl = navigateTo.Url;
            int level = GetLevel(navigateTo);

            // root
            Node root = navigateTo;
            while (root.Parent != null)
            {
                root = root.Parent;
            }

            // fallback handling of the single toplevel folders
            if (root.IsSingleTopLevel)
            {
                level += 1;
            }

            // Descends through the first visible children until a node with a URL is found, and
            // only while the level is at most 2; each step down raises the level by one.
            while (!navigationUrl.IsSet() && level <= 2) // Application nodes can have URL = null
            {
                Node visibleChild = await FirstVisibleChild(navigateTo);
                if (visibleChild == null)
                {
                    break;
                }
                navigateTo = visibleChild;
                navigationUrl = navigateTo.Url;
                level++;
            }
           
            return navigateTo;
        }

        /// <summary>
        /// Gets or sets the connection to the NWBC SF the node belongs to
        /// </summary>
        public Connection Connection
        {
            get
            {
                return _connection;
            }
            set
            {
                _connection = value;
            }
        }

        /// <summary>
        /// Gets the id of the node, which shall be unique. Internal use only!
        /// </summary>
        public String Id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// Gets the navigation mode for the node.
        /// </summary>
        public virtual LsapiNavMode NavigationMode
        {
            get { return LsapiNavMode.NotSpecified; }
        }

        /// <summary>
        /// Returns extra information about the node, given a particular rendering mode
        /// </summary>
        public virtual async Task<string> GetTechnicalInfo(TechnicalInfoMode renderingMode)
        {
            StringBuilder builder = new StringBuilder();
            if (renderingMode == TechnicalInfoMode.SpecialFlagsXmlSnippet || renderingMode == TechnicalInfoMode.SpecialPropertiesXmlSnippet)
                return builder.ToString();
            builder.AppendLine(ToString());
            // make sure it's loaded to give more info ...
            IList<Node> children = await GetChildren();
            builder.AppendLine("Children: " + (children != null ? children.Count : 0));
            return builder.ToString();
        }

        /// <summary />
        public sealed override String ToString()
        {
            return DisplayName + " [" + this.Connection + ": " + Id + " ]";
        }

        /// <summary>
        /// Equals comparison
        /// </summary>
        public static Boolean operator ==(Node a, Node b)
        {
            if (ReferenceEquals(a, b))
            {
                return true; //If both are null, or both are same instance, return true.
            }

            if ((object)a == null || (object)b == null)
            {
                return false; //If one is null, but not both, return false.
            }

            // Nodes are equal when their ids match and either the landscape GUIDs match or the
            // connections compare equal. A Node with a null Connection throws here.
            return (null != a.Connection.LandscapeService && null != b.Connection.LandscapeService && null != a.Connection.LandscapeService.GUID && a.Connection.LandscapeService.GUID.Equals(b.Connection.LandscapeService.GUID) || a.Connection == b.Connection)
                && a.Id == b.Id;
        }

        /// <summary />
        public static Boolean operator !=(Node a, Node b)
        {
            return !(a == b);
        }

        /// <summary />
        public override Boolean Equals(Object obj)
        {
            Node b = obj as Node;
            if (b == null)
            {
               return false;
            }
            return this == b;
        }

        /// <summary />
        public sealed override int GetHashCode()
        {
            // Hashes on the landscape GUID, else the connection, and the id, so nodes that are
            // equal through matching GUIDs on different connections hash alike.
            ILandscapeItem service = this.Connection.LandscapeService;
            return (17 + (service != null && service.GUID != null ? service.GUID.GetHashCode() : this.Connection.GetHashCode())) * 21 + Id.GetHashCode();
        }

        /// <summary>
        /// Returns true if the node has children. This will load the children.
        /// </summary>
        public virtual async Task<Boolean> HasChildren()
        {
            IList<Node> children = await GetChildren();
            return children != null && children.Count > 0;
        }

        /// <summary>
        /// Gets a list of the available side panel applications, or null if these can't be found.
        /// </summary>
        /// <returns></returns>
        public virtual async Task<IList<Node>> GetSidePanelApplications()
        {
            return null;
        }

        /// <summary>
        /// Gets a value if the item is a SAP NWBC favorite.
        /// </summary>
        /// <returns>true if the item is a favorite.</returns>
        public virtual Boolean IsSystemFavorite { get; set; }

        /// <summary>
        /// Gets flag if node is favorite (which can be also system favorite).
        /// </summary>
        /// <returns>true if the item is a system favorite.</returns>
        public virtual Boolean IsFavorite { get; set; }

        /// <summary>
        /// A node's icon URIs
        /// </summary>
        public virtual Icons IconUris
        {
            get
            {
                return _iconUris;
            }
        }

        /// <summary>
        /// Gets a value whether the node shall be hidden on the UI.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("{(IsHidden) ? \"hidden \" : \"\"}{(IsDisabled) ? \"disabled \" : \"\"}{(IsEmphasized) ? \"emphasized\" : \"\"}", Name = "Is... ui flags")]
        public virtual Boolean IsHidden { get { return false; } }

        /// <summary>
        /// Gets a value whether the node shall be disabled on the UI.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public virtual Boolean IsDisabled { get { return false; } }

        /// <summary>
        /// Returns true if this item shall be emphasized on the UI.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public virtual Boolean IsEmphasized { get { return false; } }

        /// <summary>
        /// Returns whether this item is rarely used, though still visible
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public virtual Boolean IsRarelyUsed { get { return false; } }

        /// <summary>
        /// Returns whether this node is a single folder node in the LandscapeService(Menu)
        /// </summary>
        public virtual Boolean IsSingleTopLevel { get { return true; } }

        /// <summary>
        /// Gets or sets the system name of the RFC destination
        /// </summary>
        public virtual String RfcDestinationSystemName { get; set; }

        /// <summary>
        /// Lazy creation without locking; concurrent first calls may each build a set, and every
        /// such set holds the same entries.
        /// </summary>
        private static HashSet<String> _ignorableQueryParams = null;

        private static HashSet<String> IgnorableQueryParams
        {
            get
            {
                if (_ignorableQueryParams == null)
                {
                    HashSet<string> ignorable = new HashSet<string>();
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

        /// <summary>
        /// A node matches when the canvas type and the path are equal, and every non-ignorable
        /// parameter present in both URLs agrees. Parameters found in only one URL never block a
        /// match.
        /// </summary>
        public Boolean Matches(CanvasAppType canvasAppType, String url)
        {
            if (canvasAppType != this.CanvAppType)
            {
                return false;
            }

            if (String.IsNullOrEmpty(url) || String.IsNullOrEmpty(Url))
            {
                return false;
            }

            try
            {
                // Both constructors expect absolute URLs; relative ones fail here and fall back to
                // a case-insensitive comparison of the whole string.
                Uri queriedUri = new Uri(url);
                Uri menuitemUri = new Uri(Url);

                // check if the URIs are the same - namely the path part
                if (!queriedUri.LocalPath.Equals(menuitemUri.LocalPath))
                {
                    return false;
                }

                // but only if the query strings are the same
                var queryParams = GetQueryParameters(queriedUri);
                foreach (KeyValuePair<String, String> queryParam in GetQueryParameters(menuitemUri))
                {

                    // ignorable params
                    if (IgnorableQueryParams.Contains(queryParam.Key))
                    {
                        continue;
                    }

                    if (queryParams.ContainsKey(queryParam.Key) && !queryParams[queryParam.Key].Equals(queryParam.Value))
                    {
                        try
                        {

                            // Numerically equal values count as equal, so "1" and "1.0" match.
                            // Conversion uses the current culture.
                            if (Convert.ToDecimal(queryParam.Value).Equals(Convert.ToDecimal(queryParams[queryParam.Key])))
                            {
                                continue;
                            }

                        }
                        catch (Exception)
                        {
                            // do nothing - numbers comparison was performed after all
                        }
                        return false;
                    }
                }
            }
            catch (UriFormatException)
            {
                if (url.Equals(Url, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private static Dictionary<String, String> GetQueryParameters(Uri uri)
        {
            var queryParams = new Dictionary<string, string>();
            if (uri != null && uri.Query != null && uri.Query.Trim().Length > 0)
            {
                foreach (String item in uri.Query.Split('&'))
                {
                    int pos = item.IndexOf('=');
                    // Parsing stops at the first item without a key, so later parameters are
                    // ignored rather than failing the match.
                    if (pos <= 0)
                    {
                        Log.Error("Malformed query string in URI '" + uri.OriginalString + "'.");
                        break;
                    }
                    String key = item.Substring(0, pos);
                    // Uri.Query keeps the leading "?", which stays on the first key unless
                    // stripped here.
                    if (key.StartsWith("?"))
                    {
                        key = key.Substring(1);
                    }
                    String value = item.Substring(pos + 1);
                    // For a repeated key the first value wins.
                    if (!queryParams.ContainsKey(key))
                    {
                        queryParams.Add(key, value);
                    }
                }
            }
            return queryParams;
        }

        /// <summary>
        /// Returns the display path of the node including all parent folders
        /// </summary>
        public virtual string DisplayPath
        {
            get
            {
                // Root first: for a node B under folder A the path is "A > B".
                String result = DisplayName;
                var node = Parent;
                while (node != null)
                {
                    result = node.DisplayName + " > " + result;
                    node = node.Parent;
                }

                return result;
            }
        }
    }
}
