namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// for "ITS" to specify the modus and the place the ITService popup schall appear - similar like NAVIGATION_METHOD of LSAPI (same numbers)
	/// Consists with its enum counterpart in C#.
	/// </summary>
	public enum EpcmNavMode
	{
		/// <summary>inplace </summary>
		SHOW_INPLACE = 0,

		/// <summary>
		/// Instead of using an existing external window, we use now a blank with all optional parameters - there is a default, to avoid differences
		/// between Win32 and CE&quot; A CE specific question is how soft keys can be deployed for other modes instead of
		/// NAV_MODE_SHOW_EXTERNAL_PORTAL
		/// <para>InformationGUI should no longer use this method, instead use:</para>
		/// <para></para>
		/// <para>ServiceMap: SHOW_CENTRAL_WINDOW</para>
		/// <para></para>
		/// <para>GlossaryTerm/WebPage: SHOW_EXTERNAL_PORTAL</para>
		/// <para></para>
		/// <para>ISR: SHOW_EXTERNAL_HEADERLESS</para>
		/// <para></para>
		/// <para>KMDocument: SHOW_EMBEDDED_EXTERNAL_HEADERLESS</para>
		/// </summary>
		SHOW_EXTERNAL = 1,

		/// <summary>
		/// this is the only GUI-Less navigation mode (Valid only for &quot;Webbrowser&quot; containers for usage in ITS OEM context). The
		/// navigation is done without using the containers GUI, but using nwwbsts (browsersynctask). Further use is not
		/// recommended! Calls to this interface should be completely removed from implementation.
		/// </summary>
		SHOW_INPLACE_UNCHANGED_FRAMEWORK = 5,
		/// <summary>
		/// show a web page within a container that allows the portal frame to be shown
		/// </summary>
		SHOW_EXTERNAL_PORTAL = 2,

		/// <summary>
		/// open a headerless window centered to the screen
		/// </summary>
		SHOW_EXTERNAL_HEADERLESS = 3,

		/// <summary>
		/// does not work in ITS (or next shell mode...), fallback to SHOW_EXTERNAL_HEADERLESS required PPOP with inside inplace
		/// navigation (probably some 6.x backends won't provide that) if this was the starting point for a PPOP click to open the
		/// web page.
		/// </summary>
		SHOW_EMBEDDED_EXTERNAL_HEADERLESS = 4,

		/// <summary>
		/// open an &quot;in place&quot; that is unchanged with portal (Navigator) frameworkthat is no modified to fit the
		/// container's look&amp;feel. no common use case known by now (in fact this is not yet implemented)
		/// </summary>
		SHOW_HIDDEN = 6,

		/// <summary>
		/// 77 and 99 are well outside the 0..6 range of the other modes.
		/// </summary>
		SHOW_INPLACE_SIDEPANEL = 77,
		/// <summary>
		/// Marks that no navigation mode was given.
		/// </summary>
		NotSpecified = 99
	}
}
