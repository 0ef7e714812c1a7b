/*
 * Abstract intermediate base adding no members; ClassicCanvasSearchService and
 * StandaloneSearchService derive from it.
 */
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime {
    public abstract class SingleSearchService : SearchService {
        protected SingleSearchService() { }
    }
}
