using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Callbacks from runtime components back into the shell.
	/// </summary>
	public interface IRuntimeEvents
	{
		void EvContentChanged();
		void EvTitleChanged(SessionId sessionID, string title);
		/// <summary>
		/// pressedButton returns the button the user chose.
		/// </summary>
		void EvShowModalDialog(int type, string title, string message, int buttons, ref int pressedButton);
		void EvRefreshLShape(SessionId sessionID);
		void EvRefreshCollection(SessionId sessionID, string nodeID, string collection);
		void EvHelpCalled(SessionId sessionID, string target);
		void EvPrimaryHelpActivationChanged(SessionId sessionID, bool state);
		void EvCloseSession(SessionId sessionID);
		void EvRefreshSession(SessionId sessionID);
		void EvRefreshSAPBrowserCanvas();
		/// <summary>
		/// Notifies a navigation over LSAPI.
		/// </summary>
		/// <param name="context">The navigation context.</param>
		void OnNavigate(NavigationContext context);

		void OnCannotResolveIntent(String intent);
		void EvDemandLogOff(String logOffUrl);
		void EvFlpReadyToUse(bool ready,String tabId);
		void EvGetFlpTheme(string themeResult);
		void EvSetFlpLanguage(string language,String tabId);
		void EvFlpThemeChanged();
		void EvSetHierarchyPosition(SessionId sessionID, string nodeToSelectID);
		void EvMenuChanged(SessionId sessionID, string menuID);
		void EvResumeLastSuspendedURL(Connection connection, SessionId sessionID);
		void EvResumeSuspendedURL(Connection connection, SessionId sessionID, String url, bool useSuspendedUrlForResume, Postbody encodedPostBody);

		String EvGetStartUrl(SessionId id);

		void EvGetFlpVersion(String versioString);
		/// <summary>
		/// The handler fills user and password and sets dataConfirmed when the user confirms.
		/// </summary>
		void EvUserPasswordNeeded(ref String user, ref System.Security.SecureString password, out bool dataConfirmed);

		Task<IFavorite[]> GetFavorites();
		/// <summary>
		/// LRU is ordered by last access and MFU by use count.
		/// </summary>
		IRecent[] GetRecentsLru();
		IRecent[] GetRecentsMfu();
		
		void LoadRecents();

		Node GetIndexPageNode();
		Node GetEmptyGuiPageNode();
		Node GetEasyAccessPageNode();
		Object GetSapGuiShortCutSession(String shortCutPath);

		String GetClientVersion();

		String GetPatchLevel();

		Node GetNewTabPageNode();

		/// <summary>
		/// Obtain a client node
		/// </summary>
		/// <returns>
		/// A tuple with a boolean indicating whether the node was found and a nullable node
		/// </returns>
		Task<KeyValuePair<bool, Node>> FindClientNode(String nodeId);
		/// <summary>
		/// Asynchronous find node by its ID
		/// </summary>
		/// <param name="nodeId">node ID</param>
		/// <returns>
		/// node with this ID, null if not found
		/// </returns>
		Task<Node> FindNodeById(String nodeId);

		Node GetFederatedVirtualRoot();

		/// <summary>
		/// Dynamically add one search provider (which is defined by an XML document implementing the OpenSearch specification),
		/// using the session browser interface
		/// </summary>
		/// <param name="session"></param>
		/// <param name="openSearchUrl"></param>
		void EvDynamicSearchProviderAdded(Session session, String openSearchUrl);

		void EvAddRemoteSearchProviders();

		IntPtr GetHandleOfActiveWindow();

		bool SuspendedUrlExists(SessionId sessionID);

		void EvResolveStartupIntent(String intent);
	}
}
