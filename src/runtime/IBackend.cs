/*
 * Contract for one backend's navigation model: its root node and system info, node lookup, tree
 * retrieval, navigation resolving and system parameter access. Lookups come in async forms
 * (FindNode, GetTree, Resolve) and sync forms (FindNodeByUniqueId, FindMatchingNodes). NullBackend
 * implements every member with an empty or null result.
 */
using System;
using System.Collections.Generic;
using com.sap.nw.nwbc.model.node;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.runtime
{
    public interface IBackend
    {
        Node Root { get; }

        SystemInfo SystemInfo { get; }
        bool IsSystemInfoLoaded { get; }

        
        Task<Node> FindNode(String nodeId);
        Node FindNodeByUniqueId(String nodeId);

        List<Node> FindMatchingNodes(CanvasAppType canvasAppType, string url);

        Task<ICollection<Node>> GetTree(BackendTreeType treeType);



        /// <summary>
        /// Triggers another resolving and NavigationService.PerformNavigate as well
        /// Existing resolvingRequestData are possibly reused!!!
        /// </summary>
        Task<Boolean> ResolveAndNavigate(NavigationResolvingRequest resolvingRequestData);

        Task<NavigationContext> Resolve(NavigationContext context);
        Task<ResolvingResult> ResolveNwbcUrl(String sapNwbcUrlStr);

        /// <summary>
        /// Typed variant of GetSysParamValue, where the caller picks T.
        /// </summary>
        T GetSysParamValueT<T>(SystemInfoParamT param);
        String GetSysParamValue(SystemInfoParamT param);

        String GetFormattedSystemInfoString(SystemInfoString sysInfoType);

    }
}
