using System.Collections.Generic;
using System.Linq;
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
        /// Every instance created is listed here so that FetchSessionId can map a string back to
        /// its object. The list is static and shared by all threads.
        /// </summary>
        internal static List<SessionId> _createdIds = new List<SessionId>();

        internal SessionId()
        {
            _id = "cs-session:#" + ++__idCount;
            Log.Debug(" >> Create " + this);
            _createdIds.Add(this);
        }

        /// <summary>
        /// Removal only happens when the finalizer runs. An instance stays in the list until then,
        /// and the list's own reference to it keeps it reachable.
        /// </summary>
        ~SessionId()
        {
            _createdIds.Remove(this);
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
            // created in this process also gives null.
            SessionId result = SessionId._createdIds.FirstOrDefault((SessionId p) => p.ToString() == sessionId);

            return result;
        }
    }
}
