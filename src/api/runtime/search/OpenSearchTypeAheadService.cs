using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Net;
using System.Threading.Tasks;
using System.Threading;

using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// This is a type ahead service which follows the OpenSearch specification
    /// It supports the retrieval of a search suggesting for a given search URL 
    /// as a open search service provider.
    /// </summary>
    public class OpenSearchTypeAheadService : TypeAheadSearchService
    {
        private readonly String _typeAheadUrl;
        private readonly String _mimeType;

        /// <summary>
        /// Creates an OpenSearch type ahead service instance
        /// </summary>
        /// <remarks>internal constructor</remarks>
        /// <param name="typeAheadUrl">the type ahead url provided by the open search i/f to query for search results</param>
        /// <param name="mimeType">the mime type provided in the content type of the provided response from OpenSearch service</param>
        public OpenSearchTypeAheadService(String typeAheadUrl, String mimeType) : base()
        {
            _typeAheadUrl = typeAheadUrl;
            _mimeType = mimeType;
        }

        /// <summary>
        /// Retrieves a list of found type ahead search items which are found for a given search string
        /// </summary>
        /// <param name="searchProvider">the provider which is used for this search</param>
        /// <param name="searchText">the search text representing the query string to be resolved by type ahead search</param>
        /// <param name="matchedResults">the model holding matches found for the provided query string</param>
        /// <param name="ct">the CancellationToken used to indicate cancellation requests</param>
        /// <returns>task representing asynchronous operation</returns>
        public async override Task<List<SearchItem>> GetSearchItems(SearchProvider searchProvider, String searchText, SortedMatches matchedResults, CancellationToken ct)
        {
            List<SearchItem> searchItems = new List<SearchItem>();
            try
            {
                String suggestQuery = Uri.EscapeDataString(searchText);

                // JSON suggestion responses are fetched and matched separately and returned early.
                // Every other mime type is treated as the searchsuggest2 XML format.
                if (_mimeType == "application/x-suggestions+json")
                {
                    // The escaped search text is inserted into the url. Optional
                    // OpenSearch parameters are filled with start index 0 and at most 100 results.
                    String suggestUrl = _typeAheadUrl.Replace("{searchTerms}", suggestQuery);
                    if (suggestUrl.Contains("{startIndex?}"))
                    {
                        suggestUrl = suggestUrl.Replace("{startIndex?}", "0");
                    }
                    if (suggestUrl.Contains("{count?}"))
                    {
                        suggestUrl = suggestUrl.Replace("{count?}", "100"); // adjust as needed, but to many of them may slowdown the search perofrmance
                    }

                    // This cast requires the provider to be an OpenSearchProvider. Any other
                    // provider throws, and the catch below logs the error and returns an empty
                    // list.
                    List<SearchItem> searchItemsJson = await ((OpenSearchProvider)searchProvider).DoWebRequestJson(suggestUrl, ct);

                    // AddMatchedResults is called before the null check, so a null JSON result
                    // throws there and is caught and logged below.
                    AddMatchedResults(searchProvider, searchText, matchedResults, searchItemsJson, ct);
                    
                    if (searchItemsJson != null)
                    {
                        return searchItemsJson;
                    }
                    return searchItems;
                }

                XmlDocument suggestSearchXml = await RequestTypeAheadXml(searchProvider, suggestQuery, ct);

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(suggestSearchXml.NameTable);
                nsmgr.AddNamespace("ns", "http://opensearch.org/searchsuggest2");
                // The namespace has to be registered under a prefix, because XPath 1.0 cannot
                // match default-namespace elements without one.
                XmlNodeList items = suggestSearchXml.SelectNodes("/ns:SearchSuggestion/ns:Section/ns:Item", nsmgr);
                
                if (items != null)
                {
                    foreach (XmlNode item in items)
                    {
                        // On cancellation the loop stops, but the items already collected are
                        // still matched and returned.
                        if (ct.IsCancellationRequested)
                        {
                            break;
                        }

                        SearchItem searchItem = CreateSearchItem(item, nsmgr);
                    
                        searchItems.Add(searchItem);
                    }
                }

                AddMatchedResults(searchProvider, searchText, matchedResults, searchItems, ct);
                
            }
            catch (Exception exp)
            {
                // Every failure, including a cancelled request, is logged and yields whatever
                // items were collected, never an exception.
                Log.LogException(exp, "Failed to query for search results.");
            }
            return searchItems;
        }

        private void AddMatchedResults(SearchProvider searchProvider, String searchText, SortedMatches matchedResults, List<SearchItem> searchItems, CancellationToken ct)
        {
            List<Node> searchNodes = searchItems.ToNodes(searchProvider.Connection);
            // Nodes that TryMatch accepts against the camel-case sub-queries keep their computed
            // match.
            String[] queries = Match.SplitCamelCasedQueryToLowerCasedSubqueries(searchText);

            foreach (Node searchNode in searchNodes)
            {
                if (ct.IsCancellationRequested)
                {
                    return;
                }
                // retrieve any existing match for the query node
                Match match = Match.TryMatch(searchProvider.SortPriority, 0, searchNode, queries);

                // No match found, so create a new match instance for the search item
                if (match == null)
                {
                    // A suggestion the server returned is still added even when the local matcher
                    // rejects it, matched against the whole search text; the nodes that follow
                    // still use the sub-queries.
                    String normalizedNodeName = searchNode.DisplayName.ToLowerInvariant();
                    String[] wholeText = new String[]{searchText};
                    match = new Match(searchNode, normalizedNodeName, searchProvider.SortPriority, 0);

                    // compute and fill the match into the newly create match instance
                    Match.GetMatches(searchNode.DisplayName, normalizedNodeName, wholeText, match, null);
                }

                // assign the search provider to the match
                match.SearchProvider = searchProvider;

                // add the match node to the list of matched results
                matchedResults.Add(match);
            }
        }

        private static SearchItem CreateSearchItem(XmlNode node, XmlNamespaceManager manager)
        {
           SearchItem searchItem = new SearchItem
            {
                Title = OpenSearchProvider.GetDescendantTag(node, manager, "Text"),
                Description = OpenSearchProvider.GetDescendantTag(node, manager, "Description"),
                Url = OpenSearchProvider.GetDescendantTag(node, manager, "Url")
            };
            // An Image element is optional. ImageUrl is set only when it has a source attribute,
            // and otherwise stays null.
            XmlNode iconNode = node.SelectSingleNode("descendant::ns:Image", manager);
            if (iconNode != null && iconNode.Attributes != null)
            {
                XmlAttribute srcAttribute = iconNode.Attributes["source"];
                if (srcAttribute != null)
                {
                    searchItem.ImageUrl = srcAttribute.InnerText;
                }
            }
            return searchItem;
        }

        /// <summary>
        /// Create a new WebRequest and ask the Server for type ahead search information 
        /// based on the given type ahead URL and the query string. The received type ahead
        /// information will be returned as a XML document.
        /// </summary>
        /// <param name="searchProvider">the provider which is used for this search</param>
        /// <param name="typeAheadQuery">the query string which is used to query the type ahead Url with</param>
        /// 
        /// <returns>Type ahead information as XML document</returns>
        private async Task<XmlDocument> RequestTypeAheadXml(SearchProvider searchProvider, String typeAheadQuery, CancellationToken ct)
        {
            // This repeats the url templating used on the JSON path, so both formats request the
            // same start index and count.
            String suggestUrl = _typeAheadUrl.Replace("{searchTerms}",typeAheadQuery);
            if (suggestUrl.Contains("{startIndex?}"))
            {
                suggestUrl = suggestUrl.Replace("{startIndex?}", "0");
            }
            if (suggestUrl.Contains("{count?}"))
            {
                suggestUrl = suggestUrl.Replace("{count?}", "100"); // adjust as needed, but to many of them may slowdown the search perofrmance
            }
            return await ((OpenSearchProvider)searchProvider).DoWebRequestXml(suggestUrl, ct);
        }

        /// <see cref="Object.ToString"/>
        public override string ToString()
        {
            return "TypeAhead(" + _mimeType + "@" + _typeAheadUrl + ")";
        }
    }
}
