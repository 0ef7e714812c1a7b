namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Ordered from no support to active.
	/// </summary>
	public enum SapGuiScreenPersonasStates
	{
		/// <summary> SapGui Screen Personas not supported</summary>
		NotSupported,
		/// <summary> SapGui Screen Personas are supported</summary>
		Supported,
		/// <summary> SapGui Screen Personas are active</summary>
		Active
	}
}
