/*
 * Serves as the base of the object that browser pages reach as window.external: subclasses supply
 * the session, APIs and data context, while this class holds shared state and turns script calls
 * into .NET events. A static unusable flag, set through MakeUnusable, applies to every instance
 * and makes IF_UNUSABLE_THROW_EXCEPTION throw with the stored reason. Each instance also has an
 * Enabled flag that callers check through IsEnabled. Script-facing methods such as scriptReady,
 * postMessage and getWindowProxy build an event-args object, raise the matching event with a null
 * sender, and, where one is needed, return a value that a handler left in those args.
 */
using com.sap.nw.nwbc.extension_api.datacontext;
using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.model.windowexternal.api;
using com.sap.nw.nwbc.util.trace;
using Session = com.sap.nw.nwbc.model.api.runtime.Session;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	public abstract class WindowExternalAbstract : IWindowExternal, IDisposable
	{
		/// <summary>
		/// Static and volatile, so one call to MakeUnusable is seen by every instance on every
		/// thread; members marked ComVisible(false) are hidden from COM clients.
		/// </summary>
		[ComVisible(false)]
		private static volatile bool _unusable;

		[ComVisible(false)]
		private static volatile string _unusableReason;

		[ComVisible(false)]
		private volatile bool _enabled;

		private object _openerProxy;

		protected IDataContext _dataContext;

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

		/// <summary>
		/// Sets the flag before the reason, so a reader on another thread can briefly see the flag
		/// with the previous reason, which is null if this was never called before.
		/// </summary>
		[ComVisible(false)]
		internal static void MakeUnusable(string reason)
		{
			_unusable = true;
			_unusableReason = reason;
		}

		[ComVisible(false)]
		public static bool Unusable => _unusable;

		/// <summary>
		/// Throws UnusableException carrying the reason from MakeUnusable; returns without effect
		/// while the flag is false.
		/// </summary>
		[ComVisible(false)]
		public static void IF_UNUSABLE_THROW_EXCEPTION()
		{
			if (_unusable)
			{
				throw new UnusableException(_unusableReason);
			}
		}

		[ComVisible(false)]
		public bool Enabled
		{
			get
			{
				return _enabled;
			}
			set
			{
				_enabled = value;
			}
		}

		/// <summary>
		/// Unlike the Enabled getter, a false result here also writes a warning to the log.
		/// </summary>
		[ComVisible(false)]
		public bool IsEnabled()
		{
			if (_enabled)
			{
				return true;
			}
			Log.Warn("window.external was called in disabled state. Check for security reason.");
			return false;
		}

		public virtual IManageTabByScriptAPI ManageTabByScriptAPI => null;

		public object OpenerProxy => _openerProxy;

		[ComVisible(false)]
		public void SetOpenerProxy(object proxy)
		{
			_openerProxy = proxy;
		}

		[ComVisible(false)]
		public void SetDataContext(IDataContext context)
		{
			_dataContext = context;
		}

		/// <summary>
		/// Has no await, so the returned task is already complete when the method returns.
		/// </summary>
		[ComVisible(false)]
		public async Task<bool> IsDirty()
		{
			// Reports not dirty when either API is missing. The local epcm check runs only if
			// lsapi reports clean, because || short-circuits.
			if (lsapi != null && epcm != null)
			{
				return lsapi.isDirty() || epcm.getLocalDirty();
			}
			return false;
		}

		public event EventHandler<browser.IScriptObjectAvailableEventArgs> ScriptObjectAvailable;

		/// <summary>
		/// Handlers may fill ScriptToExecuteInScope on the shared args object; with no subscribers
		/// the value given to the constructor is returned unchanged.
		/// </summary>
		public object scriptReady(string url, bool topLevel, string documentMode)
		{
			browser.ScriptObjectAvailableEventArgs scriptObjectAvailableEventArgs = new browser.ScriptObjectAvailableEventArgs(url, topLevel, documentMode, null);
			// Handlers get a null sender, so they cannot tell which instance raised the event; the
			// same holds for every event here.
			this.ScriptObjectAvailable?.Invoke(null, scriptObjectAvailableEventArgs);
			return scriptObjectAvailableEventArgs.ScriptToExecuteInScope;
		}

		public event EventHandler<browser.IMessagePostedEventArgs> MessagePosted;

		public void postMessage(object message, string targetOrigin, string targetWindowId, string origin, string sourceWindowId)
		{
			this.MessagePosted?.Invoke(null, new browser.MessagePostedEventArgs(message, targetOrigin, targetWindowId, origin, sourceWindowId));
		}

		public event EventHandler<browser.IWindowOpeningEventArgs> WindowOpening;

		public void windowOpening(string windowId, string openerWindowId, string features, object openerProxy)
		{
			this.WindowOpening?.Invoke(null, new browser.WindowOpeningEventArgs(windowId, openerWindowId, features, openerProxy));
		}

		public event EventHandler<browser.IMessageReceiverRegisteredEventArgs> MessageReceiverRegistered;

		public void registerMessageReceiver(object receiver, string windowId, string currentLocation)
		{
			this.MessageReceiverRegistered?.Invoke(null, new browser.MessageReceiverRegisteredEventArgs(receiver, windowId, currentLocation));
		}
		public event EventHandler<browser.IPopupResizeEventArgs> PopupResize;

		/// <summary>
		/// Values from script arrive as objects; Convert.ToInt32 turns a double 300.5 into 300 by
		/// banker's rounding, and a string such as "abc" throws.
		/// </summary>
		public void resizeNwbcPopup(object width, object height)
		{
			try
			{
				int theWidth = Convert.ToInt32(width);
				int theHeight = Convert.ToInt32(height);
				this.PopupResize?.Invoke(null, new browser.PopupResizeEventArgs(theWidth, theHeight));
			}
			catch (Exception e)
			{
				// Any conversion or handler exception is logged and swallowed, so a bad size from
				// script never reaches the caller and no resize event is raised.
				Log.LogException(e, "resizeNwbcPopup");
			}
		}


		public event EventHandler<browser.IWindowProxyRequestedEventArgs> WindowProxyRequested;

		/// <summary>
		/// The proxy returned is whatever a handler placed on the args, so the result depends on
		/// the subscribers.
		/// </summary>
		public browser.IWindowProxy getWindowProxy(string windowName, string clientWindowId, string clientLocation, object clientScriptExecutor, object clientMessageDispatcher)
		{
			browser.WindowProxyRequestedEventArgs windowProxyRequestedEventArgs = new browser.WindowProxyRequestedEventArgs(windowName, clientWindowId, clientLocation, clientScriptExecutor, clientMessageDispatcher);
			this.WindowProxyRequested?.Invoke(null, windowProxyRequestedEventArgs);
			return windowProxyRequestedEventArgs.WindowProxy;
		}

		public event EventHandler<browser.IWindowProxiesUpdateEventArgs> WindowProxiesUpdate;

		/// <summary>
		/// Unlike getWindowProxy, this raises its event and reads nothing back from the args.
		/// </summary>
		public void UpdateWindowProxies(string clientWindowId, string clientLocation, object scriptExecutor, object messageDispatcher)
		{
			browser.WindowProxiesUpdateEventArgs windowProxiesUpdateEventArgs = new browser.WindowProxiesUpdateEventArgs(clientWindowId, clientLocation, scriptExecutor, messageDispatcher);
			this.WindowProxiesUpdate?.Invoke(null, windowProxiesUpdateEventArgs);
		}
	}
}
