using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.sap.nw.nwbc.browser;
using com.sap.nw.nwbc.util.trace;
using Log = com.sap.nw.nwbc.util.trace.Log;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
    /// <summary>
    /// Window external replacement object that allows for scripting interaction with the local window.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("77766E6F-0633-4C81-B571-29737A3AF811")]
    [ComVisible(true)]
    public class EmptyWindowExternal
    {
        [ComVisible(false)]
        static int _instanceCounter = 0;
        [ComVisible(false)]
        readonly int _instanceNumber = 0;

        private object _openerProxy;

        public EmptyWindowExternal()
        {
            // Interlocked keeps the numbers distinct when instances are created on several
            // threads. The first instance is #1.
            _instanceNumber = System.Threading.Interlocked.Increment(ref _instanceCounter);
        }

        public object OpenerProxy { get { return _openerProxy; } }

        /// <summary>
        /// Hidden from COM, so script can read OpenerProxy but cannot replace it.
        /// </summary>
        [ComVisible(false)]
        public void SetOpenerProxy(object proxy)
        {
            _openerProxy = proxy;
        }

        public override string ToString()
        {
            // Trace form, e.g. "EmptyWindowExternal#3".
            return "EmptyWindowExternal#" + _instanceNumber;
        }

        public event EventHandler<IScriptObjectAvailableEventArgs> ScriptObjectAvailable;

        /// <summary>
        /// Tells window external that a new script execution scope is available.
        /// </summary>
        /// <param name="url">URL that has been loaded</param>
        /// <param name="topLevel">true if this is a top-level document</param>
        /// <param name="documentMode">document mode (IE browser emulation level)</param>
        /// <returns><see cref="ScriptObjectAvailableEventArgs"/></returns>
        public object scriptReady(string url, bool topLevel, string documentMode)
        {
            ScriptObjectAvailableEventArgs args = new ScriptObjectAvailableEventArgs(url, topLevel, documentMode);
            // Handlers get a null sender and pass results back only through the args object.
            if (this.ScriptObjectAvailable != null)
            {
                this.ScriptObjectAvailable(null, args);
            }
            // Whatever a handler set. With no subscriber, the initial value of the args is
            // returned.
            return args.ScriptToExecuteInScope;
        }

        public event EventHandler<IMessagePostedEventArgs> MessagePosted;

        public void postMessage(object message, string targetOrigin, string targetWindowId, string origin, string sourceWindowId)
        {
            // Copying the delegate first keeps an unsubscribe on another thread from nulling it
            // between the check and the call.
            EventHandler<IMessagePostedEventArgs> h = this.MessagePosted;
            if (h != null)
            {
                h(null, new MessagePostedEventArgs(message, targetOrigin, targetWindowId, origin, sourceWindowId));
            }
        }

        public event EventHandler<IWindowOpeningEventArgs> WindowOpening = null;

        public void windowOpening(string windowId, string openerWindowId, string features, object openerProxy)
        {
            EventHandler<IWindowOpeningEventArgs> h = this.WindowOpening;
            if (h != null)
            {
                h(null, new WindowOpeningEventArgs(windowId, openerWindowId, features, openerProxy));
            }
        }

        public event EventHandler<IPopupResizeEventArgs> PopupResize;

        public void resizeNwbcPopup(object width, object height)
        {
            try
            {
                // Script numbers arrive as boxed values of varying type. Convert.ToInt32 rounds
                // half to even, so 300.6 becomes 301 and 2.5 becomes 2. A null becomes 0, and
                // non-numeric text or an overflow throws.
                int dWidth = Convert.ToInt32(width);
                int dHeight = Convert.ToInt32(height);
                EventHandler<IPopupResizeEventArgs> h = PopupResize;
                if (h != null)
                {
                    h(null, new PopupResizeEventArgs(dWidth, dHeight));
                }
            }
            catch (Exception e)
            {
                // Conversion failures and handler exceptions are logged here and never reach the
                // calling script.
                Log.LogException(e, "resizeNwbcPopup");
            }
        }

        public event EventHandler<IMessageReceiverRegisteredEventArgs> MessageReceiverRegistered;

        public void registerMessageReceiver(object receiver, string windowId, string currentLocation)
        {
            EventHandler<IMessageReceiverRegisteredEventArgs> h = MessageReceiverRegistered;
            if (h != null)
            {
                h(null, new MessageReceiverRegisteredEventArgs(receiver, windowId, currentLocation));
            }
        }

        public event EventHandler<IWindowProxyRequestedEventArgs> WindowProxyRequested;

        /// <summary>
        /// Gets a window proxy object for communicating with a local window.
        /// </summary>
        /// <param name="windowName">Window name, might be used for finding the appropriate window</param>
        /// <param name="clientWindowId">JavaScript window id of the client window</param>
        /// <param name="clientLocation">Location (URL) that the client window currently shows</param>
        /// <param name="clientScriptExecutor">Remotely accessible script executor object of the client scripting engine</param>
        /// <param name="clientMessageDispatcher">Remotely accessible message dispatcher object of the client messaging API</param>
        /// <returns>null or proxy found for the designated window</returns>
        public IWindowProxy getWindowProxy(string windowName, string clientWindowId, string clientLocation, object clientScriptExecutor, object clientMessageDispatcher)
        {
            var args = new WindowProxyRequestedEventArgs(windowName, clientWindowId, clientLocation, clientScriptExecutor, clientMessageDispatcher);
            EventHandler<IWindowProxyRequestedEventArgs> h = this.WindowProxyRequested;
            if (h != null)
            {
                h(null, args);
            }
            // With no subscriber, or none that sets it, the initial WindowProxy of the args is
            // returned.
            return args.WindowProxy;
        }

        public event EventHandler<IWindowProxiesUpdateEventArgs> WindowProxiesUpdate;

        public void UpdateWindowProxies(string clientWindowId, string clientLocation, object scriptExecutor, object messageDispatcher)
        {
            var args = new WindowProxiesUpdateEventArgs(clientWindowId, clientLocation, scriptExecutor, messageDispatcher);
            EventHandler<IWindowProxiesUpdateEventArgs> h = this.WindowProxiesUpdate;
            if (h != null)
            {
                h(null, args);
            }
        }
    }

    class UnusableException : SystemException
    {
        public UnusableException(string reason)
            : base(reason)
        {
        }
    }
}
