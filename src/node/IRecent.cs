/*
 * A recently visited link that adds the user, the last access time and an access count to the
 * IBaseLink target.
 */
using System;

namespace com.sap.nw.nwbc.model.node
{
    public interface IRecent : IBaseLink
    {
        String User { get; }
        String UserId { get; }
        DateTime LastAccessed { get; set; }
        Int32 Count { get; set; } 
        String RecentId { get; set; }
    }
}
