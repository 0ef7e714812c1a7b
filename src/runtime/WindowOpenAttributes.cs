/*
 * Turns a window.open features string into a map with lowercased keys and offers typed readers
 * over it. Parse splits the string on commas and semicolons and keeps the values raw. The internal
 * getters look up fixed lowercase keys and convert them, returning null or false when a key is
 * missing or its value does not parse. The WindowId is kept in the same map under a reserved key.
 */
using System;
using System.Collections.Generic;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Parses and holds the attributes that are delivered in form of 
    /// a parameter and a javascript function window.open(). 
    /// </summary>
    public class WindowOpenAttributes
    {
        public const String WindowOpenFeatures = "window.open features";
        /// <summary>
        /// The reserved key is mixed case while Parse lowercases keys, so a parsed feature named
        /// windowId__ lands under a different key and cannot overwrite it.
        /// </summary>
        private const String WINDOW_ID = "windowId__";

        private Dictionary<String, Object> _windowAttributes = new Dictionary<String, Object>();

        public WindowOpenAttributes()
        {
        }

        public WindowId WindowId
        {
            get
            {
                Object windowId;
                if (_windowAttributes.TryGetValue(WINDOW_ID, out windowId))
                    return (WindowId)windowId;
                return null;
            }
            set
            {
                // Setting null stores a null entry, which still counts toward HasAttributes.
                _windowAttributes[WINDOW_ID] = value;
            }
        }


        internal bool HasAttributes
        {
            get
            {
                return _windowAttributes.Count > 0;
            }
        }

        internal bool ForceExternalInNwbc
        {
            get
            {
                Object value;
                // Only a value equal to true in any letter case counts, so TRUE works. A value of
                // ' true' with a leading space does not, because values are not trimmed.
                if (_windowAttributes.TryGetValue("forceexternalinnwbc", out value) &&
                    ((String)value).IsSet() && ((String)value).ToLowerInvariant().Equals("true"))
                    return true;
                return false;
            }
        }

        internal int? Height
        {
            get
            {
                Object height;
                int iheight;
                // int.TryParse tolerates surrounding white space, so 'height= 300' yields 300. A
                // key with no '=' stores null and yields null.
                if (_windowAttributes.TryGetValue("height", out height) &&
                    int.TryParse((String)height, out iheight))
                    return iheight;
                return null;
            }
        }

        internal int? Width
        {
            get
            {
                Object width;
                int iwidth;
                if (_windowAttributes.TryGetValue("width", out width) &&
                    int.TryParse((String)width, out iwidth))
                    return iwidth;
                return null;
            }
        }


        /// <summary>
        /// Example: 'width=400,Height=300;ForceExternalInNwbc=true' gives Width 400, Height 300 and
        /// ForceExternalInNwbc true. A null input gives an empty instance.
        /// </summary>
        public static WindowOpenAttributes Parse(String windowAttributesString)
        {
            WindowOpenAttributes attributes = new WindowOpenAttributes();
            if (windowAttributesString != null)
            {
                // A comma or semicolon inside a value splits it as well.
                string[] split = windowAttributesString.Split(',', ';');
                foreach (String s in split)
                {
                    String[] splitKeyValue = s.Split('=');
                    // Only the text between the first and second '=' becomes the value; anything
                    // after a second '=' is dropped. White space around the key is trimmed.
                    String key = splitKeyValue[0].Trim();

                    if (key.IsSet())
                    {
                        String value = splitKeyValue.Length > 1 ? splitKeyValue[1] : null;

                        // A repeated key keeps its last value.
                        attributes._windowAttributes[key.ToLowerInvariant()] = value;

                        Log.Verbose("*-*-*-* WindowAttribute: ", key, "=", value);
                    }
                }
            }
            return attributes;
        }
    }
}
