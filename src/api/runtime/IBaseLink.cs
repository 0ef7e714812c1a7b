using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Common shape of a stored link such as a recent item.
	/// </summary>
	public interface IBaseLink
	{
		string ConnectionName { get; }
		string ServiceId { get; }
		string Client { get; set; }
		CanvasAppType CanvasAppType { get; }
		String Url { get; set; }
		String DisplayName { get; set; }
		String NodeId { get; set; }
		/// <summary>
		/// this is added in order to make this interface abstract such that all concrete classes may profit from it in
		/// the future.
		/// </summary>
		ConnectionType Type { get; set; }
	}
}
