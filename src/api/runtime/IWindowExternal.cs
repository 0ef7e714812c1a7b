using com.sap.nw.nwbc.extension_api.datacontext;
using com.sap.nw.nwbc.model.api.windowexternal;
using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Object given to scripts as window.external; DispIds 100 to 206 are the script-facing member
	/// ids.
	/// </summary>
	public interface IWindowExternal : IDisposable
	{
		/// <summary>
		/// Represents the EPCM API part of this window external. Although
		/// this API might be also accessible through the
		/// lsapi through frame hierarchy search
		/// (e.g. window.top.frames.epcm.node_name) it can be directly retrieved here. 
		/// </summary>
		/// <value> The EPCM relevant window externals partial object. </value>
		[DispId(100)]
		IEpcmApi epcm { get; }

		/// <summary>
		/// Represents the LSAPI API part of this window external. Note
		/// the LSAPI is mostly used throug the lsapi through frame
		/// hierarchy search (e.g. window.top.frames.lsapi.node_name).
		/// 
		/// This API is only available within a SAP NWBC canvas. </summary>
		/// <value> The LShape API. </value>
		[DispId(101)]
		ILShapeApi lsapi { get; }

		/// <summary>
		/// Represents internally used functions, which are only dedicated to
		/// SAP NWBC components.
		/// </summary>
		[DispId(102)]
		IInternalApi Intapi { get; }

		/// <summary>
		/// Returns the data context that is associated with this external
		/// window (this could also be obtained by the canvas node and look
		/// for the associated data context).
		/// </summary>
		[DispId(112)]
		IDataContext DataContext { get; }

		/// <summary>
		/// Returns the first ShellApi that has not been reported as being retrieved by {@link #getShellApiOnce()},
		/// or null if there is no such object.
		/// </summary>
		[DispId(120)]
		IShellApi getShellApiOnce();

		/// <summary>
		/// Returns the private ShellApi. Must only be accessed by the ActiveXWindowExternal. </summary>
		/// <returns> the API or null </returns>
		IShellApi getPrivateShellApi();

		/// <summary>
		/// Returns the private EPCM. Must only be accessed by the ActiveXWindowExternal. </summary>
		/// <returns> the API or null </returns>
		IEpcmApi getPrivateEpcm();
		
		/// <summary>
		/// console has no DispId.
		/// </summary>
		IJsConsole console { get; }

		/// <summary>
		/// Raised if the surface of the window grid object to which this window external is attached is ready to accept an object
		/// reference.
		/// </summary>
		event EventHandler<com.sap.nw.nwbc.browser.IScriptObjectAvailableEventArgs> ScriptObjectAvailable;

		/// <summary>
		/// Notify window external about the state of the peered JavaScript window.
		/// No-op in .NET.
		/// The method is supposed to be called by internal JavaScript bootstrap after the document has reached the desired state.
		/// </summary>
		/// <param name="url">the document URL</param>
		/// <param name="topLevel">flag if this is the top window of the frame hierarchy</param>
		/// <param name="documentMode">'quirks', 'CSS1Compat' or 'BackCompat', if relevant, otherwise null or empty</param>
		/// <returns> if the window object is ready to accept information </returns>
		[DispId(200)]
		object scriptReady(string url, bool topLevel, string documentMode);

		/// <summary>
		/// Fired when a message is posted to this window.
		/// </summary>
		event EventHandler<com.sap.nw.nwbc.browser.IMessagePostedEventArgs> MessagePosted;

		/// <summary>
		/// When required, called by JavaScript during the bootstraping phase to post messages to this window.
		/// </summary>
		/// <param name="message">the data that were passed to postMessage</param>
		/// <param name="targetOrigin">the origin of the destination window, as specified in postMessage</param>
		/// <param name="targetWindowId">the ID of the destination window</param>
		/// <param name="origin">the origin of the source window</param>
		/// <param name="sourceWindowId">the ID of the source window</param>
		[DispId(201)]
		void postMessage(object message, string targetOrigin, string targetWindowId, string origin, string sourceWindowId);

		/// <summary>
		/// Fired when a popup window is opening.
		/// 
		/// Note that this event is raised in the event handler for PopupWindowCreated for the newly created popup.
		/// </summary>
		event EventHandler<com.sap.nw.nwbc.browser.IWindowOpeningEventArgs> WindowOpening;

		/// <summary>
		/// When required, called by JavaScript during the bootstraping phase to tell about a window.open.
		/// </summary>
		/// <param name="windowId">the window ID of the new window</param>
		/// <param name="openerWindowId">the window ID of the opener window, or null</param>
		/// <param name="features">the features used for opening the new window, or null</param>
		/// <param name="openerProxy">an opaque object for communication with the opener</param>
		[DispId(202)]
		void windowOpening(string windowId, string openerWindowId, string features, object openerProxy);

		/// <summary>
		/// Fired when the JavaScript message receiver callback function has been
		/// registered by the window owner.
		/// </summary>
		event EventHandler<com.sap.nw.nwbc.browser.IMessageReceiverRegisteredEventArgs> MessageReceiverRegistered;

		/// <summary>
		/// When required, called by JavaScript during the bootstraping phase to register the message receiver callback function.
		/// </summary>
		/// <param name="receiver">the callback function, an instance of Exec</param>
		/// <param name="windowId">the ID of the calling window</param>
		/// <param name="currentLocation">the current URL of the calling window</param>
		[DispId(203)]
		void registerMessageReceiver(object receiver, string windowId, string currentLocation);

		/// <summary>
		/// Tells the proxy object for the window that has opened this via window.open, if any, to JavaScript. After bootstraping,
		/// evaluates to null.
		/// </summary>
		[DispId(204)]
		object OpenerProxy { get; }

		/// <summary>
		/// Called by the platform specific XmlHttpRequest implementation to define
		/// the opener proxy after new window creation.
		/// </summary>
		/// <param name="proxy"> the opener proxy </param>
		[ComVisible(false)]
		void SetOpenerProxy(object proxy);

		/// <summary>
		/// Fired when the popup should be resized.
		/// </summary>
		event EventHandler<com.sap.nw.nwbc.browser.IPopupResizeEventArgs> PopupResize;

		/// <summary>
		/// Called by JavaScript when a popup should be resized.
		/// If percentage values are requested, they are ignored and therefore not really useful (because the popup knows nothing about its own parent window).
		/// </summary>
		/// <param name="width">the new width</param>
		/// <param name="height">the new height</param>
		[DispId(205)]
		void resizeNwbcPopup(object width, object height);

		/// <summary>
		/// Fired when a window proxy for a popup window is requested.
		/// </summary>
		event EventHandler<com.sap.nw.nwbc.browser.IWindowProxyRequestedEventArgs> WindowProxyRequested;

		/// <summary>
		/// When required, called by JavaScript during the bootstrapping phase by a window proxy method.
		/// </summary>
		/// <param name="windowName">name of the requested window, or null</param>
		/// <param name="openerLocation">the URL of the opener window</param>
		/// <returns> the window proxy for the requested window </returns>
		[DispId(206)]
		com.sap.nw.nwbc.browser.IWindowProxy getWindowProxy(string windowName, string openerLocation);
	}
}
