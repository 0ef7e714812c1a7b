using System.Threading.Tasks;
using com.sap.nw.nwbc.model.node;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Service for reading information (e.g. system ids) about remote system connections.
    /// Because this service must be available both for the browser/WFC session based NWBC
    /// and the headless version, we put it into NwbcModel and expose it on the ServiceProvider's singleton.
    /// Nothing in this interface is browser-specific.
    /// </summary>
    public interface IRemoteService
    {
        /// <summary>
        /// For transaction tree items, this method checks whether the transaction is a remote navigation
        /// and creates a connection in that case.
        /// 
        /// If the connection is a secondary connection where system info cannot be obtained, the given task
        /// is executed before trying to get the system info (e.g. needed to use a special connection thta is 
        /// going to be created).
        /// </summary>
        /// <param name="node">the node to look at</param>
        /// <param name="finishBeforeTryToGetSystemInfo">taks that must be finished before connecting for secondary connections </param>
        /// <returns>the connection created for remote navigation, null if it is not a remote navigation item</returns>
        Connection DetectRemoteNavigation(Node node, Task finishBeforeTryToGetSystemInfo = null);

        /// <summary>
        /// For transaction tree items, this method checks whether the transaction is a remote navigation.
        /// </summary>
        /// <param name="node">item to check</param>
        /// <returns>true, if the item represents a remote transaction and detectConnection == false.</returns>
        bool IsRemoteNavigationUrl(Node node);

        /// <summary>
        /// For transaction tree items, this method checks whether the transaction is a remote navigation.
        /// </summary>
        /// <param name="node">item to check</param>
        /// <param name="navigationTargetBaseUrl">the URL the item navigates to.</param>
        /// <returns>true, if the item represents a remote transaction.</returns>
        bool IsRemoteNavigationUrl(Node node, out string navigationTargetBaseUrl);

        /// <summary>
        /// Resolves the details of an RFC destination, given by system name, as seen from the given
        /// connection. The result arrives asynchronously, so callers must await it before using it.
        /// </summary>
        Task<RfcDestinationDetails> GetRfcDestinationDetails(Connection connection, string rfcDestinationSystemName);
    }
}
