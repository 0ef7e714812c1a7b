/*
 * Exposes a settable SystemInfo; the using alias binds that name to the model.runtime class.
 */
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.model.api.runtime.systeminfo;
using SystemInfo = com.sap.nw.nwbc.model.runtime.SystemInfo;

namespace com.sap.nw.nwbc.model.api.runtime
{
	public interface IBackend
	{
		SystemInfo SystemInfo { get; set; }
	}
}
