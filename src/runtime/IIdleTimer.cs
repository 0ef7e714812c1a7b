/*
 * Measures idle time, controlled through Start, Stop and Reset.
 */
using System;

namespace com.sap.nw.nwbc.model.runtime
{
    public interface IIdleTimer
    {
        void Stop();
        void Start();
        void Reset();
        TimeSpan IdleTime { get; }
    }

}
