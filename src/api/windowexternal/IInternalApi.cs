using com.sap.nw.nwbc.model.api.runtime;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	/// <summary>
	/// Internal script API for opening tabs and starting transactions.
	/// </summary>
	public interface IInternalApi : System.IDisposable
	{
		/// <summary>
		/// Opens a new Tab as a transaction.
		/// <para>
		/// This method does not wait until the respective callback function is fired and may return before success or error notification.
		/// If the logon data of the referenced system is not yet available, a logon dialogue will be shown.
		/// </para>
		/// <para>
		/// Use the server independent URL prefix <i>nwbc:tcode:</i>, followed by the transaction code, e.g. nwbc:tcode:se09&amp;client=000.
		/// </para>
		/// </summary>
		/// <param name="title">the title of the transaction tab. If you omit this, the default is the transaction code.</param>
		/// <param name="url">the URL to display, interpreted according to the server dependent URL naming conventions.
		/// To open a new transaction usually you would use the server independent URL prefix <i>nwbc:tcode:</i>, followed by the transaction code.
		/// </param>
		/// <seealso cref="openSessionTabByTCode(string,string,int)"/>
		[DispId(123)]
		void openSessionTab(string title, string url, [Optional, DefaultParameterValue(null)] string sessionId, [Optional, DefaultParameterValue(1)] int windowMode);

		/// <summary>
		/// Opens a new Tab as a dynpro. New tab will NOT have service tailored looks and feels &amp; navigation.
		/// <para>
		/// If the logon data of the referenced system is not yet available, a logon dialogue will be shown.
		/// </para>
		/// </summary>
		/// <param name="title">the title of the transaction tab. If you omit this, the default is the transaction code.</param>
		/// <param name="tcode">the transaction code</param>
		/// <seealso cref="openSessionTab(string,string,string,int)"/>
		[DispId(128)]
		void openSessionTabByTCode(string title, string tcode, [Optional, DefaultParameterValue(1)] int windowMode);

		/// <summary>
		/// Closes the current session tab.
		/// </summary>
		[DispId(124)]
		void closeCurrentSessionTab();

		/// <summary>
		/// Retrieve the navigation menu tree of the complete system or at a specific search path, relative to some node.
		/// </summary>
		/// <param name="parentalObjectId">the OID of the parental node in the menu tree, or 0.</param>
		/// <param name="success">to be called after data are retrieved in order to obtain the result.</param>
		/// <param name="error">to be called if the request times out or fails.</param>
		/// <returns>JSON coded menu tree</returns>
		[DispId(125)]
		string getMenuTree([Optional, DefaultParameterValue(null)] string parentalObjectId, [Optional, DefaultParameterValue(null)] object success, [Optional, DefaultParameterValue(null)] object error);

		/// <summary>
		/// Determines user information.
		/// </summary>
		/// <returns>the user info JSON coded data</returns>
		[DispId(126)]
		string getUserInfo();

		/// <summary>
		/// Opens a new Tab as a transaction.
		/// <para>
		/// If tcode denotes a Web Dynpro Generic Transaction start, a new transaction Tab should be established. This method may
		/// return before the tab is fully established.
		/// </para>
		/// <para>
		/// Event notification is not available. If the logon data of the referenced system is not yet available, a logon dialogue
		/// will be shown.
		/// </para>
		/// </summary>
		/// <param name="tcode">the transaction code to use</param>
		/// <param name="windowMode">defines whether to open a tab or a side panel.</param>
		/// <param name="client">the client of the remote system, taken from the current node, if omitted.</param>
		/// <param name="server">the host name of the remote system, taken from the current node, if omitted,
		/// and optional if serviceId was specified. If server skeleton is passed, this is interpreted as the server name.</param>
		/// <param name="serviceNo">the port of the remote system, or 0, taken from the current node, if omitted.
		/// If server skeleton is passed, this is interpreted as the service number.</param>
		/// <param name="systemId">the SAP System ID used for resolving of cluster/logon groups settings.
		/// optional if the 'server' is specified, taken from the current node, if omitted.
		/// e.g. 'FDN'</param>
		[DispId(132)]
		void startTransaction(string tcode, EpcmNavMode windowMode, [Optional, DefaultParameterValue(null)] string client, [Optional, DefaultParameterValue(null)] string server, [Optional, DefaultParameterValue(null)] string serviceNo, [Optional, DefaultParameterValue(null)] string systemId);

		/// <summary>
		/// TITLE-Tag of the current node, backed up by a fixed value, if the title tag is null
		/// </summary>
		[DispId(129)]
		string canvasTitle { get; }

		/// <summary>
		/// IMPLICIT/AUTOMATIC-Session ID of the current node
		/// </summary>
		[DispId(130)]
		string sessionID { get; }

		/// <summary>
		/// Framework version
		/// </summary>
		[DispId(131)]
		string version { get; }

	}
}
