using System;
using System.Runtime.InteropServices;
using com.sap.nw.nwbc.browser;
using com.sap.nw.nwbc.model.api.datacontext;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Hidden from COM.
    /// </summary>
    [ComVisible(false)]
    public interface ILogin
    {
        /// <summary>
        /// Starts the login; the events below report how it goes.
        /// </summary>
        void Logon(ILoginData loginData);

        /// This event is triggered after the user is logged on successfully.
        event EventHandler OnLoggedIn;

        /// This event is called when user has cancelled the login. Can be due to Esc, or Window Close.
        event LoginCanceledEventHandler OnLoginCancelled;

        /// This event is triggered once the Login Page has loaded in the browser
        event EventHandler<IWebResourceEventArgs> LoginPageLoaded;

        /// This event is triggered after login data has been supplied by the BC Browser
        /// logon to the Backend has just started
        event EventHandler<INavigationStartingEventArgs> LoginDataSubmitted;

        /// This event is triggered after the Browser tried to Navigate to a URL after more login data were supplyed.
        event EventHandler<IWebResourceEventArgs> LoginNavigate;
    }
}
