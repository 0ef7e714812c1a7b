/*
 * Holds the current user's identity, locale settings, menu keys and UI flags as reported by the
 * backend. Initialize builds one in a single pass from the name/text pairs that SystemInfo.Parse
 * gathers inside the USER_INFO section. Each known element name sets one property. Flag elements
 * become booleans, the default context is stored in two URL-encoded forms, and unknown names are
 * logged and skipped. ToString writes the set values for tracing.
 */
using System;
using System.Collections.Generic;
using System.Text;

using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    public class UserInfo
    {
        // infos required for urls themsself
        private const String kABAPXML_USER = "USER";
        // personal user data
        private const String kABAPXML_NAME = "NAME";
        /// <summary>
        /// Element names found inside USER_INFO. Initialize's switch matches them exactly, case
        /// included, so a name written in other case falls to the default branch and is only
        /// logged.
        /// </summary>
        private const String kABAPXML_SURNAME = "SURNAME";
        private const String kABAPXML_FULL_NAME = "FULL_NAME";
        private const String kABAPXML_EMAIL = "EMAIL";
        private const String kABAPXML_WELCOME_MESSAGE = "WELCOME_MESSAGE";
        // personal setting merged in LogonPara
        private const String kABAPXML_LANGUAGE = "LANGUAGE";
        private const String kABAPXML_LANGUAGE_BCP = "LANGUAGE_BCP";
        private const String kABAPXML_TIME_ZONE = "TIME_ZONE";
        private const String kABAPXML_DATE_FORMAT = "DATE_FORMAT";
        private const String kABAPXML_TIME_FORMAT = "TIME_FORMAT";
        private const String kABAPXML_DECIMAL_NOTATION = "DECIMAL_NOTATION";
        /// <summary>
        /// RTL, ACCESSIBILITY and SHOW_TRANSACTION_CODES carry flag values rather than text;
        /// Initialize turns them into booleans.
        /// </summary>
        private const String kABAPXML_RTL = "RTL";
        private const String kABAPXML_CHARSET = "CHARSET";
        private const String kABAPXML_CLIENT = "CLIENT";
        // need to calculate ui_key
        private const String kABAPXML_ROLES_KEY = "ROLES_KEY";
        private const String kABAPXML_ROLES_TIMESTAMP = "ROLES_TIMESTAMP";
        private const String kABAPXML_SAP_MENU_TIMESTAMP = "SAP_MENU_TIMESTAMP";
        private const String kABAPXML_FAVORITES_TIMESTAMP = "FAVORITES_TIMESTAMP";
        // UI relevant pers. data
        private const String kABAPXML_ACCESSIBILITY = "ACCESSIBILITY";
        private const String kABAPXML_SHOW_TRANSACTION_CODES = "SHOW_TRANSACTION_CODES";
        private const String kABAPXML_THEME = "THEME";
        // base infos of the logon menu
        private const String kABAPXML_SAP_MENU = "SAP_MENU";
        private const String kABAPXML_SAP_MENU_KEY = "SAP_MENU_KEY";
        private const String kABAPXML_FAVORITES_MENU_KEY = "FAVORITES_KEY";
        // other
        private const String kABAPXML_DEFAULT_CONTEXT = "DEFAULT_CONTEXT";
        private const String kABAPXML_SAP_MENU_NAME = "SAP_MENU_NAME";

        /// <summary>
        /// Private, so instances come only from Initialize. Language keeps "EN" whenever the XML
        /// has no LANGUAGE element. Every other string starts null and every flag starts false.
        /// </summary>
        private UserInfo()
        {
            // set defaults
            Language = "EN";
        }

        /// <summary>
        /// An empty dictionary, such as the one SystemInfo's constructor passes, gives a user with
        /// only the defaults. A dictionary holds each key once, so each property is set at most
        /// once per call, and the order in which keys arrive does not change the result.
        /// </summary>
        public static UserInfo Initialize(Dictionary<String, String> inParams)
        {
            UserInfo userInfo = new UserInfo();
            // Keys are the element names that SystemInfo.Parse collected within USER_INFO. Each is
            // paired with the first text seen for that name.
            foreach (KeyValuePair<String, String> pair in inParams)
            {
                switch (pair.Key)
                {
                    // infos required for urls themselves
                    case kABAPXML_USER:
                        userInfo.User = pair.Value;
                        break;

                    // personal user data
                    case kABAPXML_NAME:
                        userInfo.Name = pair.Value;
                        break;
                    case kABAPXML_SURNAME:
                        userInfo.SurName = pair.Value;
                        break;
                    case kABAPXML_FULL_NAME:
                        userInfo.FullName = pair.Value;
                        break;
                    case kABAPXML_EMAIL:
                        userInfo.Email = pair.Value;
                        break;
                    case kABAPXML_WELCOME_MESSAGE:
                        userInfo.WelcomeMessage = pair.Value;
                        break;

                    // personal setting merged in LogonPara
                    case kABAPXML_LANGUAGE:
                        userInfo.Language = pair.Value;
                        break;
                    case kABAPXML_LANGUAGE_BCP:
                        userInfo.LanguageBcp = pair.Value;
                        break;
                    case kABAPXML_TIME_ZONE:
                        userInfo.TimeZone = pair.Value;
                        break;
                    case kABAPXML_DATE_FORMAT:
                        userInfo.DateFormat = pair.Value;
                        break;
                    case kABAPXML_TIME_FORMAT:
                        userInfo.TimeFormat = pair.Value;
                        break;
                    case kABAPXML_DECIMAL_NOTATION:
                        userInfo.DecimalNotation = pair.Value;
                        break;
                    case kABAPXML_RTL: // Right To Left
                        // A flag is true only for the exact value "X". A lowercase "x" or any
                        // other text gives false.
                        userInfo.IsRtl = "X".Equals(pair.Value);
                        break;
                    case kABAPXML_CHARSET:
                        userInfo.Charset = pair.Value;
                        break;
                    case kABAPXML_CLIENT:
                        userInfo.Client = pair.Value;
                        break;

                    // need to calculate ui_key
                    case kABAPXML_ROLES_KEY:
                        userInfo.RolesKey = pair.Value;
                        break;
                    case kABAPXML_ROLES_TIMESTAMP:
                        userInfo.RolesTimeStamp = pair.Value;
                        break;
                    case kABAPXML_SAP_MENU_TIMESTAMP:
                        userInfo.SapMenuTimeStamp = pair.Value;
                        break;
                    case kABAPXML_FAVORITES_TIMESTAMP:
                        userInfo.FavoritesTimeStamp = pair.Value;
                        break;

                    // UI relevant pers. data
                    case kABAPXML_ACCESSIBILITY:
                        // Same rule as RTL: only "X" sets the flag.
                        userInfo.IsAccessibilityMode = "X".Equals(pair.Value);
                        break;
                    case kABAPXML_SHOW_TRANSACTION_CODES:
                        userInfo.ShowTransactionCodes = "X".Equals(pair.Value);
                        break;
                    case kABAPXML_THEME:
                        userInfo.Theme = pair.Value;
                        break;

                    // base infos of the logon menu
                    case kABAPXML_SAP_MENU_KEY:
                        userInfo.SapMenuKey = pair.Value;
                        break;
                    case kABAPXML_FAVORITES_MENU_KEY:
                        userInfo.FavoritesMenuKey = pair.Value;
                        break;

                    // other

                    case kABAPXML_DEFAULT_CONTEXT:
                        // DefaultContext gets the parameter name shown here in front of the
                        // encoded text, so it can be appended directly to a query string. The next
                        // line stores the same ConvertUtils.UrlEncode result without that name.
                        userInfo.DefaultContext = "sap-nwbc-context=" + ConvertUtils.UrlEncode(pair.Value);
                        // keep original encoded value (needed to compare the changed context with original one)
                        userInfo.DefaultContextOrigin = ConvertUtils.UrlEncode(pair.Value);
                        break;
                    case kABAPXML_SAP_MENU_NAME:
                        userInfo.SapMenuName = pair.Value;
                        break;
                    // Only this element's own key is skipped. Any child elements it has reach this
                    // switch as their own keys through SystemInfo.Parse, and are matched or logged
                    // like any other name.
                    case kABAPXML_SAP_MENU: // XML object holding the new logon menu - to be ignored!
                        break;
                    default:
                        // Unknown names leave the object unchanged and are written to the log,
                        // with their value, at warning level.
                        Log.Warn("Server defined parameter(Service: GetSystemInfo->USER_INFO): '" + pair.Key
                            + "' = '" + pair.Value + "' will not be evaluated by NWBC for Desktop");
                        break;
                }
            }
            return userInfo;
        }

        // infos required for urls themsself
        public String User { get; set; }

        // personal user data
        public String Name { get; set; }
        /// <summary>
        /// All string properties hold the element text unchanged, except the two default-context
        /// values, which are URL-encoded.
        /// </summary>
        public String SurName { get; set; }
        public String FullName { get; set; }
        public String Email { get; set; }
        public String WelcomeMessage { get; set; }

        // personal setting merged in LogonPara
        public String Language { get; set; }
        public String LanguageBcp { get; set; }
        public String TimeZone { get; set; }
        public String DateFormat { get; set; }
        public String TimeFormat { get; set; }
        public String DecimalNotation { get; set; }
        /// <summary>
        /// Flag properties default to false, and ToString prints them even when the XML never set
        /// them.
        /// </summary>
        public bool IsRtl { get; set; }
        public String Charset { get; set; }
        public String Client { get; set; }

        // need to calculate ui_key
        public String RolesKey { get; set; }
        public String RolesTimeStamp { get; set; }
        /// <summary>
        /// Menu keys, names and timestamps are copied from the XML as strings, without parsing or
        /// any format check.
        /// </summary>
        public String SapMenuKey { get; set; }
        public String SapMenuName { get; set; }
        public String SapMenuTimeStamp { get; set; }
        public String FavoritesMenuKey { get; set; }
        public String FavoritesTimeStamp { get; set; }

        // UI relevant pers. data
        public bool IsAccessibilityMode { get; set; }

        public bool ShowTransactionCodes { get; set; }
        public String Theme { get; set; }

        // other
        public String DefaultContext { get; set; }

        public String DefaultContextOrigin { get; set; }

        public override String ToString()
        {
            return ToString(null).ToString();
        }

        /// <summary>
        /// Appends one tab-indented line for each string property that is not null, and always adds
        /// the three flag lines. It uses a new builder with capacity 1024 when output is null and
        /// returns the builder it wrote to. SapMenuKey, SapMenuName, FavoritesMenuKey and the two
        /// default-context values are not printed.
        /// </summary>
        public StringBuilder ToString(StringBuilder output)
        {
            if (output == null)
            {
                output = new StringBuilder(1024);
            }
            if (User != null)
            {
                output.Append("\t User:\t").AppendLine(User);
            }
            if (Name != null)
            {
                output.Append("\t Name:\t").AppendLine(Name);
            }
            if (SurName != null)
            {
                output.Append("\t SurName:\t").AppendLine(SurName);
            }
            if (FullName != null)
            {
                output.Append("\t FullName:\t").AppendLine(FullName);
            }
            if (Email != null)
            {
                output.Append("\t Email:\t").AppendLine(Email);
            }
            if (WelcomeMessage != null)
            {
                output.Append("\t WelcomeMessage:\t").AppendLine(WelcomeMessage);
            }
            if (Language != null)
            {
                output.Append("\t Language:\t").AppendLine(Language);
            }
            if (LanguageBcp != null)
            {
                output.Append("\t Language:\t").AppendLine(LanguageBcp);
            }
            if (TimeZone != null)
            {
                output.Append("\t Time Zone :\t").AppendLine(TimeZone);
            }
            if (DateFormat != null)
            {
                output.Append("\t Date Format :\t").AppendLine(DateFormat);
            }
            if (TimeFormat != null)
            {
                output.Append("\t Time Format :\t").AppendLine(TimeFormat);
            }
            if (DecimalNotation != null)
            {
                output.Append("\t Decimal Notation :\t").AppendLine(DecimalNotation);
            }
            // Printed as True or False by bool.ToString, whatever the XML held.
            output.Append("\t Rtl:\t").AppendLine(IsRtl.ToString());
            if (Charset != null)
            {
                output.Append("\t Charset:\t").AppendLine(Charset);
            }
            if (Client != null)
            {
                output.Append("\t Client:\t").AppendLine(Client);
            }
            if (RolesKey != null)
            {
                output.Append("\t RolesKey:\t").AppendLine(RolesKey);
            }
            if (RolesTimeStamp != null)
            {
                output.Append("\t RolesTimeStamp:\t").AppendLine(RolesTimeStamp);
            }
            if (SapMenuTimeStamp != null)
            {
                output.Append("\t SapMenuTimeStamp:\t").AppendLine(SapMenuTimeStamp);
            }
            if (FavoritesTimeStamp != null)
            {
                output.Append("\t FavoritesTimeStamp:\t").AppendLine(FavoritesTimeStamp);
            }
            output.Append("\t Accessibility:\t").AppendLine(IsAccessibilityMode.ToString());
            output.Append("\t ShowTransactionCodes:\t").AppendLine(ShowTransactionCodes.ToString());
            if (Theme != null)
            {
                output.Append("\t Theme:\t").AppendLine(Theme);
            }
            return output;
        }
    }
}
