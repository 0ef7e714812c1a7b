using System;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.windowexternal.implementation
{
    /// <summary>
    /// Implements a script console object. Calls are turned into events, and when no handler is
    /// attached a message is dropped without notice.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class JsConsole : IJsConsole
    {
        public void warn(string message)
        {
            FireConsoleWritelineEvent(message, ConsoleLogLevel.Warn);
        }

        public event EventHandler<ConsoleWritelineEventArgs> ConsoleWriteline;
        public event EventHandler<EventArgs> ClearConsole;

        /// <summary>
        ///     Assert Writes a message to the console only if what we're asserting is false.
        ///     This is super practical for failing fast and catching weird bugs at their source. For example:
        ///     var createTime   = myItem.createTime;
        ///     var modifiedTime = myItem.modifiedTime;
        ///     assert(createTime &lt; modifiedTime, "$item must be newer than it's parent!",
        ///     {item: myItem, createTime: createTime, modifiedTime: modifiedTime});
        /// </summary>
        /// <param name="test">Expression to be asserted</param>
        /// <param name="message">Message text</param>
        public void assert(bool test, string message)
        {
            // Output happens only when the test fails, as with the browser console's assert.
            if (!test)
            {
                FireConsoleWritelineEvent(message, ConsoleLogLevel.Assert);
            }
        }

        /// <summary>
        ///     Clears the console.
        ///     console.clear();
        /// </summary>
        public void clear()
        {
            FireClearConsoleEvent();
        }

        /// <summary>
        ///     Outputs a message to the console with the log level "debug".
        ///     console.debug("Hello World. This message was sent to the console's log");
        /// </summary>
        /// <param name="message">Message to be logged</param>
        public void debug(string message)
        {
            FireConsoleWritelineEvent(message, ConsoleLogLevel.Debug);
        }

        /// <summary>
        ///     Outputs an error message to the console with the log level "error".
        ///     console.error("This message was sent to the console's error log");
        /// </summary>
        /// <param name="message">Message to be logged</param>
        public void error(string message)
        {
            FireConsoleWritelineEvent(message, ConsoleLogLevel.Error);
        }

        /// <summary>
        ///     Outputs a message to the console with the log level "info".
        ///     console.info("This message was sent to the console's info log");
        /// </summary>
        /// <param name="message">Message to be logged</param>
        public void info(string message)
        {
            FireConsoleWritelineEvent(message, ConsoleLogLevel.Info);
        }

        /// <summary>
        ///     For general output of logging information.
        /// </summary>
        /// <param name="message">Message to be logged</param>
        public void log(string message)
        {
            FireConsoleWritelineEvent(message, ConsoleLogLevel.Log);
        }

        /// <summary>
        ///     Fires the ConsoleWriteline event
        /// </summary>
        private void FireConsoleWritelineEvent(string message, ConsoleLogLevel consoleLogLevel)
        {
            // The handler is copied to a local before the null check, so a handler removed on
            // another thread in between cannot cause a NullReferenceException.
            EventHandler<ConsoleWritelineEventArgs> handler = ConsoleWriteline;
            ConsoleWritelineEventArgs args = new ConsoleWritelineEventArgs(message, consoleLogLevel);
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        ///     Fires the ClearConsole event
        /// </summary>
        private void FireClearConsoleEvent()
        {
            EventHandler<EventArgs> handler = ClearConsole;
            EventArgs args = new EventArgs();
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Returns true when a handler is attached to at least one of the two events.
        /// </summary>
        public bool EventsRegistered()
        {
            var writeLineHandler = ConsoleWriteline;
            var clearHandler = ClearConsole;
            if (writeLineHandler != null || clearHandler != null)
            {
                return true;
            }
            return false;
        }
    }
}
