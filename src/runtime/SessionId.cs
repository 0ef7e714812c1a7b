using System;
using System.Collections.Generic;
using System.Threading;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// The session ID identifies a specific session state.
    /// </summary>
    public class SessionId
    {
        /// <summary>
        /// Taken from the static counter, so IDs are unique within the process and never reused
        /// while it runs, for example "cs-session:#1", then "cs-session:#2".
        /// </summary>
        private readonly string _id;
        private static int __idCount;

        /// <summary>
        /// Every live instance is listed here by its string so that FetchSessionId can map a
        /// string back to its object. The references are weak, so the list does not keep an id
        /// alive; it is static, shared by all threads and locked on use.
        /// </summary>
        internal static Dictionary<string, WeakReference<SessionId>> _createdIds = new Dictionary<string, WeakReference<SessionId>>();

        internal SessionId()
        {
            _id = "cs-session:#" + Interlocked.Increment(ref __idCount);
            Log.Debug(" >> Create " + this);
            lock (_createdIds)
                _createdIds.Add(_id, new WeakReference<SessionId>(this));
        }

        /// <summary>
        /// Removal happens when the finalizer runs, once nothing else references the instance.
        /// </summary>
        ~SessionId()
        {
            lock (_createdIds)
                _createdIds.Remove(_id);
            Log.Debug(" << Destroy " + this);
        }

        /// <summary>
        /// Serializes this session ID as session ID string.
        /// </summary>
        /// <returns>Returns the session ID as unique string.</returns>
        public override string ToString()
        {
            return _id;
        }
    }

    internal static class SessionIdConversionExtension
    {
        /// <summary>
        /// Returns the corresponding session ID object from a session ID string,
        /// which was created by this process.
        /// </summary>
        /// <param name="sessionId">The session ID as string.</param>
        /// <returns>Returns the corresponding session ID object or null.</returns>
        internal static SessionId FetchSessionId(this string sessionId)
        {
            if (sessionId == null)
                return null;

            // Matches on the string form of the ID. Null input returns null, and a string not
            // created in this process, or of an id already collected, also gives null.
            SessionId result = null;
            WeakReference<SessionId> reference;
            lock (SessionId._createdIds)
                if (SessionId._createdIds.TryGetValue(sessionId, out reference))
                    reference.TryGetTarget(out result);

            return result;
        }
    }
}
