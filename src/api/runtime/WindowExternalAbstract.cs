/*
 * Base for script-exposed host objects. Subclasses supply the API objects that script reaches
 * (epcm, lsapi, console and others) and their disposal, while this class relays script callbacks
 * as .NET events in the same way as EmptyWindowExternal. It also keeps two guards. A process-wide
 * unusable flag, set by MakeUnusable, makes IF_UNUSABLE_THROW_EXCEPTION throw for every instance.
 * A per-instance Enabled flag is read through IsEnabled, which logs a warning whenever it answers
 * false.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using com.sap.nw.nwbc.browser;
using com.sap.nw.nwbc.extension_api.datacontext;
using com.sap.nw.nwbc.model.api.runtime.search;
using com.sap.nw.nwbc.model.api.windowexternal;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// COM visible element window external/browser host X2.
	/// <para>
	/// <see cref="ShellWindowExternal"/> extends here in order to
	/// execute callbacks if actually being accessed.
	/// </para>
	/// </summary>
	public abstract class WindowExternalAbstract : IWindowExternal, IDisposable
	{
		/// <summary>
		/// Static, so a single MakeUnusable call affects every instance, and this class offers no
		/// way to clear it again. Volatile, so other threads see the change without locking.
		/// </summary>
		[ComVisible(false)] private static volatile bool _unusable;
		[ComVisible(false)] private static volatile string _unusableReason;

		[ComVisible(false)] private volatile bool _enabled;

		[ComVisible(false)]
		public abstract Session Session { get; }

		public abstract IEpcmApi epcm { get; }
		public abstract ILShapeApi lsapi { get; }
		public abstract IInternalApi Intapi { get; }
		public abstract IDataContext DataContext { get; }
		public abstract IShellApi getShellApiOnce();
		public abstract IShellApi getPrivateShellApi();
		public abstract IEpcmApi getPrivateEpcm();
		public abstract IJsConsole console { get; }
		public abstract void Dispose();

		[ComVisible(false)]
		internal static void MakeUnusable(string reason)
		{
			_unusable = true;
			_unusableReason = reason;
		}

		[ComVisible(false)]
		public static Boolean Unusable
		{
			get { return _unusable; }
		}

		[ComVisible(false)]
		public static void IF_UNUSABLE_THROW_EXCEPTION()
		{
			if (!_unusable) return;
			throw new UnusableException(_unusableReason);
		}

		[ComVisible(false)]
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		[ComVisible(false)]
		public bool IsEnabled()
		{
			// Callers use this as a gate, and each refused call writes a warning, so a disabled
			// instance that keeps being called keeps adding log entries.
			if (_enabled) return true;
			com.sap.nw.nwbc.util.trace.Log.Warn(
				"window.external was called in disabled state. Check for security reason.");
			return false;
		}

		private object _openerProxy;
		public Object OpenerProxy { get { return _openerProxy; } }

		[ComVisible(false)]
		public void SetOpenerProxy(object proxy)
		{
			_openerProxy = proxy;
		}

		public event EventHandler<IScriptObjectAvailableEventArgs> ScriptObjectAvailable;

		public object scriptReady(string url, Boolean topLevel, string documentMode)
		{
			var eventArgs = new ScriptObjectAvailableEventArgs(url, topLevel, documentMode);
			// The local copy guards against an unsubscribe on another thread between the null
			// check and the invoke.
			var handler = ScriptObjectAvailable;
			handler?.Invoke(null, eventArgs);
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

		public void windowOpening(string windowId, string openerWindowId, string features,
			object openerProxy)
		{
			var handler = WindowOpening;
			handler?.Invoke(null, new WindowOpeningEventArgs(windowId, openerWindowId, features, openerProxy));
		}

		public event EventHandler<IMessageReceiverRegisteredEventArgs> MessageReceiverRegistered;

		public void registerMessageReceiver(object receiver, string windowId, string currentLocation)
		{
			var handler = MessageReceiverRegistered;
			handler?.Invoke(null, new MessageReceiverRegisteredEventArgs(receiver, windowId, currentLocation));
		}

		public event EventHandler<IPopupResizeEventArgs> PopupResize;

		public void resizeNwbcPopup(object width, object height)
		{
			try
			{
				// Script numbers arrive boxed, and ties round to even, so 300.5 becomes 300.
				// Conversion failures are logged, and then no PopupResize event fires.
				int theWidth = Convert.ToInt32(width);
				int theHeight = Convert.ToInt32(height);
				var handler = PopupResize;
				handler?.Invoke(null, new PopupResizeEventArgs(theWidth, theHeight));
			}
			catch (Exception e)
			{
				com.sap.nw.nwbc.util.trace.Log.LogException(e, "resizeNwbcPopup");
			}
		}

		public event EventHandler<IWindowProxyRequestedEventArgs> WindowProxyRequested;

		/// <summary>
		/// The result is typed here, unlike in EmptyWindowExternal. It is whatever a handler
		/// assigned to WindowProxy, or that property's starting value if no handler assigned it.
		/// </summary>
		public IWindowProxy getWindowProxy(string windowName, string openerLocation)
		{
			var eventArgs = new WindowProxyRequestedEventArgs(windowName, openerLocation);
			EventHandler<IWindowProxyRequestedEventArgs> handler = WindowProxyRequested;
			handler?.Invoke(null, eventArgs);
			return eventArgs.WindowProxy;
		}

	}
}
