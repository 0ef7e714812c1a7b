using System;
using System.Collections.Generic;
using System.Security;
using com.sap.nw.nwbc.model.node;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Service that provides access to connection related data
    /// </summary>
    public interface IConnectionService
    {
        String ActiveConnectionBaseUrl { get; }
        
        /// <summary>
        /// Reads the primary connection.
        /// </summary>
        IPrimaryConnection PrimaryConnection { get; }

        /// <summary>
        /// Settable; the value decides which connection the other members fall back to when no
        /// connection is passed.
        /// </summary>
        Connection ActiveConnection { get; set; }
        Connection GetLastUsedActiveConnection(List<Connection> connectionsFromConfig);

        /// <summary>
        /// if the parameter "connection" is set, then we ask for a certain "connection" otherwise
        /// the "ActiveConnection"
        /// </summary>
        bool IsLoggedIn(Connection connection = null);

        String LoginLanguage { get; set; }
        String ConvertedLoginLanguage { get; }

        /// <summary>
        /// the "user type" for NetWeaver IncidentPack does not have the connection type "ABAP",
        /// but "ABAP_WITHOUT_LOGIN, this is normally also an "ABAP" connection !
        /// </summary>
        bool IsActiveConnectionType(ConnectionType type);
        /// <summary>
        /// A null connection means the active one, as with IsLoggedIn.
        /// </summary>
        String GetFormattedSystemInfo(SystemInfoString sysInfoType, Connection connection = null);

        /// <summary>
        /// Scope for the settings of the active connection.
        /// </summary>
        String ActiveConnectionSettingsScope { get; }

        /// <summary>
        /// Find the first Connection amongst the passed list of Connections or all default connections
        /// where the url matches the server, host and port of the passed URL
        /// </summary>
        /// <param name="url"></param>
        /// <param name="connections">or null to consider all default connections</param>
        /// <param name="ignoreAbsolutePath"></param>
        /// <returns></returns>
        Connection FindConnectionByUrl(String url, IEnumerable<Connection> connections = null, bool ignoreAbsolutePath = false, bool includeTempConnections = false);
        
        /// <summary>
        /// Same matching, limited to the active connection.
        /// </summary>
        Connection FindActiveConnectionByUrl(String url, IEnumerable<Connection> connections = null, bool ignoreAbsolutePath = false);

        Connection FindConnectionByContext(RuntimeContextKey contextKey, com.sap.nw.nwbc.model.node.Node node);
        Connection FindConnectionById(string serviceId);

        Connection FindConnection(string connectionName);

        /// <summary>
        /// Two overloads, one per request type; each takes the request by ref.
        /// </summary>
        void EnhanceRequestWithHeaderSettings(Connection connection, ref System.Net.HttpWebRequest request);
        void EnhanceRequestWithHeaderSettings(Connection connection, ref util.WinInetHttpRequest request);
        
        /// <summary>
        /// The password is handed over as a SecureString.
        /// </summary>
        void GetProxyCredentials(Connection connection, out String proxyUser, out SecureString proxyPassword);
        void SetProxyCredentials(Connection connection, String proxyUser, SecureString proxyPassword);

        /// <summary>
        /// The url is changed in place; the flag decides whether the client and context are added.
        /// </summary>
        void EnhanceUrl(bool addSapClientAndNwbcContext, Connection connection, ref string url);
    }
}
