/*
 * Plain bag of SAP GUI status bar texts, mostly label and value pairs, plus enum states for SNC,
 * Personas and scripting.
 */
using com.sap.nw.nwbc.model.api.runtime;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class SapGuiStatusBarInfo
    {
        /// <summary>
        /// Fields are public and have no checks, so any string may be null.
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

        /// <summary>
        /// SystemInfoData derives its SNC, Personas, scripting and Belize flags and its tooltips
        /// from these fields, copying them once at construction.
        /// </summary>
        public string SncStateTooltip;
        public SapGuiSncState SncStateValue;

        public string PersonasTooltip;
        public SapGuiScreenPersonasStates PersonasValue;

        /// <summary>
        /// SystemInfoData compares this case-insensitively against "BELIZE".
        /// </summary>
        public string UsedDesign;

        public SapGuiScriptingState ScriptingState;
        public string ScriptingStateTooltip;

        public string Language;

        public string ApplicationServerLabel;
        public string ApplicationServerValue;
    }
}
