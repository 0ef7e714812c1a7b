/*
 * Bundles the identity of a backend logon (system, client, language, user, session number, URLs)
 * with display flags taken from an SAP GUI status bar snapshot. The constructor copies the plain
 * values and derives the SNC, Belize, Personas and scripting fields once from the optional
 * SapGuiStatusBarInfo. After that every property is an independent field. ToString formats the
 * identity for display.
 */
using System;
using com.sap.nw.nwbc.model.api.runtime.systeminfo;
using SystemInfo = com.sap.nw.nwbc.model.runtime.SystemInfo;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class SystemInfoData
    {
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
        /// Status bar values win only when an info object is given; without it scripting is
        /// Disabled, Personas is the enum default, SNC and Belize are false and tooltips are empty.
        /// </summary>
        public SystemInfoData(string client, string systemId, string language, string user, string sessioNr,
            string associatedServicePath = null, string fullBaseUrl = null, string fullHost = null,
            string nwbcContext = null, SapGuiStatusBarInfo sapGuiStatusBarInfo = null, SystemInfo systemInfo = null)
        {
            Client = client;
            SystemId = systemId;
            Language = language;
            User = user;
            SessionNr = sessioNr;
            AssociatedServicePath = associatedServicePath;
            FullBaseUrl = fullBaseUrl;
            FullHost = fullHost;
            NwbcContext = nwbcContext;
            // The ?. and ?? operators turn a missing info object or a null tooltip into an empty
            // string.
            ScriptingTooltip = sapGuiStatusBarInfo?.ScriptingStateTooltip ?? "";
            SapGuiScriptingState = sapGuiStatusBarInfo != null ? sapGuiStatusBarInfo.ScriptingState : SapGuiScriptingState.Disabled;
            // Case-insensitive via ToUpperInvariant, so "Belize" or "belize" match. A null
            // UsedDesign makes ?. yield null, and null == true is false.
            IsBelizeEnabled = sapGuiStatusBarInfo != null && sapGuiStatusBarInfo.UsedDesign?.ToUpperInvariant().Equals("BELIZE") == true;
            // default is the enum's zero value, whichever member that is.
            IsPersonasEnabled = sapGuiStatusBarInfo != null ? sapGuiStatusBarInfo.PersonasValue : default;
            // Only the Encrypted state counts as SNC enabled; any other SapGuiSncState gives
            // false.
            IsSncEnabled = sapGuiStatusBarInfo != null && (sapGuiStatusBarInfo.SncStateValue).Equals(SapGuiSncState.Encrypted);
            PersonasTooltip = sapGuiStatusBarInfo?.PersonasTooltip ?? "";
            // The raw info object is kept as well, but the derived flags above are not recomputed
            // if StatusBarInfo is later replaced through its setter.
            StatusBarInfo = sapGuiStatusBarInfo;
            SystemInfo = systemInfo;
        }

        /// <summary>
        /// SystemInfo is the aliased runtime type, not one from the imported systeminfo namespace.
        /// These two are auto-properties, unlike the rest, which wrap explicit backing fields; both
        /// kinds only store and return.
        /// </summary>
        public SystemInfo SystemInfo { get; set; }
        public SapGuiStatusBarInfo StatusBarInfo { get; set; }

        public string NwbcContext
        {
            get { return _nwbcContext; }
            set { _nwbcContext = value; }
        }

        public string FullHost
        {
            get { return _fullHost; }
            set { _fullHost = value; }
        }

        public string FullBaseUrl
        {
            get { return _fullBaseUrl; }
            set { _fullBaseUrl = value; }
        }

        public string AssociatedServicePath
        {
            get { return _associatedServicePath; }
            set { _associatedServicePath = value; }
        }

        public string SessionNr
        {
            get { return _sessionNr; }
            set { _sessionNr = value; }
        }

        public string Client
        {
            get { return _client; }
            set { _client = value; }
        }

        public string SystemId
        {
            get { return _systemId; }
            set { _systemId = value; }
        }

        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        /// <summary>
        /// Set by the constructor from SncStateValue; assigning it here does not change
        /// StatusBarInfo.
        /// </summary>
        public bool IsSncEnabled
        {
            get { return _isSncEnabled; }
            set { _isSncEnabled = value; }
        }

        public bool IsBelizeEnabled
        {
            get { return _isBelizeEnabled; }
            set { _isBelizeEnabled = value; }
        }

        /// <summary>
        /// Despite the Is prefix this holds the Personas state enum, not a bool.
        /// </summary>
        public SapGuiScreenPersonasStates IsPersonasEnabled
        {
            get { return _isPersonasEnabled; }
            set { _isPersonasEnabled = value; }
        }
        public SapGuiScriptingState SapGuiScriptingState
        {
            get { return _sapGuiScriptingState; }
            set { _sapGuiScriptingState = value; }
        }

        public string ScriptingTooltip
        {
            get { return _scriptingTooltip; }
            set { _scriptingTooltip = value; }
        }

        public string PersonasTooltip
        {
            get { return _personasTooltip; }
            set { _personasTooltip = value; }
        }
        /// <summary>
        /// Returns A string that represents the current SystemInfoData.
        /// </summary>
        /// <returns>
        /// A string that represents the current SystemInfoData.
        /// </returns>
        public override string ToString()
        {
            // The session number decides the layout. With SessionNr "" the result looks like "ABC
            // (100) | U1 [EN]"; with SessionNr "2" it is "ABC (2) 100 | U1 [EN]". Null fields
            // print as empty text.
            if (string.IsNullOrEmpty(SessionNr))
            {
                return SystemId + " (" + Client + ")" + " | " + User + " [" + Language + "]";
            }
            else
            {
                return SystemId + " (" + SessionNr + ") " + Client + " | " + User +
                       " [" + Language + "]";
            }
        }
    }
}
