/*
 * Read-only view of a navigation node's display text, URL, app type and visibility flags. Side
 * panel applications are fetched asynchronously, so callers must await GetSidePanelApplications.
 */
using System;
using System.Collections.Generic;

using com.sap.nw.nwbc.model.runtime;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.node
{
    public interface IImmutableNode2
    {
        String Description { get; }
        String DisplayName { get; }
        String Url { get; }
        CanvasAppType CanvAppType { get; }
        LsapiNavMode NavigationMode { get; }
        String ServiceMapIconURL { get; }
        bool IsServiceMap { get;  }

        Task<IList<Node>> GetSidePanelApplications();

        bool IsHidden { get; }
        bool IsDisabled { get; }
        bool IsEmphasized { get; }
        bool IsRarelyUsed { get; }
        bool IsSingleTopLevel { get; }
    }
}
