using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Interface to ClientServices.js defineAsyncParser function that is currently not available in C#
    /// </summary>
    [ComVisible(false)]
    public interface IParserInformer
    {
        void OnAddNode(Dictionary<String, String> inTags);
        /// <summary>
        /// total is the number of nodes parsed.
        /// </summary>
        void PrintResults(int total);
    }
}
