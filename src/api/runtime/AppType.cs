using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Flags enum: the members are single bits from 0x2 to 0x400, and Mask 0x47E is their OR.
	/// </summary>
	[Flags]
	[Serializable]
	public enum AppType
	{
		/// <summary>
		/// 0x47E covers bits 0x2 to 0x40 and 0x400 only; ES, LPD and FLP fall outside it.
		/// </summary>
		Mask = 0x47E,
		NONE = 0,
		/// <summary><para>TR </para><para>=2 </para><para>SAP Framework (Tx)(IDES.BC_DEMO.Customer master data) </para></summary>
		TR = 0x2,

		/// <summary><para>FL </para><para>=4 </para><para>SAP Framework (Fiori Launchpad) </para></summary>
		FL = 0x4,

		/// <summary><para>BSP </para><para>=8 </para><para>HTML (BSP, Url) </para></summary>
		BSP = 0x8,

		/// <summary><para>WD </para><para>=16 </para><para>HTML (Webdynpro) </para></summary>
		WD = 0x10,

		/// <summary><para>URL </para><para>=32 </para><para>HTML (BSP, Url) </para></summary>
		URL = 0x20,

		/// <summary><para>WUI </para><para>=64 </para><para>HTML (De) </para></summary>
		WUI = 0x40,

		/// <summary><para>ES </para><para>=128 </para><para>HTML (ESP) </para></summary>
		ES = 0x80,

		/// <summary><para>LPD </para><para>=256 </para><para>HTML (LPD) </para></summary>
		LPD = 0x100,

		/// <summary><para>FLP </para><para>=512 </para><para>HTML (FLP) </para></summary>
		FLP = 0x200,

		/// <summary><para>UNKNOWN </para><para>=1024 </para></summary>
		UNKNOWN = 0x400,
		/// <summary>translate to Mask + 1, ignore 0 as well </summary>
		_MIN = 2,

		/// <summary>Translate to UNKNOWN. </summary>
		_MAX = 0x400,
	}
}
