namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Numeric values are the protocol codes; NotSpecified 0 is treated as in-place.
	/// </summary>
	public enum LsapiNavMode
	{
		/// <summary>0 -  SHOW_INPLACE </summary>
		NotSpecified = 0,

		/// <summary>1 - OPEN_EXISTING_WINDOW (renamed to SHOW_INPLACE)</summary>
		Inplace = 1,

		/// <summary>2 - OPEN_NEW_WINDOW_HEADERLESS (renamed to SHOW_EXTERNAL)</summary>
		NewTab = 2,
		/// <summary>
		/// Value 3 matches SHOW_EXTERNAL_HEADERLESS in EpcmNavMode.
		/// </summary>
		NewAppWindowHeaderless = 3, // SHOW_EXTERNAL_HEADERLESS (added for flp app window)

		/// <summary>
		/// The large values 333, 444, 777 and 888 are kept apart from the low EPCM codes.
		/// </summary>
		NewShellWindow = 333, /* 333, 77777 used by TREE */
		NewExternalBrowser = 444, /* 444, 88888 not according to compass but used by LPD launchpad application */

		/// <summary>NAV_MODE_SHOW_INPLACE_SIDEPANEL </summary>
		SidePanel = 777, /* currently only used by WAD applications (WindowsApplicationDesktop) */

		/// <summary>Prototypic mode command - not to be used by any external navigation code. </summary>
		Existing = 888, /* Experimental/prototypic mode command - not to be used by any external navigation code. */
	}
}
