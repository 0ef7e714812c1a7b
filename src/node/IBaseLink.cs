using System;
using System.Linq;

using com.sap.nw.nwbc.model.runtime;


namespace com.sap.nw.nwbc.model.node
{
    /// <summary>
    /// Common link data shared by recent entries and other navigation targets.
    /// </summary>
    public interface IBaseLink
    {
        String ConnectionName { get; }
        String ServiceId { get; }
        String Client { get; set; }
        CanvasAppType CanvasAppType { get; }
        String Url { get; set; }
        /// this is special: not all Links may have a postbody and 
        /// the navigation serivce must be able to "repost" the body correctly
        /// it is also possible, that these navigation parameters are encoded in the url as well!
        String Postbody { get; set; }
        String DisplayName { get; set; }
        /// a node ID is only available if the node is part of the model tree
        /// if the node was constructed from an URL or via another "not-real" node, then the ID may
        /// not be used for navigation!
        String NodeId { get; set; }
        /// <summary>
        /// Uses the runtime ConnectionType enum, not the landscape NwbcConnectionTypeID.
        /// </summary>
        ConnectionType Type { get; set; }

    }
}
