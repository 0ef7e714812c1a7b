using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Consistent with respective interface in java.
	/// </summary>
	public interface IFavorite
	{
		/// <summary>
		/// Uuid is read-only, the stable identity of a favorite.
		/// </summary>
		String Uuid { get; }
		String Name { get; set; }
		String NodeId
		{
			get;
			set;
		}
		CanvasAppType CanvasAppType
		{
			get;
			set;
		}
		String Url { get; set; }
		ConnectionType Type { get; set; }
		/// <summary>
		/// IsUsed and IsSystemFavorite are read-only flags.
		/// </summary>
		bool IsUsed { get; }
		bool IsSystemFavorite { get; }
	}
}
