/*
 * Supplies the fixed content pages (index, empty GUI, Easy Access, new Fiori, new tab) and a
 * federated virtual root as nodes. It also offers async lookup of nodes and of the
 * personalization, menu and help trees.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Service that mainly reflects the NwbcServies methods with the same name
    /// </summary>
    public interface INodeService
    {
        node.Node IndexPageNode { get; }
        node.Node EmptyGuiPageNode { get; }
        node.Node EasyAccessPageNode { get; }
        node.Node NewFioriPageNode { get; }
        node.Node NewTabPageNode { get; }
        node.Node FederatedVirtualRoot { get; }
        /// <summary>
        /// Returns the found node as the value of a KeyValuePair, with a bool flag as the key.
        /// </summary>
        Task<KeyValuePair<bool,node.Node>> FindClientNode(String nodeId);
        Task<node.Node> FindNodeById(String nodeId);

        Task<node.Node> GetNavigationNode(String nodeId, bool searchEntireClient);
        Task<node.Node> GetPersonalizationTree();
        Task<node.Node> GetMenuTree();
        Task<node.Node> GetHelpTree();
        Task<node.Node> ResolveNavigationUrl(Connection connection, string sapNwbcUrlStr);
    }
}
