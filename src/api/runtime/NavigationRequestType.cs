namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Navigation request type.
	/// 
	/// @since 1.2
	/// </summary>
	public enum NavigationRequestType
	{
		/// <summary>
		/// The navigation request type stands for a URI-based target navigation.
		/// </summary>
		TargetNavigation,

		/// <summary>
		/// The navigation request type stands for a semantic target navigation
		/// via (Outbound Navigation -> deprecated OBN)
		/// where a business task is performed.
		/// </summary>
		OBN
	}
}
