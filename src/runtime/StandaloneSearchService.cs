/*
 * Abstract single search service that subclasses complete by implementing TriggerSearch for a
 * given text.
 */
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.runtime {
    public abstract class StandaloneSearchService : SingleSearchService {
        public abstract void TriggerSearch(string searchText);
    }
}
