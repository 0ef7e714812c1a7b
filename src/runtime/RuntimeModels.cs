/*
 * Holds the connection details shown to the user and derives display flags from SAP GUI status bar
 * data. SystemInfoData is filled either from a Connection's backend system parameters or from
 * explicit values, and both routes end in Init. Init copies the strings and turns an optional
 * SapGuiStatusBarInfo into scripting, personas, SNC and design flags. SapGuiStatusBarInfo is a
 * plain field bag that Init reads, and ToString joins the main values into a one-line label.
 */
using System.Linq;
using System;
using System.Collections.Concurrent;

namespace com.sap.nw.nwbc.model.runtime {
    /// <summary>
    /// Provides access to the system information of the NWBC connection
    /// to display to the user.
    /// </summary>
    public class SystemInfoData {
        private string _systemId;
        private string _client;
        private string _language;
        private string _user;
        private string _sessionNr;
        private string _associatedServicePath;
        private string _fullBaseUrl;
        private string _fullHost;
        private string _nwbcContext;

        private bool _isSncEnabled;
        private SapGuiScreenPersonasStates _isPersonasEnabled;
        private bool _isBelizeEnabled;
        private SapGuiScriptingState _sapGuiScriptingState;
        private string _scriptingTooltip;
        private string _personasTooltip;

        /// <summary>
        /// Init runs only when the connection exists and its backend has loaded system info.
        /// Otherwise every member keeps its type default: strings are null rather than the empty
        /// tooltips Init would set, and the scripting state is the enum default rather than
        /// Disabled. On the loaded path no session number, status bar info or SystemInfo is passed,
        /// so the flags take their no-status-bar values.
        /// </summary>
        public SystemInfoData(Connection connection) {
            if (connection != null && connection.Backend.IsSystemInfoLoaded) {
                // Arguments follow Init's parameter order, client first and then system id, which
                // differs from the order of the property declarations.
                Init(connection.Backend.GetSysParamValue(SystemInfoParamT.SIP_CLIENT),
                    connection.Backend.GetSysParamValue(SystemInfoParamT.SIP_SYSTEM_ID),
                    connection.Backend.GetSysParamValue(SystemInfoParamT.SIP_LANGUAGE),
                    connection.Backend.GetSysParamValue(SystemInfoParamT.SIP_USER), null,
                    connection.Backend.GetSysParamValue(SystemInfoParamT.SIP_ASS_APP_SERVICE),
                    connection.Backend.GetSysParamValue(SystemInfoParamT.SIP_FULL_QUALIFIED_BASE_URL),
                    connection.Backend.GetSysParamValue(SystemInfoParamT.SIP_FUll_HOST),
                    connection.Backend.GetSysParamValue(SystemInfoParamT.SIP_DEFAULT_CONTEXT));
            }
        }

        public SystemInfoData(string client, string systemId, string language, string user, string sessioNr,
            string associatedServicePath = null, string fullBaseUrl = null, string fullHost = null, string nwbcContext = null, SapGuiStatusBarInfo sapGuiStatusBarInfo = null, SystemInfo systemInfo = null) {
            Init(client, systemId, language, user, sessioNr, associatedServicePath, fullBaseUrl, fullHost,
                nwbcContext, sapGuiStatusBarInfo, systemInfo);
        }

        /// <summary>
        /// Derived flags are computed once here from sapGuiStatusBarInfo. Setting StatusBarInfo or
        /// the flag properties later does not recompute the others, so they can drift apart.
        /// </summary>
        private void Init(string client, string systemId, string language, string user, string sessioNr,
            string associatedServicePath = null, string fullBaseUrl = null, string fullHost = null, string nwbcContext = null, SapGuiStatusBarInfo sapGuiStatusBarInfo = null, SystemInfo systemInfo = null) {
            Client = client;
            SystemId = systemId;
            Language = language;
            User = user;
            SessionNr = sessioNr;
            AssociatedServicePath = associatedServicePath;
            FullBaseUrl = fullBaseUrl;
            FullHost = fullHost;
            NwbcContext = nwbcContext;
            ScriptingTooltip = sapGuiStatusBarInfo?.ScriptingStateTooltip ?? "";
            // Without status bar info the scripting state is reported as Disabled rather than the
            // enum default.
            SapGuiScriptingState = sapGuiStatusBarInfo != null ? sapGuiStatusBarInfo.ScriptingState : SapGuiScriptingState.Disabled;
            // The design match is case-insensitive: "quartz" upper-cases to "QUARTZ" and sets the
            // flag true. When status bar info or its UsedDesign is null, the flag is not assigned
            // and keeps its current value, which is false on a new object.
            if (sapGuiStatusBarInfo != null && sapGuiStatusBarInfo.UsedDesign != null) if (sapGuiStatusBarInfo.UsedDesign.ToUpperInvariant().Equals("BELIZE") || sapGuiStatusBarInfo.UsedDesign.ToUpperInvariant().Equals("QUARTZ")) IsBelizeEnabled = true;
                else IsBelizeEnabled = false;
            
            // Without status bar info the personas state is the enum's default value, not a named
            // state chosen here.
            IsPersonasEnabled = sapGuiStatusBarInfo != null ? sapGuiStatusBarInfo.PersonasValue : default;
            // Only the Encrypted SNC state counts as enabled, and any other state or missing
            // status bar info gives false.
            IsSncEnabled = sapGuiStatusBarInfo != null && sapGuiStatusBarInfo.SncStateValue.Equals(SapGuiSncState.Encrypted);
            PersonasTooltip = sapGuiStatusBarInfo?.PersonasTooltip ?? "";
            // The status bar object is stored by reference, so later changes to its public fields
            // show through StatusBarInfo but not through the flags derived above.
            StatusBarInfo = sapGuiStatusBarInfo;
            SystemInfo = systemInfo;
        }

        public SystemInfo SystemInfo { get; set; }


        public SapGuiStatusBarInfo StatusBarInfo { get; set; }
        public string NwbcContext {
            get => _nwbcContext;
            set => _nwbcContext = value;
        }
        public string FullHost {
            get => _fullHost;
            set => _fullHost = value;
        }
        public string FullBaseUrl {
            get => _fullBaseUrl;
            set => _fullBaseUrl = value;
        }
        public string AssociatedServicePath {
            get => _associatedServicePath;
            set => _associatedServicePath = value;
        }
        public string SessionNr {
            get => _sessionNr;
            set => _sessionNr = value;
        }
        public string Client {
            get => _client;
            set => _client = value;
        }
        public string SystemId {
            get => _systemId;
            set => _systemId = value;
        }
        public string Language {
            get => _language;
            set => _language = value;
        }
        public string User {
            get => _user;
            set => _user = value;
        }
        public bool IsSncEnabled {
            get => _isSncEnabled;
            set => _isSncEnabled = value;
        }
        public bool IsBelizeEnabled {
            get => _isBelizeEnabled;
            set => _isBelizeEnabled = value;
        }

        public SapGuiScreenPersonasStates IsPersonasEnabled {
            get => _isPersonasEnabled;
            set => _isPersonasEnabled = value;
        }

        public SapGuiScriptingState SapGuiScriptingState {
            get => _sapGuiScriptingState;
            set => _sapGuiScriptingState = value;
        }

        public string ScriptingTooltip {
            get => _scriptingTooltip;
            set => _scriptingTooltip = value;
        }

        public string PersonasTooltip {
            get => _personasTooltip;
            set => _personasTooltip = value;
        }

        /// <summary>
        /// Null parts concatenate as empty text. Example: SystemId "ABC", Client "100", User "U",
        /// Language "EN" and no session gives "ABC (100) | U [EN]". With SessionNr "2" the session
        /// takes the parentheses and the client moves after them: "ABC (2) 100 | U [EN]".
        /// </summary>
        public override string ToString() {
            if (string.IsNullOrEmpty(SessionNr)) {
                return SystemId + " (" + Client + ") | " + User + " [" + Language + "]";
            }
            return SystemId + " (" + SessionNr + ") " + Client + " | " + User + " [" + Language + "]";
        }
    }

    /// <summary>
    /// Contains the Statusbar info from SAPGUI
    /// </summary>
    public class SapGuiStatusBarInfo {
        #region Public Class Members

        /// <summary>
        /// Public fields with no validation, so any member may be null or default. Init reads
        /// ScriptingState, ScriptingStateTooltip, UsedDesign, PersonasValue, SncStateValue and
        /// PersonasTooltip.
        /// </summary>
        public string ClientLabel;
        public string Client;
        public string UserLabel;
        public string User;
        public string ProgramLabel;
        public string Program;
        public string Transaction;
        public string TransactionLabel;
        public string SystemNameLabel;
        public string SystemName;
        public string ResponseTimeLabel;
        public string ResponseTimeValue;
        public string InterpretationTimeLabel;
        public string InterpretationTimeValue;
        public string RoundTripsFlushesLabel;
        public string RoundTripsFlushesValue;
        public string FlavorNameLabel;
        public string FlavorNameValue;
        public string ServerNameValue;
        public string SncStateTooltip;
        /// <summary>
        /// Init compares this against SapGuiSncState.Encrypted to set SystemInfoData.IsSncEnabled.
        /// </summary>
        public SapGuiSncState SncStateValue;
        public string PersonasTooltip;
        public SapGuiScreenPersonasStates PersonasValue;
        /// <summary>
        /// Matched case-insensitively against "BELIZE" and "QUARTZ" to set
        /// SystemInfoData.IsBelizeEnabled, and a null value leaves that flag unchanged.
        /// </summary>
        public string UsedDesign;
        public SapGuiScriptingState ScriptingState;
        public string ScriptingStateTooltip;
        public string Language;
        public string ApplicationServerLabel;
        public string ApplicationServerValue;

        #endregion
    }
}
