/*
 * Extends IBaseLink with user identity, last access time, a use count and an identifier.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	public interface IRecent : IBaseLink
	{
		String User { get; }
		String UserId {  get; }
		DateTime LastAccessed { get; set; }
		int Count { get; set; }
		String RecentId { get; set; }
	}
}
