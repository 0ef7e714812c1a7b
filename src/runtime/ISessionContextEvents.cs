using com.sap.nw.nwbc.model.api.windowexternal;

namespace com.sap.nw.nwbc.model.runtime
{
	/// <summary>
	/// Defines a Interface for the Session Context Events for the Context Java Script object. 
	/// For each event EvName there is the corresponding EvNameCallbackRegistered. Unfortunately we cannot define an interface 
	/// to define as an event in C#
	/// </summary>
	public interface ISessionContextEvents
    {
        //--- open helpcenter ------------------

        /// <summary>
        /// Reports that the system needs to open the help center
        /// </summary>
        void EvOpenHelpCenter();

        /// <summary>
        /// Reports the change of the state of the help mode
        /// </summary>
        /// <param name="state">True equals on state, False equals off state</param>
        void EvPrimaryHelpActivationChanged(bool state);

        /// <summary>
        /// Fired if there is callback method registered 
        /// </summary>
        /// <param name="functionName">name of the function registered</param>
        void EvOpenHelpCenterCallbackRegistered(string functionName);

        /// <summary>
        /// Fired if a callback method is cancelled
        /// </summary>
        /// <param name="functionName">name of the function cancelled</param>
        void EvOpenHelpCenterCallbackUnregistered(string functionName);

        /// <summary>
        /// Fired if there is callback method registered 
        /// </summary>
        /// <param name="functionName">name of the function registered</param>
        void EvPrimaryHelpActivationCallbackRegistered(string functionName);

        /// <summary>
        /// Fired if a callback method is cancelled
        /// </summary>
        /// <param name="functionName">name of the function cancelled</param>
        void EvPrimaryHelpActivationCallbackUnregistered(string functionName);


        //--- is dirty --------------
        /// <summary>
        /// Asking for the dirty state of the content of the window.
        /// </summary>
        /// <param name="dirty">The dirty state. The default is false.</param>
        void EvIsDirty(ref bool dirty);

        /// <summary>
        /// Report that the window is closed
        /// </summary>
        void EvBeforeSessionClosure();

        /// <summary>
        /// Fired if there is callback method registered 
        /// </summary>
        /// <param name="functionName">name of the function registered</param>
		void EvDirtyCheckCallbackRegistered(string functionName);

        /// <summary>
        /// Fired if a callback method is cancelled
        /// </summary>
        /// <param name="functionName">name of the function cancelled</param>
		void EvDirtyCheckCallbackUnregistered(string functionName);

        /// <summary>
        /// Fired if there is callback method registered 
        /// </summary>
        /// <param name="functionName">name of the function registered</param>
		void EvBeforeSessionClosureCallbackRegistered(string functionName);

        /// <summary>
        /// Fired if a callback method is cancelled
        /// </summary>
        /// <param name="functionName">name of the function cancelled</param>
		void EvBeforeSessionClosureCallbackUnregistered(string functionName);

        /// <summary>
        /// Asking for a new URL for navigation targets. The NWBC-Client should be able
        /// to open new tabs for the URLs by itself.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="url"></param>
		void EvCalculateTargetURL(string target, ref string url);

        /// <summary>
        /// Fired if there is callback method registered 
        /// </summary>
        /// <param name="functionName">name of the function registered</param>
        void EvTargetUrlCalculationCallbackRegistered(string functionName);

        /// <summary>
        /// Fired if a callback method is cancelled
        /// </summary>
        /// <param name="functionName">name of the function cancelled</param>
        void EvTargetUrlCalculationCallbackUnregistered(string functionName);

        /// <summary>
        /// Provide an event queue for the event from the NWBC-Service-Layer (GOS). Receive
        /// events from the NWBC-Java Layer, from 3rd party applications or from HTML UI5
        /// and WebDynPro-ABAP applications. It is up to the receiver to interpret the
        /// namespace of the event.
        ///
        /// The reason why this event needs parameters, is, that other applications
        /// may rely on the .Net Type System to marshal the data. Then the data
        /// may have a fixed serialized (JSON?) representation in a JavaScript variant.
        /// (Of course, beside all USERDATA properties from the EPCM there are at least
        /// the values source, bubble and prevDefault).
        /// If there is a Listener for a namespace/event pair, all events with the given namespace
        /// and the given name are provided to the application. Other events are either queued
        /// or dumped (implementation dependant).
        /// </summary>
        /// <param name="nameSpace">namespace to group events, the scope is specified by the provider and the reciver, DONOT use reserved "nwbc" namespace</param>
        /// <param name="name">event name</param>
        /// <param name="parameters">Serialized name and parameter pairs in JSON format, use predefined JSON methods for serialization and deserialization</param>
		void EvReceiveEvent(string nameSpace, string name, string parameters);

        /// <summary>
        /// Fired if there is callback method registered 
        /// </summary>
        /// <param name="functionName">name of the function registered</param>
        void EvReceiveEventCallbackRegistered(string functionName);

        /// <summary>
        /// Fired if a callback method is cancelled
        /// </summary>
        /// <param name="functionName">name of the function cancelled</param>
		void EvReceiveEventCallbackUnregistered(string functionName);

        /// <summary>
        /// Is List of (nameSpace + name) pairs provided by the application.
        /// A virtual event (handled by nwbc) to inform the scripting application when an event (ReceiveEvent or SendEvent)
        /// for a namespace/event pair is received that no listener is registered for.
        /// This may for example be used by plug-ins to trigger the loading of a listener for
        /// a namespace/event pair when it is needed for the first time. The parameters are a JSON
        /// representation of the event pair received.
        /// </summary>
        /// <param name="nameSpace"></param>
        /// <param name="name"></param>
        /// <param name="parameters"></param>
		void EvUnsubscribedReceiveEvent(string nameSpace, string name, string parameters);

        /// <summary>
        /// Is Fired when a menu entry is selected.
        /// control scripts will be activated, the menu is displayed and the user selected menu entry
        /// will be processed,  e.g. navigated in a new tab.
        /// The control script should process them to avoid the usual processing in the LaunchPad or change the selected 
        /// entry instead to enable some special processing.
        /// </summary>
        /// <param name="menuID">global ID of the menu passed as argument in the custom context menu extension</param>
        /// <param name="entryID">ID of the menu entry selected</param>
		void EvMenuEntrySelected(string menuID, string entryID);

        /// <summary>
        /// Fired if there is callback method registered 
        /// </summary>
        /// <param name="functionName">name of the function registered</param>
        void EvMenuSelectionCallbackRegistered(string functionName);

        /// <summary>
        /// Fired if a callback method is cancelled
        /// </summary>
        /// <param name="functionName">name of the function cancelled</param>
        void EvMenuSelectionCallbackUnregistered(string functionName);

        /// <summary>
        /// Is Input hook for printing. The context object can be asked if there is something to be printed.
        /// </summary>
        void EvPrint();

        /// <summary>
        /// Fired if there is callback method registered 
        /// </summary>
        /// <param name="functionName">name of the function registered</param>
		void EvPrintCallbackRegistered(string functionName);

        /// <summary>
        /// Fired if a callback method is cancelled
        /// </summary>
        /// <param name="functionName">name of the function cancelled</param>
		void EvPrintCallbackUnregistered(string functionName);

        /// <summary>
        /// Fired to explicitly set the size of the Pop-Up window 
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="sessionId"> sessionId generated from a unique GUID</param>
        void EvEPCMSetPopupSize(object width, object height, string sessionId);

        /// <summary>
        /// External function for the popup window which is calling the opener
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="external"></param>
        void EvGetOpenerWindowExternal(SessionId sessionId, ref IWindowExternal external);

        /// <summary>
        /// The Ev* methods for popup size, receive, unsubscribed receive and opener lookup
        /// correspond to these events. Subscribers are raised through them.
        /// </summary>
        event NwbcSetPopupSizeHandler NwbcSetPopupSize;
        /// <summary>
        /// Raised for every namespace and name pair forwarded by EvReceiveEvent.
        /// </summary>
        event NwbcReceiveHandler NwbcReceiveEvent;
        /// <summary>
        /// Raised when an event arrives for a namespace and name pair that has no listener.
        /// </summary>
        event NwbcUnsubscribedReceiveEventHandler NwbcUnsubscribedReceiveEvent;
        /// <summary>
        /// The handler fills the external object by ref, so the last subscriber that assigns it
        /// determines the result.
        /// </summary>
        event NwbcGetOpenerWindowExternalHandler NwbcGetOpenerWindowExternal;
    }

	/// <summary>
	/// Width and height are typed as object because the values come from script and may be numbers
	/// or strings.
	/// </summary>
	public delegate void NwbcSetPopupSizeHandler(object width, object height, string sessionId);
	/// <summary>
	/// The parameters are serialized name and value pairs in JSON.
	/// </summary>
	public delegate void NwbcReceiveHandler(string nameSpace, string name, string parameters);
	/// <summary>
	/// Has the same shape as NwbcReceiveHandler but signals an event pair that nobody is subscribed
	/// to.
	/// </summary>
	public delegate void NwbcUnsubscribedReceiveEventHandler(string nameSpace, string name, string parameters);
	/// <summary>
	/// Passes the external object by ref, so a handler returns its answer by assigning it.
	/// </summary>
	public delegate void NwbcGetOpenerWindowExternalHandler(SessionId sessionId, ref IWindowExternal external);
}
