using System;


namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Login window contract; OnLoginEnded receives the final ConnectionStatus.
    /// </summary>
    public interface ILoginUi
    {
        /// <summary>
        /// call this method on close event and subscribe to register result
        /// (return value is IBrowser with registered canvases!)
        /// </summary>
        Action<ConnectionStatus> OnLoginEnded { get; set; }

        event EventHandler Closed;

        /// <summary>
        /// Exposes the login control that drives the steps.
        /// </summary>
        ILoginControl GetLoginControl();
        void CreateBrowser();

        /// <summary>
        /// Modal; Close ends it from outside.
        /// </summary>
        void ShowDialog();
        void Close();

        LogonState LogonState { get; set; }
    }
}
