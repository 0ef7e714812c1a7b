using System;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary> 
    /// A search services which belongs to a search provider represents the service which is mounted 
    /// to the system (e.g. experience). A search service serve as wrappers to the search provider.
    /// </summary>
    public abstract class SearchService : MarshalByRefObject
    {
        /// <summary>
        /// This field is never assigned, so it always stays null.
        /// </summary>
        private readonly SearchProvider _searchProvider;

        /// <summary>
        /// The kind of canvas app as soon as this search service is part of a URL app
        /// </summary>
        public CanvasAppType Type { get; set; }

        /// <summary>
        /// Constructor to extend, e.g. dervied classes.
        /// </summary>
        protected SearchService()
        {
        }
    }
}
