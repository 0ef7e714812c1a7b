/*
 * Common base for search services. It carries only the canvas app type, which
 * ClassicCanvasSearchService stamps on the nodes it builds.
 */
using System;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.runtime {
    public abstract class SearchService : MarshalByRefObject {
        private readonly SearchProvider _searchProvider;

        protected SearchService() { }

        public CanvasAppType Type {
            get;
            set;
        }
    }
}
