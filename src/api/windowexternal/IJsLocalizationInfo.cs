/*
 * Dual COM interface exposing time zone and formats as read-only strings, the same four values
 * IJsUserInfo returns through getters.
 */
using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IJsLocalizationInfo
	{
		String timeZone { get; }
		String dateFormat { get; }
		String timeFormat { get; }
		String decimalNotation { get; }
	}
}
