using System;
using System.Linq;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// This classic search service is opened in the Canvas to show the result
    /// of a classic web search (e.g. GoogleSearch).
    /// </summary>
    public class ClassicCanvasSearchService : SingleSearchService
    {
        private readonly String _url;
        private readonly String _placeholderPattern;

        /// <summary>
        /// Creaate a new classic Canvas search service
        /// </summary>
        /// <param name="url">the url of the search service</param>
        /// <param name="placeholderPattern">the pattern specifying the placeholder which
        /// is subject to be replace by a search string at search time</param>
        /// <param name="canvasAppType">the type of the app used to open the service</param>
        public ClassicCanvasSearchService(String url, String placeholderPattern, CanvasAppType canvasAppType)
            : base()
        {
            _url = url;
            _placeholderPattern = placeholderPattern;
            Type = canvasAppType;
        }

        /// <summary>
        /// Returns the url of this search service to which the search pattern can be appended.
        /// </summary>
        public String Url
        {
            get
            {
                return _url;
            }
        }

        /// <summary>
        /// Execute the standalone search using this search service. Hereby the given URL is
        /// extended with a user specified search text. 
        /// </summary>
        /// <param name="searchProvider">the provider which is used for this search</param>
        /// <param name="searchText">the search text to be committed to the search service</param>
        /// <returns>the search node which can further be used opened in the user application frame</returns>
        public Node GetSearchNode(SearchProvider searchProvider, String searchText)
        {
            String url = _url;
            // An empty or whitespace-only url yields no node. A null url would throw here instead.
            if (url.Trim().Length == 0)
            {
                Log.Error("No search URL available.");
                return null;
            }
            url = InjectQuery(url, searchText);

            // create the search node with the SYNTH prefix and the node's url
            MutableNode node = new MutableNode(searchProvider.Connection, SearchProvider.SEARCH_NODE_PREFIX + url);
            node.Change.DisplayName = searchProvider.DisplayName;
            node.Change.CanvAppType = this.Type;
            node.Change.Url = url;

            return node;
        }

        /// <summary>
        /// Inject the search query string into the search URL, withe the search results
        /// presented finally.
        /// </summary>
        /// <param name="url">the url of this search service</param>
        /// <param name="searchText">the search text which is used for URL injection</param>
        /// <returns>string holding the url with included search query string</returns>
        private String InjectQuery(string url, String searchText)
        {
            // Make sure that we have a placeholder
            String placeHolderConstant = _placeholderPattern;
            bool isUrlWithPlaceholder = url.Contains(placeHolderConstant);

            // A url without the placeholder is returned unchanged, and the search text is dropped.
            if (isUrlWithPlaceholder)
            {
                // Split the given search text into its substrings
                String queryString = "";
                // Each space-separated term is escaped separately and joined with '+'. For
                // example, "sap nwbc" becomes "sap+nwbc". Repeated spaces produce empty terms, so
                // "a  b" becomes "a++b".
                String[] searchTerms = searchText.Split(' ');
                // Split always returns at least one element, so this branch always runs and the
                // trailing '+' is always removed.
                if (searchTerms.Length > 0)
                {
                    foreach (String searchTerm in searchTerms)
                    {
                        String normalizedSearchTerm = Uri.EscapeDataString(searchTerm);
                        queryString += normalizedSearchTerm + "+";
                    }

                    // remove the trailing symbol character
                    queryString = queryString.Substring(0, queryString.Length - 1);
                }

                // Replace the placeholder constant through the query string
                // e.g. "http://www.google.com?query={0}" to "http://www.google.com?query=sap+nwbc"
                url = url.Replace(placeHolderConstant, queryString);

                if (url.Contains("{startIndex?}"))
                {
                    url = url.Replace("{startIndex?}", "0");
                }
                if (url.Contains("{count?}"))
                {
                    url = url.Replace("{count?}", "100"); // adjust as needed, but to many of them may slowdown the search perofrmance
                }
            }
            return url;
        }

        /// <see cref="Object.ToString" />
        public override string ToString()
        {
            return String.Format("Standard({0})", _url);
        }
    }
}
