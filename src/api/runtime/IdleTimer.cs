/*
 * Measures the time since the last Reset using local wall-clock time. As a MarshalByRefObject it
 * can be used by reference across application domains, and IsActive is a separate flag set by its
 * owner.
 */
using System;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class IdleTimer : System.MarshalByRefObject
    {
        private DateTime _lastInteraction;

        public IdleTimer()
        {
            Reset();
        }

        public void Reset()
        {
            using(new Footprint())
            {
                this._lastInteraction = System.DateTime.Now;
            }
        }

        public TimeSpan IdleTime
        {
            get { return System.DateTime.Now - this._lastInteraction; }
        }

        public bool IsActive { get; set; }
    }
}
