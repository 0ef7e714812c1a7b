/*
 * Exposes a COM-visible object to page script and turns each script call into a .NET event that
 * host code subscribes to. Every script-callable method packs its arguments into an event-args
 * object and raises the matching event with a null sender. For scriptReady and getWindowProxy, the
 * method then returns whatever a handler stored on that args object, so their result depends
 * entirely on the subscribers. SetOpenerProxy is hidden from COM and stores the reference that
 * script reads back through OpenerProxy.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using com.sap.nw.nwbc.browser;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Empty window.external object.
	/// Sole purpose is to create window.open child windows in the first place.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual), Guid("77766E6F-0633-4C81-B571-29737A3AF811"), ComVisible(true)]
	public class EmptyWindowExternal
	{
		/// <summary>
		/// Shared by all instances and incremented atomically in the constructor, so instances get
		/// 1, 2, 3 in creation order even when built on different threads. The number each instance
		/// receives appears only in ToString, for example EmptyWindowExternal#3.
		/// </summary>
		[ComVisible(false)] private static int _instanceCounter;
		[ComVisible(false)] private readonly int _instanceNumber;
		private object _openerProxy;

		public EmptyWindowExternal()
		{
			_instanceNumber = Interlocked.Increment(ref _instanceCounter);
		}

		/// <summary>
		/// Backup reference to window.opener proxy/window.external object of the window we were opened from.
		/// </summary>
		public object OpenerProxy
		{
			get { return _openerProxy; }
		}

		/// <summary>
		/// Set backup reference to window.opener proxy/window.external object of the window we were opened from.
		/// </summary>
		/// <param name="proxy"></param>
		[ComVisible(false)]
		public void SetOpenerProxy(object proxy)
		{
			_openerProxy = proxy;
		}

		public override string ToString()
		{
			return "EmptyWindowExternal#" + _instanceNumber;
		}

		public event EventHandler<IScriptObjectAvailableEventArgs> ScriptObjectAvailable;

		public object scriptReady(string url, Boolean topLevel, string documentMode)
		{
			var eventArgs = new ScriptObjectAvailableEventArgs(url, topLevel, documentMode);
			// Copying the delegate first means that a handler removed on another thread between
			// the null check and the call cannot cause a null reference.
			var handler = ScriptObjectAvailable;
			handler?.Invoke(null, eventArgs);
			// With no subscriber this is the args object's starting value; with several
			// subscribers, the last one to assign it wins.
			return eventArgs.ScriptToExecuteInScope;
		}

		public event EventHandler<IMessagePostedEventArgs> MessagePosted;

		public void postMessage(object message, string targetOrigin, string targetWindowId, string origin,
			string sourceWindowId)
		{
			var handler = MessagePosted;
			handler?.Invoke(null, new MessagePostedEventArgs(message, targetOrigin, targetWindowId, origin, sourceWindowId));
		}

		public event EventHandler<IWindowOpeningEventArgs> WindowOpening;

		public void windowOpening(string windowId, string openerWindowId, string features, object openerProxy)
		{
			var handler = WindowOpening;
			handler?.Invoke(null,
				new WindowOpeningEventArgs(windowId, openerWindowId, features, openerProxy));
		}

		public event EventHandler<IPopupResizeEventArgs> PopupResize;

		public void resizeNwbcPopup(object width, object height)
		{
			try
			{
				// Convert.ToInt32 accepts boxed script numbers and numeric strings, and it rounds
				// doubles with ties going to even, so 400.5 becomes 400. A non-numeric or
				// out-of-range value throws, the exception is logged below, and no event is
				// raised.
				var theWidth = Convert.ToInt32(width);
				var theHeight = Convert.ToInt32(height);
				var handler = PopupResize;
				handler?.Invoke(null, new PopupResizeEventArgs(theWidth, theHeight));
			}
			catch (Exception e)
			{
				com.sap.nw.nwbc.util.trace.Log.LogException(e, "resizeNwbcPopup");
			}
		}

		public event EventHandler<IMessageReceiverRegisteredEventArgs> MessageReceiverRegistered;

		public void registerMessageReceiver(object receiver, string windowId, string currentLocation)
		{
			var handler = MessageReceiverRegistered;
			handler?.Invoke(null, new MessageReceiverRegisteredEventArgs(receiver, windowId, currentLocation));
		}

		public event EventHandler<IWindowProxyRequestedEventArgs> WindowProxyRequested;

		public object getWindowProxy(string windowName, string openerLocation)
		{
			var eventArgs = new WindowProxyRequestedEventArgs(windowName, openerLocation);
			var handler = WindowProxyRequested;
			handler?.Invoke(null, eventArgs);
			return eventArgs.WindowProxy;
		}
	}
}
