/*
 * Dual COM entry point returning configuration and user information as untyped objects.
 */
using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IJsSystemInfo
	{
		Object getConfiguration();
		Object getUserInfo();
	}
}
