namespace com.sap.nw.nwbc.model.api
{
	public enum SystemInfoParamT
	{
		/// <summary>
		/// SIP_NONE is zero so a default-initialised key names no parameter; the rest follow
		/// implicitly, so inserting or reordering members shifts every later value.
		/// </summary>
		SIP_NONE = 0,
		/// <summary><para>系统ID, 类似 P01、FDN) </para><para>Access via [IShellApi.SystemInfo.SystemId] </para></summary>
		SIP_SYSTEM_ID,
		/// <summary><para>tcp://host.domain:port     </para><para>Access via [IShellApi.SystemInfo.FullHost] </para><para>占位符为 [FULL_HOST] </para></summary>
		SIP_FUll_HOST,
		/// <summary>Available from SAP NW Release 700 on </summary>
		SIP_SYSTEM_HOST,
		/// <summary>
		/// Protocol and port are kept as separate keys next to the full host value.
		/// </summary>
		SIP_PROTOCOL,
		SIP_SERVER_PORT,
		/// <summary><para>ABAP system   </para><para>Access via [IShellApi.SystemInfo.SystemType] </para><para>可以设置 </para></summary>
		SIP_SYSTEM_TYPE,
		/// <summary>存储库repository </summary>
		SIP_SYSTEM_REPOSITORY,
		/// <summary>
		/// Instance is a separate key from SIP_SYSTEM_INSTANCE_NAME, which sits at the end of the
		/// enum.
		/// </summary>
		SIP_SYSTEM_INSTANCE,
		/// <summary>Access via [IShellApi.SystemInfo.SystemService] </summary>
		SIP_SYSTEM_SERVICE,
		/// <summary>例如 611 </summary>
		SIP_SYSTEM_RELEASE,
		SIP_SYSTEM_SAP_BASIS,
		SIP_ABAP_RUNTIME_VERSION,
		SIP_BUSINESS_LINE,
		SIP_INSTALL_DIRECTORY,
		SIP_BRANDING_IMAGE,
		SIP_BRANDING_URL,
		/// <summary>// access via [IShellApi.SystemInfo.TroubleShootingURL] </summary>
		SIP_SYSTEM_TROUBLE_SHOOTING_URL,
		/// <summary><para>(@all) </para><para>(@lsapi) </para></summary>
		SIP_FULL_QUALIFIED_BASE_URL,
		/// <summary>(@all) </summary>
		SIP_BASE_URL,
		/// <summary>
		/// This member lacks the SIP_ prefix but is still numbered in sequence with its neighbours.
		/// </summary>
		WEBGUI_BASE_URL,
		/// <summary><para>try a traversal of a node set in the same order that was used in EHP2  </para><para>. save the node as "LastKnown" node. </para><para>将现有的nodes的每一个设置&quot;isLastKnown&quot; </para></summary>
		SIP_LAST_KNOWN,
		/// <summary><para>Active ABAP front-end theme  </para><para>access via [IShellApi.SystemInfo.Theme] </para></summary>
		SIP_THEME,
		/// <summary><para>UseThemes service: THMS_UI_ACTIVE </para><para>access via [IShellApi.SystemInfo.UseThemes] </para></summary>
		SIP_USE_THEMES,
		/// <summary><para>UseThemes service: THMS_ATTR_ACTIVE  </para><para>access via [IShellApi.SystemInfo.ThemeAttributes] </para></summary>
		SIP_THEME_ATTRIBUTES,
		/// <summary><para>Cascading Stylesheet; access via [IShellApi.SystemInfo.CssUrl] </para><para><br/> </para><para>如 #BaseUrl#/sap/public/bc/themes/ThemeRuntime/~<br/> #ThemeAttributes#/ThemeRuntime.css </para></summary>
		SIP_CSSURL,
		/// <summary>this remembers the name of the file from where these system infos came from </summary>
		SYSTEM_ALIAS_LAST_MODIFIED,
		/// <summary><para>e.g. EN or JA </para></summary>
		SIP_LANGUAGE,
		/// <summary><para>e.g. 000 or 001 </para></summary>
		SIP_CLIENT,
		/// <summary>user id, e.g. BCUSER </summary>
		SIP_USER,
		SIP_FULL_NAME,
		SIP_ASS_APP_SERVICE,
		SIP_ASS_LINK_SERVICE,
		/// <summary>Available from SAP NW Release 710 on </summary>
		SIP_GET_THEMES_SERVICE,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_GET_QUERIED_APP_SERVICE,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_DEFAULT_CONTEXT,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_WELCOME_MESSAGE,
		SIP_ROLES_TIME_STAMP,
		SIP_IS_ACC_MODE,
		SIP_IS_RTL,
		SIP_TIME_ZONE,
		SIP_DATE_FORMAT,
		SIP_TIME_FORMAT,
		SIP_DECIMAL_NOTATION,
		SIP_USER_SURNAME,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_USER_EMAIL,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_ROLES_KEY,
		SIP_CHARSET,
		SIP_SAP_MENU_KEY,
		SIP_SAP_MENU_NAME,
		SIP_SAP_MENU_TIME_STAMP,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_FAV_MENU_KEY,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_FAV_TIME_STAMP,
		SIP_SHOW_TRANS_CODE,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_LANGUAGE_BCP,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_LOGOFF_URL,
		SIP_COCKPIT_TITLE,
		/// <summary>Available from SAP NW Release 622 on </summary>
		SIP_URL_PREFIX,
		SIP_RESOLVE_SYS_ALIAS,
		/// <summary>
		/// MAX_ALT_MODES sits among the keys and is not a count of them; members after it take the
		/// next values.
		/// </summary>
		MAX_ALT_MODES,
		SIP_DEFAULT_CONTEXT_ORIGIN,
		/// <summary>
		/// The host-only variant is appended at the end so existing values keep their numbers.
		/// </summary>
		SIP_FUll_HOST_ONLY,
		SIP_SYSTEM_INSTANCE_NAME,
	}
}
