using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
    internal static class SessionIdConversionExtension
    {

        /// <summary>
        /// Returns null for a null string, and also when no live id has a matching ToString
        /// text.
        /// </summary>
        internal static SessionId FetchSessionId(this String sessionId)
        {
            if (sessionId == null)
            {
                return null;
            }

            SessionId conversionResult = null;
            WeakReference<SessionId> reference;
            lock (SessionId._createdIds)
            {
                if (SessionId._createdIds.TryGetValue(sessionId, out reference))
                {
                    reference.TryGetTarget(out conversionResult);
                }
            }
            return conversionResult;
        }
    }
}
