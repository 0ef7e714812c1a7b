/*
 * Do-nothing IBackend that answers every query with an empty or null result and has no side
 * effects, so code that holds an IBackend can run without a real backend.
 */
using System;
using System.Collections.Generic;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.model.runtime;

namespace com.sap.nw.nwbc.model.runtime.backend
{
    public class NullBackend : IBackend
    {
        /// <summary>
        /// Root and SystemInfo are null and IsSystemInfoLoaded is false, so callers must null-check
        /// instead of assuming a tree exists.
        /// </summary>
        public Node Root { get { return null; } }

        public SystemInfo SystemInfo { get { return null; } }

        public bool IsSystemInfoLoaded { get { return false; } }

        /// <summary>
        /// Returns a fresh empty list on each call, so a caller that adds to it alters nothing
        /// shared.
        /// </summary>
        public System.Collections.Generic.List<Node> FindMatchingNodes(CanvasAppType canvasAppType, string url)
        {
            return new System.Collections.Generic.List<Node>();
        }

        /// <summary>
        /// The returned tasks are already completed, so awaiting them never blocks; the value here
        /// is null.
        /// </summary>
        public System.Threading.Tasks.Task<Node> FindNode(string nodeId)
        {
            return System.Threading.Tasks.Task.FromResult<Node>(null);
        }

        public Node FindNodeByUniqueId(string nodeId)
        {
            return null;
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Node>> GetTree(BackendTreeType treeType)
        {
            return System.Threading.Tasks.Task.FromResult<System.Collections.Generic.ICollection<Node>>(new System.Collections.Generic.List<Node>());
        }

        /// <summary>
        /// Completes with false, and no navigation is started.
        /// </summary>
        public System.Threading.Tasks.Task<bool> ResolveAndNavigate(NavigationResolvingRequest resolvingRequestData)
        {
            return System.Threading.Tasks.Task.FromResult(false);
        }

        /// <summary>
        /// Not declared in IBackend; it likewise returns an empty list.
        /// </summary>
        public System.Threading.Tasks.Task<List<SearchProvider>> GetSearchProviders()
        {
            return System.Threading.Tasks.Task.FromResult(new List<SearchProvider>());
        }

        /// <summary>
        /// Strings come back as String.Empty, not null. The generic form returns default(T): null
        /// for reference types, 0 or false for value types.
        /// </summary>
        public string GetSysParamValue(SystemInfoParamT param)
        {
            return String.Empty;
        }

        public T GetSysParamValueT<T>(SystemInfoParamT param)
        {
            return default(T);
        }

        /// <summary>
        /// Both resolvers complete with null, so a caller must handle a missing context or result.
        /// </summary>
        public System.Threading.Tasks.Task<NavigationContext> Resolve(NavigationContext context)
        {
            return System.Threading.Tasks.Task.FromResult<NavigationContext>(null);
        }

        public System.Threading.Tasks.Task<ResolvingResult> ResolveNwbcUrl(string sapNwbcUrlStr)
        {
            return System.Threading.Tasks.Task.FromResult<ResolvingResult>(null);
        }

        public string GetFormattedSystemInfoString (SystemInfoString sysInfoType)
        {
            return String.Empty;
        }
    }
}
