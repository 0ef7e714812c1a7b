using System;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Interface for connections created as secondary connection only (each connection from a connect node in the tree may serve as primary connection)
    /// </summary>
    public interface ISecondaryConnection
    {
        /// <summary>
        /// If this is a secondary connection, the landscape service GUID is available
        /// </summary>
        string ParentLandscapeServiceGuid { get; }

        /// <summary>
        /// The canvas type that should be opened initially.
        /// </summary>
        CanvasAppType StartingAppType { get; set; }

        /// <summary>
        /// A method that can be includes Actions that are executed when
        /// the SystemInfo are available
        /// </summary>
        /// <param name="action"></param>
        void ExecuteAfterSystemInfoIsLoaded(Action action);
    }
}
