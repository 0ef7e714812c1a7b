using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Not marked Flags, but each value combines a CanvasType bit with an AppType bit, e.g. 0x1008
	/// = Browser | BSP.
	/// </summary>
	[Serializable]
	public enum CanvasAppType
	{
		/// <summary>0x0000 </summary>
		Empty = 0x0000,
		/// <summary>0x0802 transaction URL </summary>
		SapguiTransaction = 0x0802,
		/// <summary>0x1002 transaction URL </summary>
		BrowserTransaction = 0x1002,
		/// <summary>0x1008 BSP URL </summary>
		BrowserBSP = 0x1008,
		/// <summary>0x1040 WUI URL </summary>
		BrowserWUI = 0x1040,
		/// <summary>0x1020, simple URL </summary>
		BrowserURL = 0x1020,
		/// <summary>0x1004, SAP service map URL </summary>
		BrowserServiceMap = 0x1004,
		/// <summary>0x1010, e.g. dispatcher Urls </summary>
		BrowserWebDynpro = 0x1010,
		/// <summary>0x1200, Fiori Launchpad URL </summary>
		BrowserFiori = 0x1200,
		/// <summary>0x1080, ESP Url </summary>
		BrowserES = 0x1080,
		/// <summary>0x2000, e.g. interface repository </summary>
		WPFServiceMap = 0x2000,
		/// <summary>0x2001, represents a give runtime address by a SAP portal. </summary>
		BrowserPortalFrameworkPage = 0x2001,
	}
}
