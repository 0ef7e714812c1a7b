/*
 * Fetches type-ahead suggestions from an OpenSearch suggestion URL and feeds them into the shared
 * ranked result set. GetSearchItems escapes the text and then takes one of two paths. When the
 * MIME type is exactly "application/x-suggestions+json" it uses the JSON path; otherwise it
 * requests and parses an XML suggestion document. Both paths fill "{searchTerms}", "{startIndex?}"
 * and "{count?}" the same way. Parsed items are turned into nodes, matched against the query and
 * added to the SortedMatches passed in, and the raw items are also returned. The provider must be
 * an OpenSearchProvider, because the request methods are called through that cast.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime {
    public class OpenSearchTypeAheadService : TypeAheadSearchService {
        private readonly string _typeAheadUrl;
        /// <summary>
        /// Compared by exact string match; any other value selects the XML path.
        /// </summary>
        private readonly string _mimeType;

        public OpenSearchTypeAheadService(string typeAheadUrl, string mimeType)
            : base() {
            this._typeAheadUrl = typeAheadUrl;
            this._mimeType = mimeType;
        }

        public override async Task<List<SearchItem>> GetSearchItems(SearchProvider searchProvider, string searchText, SortedMatches matchedResults, CancellationToken ct) {
            var list = new List<SearchItem>();
            try {
                // The search text goes into the URL escaped.
                var searchQueryRaw = Uri.EscapeDataString(searchText);

                if (this._mimeType == "application/x-suggestions+json") {
                    string url = this._typeAheadUrl.Replace("{searchTerms}", searchQueryRaw);
                    if (url.Contains("{startIndex?}")) {
                        url = url.Replace("{startIndex?}", "0");
                    }

                    if (url.Contains("{count?}")) {
                        url = url.Replace("{count?}", "100");
                    }

                    // If the provider is not an OpenSearchProvider, this cast throws, and the
                    // catch below handles it.
                    var searchItemsJson = await ((OpenSearchProvider)searchProvider).DoWebRequestJson(url, ct);

                    this.AddMatchedResults(searchProvider, searchText, matchedResults, searchItemsJson, ct);
                    // A null JSON result still yields an empty list, not null.
                    return searchItemsJson ?? list;
                }

                var xmlDoc = await this.RequestTypeAheadXml(searchProvider, searchQueryRaw, ct) ;
                if (xmlDoc != null) {
                    var manager = new XmlNamespaceManager(xmlDoc.NameTable);
                    // The prefix "ns" maps to the suggestion namespace. The XPath below and the
                    // descendant lookups in CreateSearchItem depend on it.
                    manager.AddNamespace("ns", "http://opensearch.org/searchsuggest2");

                    var nodeList = xmlDoc.SelectNodes("/ns:SearchSuggestion/ns:Section/ns:Item", manager);

                    // Convert XMLNode into SearchItems
                    if (nodeList != null) {
                        foreach (XmlNode node in nodeList) {
                            // Cancellation stops parsing early, but the items read so far are
                            // still matched and returned.
                            if (ct.IsCancellationRequested) {
                                break;
                            }
                            var item = CreateSearchItem(node, manager);
                            list.Add(item);
                        }
                    }
                }

                this.AddMatchedResults(searchProvider, searchText, matchedResults, list, ct);
            } catch (Exception e) {
                Log.LogException(e, "Failed to query for search results.");
            }
            return list;
        }

        /// <summary>
        /// Every converted node is added to matchedResults unless cancelled. A subquery match is
        /// tried first; if it yields none, a match is built from the whole search text so the
        /// suggestion still appears.
        /// </summary>
        private void AddMatchedResults(SearchProvider searchProvider, string searchText, SortedMatches matchedResults, List<SearchItem> searchItems, CancellationToken ct) {
            var searchNodes = searchItems.ToNodes(searchProvider.Connection);
            var queryArray = Match.SplitCamelCasedQueryToLowerCasedSubqueries(searchText);

            foreach (var node in searchNodes) {
                if (ct.IsCancellationRequested) {
                    break;
                }
                var match = Match.TryMatch(searchProvider.SortPriority, 0, node, queryArray);  
                if (match == null) {
                    var searchLowerCasedText = node.DisplayName.ToLowerInvariant();
                    // The whole text is used for this item only; later items use the subqueries.
                    var wholeText = new[] { searchText };
                    match = new Match(node, searchLowerCasedText, searchProvider.SortPriority, 0);
                    Match.GetMatches(node.DisplayName, searchLowerCasedText, wholeText, match, null);
                }
                // Must be set before adding, because SortedMatches enumeration reads the provider
                // of each bucket's first match to skip disabled or hidden providers.
                match.SearchProvider = searchProvider;    
                matchedResults.Add(match);
            }
        }

        private static SearchItem CreateSearchItem(XmlNode node, XmlNamespaceManager manager) {
            var searchItem = new SearchItem {
                Title = OpenSearchProvider.GetDescendantTag(node, manager, "Text"),
                Description = OpenSearchProvider.GetDescendantTag(node, manager, "Description"),
                Url = OpenSearchProvider.GetDescendantTag(node, manager, "Url")
            };

            // The image is optional; only the "source" attribute of the first descendant Image
            // element is used.
            var imageNode = node.SelectSingleNode("descendant::ns:Image", manager);
            if (imageNode != null && imageNode.Attributes != null) {
                var source = imageNode.Attributes["source"];
                if (source != null) {
                    var imageUrl = source.InnerText;
                    searchItem.ImageUrl = imageUrl;
                }
            }

            return searchItem;
        }

        /// <summary>
        /// Same placeholder filling as the JSON path, with the escaped text inserted.
        /// </summary>
        private async Task<XmlDocument> RequestTypeAheadXml(SearchProvider searchProvider, string typeAheadQuery, CancellationToken ct) {
            var url = this._typeAheadUrl.Replace("{searchTerms}", typeAheadQuery);
            if (url.Contains("{startIndex?}")) {
                url = url.Replace("{startIndex?}", "0");
            }

            if (url.Contains("{count?}")) {
                url = url.Replace("{count?}", "100");
            }
            return await ((OpenSearchProvider)searchProvider).DoWebRequestXml(url, ct);
        }

        public override string ToString() {
            return "TypeAhead(" + this._mimeType + "@" + this._typeAheadUrl + ")";
        }
    }
}
