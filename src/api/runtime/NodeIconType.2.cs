namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Possible values for the node property 'iconType'.
	/// 
	/// @since 1.3
	/// </summary>
	public enum NodeIconType
	{
		/// <summary>
		/// Where a node's icon comes from.
		/// </summary>
		ServerDefined,
		LocallyDefined,
		FavIconTag,
		Default
	}
}
