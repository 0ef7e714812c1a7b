/*
 * Serializable connection states, numbered implicitly from zero in declared order, so Inactive is
 * the default.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	[Serializable]
	public enum ConnectionState
	{
		Inactive,
		Offline,
		Online,
		TryToConnect,
		ShutingDown,
		VirtualOnline,
	}
}
