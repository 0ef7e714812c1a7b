using System;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// A standalone search service is a search service which executes a search over an embedded web search page.
    /// The search service gets the url that has to be used to place its search results in. These search results then
    /// belong to the search provider the service belongs to.
    /// </summary>
    public abstract class StandaloneSearchService : SingleSearchService
    {
        /// <summary>
        /// Triggers the search on this search engine by executing the
        /// connected search url for this query and add the result to the
        /// information provided by this search service.
        /// </summary>
        /// <param name="searchText">the search text to be used for the search</param>
        public abstract void TriggerSearch(String searchText);
        
        /// <summary>
        /// Protected constructor intended to extend, e.g. by derived and inner classes
        /// </summary>
        protected StandaloneSearchService()
            : base()
        {
        }
    }
}
