/*
 * Builds a server caching record from a key/value map, storing two timestamp strings as given and
 * parsing two counters into integers with fallback defaults. Initialize is the only way to create
 * an instance, since the constructor is private and the setters are protected. The ToString
 * overloads render the values for tracing, either appending to a caller's builder or to a new one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.systeminfo
{
    public class ServerCachingInfo
    {
        private ServerCachingInfo()
        {
        }

        public static ServerCachingInfo Initialize(Dictionary<string, string> inParams)
        {
            ServerCachingInfo scInfo = new ServerCachingInfo();

            // Each recognized key overwrites its property. A key that never appears leaves its
            // property at the type default, so an absent GUI_TAGS_COUNT yields 0, not -1.
            foreach (KeyValuePair<string, string> setting in inParams)
            {
                switch (setting.Key)
                {
                    case "SAP_MENU_TIMESTAMP":
                        scInfo.SapMenuTimeStamp = setting.Value;
                        break;
                    case "GUI_TAG_TIMESTAMP":
                        scInfo.TagTimeStamp = setting.Value;
                        break;
                    case "GUI_TAGS_COUNT":
                        // A value that is not a number, such as "12x", falls back to -1 here and
                        // to 10000 for the request size below.
                        scInfo.TagsCount = ParseABAPInt(setting.Value, -1);
                        break;
                    case "GUI_TAGS_MAX_REQUEST_SIZE":
                        scInfo.TagsMaxRequestSize = ParseABAPInt(setting.Value, 10000);
                        break;
                    default:
                        // Unknown keys are only logged and otherwise ignored, so the map may carry
                        // extra entries without failing.
                        Log.Warn("WaAaWwW! a new parameter from ABAP(GetSystemInfo->GENERAL_BUFFER_INFO): '" + setting.Key + "' = '{" + setting.Value + "}'");
                        break;
                }
            }

            return scInfo;
        }
        /// <summary>
        /// Returns the parsed value, or defaultValue when the text is not an integer or lies
        /// outside the Int32 range. For example, "2147483648" overflows and gives the default.
        /// </summary>
        private static int ParseABAPInt(string value, int defaultValue)
        {
            try
            {
                return Int32.Parse(value);
            }
            catch(FormatException e)
            {
                DebugUtil.IgnoreException(e, "Failed to parse to int: " + value);
            }
            catch (OverflowException e)
            {
                DebugUtil.IgnoreException(e, "Failed to parse to int: " + value);
            }
            return defaultValue;
        }


        public override String ToString()
        {
            return ToString(null).ToString();
        }

        /// <summary>
        /// Adds information about this ServerCachingInfoObject to the given StringBuilder
        /// </summary>
        /// <param name="output">The StringBuilder to append to</param>
        public StringBuilder ToString(StringBuilder output)
        {
            // Passing null starts a fresh builder. Passing a builder appends to it and returns
            // that same builder.
            if (output == null)
            {
                output = new StringBuilder(1024);
            }

            if (SapMenuTimeStamp != null)
            {
                output.Append("\t SapMenuTimeStamp:\t").AppendLine(SapMenuTimeStamp);
            }

            if (TagTimeStamp != null)
            {
                output.Append("\t TagTimeStamp:\t").AppendLine(TagTimeStamp);
            }

            // Both counters are written even when zero or negative, unlike the timestamps above,
            // which are skipped when null.
            output.Append("\t TagsCount:\t").Append(TagsCount).AppendLine();
            output.Append("\t TagsMaxRequestSize:\t").Append(TagsMaxRequestSize).AppendLine();

            return output;
        }

        /// <summary>
        /// Returns an version number which must change whenever the SapMenu changes.
        /// Represented in compact ISO 8601 format: ccyymmddhhmmss
        /// </summary>
        public string SapMenuTimeStamp { get; protected set; }

        /// <summary>
        /// Returns an version number which must change whenever tags change.
        /// Represented in compact ISO 8601 format: ccyymmddhhmmss
        /// </summary>
        public string TagTimeStamp { get; protected set; }

        public int TagsCount { get; protected set; }
        public int TagsMaxRequestSize { get; protected set; }
    }
}
