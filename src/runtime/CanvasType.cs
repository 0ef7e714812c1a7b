/*
 * Rendering kinds in flag bits 11 to 13, clear of AppType's bits 1 to 10, so CanvasAppType can OR
 * the two together. Mask = 2048|4096|8192 = 14336.
 */
using System;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// The HTML5 rendering type
    /// </summary>
    [Serializable,Flags]
    public enum CanvasType
    {
        Mask=SapGui|Browser|WPF,
        Empty = 0,
        SapGui = 1<<11,
        Browser = 1<<12,
        WPF = 1<<13,
        _MIN = 1<<11,
        _MAX = 1<<13
    }
}
