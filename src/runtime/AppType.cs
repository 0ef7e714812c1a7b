using System;


namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// The supported application/node types that are integrated in BCBrowser
    /// </summary>
    [Serializable, Flags]
    public enum AppType
    {
        // attention: the numbers used here are also reflected in the node definitions in the 
        // backend!
        Mask = TR | FL | BSP | WD | URL | WUI | UNKNOWN,

        NONE = 0,
        TR = 1 << 1,
        FL = 1 << 2,
        BSP = 1 << 3,
        WD = 1 << 4,
        URL = 1 << 5,
        WUI = 1 << 6,
        ES = 1 << 7,
        LPD = 1 << 8,
        FLP = 1 << 9,
        UNKNOWN = 1 << 10,

        /// <summary>
        /// _MIN and _MAX bound the single-bit range, 2 to 1024.
        /// </summary>
        _MIN = 1 << 1,
        _MAX = 1 << 10
    }
}
