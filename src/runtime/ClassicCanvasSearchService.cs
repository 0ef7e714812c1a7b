/*
 * Builds a synthetic node that opens a search URL template in the canvas, with the search text
 * filled into a placeholder. GetSearchNode rejects a blank URL and calls InjectQuery to fill the
 * template. It then stamps the node with the provider's name and the canvas app type given at
 * construction.
 */
using System;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime {
    public class ClassicCanvasSearchService : SingleSearchService {
        private readonly string _url;
        /// <summary>
        /// Placeholder text to replace; SearchProvider.Create passes "{0}".
        /// </summary>
        private readonly string _placeholderPattern;

        public ClassicCanvasSearchService(string url, string placeholderPattern, CanvasAppType canvasAppType)
            : base() {
            this._url = url;
            this._placeholderPattern = placeholderPattern;
            this.Type = canvasAppType;
        }

        public string Url {
            get {
                return this._url;
            }
        }

        public Node GetSearchNode(SearchProvider searchProvider, string searchText) {
            var url = this._url;
            // A whitespace-only URL counts as missing, and callers get null instead of a node.
            if (url.Trim().Length == 0) { 
                Log.Error("No search URL available."); 
                return null;
            }

            url = this.InjectQuery(url, searchText);
            // The identity string is the prefix plus the filled URL, so different queries give
            // different nodes.
            var sn = new MutableNode(searchProvider.Connection, SearchProvider.SEARCH_NODE_PREFIX + url);
            sn.Change.DisplayName = searchProvider.DisplayName;
            sn.Change.CanvAppType = this.Type;
            sn.Change.Url = url; 

            return sn;
        }

        /// <summary>
        /// Example: template "s?q={0}&amp;n={count?}" with text "sales order" gives
        /// "s?q=sales+order&amp;n=100". Each space-separated word is escaped and joined with "+".
        /// Two spaces in a row produce an empty word, so "a  b" becomes "a++b".
        /// </summary>
        private string InjectQuery(string url, string searchText) {
            var pattern = this._placeholderPattern;
            var containsPlaceholder = url.Contains(pattern);
            if (containsPlaceholder) {
                var searchWords = "";
                var words = searchText.Split(' ');
                if (words.Length > 0) {
                    foreach (var w in words) {
                        searchWords += Uri.EscapeDataString(w) + "+";
                    }
                    // Drops the trailing "+" left by the loop.
                    searchWords = searchWords.Substring(0, searchWords.Length - 1);
                }
                url = url.Replace(pattern, searchWords); 

                // The paging placeholders are filled only when the main placeholder was present;
                // otherwise the URL is returned untouched.
                if (url.Contains("{startIndex?}")) {
                    url = url.Replace("{startIndex?}", "0");
                }

                if (url.Contains("{count?}")) {
                    url = url.Replace("{count?}", "100");
                }
            }
            return url;
        }

        public override string ToString() {
            return string.Format("Standard({0})", this._url);
        }
    }
}
