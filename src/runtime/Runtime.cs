using System;
using System.Collections.Generic;
using System.Linq;

using com.sap.nw.nwbc.model.landscape;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// The runtime controls the Connections to the back end. The back end may be an ABAP back end or an portal suite
    /// service call. Upon the connection settings, the protocol is used (DAB or JavaScript) and authentification.
    /// 
    /// Also the runtime controls the application servers an the logon process.
    /// </summary>
    public abstract class Runtime : MarshalByRefObject
    {

        public String Name;

        protected List<Connection> _connectionsFromConfig;

        /// <summary>
        /// Loads a list of already defined connections.
        /// </summary>
        /// <returns>A list of connections</returns>
        protected abstract List<Connection> LoadConnections();

        /// <summary>
        /// Create a connection object with state inactive
        /// </summary>
        /// <param name="service">Landscape service to create the connection from.</param>
        /// <returns>Returns the connection, which has to be added to the connection collection.</returns>
        protected abstract Connection CreateConnection(ILandscapeService service);

        /// <summary>
        /// Returns true, if this runtime can process the given service, false else
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        protected abstract bool CanHandleService(ILandscapeService service);

        /// <summary>
        /// Returns the currently existing connections.
        /// </summary>
        /// <returns>The currently existing connections.</returns>
        public virtual List<Connection> Connections
        {
            get
            {
                // Every read may reload the whole list when a landscape reset was flagged, which
                // replaces connections added earlier.
                LoadConnectionsFromLandscape();
                return _connectionsFromConfig;
            }
        }

        public void AddConnection(Connection connection)
        {
            // Contains uses Connection.Equals, which compares the hashed fields, so a connection
            // whose fields match an existing one is not added twice.
            LoadConnectionsFromLandscape();
            if (!_connectionsFromConfig.Contains(connection))
            {
                _connectionsFromConfig.Add(connection);
            }
        }

        private ILandscapeAccessService _landscapeAccessService;

        private void LoadConnectionsFromLandscape()
        {
            if (_landscapeAccessService == null)
            {
                // Fetched lazily on the first load and kept afterwards.
                _landscapeAccessService = RuntimeServices.LandscapeAccess;
            }
            if ((_connectionsFromConfig == null) || _landscapeAccessService.ResetWasDone)
            {
                // The flag is cleared before reloading so the next access does not reload again.
                _landscapeAccessService.ResetWasDone = false;
                _connectionsFromConfig = LoadConnections();
            }
        }

        private Connection ConnectionByService(ILandscapeService service)
        {
            LoadConnectionsFromLandscape();
            // Matches the service by reference, not by GUID or name.
            return _connectionsFromConfig.FirstOrDefault(connection => connection.LandscapeService == service);
        }

        /// <summary>
        /// Register this runtime as an observer to the landscape.
        /// </summary>
        /// <param name="lsEvents">The event manager used to register the event handler with.</param>
        public virtual void RegisterEventHandler(ILandscapeServiceEvents lsEvents)
        {
            if (lsEvents != null)
            {
                lsEvents.ServiceRenamed += this.EvServiceRenamed;
                lsEvents.ServiceAdded += this.EvServiceAdded;
                lsEvents.ServiceDeleted += this.EvServiceDeleted;
            }
        }

        protected virtual void EvServiceAdded(ILandscapeService service)
        {
            if (!CanHandleService(service))
                return;

            var connection = ConnectionByService(service);
            if (connection == null)
            {
                connection = CreateConnection(service);
                // Writes to the field directly. ConnectionByService has already loaded the list,
                // so it is not null here.
                _connectionsFromConfig.Add(connection);
            }
        }

        private void EvServiceDeleted(ILandscapeService service)
        {
            if (!CanHandleService(service))
                return;

            var connection = ConnectionByService(service);
            // Online connections are kept in the list even after their service is deleted.
            if ((connection != null) && connection.Status.State != ConnectionState.Online)
            {
                if (_connectionsFromConfig.Contains(connection))
                    _connectionsFromConfig.Remove(connection);
            }
        }

        public virtual void EvServiceRenamed(ILandscapeService service, string oldName, string newName)
        {
            if (!CanHandleService(service))
                return;

            // A null old name is treated as a new service: the name is applied and a connection is
            // created without checking for an existing one.
            if (oldName == null)
            {
                service.Name = newName;

                Connection connection = CreateConnection(service);
                LoadConnectionsFromLandscape();
                _connectionsFromConfig.Add(connection);
            }
            else
            {
                var connection = ConnectionByService(service);
                if (connection != null)
                {
                    if (connection.LandscapeService != null)
                    {
                        connection.LandscapeService.Name = newName;
                    }
                }
            }
        }

        /// <summary>
        /// Create a manual configuration. Still the user can change the connection dired (when the landscape is changed.)
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="user">Username; if null, no name is entered in the logon dialog.</param>
        /// <param name="language">Logon language; null means don't care.</param>
        /// <param name="abapClient">Logon client; null means don't care.</param>
        /// <returns>A new connection object.</returns>
        public virtual Connection CreateTemporaryConnection(Uri uri, string user, string language, string abapClient, ConnectionType type, string systemId = null)
        {
            ILandscapeService ls = CreateTempLandscapeService(uri, user, language, abapClient, type, systemId, true);

            Connection connection = CreateConnection(ls);
            connection.IsTemporaryConnection = true;
            connection.Type = type;
            // need to call getter once to avoid LandscapeAccessWasReset == true forever
            List<Connection> dummy_conn_list_must_not_be_dropped_due_to_landscape_reset = this.Connections;

            _connectionsFromConfig.Add(connection);
            return connection;
        }

        public abstract ILandscapeService CreateTempLandscapeService(Uri uri, String user, String language, String abapClient,
            ConnectionType type, String systemId = null, bool addToLocalLandscape = false);

        public override string ToString()
        {
            return Name;
        }
    }
}
