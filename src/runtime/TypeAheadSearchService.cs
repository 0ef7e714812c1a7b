/*
 * Abstract contract for services that asynchronously return search items for a query. They receive
 * a shared SortedMatches to add ranked matches to, and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.runtime {
    public abstract class TypeAheadSearchService : SearchService {
        public abstract Task<List<SearchItem>> GetSearchItems(SearchProvider searchProvider, string searchText, SortedMatches matchedResults, CancellationToken ct);
    }
}
