/*
 * Tracks one user-visible status message for a canvas window from creation until Finished or
 * Dispose is called, so work can be wrapped in a using block. A single static handler, set through
 * SetHandler and shared by every instance, is told when each status starts and finishes. Each
 * instance gets a sequence number and a start time when it is created, and ToString reports both
 * together with the end time or a running marker.
 */
using System;
using com.sap.nw.nwbc.util;
using System.Text;

namespace com.sap.nw.nwbc.model.api
{
    public sealed class UiStatus : IDisposable
    {
        private static int __nextFreeId = 0;
        private static IUiStatusHandler __uiStatusHandler = null;

        /// <summary>
        /// The counter starts at 0 and is pre-incremented, so the first status is #1.
        /// </summary>
        private int _id = ++__nextFreeId;
        private CanvasWindowId _windowId;

        private DateTime _started = DateTime.Now;
        private DateTime? _finished;

        private string _translatedMessage;

        public static void SetHandler(IUiStatusHandler uiStatusHandler)
        {
            __uiStatusHandler = uiStatusHandler;
        }

        public UiStatus(CanvasWindowId windowId, string translatedMessage)
        {
            if (windowId == null)
            {
                throw new ArgumentNullException("windowId");
            }

            if (!translatedMessage.IsSet())
            {
                throw new ArgumentNullException("translatedMessage");
            }

            _windowId = windowId;
            _translatedMessage = translatedMessage;

            // The handler is notified last, after both checks have passed and the fields are set,
            // so a status whose arguments fail the checks is never reported as started.
            if (__uiStatusHandler != null)
            {
                __uiStatusHandler.Started(this);
            }
        }

        public CanvasWindowId CanvasWindowId
        {
            get { return _windowId; }
            set { _windowId = value; }
        }

        public string TranslatedMessage
        {
            get { return _translatedMessage; }
            set { _translatedMessage = value; }
        }

        public override string ToString()
        {
            // Example output: "#3 09:15:02.125-09:15:03.400 Saving" once finished, or "#3
            // 09:15:02.125 (running) Saving" before that.
            StringBuilder sb = new StringBuilder();
            sb.Append("#" + _id + " ");
            sb.Append(_started.ToString("HH:mm:ss.fff"));
            if (_finished != null)
            {
                sb.Append("-");
                sb.Append(_finished.Value.ToString("HH:mm:ss.fff"));
            }
            else
            {
                sb.Append(" (running)");
            }
            sb.Append(" ");
            sb.Append(TranslatedMessage);
            return sb.ToString();
        }

        public void Dispose()
        {
            Finished();
        }

        /// <summary>
        /// Finished can run more than once, and each call resets the end time and notifies the
        /// handler again, if one is set.
        /// </summary>
        public void Finished()
        {
            _finished = DateTime.Now;
            if (__uiStatusHandler != null)
            {
                __uiStatusHandler.Finished(this);
            }
        }
    }
}
