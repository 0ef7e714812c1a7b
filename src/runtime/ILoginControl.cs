using System;
using com.sap.nw.nwbc.browser;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// The term "Login" is technically not strictly correct, because the sequence of
    /// performing login steps (e.g. changing password, providing saml / SSO token)
    /// is driven by the remote place where we are logging to.
    /// 
    /// our mentioned secondly network traffic may include steps to change 
    /// login parameters (change of password or language) because of this behaviour
    /// and in the case of stacking, we receive "saml" calls for re-login. 
    /// 
    /// It would be better to extend the BCBrowser API to provide another (2nd) execution mode 
    /// where the "same window" is taken to be reused for these couple of login ("navigation and ajax")
    /// traffic steps.
    /// 
    /// Till than, the BCBrowser application must take different preparation actions to satisfy these communication needs
    /// (modeless creation and sideloughing of login dialogs, even recursively)
    /// as well as synchronization of these communication steps in the "same BCBrowser window" (but multiple tabs)
    /// This control helps to manage these different use cases as well.
    /// 
    /// in short: "Login" has been a little bit too specific for the real use case
    ///  "ServiceAccess" would have been a better name
    /// </summary>
    public interface ILoginControl : ILogin
    {
        /// This event is triggered once we're waiting for SAP GUI Client to retrieve the TR data and exit.
        event EventHandler OnLoginReadyToUse;

        /// This event is triggered once we're waiting for SAP GUI Client to retrieve the TR data and exit.
        event EventHandler OnLoginProcessStarted;
        /// This method starts the connection with the given Login Data.
        void Logon(ILoginData loginData); 

        /// This property is used to interactively get or set the Login Data.
        ILoginData LoginData { get; set; }
    }
}
