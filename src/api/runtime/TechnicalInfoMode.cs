namespace com.sap.nw.nwbc.model.api.runtime
{
	public enum TechnicalInfoMode
	{
		/// <summary> return a compressed string, which is intended do be displayed at the tooltip of the tray balloon </summary>
		CompressedForTrayBalloon,
		/// <summary> return a multi line string for showing messages to end users</summary>
		NormalText,
		/// <summary> return a XML coded string snippet, which treats custom SID attributes.
		/// See KernelProperties class for further details concerning the XML structure</summary>
		SpecialPropertiesXmlSnippet,
		/// <summary> return a XML coded string snippet, which treats special flags related custom SID attributes.
		/// See KernelProperties class for further details concerning the XML structure</summary>
		SpecialFlagsXmlSnippet
	}
}
