namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// on .NET used in NwbcLShape.cs only, in Java used in multiple classes. Consists with respective enum in Java.
	/// </summary>
	public enum TabType
	{
		/// <summary>
		/// The kind of content a tab shows.
		/// </summary>
		Normal,
		IndexPage,
		PlusPage,
		ServiceMap,
		FioriHome
	}
}
