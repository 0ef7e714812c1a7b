using System;
using System.Security;
using System.Threading.Tasks;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.model.query;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Callbacks from the model layer into the UI for dialogs, tabs, login, FLP theme and language,
    /// and script execution.
    /// </summary>
    public interface IUiCallbackService
    {
        /// <summary>
        /// 
        /// this method is called from channel "modalDlgChannel" in init.js to show a system modal 
        /// dialog. There are two modes: modal and caution. They appear with slightly different 
        /// background. The title has different color. Both have seperator lines on top and bottom. 
        /// 
        /// </summary>
        /// <param name="type">
        /// 
        /// type is integer <br/>
        /// 0: caution dialog <br/>
        /// 1: modal dialog
        /// 
        /// </param>
        /// <param name="title">title of the dialog</param>
        /// <param name="message">message to be displayed in the dialog</param>
        /// <param name="buttons"> 
        /// 
        ///  json string of a array of buttons.  The first entry indicates whether it is default button: <br/>
        ///  
        /// [true/false, {text:"ok", i18N:["ok-translate"]}, {html:"cancel", i18N:["cancel-translate"]}, ...]            
        /// <br/> 
        /// 
        /// First char == '{' (position 0) decides their type: <br/>
        /// 
        /// 0. If an element of array position 1..N & 0 is not an object a text is assumend
        /// 1. if it is a text its value must be translated before display i18N. only in this case <br/>
        /// <br/> 
        /// 
        ///  attribute html allows to store html code like <![CDATA[ <b>ok</b> ]]> in text source          
        /// </param>
        /// <returns>the index of the clicked button</returns>
        int ShowModalDialog(int type, string title, string message, int buttons);

        /// <summary>
        /// Access to the SapGui SNC Shortcut Session on FioriLaunchpad
        /// </summary>
        /// <param name="shortCutPath"></param>
        /// <returns></returns>
        object GetSapGuiShortCutSession(string shortCutPath);

        /// <summary>
        /// Calles when the title of tab one is changed via scripting. 
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="title"></param>
        void TitleChanged(SessionId sessionId, string title);

        /// <summary>
        /// Called when the startup of the the NWBC is finished. Ie after the connection is
        /// established.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="error"></param>
        Task StartupFinished(Connection connection, string error);

        /// <summary>
        /// Called after login is finished in order to close login canvas inside shell window
        /// </summary>
        void CloseCanvas(SessionId sessionId);

        /// <summary>
        /// Closes the tab with the given id.
        /// </summary>
        void CloseTab(string tabId);

        /// <summary>
        /// Activates the tab with the given id.
        /// </summary>
        void SelectTab(string tabId);

        /// <summary>
        /// Returns a status string for the tab, such as whether it is still loaded.
        /// </summary>
        string GetTabStatus(string tabId);

        /// <summary>
        /// 
        /// Called after an exception-persist-url was used and executed after resume
        /// 
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="sessionId"></param>
        void ResumeLastSuspendedURL(Connection connection, SessionId sessionId);

        /// <summary>
        /// Resumes the given URL in the session. useSuspendedUrlForResume chooses between this URL
        /// and the stored suspended one, and postBody carries any request body to resend.
        /// </summary>
        void ResumeSuspendedURL(Connection connection, SessionId sessionId, string url, bool useSuspendedUrlForResume, Postbody postBody);

        /// <summary>
        /// Returns whether there is an suspended url for the given sessionId or not
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        bool SuspendedURLExists(SessionId sessionId);

        /// <summary> 
        /// Returns the extension supplied by the workplace server for WDWP start lsapi launch 
        /// type: lsapi extension = wdwpExtension;...;wdwpExtension 
        /// </summary> 
        /// <param name="id">address of a web dynpro application</param>
        /// <returns>the notation used in an URL to start the application; e.g. YDQ;LQ;ASSET_READ_WDPA</returns>
        string GetStartUrl(SessionId id);

        /// <summary>
        /// Navigate in the UI without backend round trip. Support WDWP and Push FPM.
        /// 
        /// Only possible if the navigation target already was opened in the shell session.
        /// </summary>
        /// <param name="context">The navigation context</param>
        void NavigateInUi(NavigationContext context);

        /// <summary>
        /// Called for blue highlighting of launch pad tiles or link tiles; or for favorites in the dialog to find in favorites
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        Task HighlightNode_Async(SessionId sessionId, string nodeId);

        /// <summary>
        /// Shows a warning dialog
        /// </summary>
        string ShowWarning(string title, string message, string defaultButton, params string[] buttons);

        /// <summary>
        /// Shows an error dialog
        /// </summary>
        string ShowError(string title, string message, string defaultButton, params string[] buttons);

        /// <summary>
        /// User/password query for backend logon (only expoerted through this class)
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <param name="dataConfirmed"></param>
        void UserPasswordNeeded(ref string user, ref SecureString password, out bool dataConfirmed);

        /// <summary>
        /// Queues a search task such that it gets execued in the FLP desktop search UI
        /// to display the results.
        /// 
        /// The query parameter may be null.
        /// </summary>
        /// <param name="query"></param>
        void StartDesktopSearch(string query);


        /// <summary>
        /// Returns the login UI to use for the given connection.
        /// </summary>
        ILoginUi GetLoginUi(Connection connection);

        /// <summary>
        /// A new shell window is created
        /// </summary>
        Task<com.sap.nw.nwbc.model.api.CanvasWindowId> CreateNewShellWindow();

        /// <summary>
        /// Update authentication data after login
        /// </summary>
        /// <param name="dataSource"></param>
        void CallProcAgentToSyncData(DataSource dataSource, bool toSender);

        /// <summary>
        /// Logs off in the UI using the backend's logoff URL.
        /// </summary>
        void LogOffInUi(string logOffUrl);

        /// <summary>
        /// Signals that the FLP in the given tab is ready, so work that waits on the FLP can
        /// proceed.
        /// </summary>
        void NotifyFlpReady(string tabId);

        /// <summary>
        /// Runs the scripting that belongs after logon in the FLP of the given tab.
        /// </summary>
        void FlpPostLogonScripting(string tabId);

        /// <summary>
        /// Applies the theme result from the FLP to the shell of the given tab.
        /// </summary>
        void ApplyFlpTheme(string themeResult, string tabId);

        /// <summary>
        /// The theme result is passed in as well because the logo is applied together with the
        /// theme.
        /// </summary>
        void ApplyFlpCustomLogo(string customLogo, string tabId, string themeResult);

        /// <summary>
        /// The theme has been modified externally.  Notify NWBC about the change.
        /// </summary>
        void OnFlpThemeChanged();

        /// <summary>
        /// Receives both the new and the old hash, so the handler can tell which navigation step
        /// took place.
        /// </summary>
        void OnFlpHashChanged(string newHash, string oldHash);

        /// <summary>
        /// Method to update the FLP's language during session. At the moment
        /// NWBC does not support language update back to the FLP because we do not know 
        /// to which HTML frame it corresponds.
        /// </summary>
        /// <param name="language"></param>
        /// <param name="tabId"></param>
        void ApplyFlpLanguage(string language, string tabId);

        /// <summary>
        /// Method to update the FLP's user. At the moment
        /// NWBC does not support language update back to the FLP because we do not know
        /// to which HTML frame it corresponds.
        /// </summary>
        void ApplyFlpUser(string user);

        /// <summary>
        /// Returns the native handle of the active window, for example to use as a dialog owner.
        /// This can be IntPtr.Zero when no window is active.
        /// </summary>
        IntPtr GetHandleOfActiveWindow();

        /// <summary>
        /// While data is sent to the backend, the cursor is changed to busy
        /// </summary>
        /// <param name="b"></param>
        void SetBusyCursor(bool b);

        /// <summary>
        /// Shows a preloading window.
        /// </summary>
		void ShowPreloadingWindow(string loadingText);

        /// <summary>
        /// Closes the pre loading window.
        /// </summary>
        void HidePreloadingWindow();

        /// <summary>
        /// Sends the initial LSAPI command for the given connection.
        /// </summary>
        void SendInitLsapiCommand(Connection connection);

		/// <summary>
		/// Resolves an intent and starts the corresponding application.
		/// During this resolving process, it may happen that we get
		/// a login screen. That is the reason why we need this method.
		/// </summary>
		void ResolveStartupIntent(string intent);

        /// <summary>
        /// Resolve an intent and start the corresponding navigation with the given navigation mode in the calling 
        /// runtime instance identified by the calling canvas session id.
        /// </summary>
        /// <param name="intent"></param>
        /// <param name="navmode"></param>
        /// <param name="callingSessionId"></param>
        void ResolveAndStartIntent(string intent, LsapiNavMode navmode, SessionId callingSessionId);

        /// <summary>
        /// Version that fires an C# Event created by that method  which is later handled in the Initializer of the FlpPluginModel
        /// </summary>
        /// <param name="versioString">e.g. 2.140.2 or UI5 1.52.21</param>
        void OnFlpVersionReceived(FlpVersion versioString);

        /// <summary>
        /// Restore theme after session timeout
        /// </summary>
        Task RestoreThemeForConnection(Connection connection);

        /// <summary>
        /// Updatesall the desktop fields in the database and calls UpdateConnectionDetailsInAgent to update connection details in the agent 
        /// </summary>
        Task UpdateConnectionDetailsInDatabase(bool finalUpdate = false);

        /// <summary>
        /// Updates connection related fields in the process agent
        /// </summary>
        void UpdateConnectionDetailsInProcessAgent();

        /// <summary>
        /// Updates pinned tabs for the session. isLoginScreen tells whether the session is
        /// currently showing a login page.
        /// </summary>
        void SetStateOfPinnedTabs(SessionId sessionId, bool isLoginScreen);

        /// <summary>
        /// Executes a script and waits for the result.\n
        /// If bExecuteAsFunction is true: it assumes a javascript function as script and execut, parameters are the parameters of it\n
        /// If bExecuteAsFunction is false: it assumes javascript code as script and execut, parameters not being used\n
        /// </summary>
        /// <param name="mainCanvasSessionId">the runtime instance identify by provided MainCanvas id to execute the script in</param>
        /// <param name="script">the script to be executed</param>
        /// <param name="bExecuteAsFunction">Flag to determine the script is a function or js code block</param>
        /// <param name="parameters">the parameters if script should be a function</param>
        /// <returns>Result of script execution</returns>
        string ExecuteScript(SessionId mainCanvasSessionId, string script, bool bExecuteAsFunction, string parameters);

        /// <summary>
        /// Executes the recourding result of a guided script (e.g. web trace) directly and waits for the result.\n
        /// If bExecuteAsFunction is true: it assumes a javascript function result as script and execut, parameters are the parameters of it\n
        /// If bExecuteAsFunction is false: it assumes javascript code as script and execut, parameters not being used\n
        /// </summary>
        /// <param name="mainCanvasSessionId">the runtime instance identify by provided MainCanvas id to execute the script in</param>
        /// <param name="script">the script to be executed</param>
        /// <param name="bExecuteAsFunction">Flag to determine the script is a function or js code block</param>
        /// <param name="parameters">the parameters if script should be a function</param>
        /// <returns>Result of recrded data after each execution</returns>
        string ExecuteGuidedScript(SessionId mainCanvasSessionId, string script, bool bExecuteAsFunction, string parameters);

        /// <summary>
        /// Awaitable form of ExecuteScript with the same parameter rules.
        /// </summary>
        Task<string> ExecuteScriptAsync(SessionId mainCanvasSessionId, string script, bool bExecuteAsFunction, string parameters);

        /// <summary>
        /// Awaitable form of ExecuteGuidedScript with the same parameter rules.
        /// </summary>
        Task<string> ExecuteGuidedScriptAsync(SessionId mainCanvasSessionId, string script, bool bExecuteAsFunction, string parameters);

        /// <summary>
        /// Returns a description of the current UI controls keeping the hierarchy. 
        /// </summary>
        /// <param name="mainCanvasSessionId">the runtime instance identified by provided MainCanvas id to describe</param>
        /// <param name="id">If set describes only the controls children excluding the element with the given id. If not set whole UI tree is returned</param>
        /// <param name="properties">List of properties to be returned in the description</param>
        /// <param name="excludedGuiComponents">List of UI Elements to be excluded from description</param>
        /// <returns></returns>
		string DescribeUi(SessionId mainCanvasSessionId, string id = "", string properties = "", string excludedGuiComponents = "");

        /// <summary>
        /// Returns a description of the current UI controls keeping the hierarchy. 
        /// </summary>
        /// <param name="mainCanvasSessionId">the runtime instance identified by provided MainCanvas id to describe</param>
        /// <param name="rootElementId">If set children of element with given id will be returned . If not set whole UI tree is returned</param>
        /// <param name="includedProperties">JSON string listing the properties to be returned. If not set all properties are returned</param>
        /// <param name="excludedElementTypes">Comma or blank separated list of element types that should be excluded from the description</param>
        /// <returns></returns>
		Task<string> DescribeUiAsync(SessionId mainCanvasSessionId, string rootElementId = "", string includedProperties = "", string excludedElementTypes = "");

        /// <summary>
        /// Get the context JSON of the application, e.g.
        /// <code>{"appPath":{"Item":[{"MainText":"Manager View","Target":"#SalesOrder-manageSalesOrder?ManagerView=true","SysId":"SU5_TODOAS1","Mandt":"500"}]}}</code>
        /// </summary>
        /// <param name="mainCanvasSessionId"></param>
        /// <returns></returns>
        string GetContext(SessionId mainCanvasSessionId);

        /// <summary>
        /// Set the title for the given runtime instance identified by the MainCanvas Session id.
        /// </summary>
        /// <param name="mainCanvasSessionId"></param>
        /// <param name="title"></param>
        /// <param name="conversationId"></param>
        void SetTitle(SessionId mainCanvasSessionId, string title, string conversationId);

        /// <summary>
        /// Set the visibility of the Back button
        /// </summary>
        /// <param name="mainCanvasSessionId">The parent MainCanvas session id to identify the current runtime instance</param>
        /// <param name="available">true if the Back button should be visible. false otherwise</param>
        void SetBackButtonAvailable(SessionId mainCanvasSessionId, bool available);

        /// <summary>
        /// Enable Debugging only if system is not productive
        /// </summary>
        /// <param name="mainCanvasSessionId">The parent MainCanvas session id to identify the current runtime instance</param>
        /// <param name="allowed">true if debugging is allowed</param>
        void SetDebugAllowed(SessionId mainCanvasSessionId, bool allowed);

        /// <summary>
        /// Focuses a Joule canvas iframe.
        /// </summary>
        /// <param name="mainCanvasSessionId">The session id of the parent MainCanvas.</param>
        void FocusIntoJouleCanvas(SessionId mainCanvasSessionId);

		/// <summary>
		/// Queries the locale from the FLP frame.
		/// </summary>
		string GetLocale();
	}
}
