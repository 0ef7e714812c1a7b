using com.sap.nw.nwbc.model.node;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Contract for a connection that owns secondary connections for remote apps. The secondary
    /// list is mutable, so add and remove entries through the methods below so that registration
    /// and cleanup stay consistent.
    /// </summary>
    public interface IPrimaryConnection
    {
        /// <summary>
        /// The basic <see cref="Connection"/> encapsulated by the <see cref="IPrimaryConnection"/>
        /// </summary>
        Connection Base { get; }

        /// <summary>
        /// The collection of <see cref="Connection"/>s registered as secondary connections via <see cref="AddSecondaryConnection"/>.
        /// This means the connections for remote apps, that will potentially contain other data, e.g. AppState-Images or Server Image
        /// </summary>
        List<Connection> SecondaryConnections { get; }

        /// <summary>
        /// Creates a secondary connection on the basis of this connection with a different URL. This method will do all necessary
        /// initialization (e.g. get the <see cref="SystemInfos"/>) and register is as secondary connection.
        /// </summary>
        /// <param name="url">the URL the connection should connect to</param>
        /// <param name="user">the user for logon (can be null)</param>
        /// <param name="language">the login language (can be null)</param>
        /// <param name="abapClient">the client</param>
        /// <param name="type">the connection type (i.e. which HTTP GET parameter to send)</param>
        /// <param name="systemId">an additional System ID for lookup of SystemInfo in the case several connections with the same URL shall be created</param>
        /// <param name="startingAppType">the first CanvasAppType to open</param>
        /// <param name="finishBeforeTryToGetSystemInfo">Task that must be finished before starting to retrieve SystemInfo</param>
        /// <returns>the new <see cref="Connection"/></returns>
        Connection CreateSecondaryConnection(string url, string user, string language, string abapClient, ConnectionType type, string systemId = null, CanvasAppType startingAppType = CanvasAppType.Empty, Task finishBeforeTryToGetSystemInfo = null);

        /// <summary>
        /// Register an externally created connection as secondary connection (e.g. for remote console apps, since there are not created on
        /// <see cref="Connection"/> level).
        /// </summary>
        /// <param name="secConnection">The secondary connection to register</param>
        /// <param name="systemId">The associated system id (can be null)</param>
        /// <param name="abapClient">The associated abap client</param>
        void AddSecondaryConnection(Connection secConnection, string systemId, string abapClient);

        /// <summary>
        /// Check whether the secondary connection is needed, i.e. whether a connection with same generalInfo
        /// is already present (i.e. remote launchpad may be used) and if yes, establish a session for the secondary connection.
        /// 
        /// The secondary connection is removed, if not necessary.
        /// </summary>
        /// <param name="secConnection"></param>
        void CheckSecondaryConnection(Connection secConnection);

        /// <summary>
        /// Remove a secondary connection which is not needed any longer
        /// </summary>
        /// <param name="connection"></param>
        void RemoveSecondaryConnection(Connection connection);

        /// <summary>
        /// Clears all registered secondary connections
        /// </summary>
        void ClearSecondaryConnections();

        /// <summary>
        /// Find a connection registered as secondary connection by systemId and client
        /// </summary>
        /// <param name="systemId"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        Connection FindSecondaryConnection(string systemId, string client);

        /// <summary>
        /// Find a connection registered as secondary connection by url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        Connection FindSecondaryConnectionByUrl(string url);

        /// <summary>
        /// Returns the first registered secondary connection with the specified system id.
        /// </summary>
        /// <param name="systemId"></param>
        /// <returns></returns>
        Connection GetSecondaryConnectionBySystemId(string systemId);
    }
}
