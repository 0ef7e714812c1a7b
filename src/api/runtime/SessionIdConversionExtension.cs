using System;
using System.Linq;

namespace com.sap.nw.nwbc.model.api.runtime
{
    internal static class SessionIdConversionExtension
    {

        /// <summary>
        /// Returns null for a null string, and also when no created id has a matching ToString
        /// text; the first match wins if several ids render alike.
        /// </summary>
        internal static SessionId FetchSessionId(this String sessionId)
        {
            if (sessionId == null)
            {
                return null;
            }

            SessionId conversionResult = SessionId._createdIds.FirstOrDefault(p => p.ToString() == sessionId);
            return conversionResult;
        }
    }
}
