using System;

namespace com.sap.nw.nwbc.model.landscape
{
    /// <summary>
    /// Landscape Item that represents a service and its properties
    /// </summary>
    public interface ILandscapeService : ILandscapeItem
    {
        NwbcConnectionTypeID Type { get; set; }
        String SystemID { get; set; }
        String Client { get; set; }
        String User { get; set; }
        String Language { get; set; }
        String Url { get; set; }
        String AppServer { get; set; }
        String MsgServer { get; set; }
    }
}
