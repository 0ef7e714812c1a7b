/*
 * A dual COM interface, callable by dispatch or vtable, that gives script the connected system's
 * configuration strings through parameterless getters.
 */
using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IJsConfiguration
	{
		String getRuntimeVersion();
		String getBaseUrl();
		String getFullBaseUrl();
		String getFullHost();
		String getCockpitTitle();
		String getBrandingImage();
		String getBrandingUrl();
		String getBusinessLine();
		String getInstallDir();
		String getLogOffUrl();
		String getSystem();
	}
}
