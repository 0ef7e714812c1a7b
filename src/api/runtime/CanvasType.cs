using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// The high bits 0x0800, 0x1000 and 0x2000 form Mask 0x3800; AND a CanvasAppType with it to get
	/// its canvas.
	/// </summary>
	[Flags]
	[Serializable]
	public enum CanvasType
	{
		/// <summary>0x3800 </summary>
		Mask = 0x3800,
		/// <summary>
		/// An AND with Mask that yields zero gives Empty, meaning no canvas.
		/// </summary>
		Empty = 0x0000,
		/// <summary>0x0800 </summary>
		SapGui = 0x0800,
		/// <summary>0x1000 </summary>
		Browser = 0x1000,
		/// <summary>0x2000 e.g. EH&amp;S Services </summary>
		WPF = 0x2000,
		/// <summary>translate to SapGui </summary>
		_MIN = SapGui,
		/// <summary>translate to WPF </summary>
		_MAX = WPF,
	}
}
