using com.sap.nw.nwbc.model.node;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Per-session holder that links the Session to the startup data that opened it.
    /// </summary>
    public interface ISessionInfo
    {
        /// <summary>
        /// Sets/Gets the session 
        /// </summary>
        Session Session { get; set; }

        /// <summary>
        /// Sets/Gets the start up info
        /// </summary>
        IStartupInfo StartupInfo { get; }

        /// <summary>
        /// Clears the session info object
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// Startup data for a session. Clone lets another session take over the esid without sharing
    /// this instance.
    /// </summary>
    public interface IStartupInfo
    {
        /// <summary>
        /// Sets/Gets the node that was double clicked / opened for the session
        /// </summary>
        Node Node { get; set; }

        /// <summary>
        /// Sets/Gets the resolved StartURL
        /// </summary>
        string StartURL { get; set; }

        /// <summary>
        /// The StartUrl must be set somewhere early in the sequence. If no esid is set by lsapi.
        /// Then it is needed to be checked if the esid from the start url can be infered.
        /// </summary>
        string StartURLWithEsid { get; set; }

        /// <summary>
        /// A flag indicating whether the esid has been inherited from another system
        /// </summary>
        bool EsidInherited { get; set; }

        /// <summary>
        /// Clone method so that this object can be copied during the session of the session.
        /// This is necessary, if the esid shall be inherited from a system to another.
        /// </summary>
        /// <returns>A clone version of the object</returns>
        object Clone();
    }
}
