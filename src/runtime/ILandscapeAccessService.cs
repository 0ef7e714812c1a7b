/*
 * Tells whether a landscape entry, looked up by uuid, was created by an administrator, and carries
 * a settable reset flag.
 */
using System;

using com.sap.nw.nwbc.model.landscape;

namespace com.sap.nw.nwbc.model.runtime
{
    public interface ILandscapeAccessService
    {
        bool IsCreatedByAdmin(String uuid);

        bool ResetWasDone
        {  
            get; set;
        }
    }
}
