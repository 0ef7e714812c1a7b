using System;
using System.Collections.Generic;
using System.Threading;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// The class represents an unique id of a session in NWBC for Desktop. See {@literal Session}.
    /// </summary>
    public class SessionId
    {
        private readonly string _id;

        internal SessionId()
        {
            // Ids count up from 1 per process; the counter is incremented atomically, so ids made
            // at the same time on several threads stay distinct.
            _id = "cs-session:#" + Interlocked.Increment(ref __idCount);

            Log.Debug(" >> Create " + this);
            // The list holds only a weak reference to every id, so the finalizer that removes it
            // runs once nothing else references the id.
            lock (_createdIds)
                _createdIds.Add(_id, new WeakReference<SessionId>(this));


        }

        ~SessionId()
        {
            lock (_createdIds)
                _createdIds.Remove(_id);


            Log.Debug(" << Destroy " + this);
        }

        public override string ToString()
        {
            return _id;
        }

        /// <summary>
        /// For Memory Leak checking.
        /// </summary>
        internal static Dictionary<String, WeakReference<SessionId>> _createdIds = new Dictionary<String, WeakReference<SessionId>>();
       

        private static int __idCount;
    }
}
