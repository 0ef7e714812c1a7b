using System;
using System.Collections.Generic;
using System.Web;
using System.Threading.Tasks;
using System.Threading;

using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// A type ahead service, which can be used to provide typeahead query
    /// support to the NWBC by interacting with the user during the search
    /// text is typed and providing a search box tooltip including search result
    /// not having the need to wait until the search is issued.
    /// </summary>
    public abstract class TypeAheadSearchService : SearchService
    {
        /// <summary>
        /// Get the search items for typed text in the search box
        /// </summary>
        /// <param name="searchProvider">the provider which is used for this search</param>
        /// <param name="searchText">text to present the search results for</param>
        /// <param name="matchedResults">reference to the model holding the already obtained match results</param>
        /// <returns>task to query for typeahead information/searchItems</returns>
        public abstract Task<List<SearchItem>> GetSearchItems(SearchProvider searchProvider, String searchText, SortedMatches matchedResults, CancellationToken ct);

        /// <summary>
        /// Protected constructor intended to extend, e.g. by derived classes
        /// </summary>
        protected TypeAheadSearchService()
            : base()
        {
        }
    }
}
