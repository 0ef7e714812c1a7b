/*
 * Event arguments carrying one console message and its log level; both properties remain settable
 * after construction.
 */
using System;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
    public class ConsoleWritelineEventArgs : EventArgs
    {
        public ConsoleWritelineEventArgs(string text, ConsoleLogLevel level)
        {
            Text = text;
            Level = level;
        }

        public string Text { get; set; }

        public ConsoleLogLevel Level { get; set; }
    }
}
