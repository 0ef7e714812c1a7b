using System;
using System.Collections.Generic;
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
            // Ids count up from 1 per process; the counter is not thread safe, so ids made at the
            // same time on several threads can repeat.
            _id = "cs-session:#" + (++__idCount);

            Log.Debug(" >> Create " + this);
            // The list holds a strong reference to every id, so the finalizer that removes it
            // cannot run while the id is listed.
            _createdIds.Add(this);


        }

        ~SessionId()
        {
            _createdIds.Remove(this);


            Log.Debug(" << Destroy " + this);
        }

        public override string ToString()
        {
            return _id;
        }

        /// <summary>
        /// For Memory Leak checking.
        /// </summary>
        internal static List<SessionId> _createdIds = new List<SessionId>();
       

        private static int __idCount;
    }
}
