using System.Collections.Generic;
using System.Linq;
using System;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// Class segregates logic from main part of codebase hopefully in a more clearer manner. keeps the original codebase intact, but adds more maintainabilty and
    /// and readability.
    /// </summary>
    public static class OpenSearchExtensionMethods
    {
        /// <summary>
        /// Convert the given list of search items to a list of accociated search nodes.
        /// </summary>
        /// <param name="searchItems">the searchItems which shallbe converted</param>
        /// <param name="connection">the connection to create the nodes with</param>
        /// <returns>the converted search nodes</returns>
        public static List<Node> ToNodes(this List<SearchItem> searchItems, Connection connection)
        {
            // Items that already carry a node are passed through unchanged. Any other item becomes
            // a new browser-URL node built from its Title, Description and Url.
            List<Node> searchNodes = new List<Node>();

            foreach (SearchItem item in searchItems)
            {
                if (item is SearchItemWithNode)
                {
                    searchNodes.Add(((SearchItemWithNode)item).Node);
                    continue;
                }

                MutableNode searchNode = new MutableNode(connection, null);
                // Plain search items are always opened as browser URLs, whatever canvas type the
                // provider uses.
                searchNode.Change.CanvAppType = CanvasAppType.BrowserURL;

                // fill the search node with the information from the search item (aka result set)
                searchNode.Change.DisplayName = item.Title;
                searchNode.Change.Description = item.Description;
                searchNode.Change.Url = item.Url;
                searchNodes.Add(searchNode);
            }

            return searchNodes;
        }
    }
}
