/*
 * Models one white-list entry from the system-info reply: four optional strings for protocol,
 * host, port and URL. It also reads a whole WHITE_LIST section into a list of such entries.
 * SystemInfo.Parse calls Parse on its own reader when that reader reaches the WHITE_LIST start
 * tag. Each item element becomes one entry, filled from the text of its PROTOCOL, HOST, PORT and
 * URL children. Create builds an entry directly, without XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    public class WhiteList
    {
        private const String kABAPXML_PROTOCOL = "PROTOCOL";
        private const String kABAPXML_HOST = "HOST";
        private const String kABAPXML_PORT = "PORT";
        private const String kABAPXML_URL = "URL";
        private const String kITEM = "item";
        private const String kWHITELIST = "WHITE_LIST";

        /// <summary>
        /// Values are stored as given, with no check, and may be null.
        /// </summary>
        public static WhiteList Create(String protocol, String host, string port, string url)
        {
            WhiteList whitelist = new WhiteList();
            whitelist.Protocol = protocol;
            whitelist.Host = host;
            whitelist.Port = port;
            whitelist.Url = url;
            return whitelist;
        }

        /// <summary>
        /// Reads from the caller's reader until the closing WHITE_LIST tag and stops there, so the
        /// caller carries on right after the list; an empty WHITE_LIST element gives an empty list.
        /// On an XmlException it logs and returns the items complete so far; the outer parser then
        /// fails on the same broken input.
        /// </summary>
        public static List<WhiteList> Parse(XmlTextReader reader)
        {
            var whitelists = new List<WhiteList>();
            // A self-closing WHITE_LIST has no end tag, so without this check the loop below would
            // read on past it into the caller's later elements.
            if (reader.IsEmptyElement)
                return whitelists;
            // One entry is filled at a time and is added only when its item end tag appears. Text
            // seen after the last item closes goes into an entry that is never added.
            var whitelist = new WhiteList();

            string elementName = null;

            try
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // The latest start element names the field that the next text is
                            // written to.
                            elementName = reader.Name;
                            break;
                        case XmlNodeType.EndElement:
                            if (kITEM.Equals(reader.Name))
                            {
                                whitelists.Add(whitelist);
                                whitelist = new WhiteList();
                            }
                            else if (kWHITELIST.Equals(reader.Name))
                            {
                                return whitelists;
                            }
                            break;
                        case XmlNodeType.Text:
                            // Text under an unknown element name, or directly inside WHITE_LIST
                            // before any child (a null name), reaches SetValue's default branch
                            // and is logged.
                            whitelist.SetValue(elementName, reader.Value);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (XmlException e)
            {
                Log.LogException(e, "HttpRuntime: Failed to parse SystemInfo-> White_List XML");
            }

            return whitelists;
        }

        /// <summary>
        /// The setters are private: only Create and SetValue assign these values. Port stays a
        /// string and is not parsed as a number.
        /// </summary>
        public String Protocol { get; private set; }

        public String Host { get; private set; }

        public String Port { get; private set; }

        public String Url { get; private set; }

        /// <summary>
        /// Lists only the non-null fields, each as Name=value, separated and surrounded by two
        /// spaces.
        /// </summary>
        public override String ToString()
        {
            var buffer = new StringBuilder();
            buffer.Append("  ");
            if (Protocol != null)
            {
                buffer.Append("Protocol=").Append(Protocol).Append("  ");
            }
            if (Host != null)
            {
                buffer.Append("Host=").Append(Host).Append("  ");
            }
            if (Port != null)
            {
                buffer.Append("Port=").Append(Port).Append("  ");
            }
            if (Url != null)
            {
                buffer.Append("Url=").Append(Url).Append("  ");
            }
            return buffer.ToString();
        }

        /// <summary>
        /// A repeated key overwrites the earlier value. An unknown key leaves the entry unchanged
        /// and is logged at error level with its value.
        /// </summary>
        private void SetValue(String key, String value)
        {
            switch (key)
            {
                case kABAPXML_PROTOCOL:
                    Protocol = value;
                    break;
                case kABAPXML_HOST:
                    Host = value;
                    break;
                case kABAPXML_PORT:
                    Port = value;
                    break;
                case kABAPXML_URL:
                    Url = value;
                    break;
                default:
                    Log.Error("HttpRuntime: Parsing WhiteList: A new UNKNOWN parameter from ABAP (Service: GetSystemInfo->White_List): '"
                            + key + "' = '" + value + "'");
                    break;
            }
        }
    }
}
