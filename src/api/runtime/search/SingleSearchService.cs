using System;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// A Single search service, which can be used to create standalone request search 
    /// on the web service
    /// <para>
    /// Note: A single search service means 'only one service' as typeahead support is also
    /// a service, which mount to the same url as a standalone search service. The difference
    /// is how the service is used.  
    /// </para>
    /// 
    /// </summary>
    public abstract class SingleSearchService : SearchService
    {
        /// <summary>
        /// Protected constructor intended to extend, e.g. by derived classes
        /// </summary>
        protected SingleSearchService()
            : base()
        {
        }
    }
}
