namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// How the LSAPI reaches a target; Default means URL based.
	/// </summary>
	public enum LsapiConnectionType
	{
		/// <summary>default is URL based</summary>
		Default,

		/// <summary>
		/// Target is a Fiori launchpad.
		/// </summary>
		FLP,

		/// <summary>
		/// Target is a SAP GUI session.
		/// </summary>
		SAPGUI
	}
}
