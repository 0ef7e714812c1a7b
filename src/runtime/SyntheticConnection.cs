namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Base class for connections that are maintained internally.
    /// </summary>
    public abstract class SyntheticConnection : Connection
    {
        /// <summary>
        /// Any connection of this type counts as synthetic in the URL check, which then tests the
        /// URL against the active non-synthetic connection's whitelist instead.
        /// </summary>
        protected SyntheticConnection(string name, Runtime runtime) : base(name, runtime)
        {
        }
    }
}
