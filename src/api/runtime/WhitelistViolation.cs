using System;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Triggered, in case a connection is used for loading an URL which is not in the whitelist
    /// </summary>
    public class WhitelistViolation: NwbcException
    {
        public WhitelistViolation(String msg)
            : base(msg)
        {
        }
    }
}
