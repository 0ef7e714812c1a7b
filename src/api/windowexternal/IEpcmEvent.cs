/*
 * Read-only view of an event: namespace, name and an untyped data payload.
 */
using System;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	public interface IEpcmEvent
	{
		String eventNamespace { get; }
		String eventName{get;}
		object dataObject{get;}
	}
}
