using System;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// dedenes how a connection is actually handled
    /// </summary>
    [Serializable]
    public enum ConnectionState
    {
        Inactive,   // inactive (default and runtime state when disconnected)
        /// <summary>
        /// explicitly set by destroy() function 
        /// 
        /// C# code can also disable connections that are not possible to connect for configuration (or backend) reasons
        /// </summary>
        Offline,    // "not configure" connection (e.g. GUI, Portal, when use "destroy()" method, opposite to "Inactive" state which is default for any connection when logout) 
        Online,     // backend connection for ERP
        TryToConnect, // in the temporary status. use only in register() 
        ShutingDown, // in the temporary status. use only in logout()/stop()
        /// <summary>
        /// Online without a real backend session.
        /// </summary>
        VirtualOnline // for OTHER_LOGGED_IN, which is an empty TR
    }
}
