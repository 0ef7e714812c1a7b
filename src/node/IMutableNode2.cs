/*
 * Writable counterpart of IImmutableNode2: each inherited member is redeclared with new and given
 * a setter, so one object can serve both views.
 */
using System;
using System.Collections.Generic;

using com.sap.nw.nwbc.model.runtime;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.node
{
    public interface IMutableNode2 : IImmutableNode2
    {
        new String Description { get; set; }
        new String DisplayName { get; set; }
        new String Url { get; set; }
        new CanvasAppType CanvAppType { get; set; }
        new LsapiNavMode NavigationMode { get; set; }
        new String ServiceMapIconURL { get; set; }
        new bool IsServiceMap { get; set; }

        /// <summary>
        /// Because of new, a class that implements both interfaces explicitly may bind this method
        /// and the read-only one to different code.
        /// </summary>
        new Task<IList<Node>> GetSidePanelApplications();
        /// <summary>
        /// The side panel list is read asynchronously but set synchronously.
        /// </summary>
        void SetSidePanelApplications(IList<Node> sidePanelApplications);


        new bool IsHidden { get; set; }
        new bool IsDisabled { get; set; }
        new bool IsEmphasized { get; set; }
        new bool IsRarelyUsed { get; set; }
        new bool IsSingleTopLevel { get; set; }

        /// <summary>
        /// Only the mutable view exposes the child nodes, as a settable List.
        /// </summary>
        List<Node> Children { get; set; } 

        String FlpUrl { get; set; }
    }
}
