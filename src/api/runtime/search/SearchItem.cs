using System;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// Basic search item holding the necessary information to display a search result.
    /// </summary>
    public class SearchItem
    {
        /// <summary>
        /// The title of the search item, presented as selectable hyperlink to the corresponding search item .
        /// </summary>
        public String Title;

        /// <summary>
        /// Further description of the search item, shown as additional information to the search item.
        /// </summary>
        public String Description;

        /// <summary>
        /// The URL to the site of the search item.
        /// </summary>
        public String Url;

        /// <summary>
        /// Optional an image for the search item, to be shown on the left side of the result item.
        /// </summary>
        public String ImageUrl;

        /// <summary>
        /// The suggested rank for the item. The higher the rank is, the higher will the entry be on the 
        /// ranking list. Basic search items have not ranking suggestion.
        /// </summary>
        public int Rank = Int32.MaxValue;

        /// <see cref="Object.ToString"/>
        public override String ToString()
        {
            // Title is left-aligned and padded to at least 30 characters, and a tab separates it
            // from Description. A null Title or Description formats as an empty string.
            return String.Format("{0,-30}\t{1}", Title, Description);
        }
    }

    /// <summary>
    /// A search item which is created when a navigation node is resolved by the search framework, e.g. a transaction.
    /// It is used to return results to different systems of the search framework e.g. the experience.
    /// </summary>
    public class SearchItemWithNode : SearchItem
    {
        private readonly Node _node;

        /// <summary>
        /// Creates a search item with node to represent the search item in different systems (e.g. experience).
        /// </summary>
        /// <param name="node">the node which shall be part of the created search item</param>
        /// <exception cref="ArgumentNullException">when a null node is passed</exception>
        public SearchItemWithNode (Node node)
        {
            if (node == null)
            {
                // Title, Description and Url are copied from the node once, here. Later changes to
                // the node do not reach them.
                throw new ArgumentNullException("node");
            }
            _node = node;
            Title = node.DisplayName;
            Description = node.Description;
            Url = node.Url;
        }

        /// <summary>
        /// Returns the node which is described with this search item.
        /// </summary>
        /// <returns>the node</returns>
        public Node Node { get { return _node; } }
    }
}
