namespace com.sap.nw.nwbc.model.windowexternal.api
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Interface to define a EPCM script extension API for managing tabs
    /// </summary>
    public interface IManageTabByScriptAPI
    {
        /// <summary>
        /// Executes a navigation/ or tcode execution (depending on target param) in a newly
        /// created and then in the new tab.
        /// 
        /// Notify, that the user can activate the tab to the new navigation result.
        /// </summary>
        /// <param name="target">The target to navigate to</param>
        /// <param name="history">Some history to remeber how it was navigated to that sreen</param>
        /// <param name="targetTitle">Designated title of the target</param>
        /// <param name="context">Context parameter to initialize the application states of the result</param>
        /// <param name="postBodyObj">Application state</param>
        /// <returns>The tab id of the new tab and empty if an error occured</returns>
        [DispId(100)]
        string NavigateInNewTab(string target, object history = null, object targetTitle = null, object context = null, object postBodyObj = null);

        /// <summary>
        /// Close the tab with the given id
        /// </summary>
        /// <param name="tabId">The tab id to close</param>
        [DispId(101)]
        void CloseTab(string tabId);

        /// <summary>
        /// Activate the tab with the given id
        /// </summary>
        /// <param name="tabId">The tab id to activate</param>
        [DispId(102)]
        void SelectTab(string tabId);


        /// <summary>
        /// Returns the current status if tab is loaded, has been closed or has for other reason not been loaded correcly
        /// </summary>
        /// <param name="tabId">The tab id to activate</param>
        /// <remarks>
        /// Can return things like "hasNavigated", "hasText", "containsErrorMessage" etc.
        /// I haven't found a reason why to check for the specific tab staus, so either the tab
        /// does not exist anumore or not.
        /// </remarks>
        [DispId(103)]
        string GetTabStatus(string tabId);
    }
}
