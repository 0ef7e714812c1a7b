/*
 * Dual COM interface giving script the user's identity, locale formats, client, menu and role keys
 * with timestamps, and display preferences, all through parameterless getters. The right-to-left,
 * accessibility and transaction-code flags come back as bool; every other value, timestamps
 * included, is a string.
 */
using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IJsUserInfo
	{
		String getUser();
		String getName();
		String getSurName();
		String getFullName();
		String getEmail();
		String getWelcomeMessage();
		String getLanguage();
		String getTimeZone();
		String getDateFormat();
		String getTimeFormat();
		String getDecimalNotation();
		bool getIsRtl();
		String getCharset();
		String getClient();
		String getRolesKey();
		String getRolesTimeStamp();
		String getSapMenuKey();
		String getSapMenuName();
		String getSapMenuTimeStamp();
		String getFavoritesMenuKey();
		String getFavoritesTimeStamp();
		bool getIsAccessibilityMode();
		bool getShowTransactionCodes();
		String getTheme();
	}
}
