/*
 * Converts search results into nodes, keeping the input order. Items that already wrap a node
 * contribute that node unchanged. Every other item becomes a new browser-URL node carrying the
 * item's title, description and URL.
 */
using System.Collections.Generic;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime {
    public static class OpenSearchExtensionMethods {
        public static List<Node> ToNodes(this List<SearchItem> searchItems, Connection connection) {
            var list = new List<Node>();
            foreach (var searchItem in searchItems) {
                if (searchItem is SearchItemWithNode) {
                    list.Add(((SearchItemWithNode)searchItem).Node);
                    continue;
                }

                // Unlike GetSearchNode in ClassicCanvasSearchService, no prefixed string is passed
                // here; the second argument is null.
                var node = new MutableNode(connection, null);
                node.Change.CanvAppType = CanvasAppType.BrowserURL;
                node.Change.DisplayName = searchItem.Title;
                node.Change.Description = searchItem.Description;
                node.Change.Url = searchItem.Url;

                list.Add(node);
            }
            return list;
        }
    }
}
