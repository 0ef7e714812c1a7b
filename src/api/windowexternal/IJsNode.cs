/*
 * Dual COM interface giving script read-only access to a node's identity, URL, level, icon and
 * display flags.
 */
using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IJsNode
	{
		String getId();
		String getDisplayName();
		String getDescription();
		String getUrl();
		int getLevel();
		bool hasChildren();
		bool childrenLoaded();
		/// <summary>
		/// Callbacks arrive as untyped script objects; error may be omitted and defaults to null.
		/// </summary>
		object getChildren(object success, [Optional,DefaultParameterValue(null)] object error);
		bool getIsDisabled();
		bool getIsEmphasized();
		bool getIsHidden();
		String getIconUrl();
		bool getIsServiceMap();
	}
}
