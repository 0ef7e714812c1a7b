/*
 * Reads cache-related values from a parameter dictionary. Two timestamp strings are kept as they
 * are and two counts are parsed with fixed fallbacks, while any unrecognized key is only logged as
 * a warning. ToString dumps the values as tab-indented lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.runtime
{
    public class ServerCachingInfo
    {
        private ServerCachingInfo()
        {
        }

        /// <summary>
        /// Keys missing from the dictionary leave the strings null and the counts 0, unlike the -1
        /// and 10000 fallbacks used for unparsable values.
        /// </summary>
        public static ServerCachingInfo Initialize(Dictionary<string, string> inParams)
        {
            ServerCachingInfo SCInfo = new ServerCachingInfo();
            foreach (var param in inParams)
            {
                switch (param.Key)
                {
                    case "SAP_MENU_TIMESTAMP":
                        SCInfo.SapMenuTimeStamp = param.Value;
                        break;
                    case "GUI_TAG_TIMESTAMP":
                        SCInfo.TagTimeStamp = param.Value;
                        break;
                    case "GUI_TAGS_COUNT":
                        // -1 marks a tag count that could not be parsed.
                        SCInfo.TagsCount = ParseABAPInt(param.Value, -1);
                        break;
                    case "GUI_TAGS_MAX_REQUEST_SIZE":
                        // An unparsable maximum request size falls back to 10000.
                        SCInfo.TagsMaxRequestSize = ParseABAPInt(param.Value, 10000);
                        break;
                    default:
                        Log.Warn(@"WaAaWwW! a new parameter from ABAP(GetSystemInfo->GENERAL_BUFFER_INFO): '" + param.Key + "' = '{" + param.Value + "}'");
                        break;
                }

            }
            return SCInfo;
        }

        /// <summary>
        /// Only format and overflow errors fall back, so "12x" or "99999999999" return
        /// defaultValue. Int32.Parse also accepts surrounding whitespace and a leading sign, so "
        /// -5" gives -5.
        /// </summary>
        private static int ParseABAPInt(string value, int defaultValue)
        {
            try
            {
                return Int32.Parse(value);
            }
            catch (FormatException e)
            {
                DebugUtil.IgnoreException(e, "Failed to parse to int: " + value);
            }
            catch (OverflowException e)
            {
                DebugUtil.IgnoreException(e, "Failed to parse to int: " + value);
            }
            return defaultValue;
        }

        public override string ToString()
        {
            return ToString(null).ToString();
        }

        public StringBuilder ToString(StringBuilder output)
        {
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
            // Unlike the strings, both counts are always written, showing 0 when their keys were
            // absent.
            output.Append("\t TagsCount:\t" + TagsCount.ToString()).AppendLine();
            output.Append("\t TagsMaxRequestSize:\t" + TagsMaxRequestSize.ToString()).AppendLine();
            return output;
        }

        public string SapMenuTimeStamp { get; protected set; }
        public string TagTimeStamp { get; protected set; }
        public int TagsCount { get; protected set; }
        public int TagsMaxRequestSize { get; protected set; }
    }
}
