// Stand-in for the shell's browser assembly (~.browser): the event arguments that window.external
// raises to the hosting browser control, and the script-side types the library reads.
using System;

namespace com.sap.nw.nwbc.browser
{
    /// <summary>A window of the host that script can talk to; the host supplies it.</summary>
    public interface IWindowProxy { }

    /// <summary>The answer of a script call made by the host.</summary>
    public interface IJavascriptResponse
    {
        object Result { get; }
    }

    public interface INavigationStartingEventArgs { }

    public interface IWebResourceEventArgs { }

    public interface IScriptObjectAvailableEventArgs
    {
        string Url { get; }
        bool TopLevel { get; }
        string DocumentMode { get; }
        object ScriptToExecuteInScope { get; set; }
    }

    public class ScriptObjectAvailableEventArgs : EventArgs, IScriptObjectAvailableEventArgs
    {
        public ScriptObjectAvailableEventArgs(string url, bool topLevel, string documentMode, object scriptToExecuteInScope = null)
        {
            Url = url;
            TopLevel = topLevel;
            DocumentMode = documentMode;
            ScriptToExecuteInScope = scriptToExecuteInScope;
        }

        public string Url { get; }
        public bool TopLevel { get; }
        public string DocumentMode { get; }
        public object ScriptToExecuteInScope { get; set; }
    }

    public interface IMessagePostedEventArgs
    {
        object Message { get; }
        string TargetOrigin { get; }
        string TargetWindowId { get; }
        string Origin { get; }
        string SourceWindowId { get; }
    }

    public class MessagePostedEventArgs : EventArgs, IMessagePostedEventArgs
    {
        public MessagePostedEventArgs(object message, string targetOrigin, string targetWindowId, string origin, string sourceWindowId)
        {
            Message = message;
            TargetOrigin = targetOrigin;
            TargetWindowId = targetWindowId;
            Origin = origin;
            SourceWindowId = sourceWindowId;
        }

        public object Message { get; }
        public string TargetOrigin { get; }
        public string TargetWindowId { get; }
        public string Origin { get; }
        public string SourceWindowId { get; }
    }

    public interface IWindowOpeningEventArgs
    {
        string WindowId { get; }
        string OpenerWindowId { get; }
        string Features { get; }
        object OpenerProxy { get; }
    }

    public class WindowOpeningEventArgs : EventArgs, IWindowOpeningEventArgs
    {
        public WindowOpeningEventArgs(string windowId, string openerWindowId, string features, object openerProxy)
        {
            WindowId = windowId;
            OpenerWindowId = openerWindowId;
            Features = features;
            OpenerProxy = openerProxy;
        }

        public string WindowId { get; }
        public string OpenerWindowId { get; }
        public string Features { get; }
        public object OpenerProxy { get; }
    }

    public interface IPopupResizeEventArgs
    {
        int Width { get; }
        int Height { get; }
    }

    public class PopupResizeEventArgs : EventArgs, IPopupResizeEventArgs
    {
        public PopupResizeEventArgs(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public interface IMessageReceiverRegisteredEventArgs
    {
        object Receiver { get; }
        string WindowId { get; }
        string CurrentLocation { get; }
    }

    public class MessageReceiverRegisteredEventArgs : EventArgs, IMessageReceiverRegisteredEventArgs
    {
        public MessageReceiverRegisteredEventArgs(object receiver, string windowId, string currentLocation)
        {
            Receiver = receiver;
            WindowId = windowId;
            CurrentLocation = currentLocation;
        }

        public object Receiver { get; }
        public string WindowId { get; }
        public string CurrentLocation { get; }
    }

    public interface IWindowProxyRequestedEventArgs
    {
        string WindowName { get; }
        string ClientWindowId { get; }
        string ClientLocation { get; }
        object ClientScriptExecutor { get; }
        object ClientMessageDispatcher { get; }
        IWindowProxy WindowProxy { get; set; }
    }

    public class WindowProxyRequestedEventArgs : EventArgs, IWindowProxyRequestedEventArgs
    {
        public WindowProxyRequestedEventArgs(string windowName, string clientLocation)
            : this(windowName, null, clientLocation, null, null) { }

        public WindowProxyRequestedEventArgs(string windowName, string clientWindowId, string clientLocation, object clientScriptExecutor, object clientMessageDispatcher)
        {
            WindowName = windowName;
            ClientWindowId = clientWindowId;
            ClientLocation = clientLocation;
            ClientScriptExecutor = clientScriptExecutor;
            ClientMessageDispatcher = clientMessageDispatcher;
        }

        public string WindowName { get; }
        public string ClientWindowId { get; }
        public string ClientLocation { get; }
        public object ClientScriptExecutor { get; }
        public object ClientMessageDispatcher { get; }
        public IWindowProxy WindowProxy { get; set; }
    }

    public interface IWindowProxiesUpdateEventArgs
    {
        string ClientWindowId { get; }
        string ClientLocation { get; }
        object ScriptExecutor { get; }
        object MessageDispatcher { get; }
    }

    public class WindowProxiesUpdateEventArgs : EventArgs, IWindowProxiesUpdateEventArgs
    {
        public WindowProxiesUpdateEventArgs(string clientWindowId, string clientLocation, object scriptExecutor, object messageDispatcher)
        {
            ClientWindowId = clientWindowId;
            ClientLocation = clientLocation;
            ScriptExecutor = scriptExecutor;
            MessageDispatcher = messageDispatcher;
        }

        public string ClientWindowId { get; }
        public string ClientLocation { get; }
        public object ScriptExecutor { get; }
        public object MessageDispatcher { get; }
    }
}
