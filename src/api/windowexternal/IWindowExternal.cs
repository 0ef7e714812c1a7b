/*
 * Defines the object the embedded browser exposes to page script: getters for script APIs (DispIds
 * 100 to 112, and 120) and callbacks that pages or the browser invoke (200 to 207). Most callbacks
 * are declared next to a .NET event whose argument type matches them. The interface derives from
 * IDisposable, so whoever creates an implementation must dispose it.
 */
using System;
using System.Runtime.InteropServices;
using com.sap.nw.nwbc.browser;
using com.sap.nw.nwbc.model.windowexternal.api;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
    public interface IWindowExternal : IDisposable
    {
        [DispId(100)]
        IEpcmApi epcm { get; }
        [DispId(101)]
        ILShapeApi lsapi { get; }
        [DispId(102)]
        IInternalApi Intapi { get; }
        [DispId(103)]
        IManageTabByScriptAPI ManageTabByScriptAPI { get; }
        [DispId(112)]
        com.sap.nw.nwbc.extension_api.datacontext.IDataContext DataContext { get; }

        /// <summary>
        /// Hands out the shell API a single time; the private getters below
        /// carry no DispId.
        /// </summary>
        [DispId(120)]
        IShellApi getShellApiOnce();
        IShellApi getPrivateShellApi();
        IEpcmApi getPrivateEpcm();

        /// <summary>
        /// console carries no DispId either, so its dispatch number is not fixed here.
        /// </summary>
        IJsConsole console { get; }

        event EventHandler<IScriptObjectAvailableEventArgs> ScriptObjectAvailable;
        /// Called by the browser whenever a new page is opened 
        [DispId(200)]
        Object scriptReady(String url, Boolean topLevel, String documentMode);

        event EventHandler<IMessagePostedEventArgs> MessagePosted;
        [DispId(201)]
        void postMessage(Object message, String targetOrigin, String targetWindowId,
            String origin, String sourceWindowId);

        event EventHandler<IWindowOpeningEventArgs> WindowOpening;
        [DispId(202)]
        void windowOpening(String windowId, String openerWindowId, String features, Object openerProxy);
        event EventHandler<IMessageReceiverRegisteredEventArgs> MessageReceiverRegistered;
        [DispId(203)]
        void registerMessageReceiver(Object receiver, String windowId, String currentLocation);

        /// <summary>
        /// Script can read the opener through DispId 204, but SetOpenerProxy is ComVisible(false),
        /// so only .NET code can set it.
        /// </summary>
        [DispId(204)]
        Object OpenerProxy { get; }
        [ComVisible(false)]
        void SetOpenerProxy(Object proxy);


        event EventHandler<IPopupResizeEventArgs> PopupResize;
        [DispId(205)]
        void resizeNwbcPopup(Object width, Object height);

        event EventHandler<IWindowProxyRequestedEventArgs> WindowProxyRequested;
        /// <summary>
        /// The client's script executor and message dispatcher arrive as untyped Object, in the
        /// form script hands them over.
        /// </summary>
        [DispId(206)]
        IWindowProxy getWindowProxy(String windowName, String clientWindowId, String clientLocation,
            Object clientScriptExecutor, Object clientMessageDispatcher);

        event EventHandler<IWindowProxiesUpdateEventArgs> WindowProxiesUpdate;
        /// <summary>
        /// Takes the same client arguments as getWindowProxy, minus the window name.
        /// </summary>
        [DispId(207)]
        void UpdateWindowProxies(String clientWindowId, String clientLocation, Object scriptExecutor, 
            Object messageDispatcher);

    }
}
