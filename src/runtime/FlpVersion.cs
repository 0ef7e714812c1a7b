/*
 * Parses a version string of the form major.minor.build, with an optional numeric timestamp and
 * dash suffix, into three integers. It can also read that string from the "sap-shell" parameter of
 * a URL. ToString gives the normalized three-part version when parsing succeeded, and otherwise
 * the original text.
 */
using System;
using System.Text.RegularExpressions;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime {
    public class FlpVersion {
        private int _major;
        private int _minor;
        private int _build;
        private bool _isValid;
        private string _origin = "";

        public FlpVersion(string flpVersionString) {
            string pattern = @"(?<major>\d+)\.(?<minor>\d+)\.(?<build>\d+)\.?(?<timestamp>\d+)?(?<PLACEHOLDER>-[a-zA-Z\d]+)?$";
            Regex regex = new Regex(pattern);
            // A non-matching string leaves every field at its default (0.0.0, not valid, empty
            // Origin), so ToString then returns "".
            if (regex.IsMatch(flpVersionString)) {
                _origin = flpVersionString;
                System.Text.RegularExpressions.Match m = regex.Match(flpVersionString);
                if (m.Groups.Count >= 4) {
                    try {
                        _major = Convert.ToInt32(m.Groups["major"].Value);
                        _minor = Convert.ToInt32(m.Groups["minor"].Value);
                        _build = Convert.ToInt32(m.Groups["build"].Value);
                        _isValid = true;
                        Log.Verbose("Parsed FLP Version:" + ToString());
                    }
                    catch (Exception ex) {
                        Log.LogException(ex, "Failed to parse FLP Version!");
                        _isValid = false;
                    }
                }
                else {
                    _isValid = false;
                }
            }
        }

        public int Major {
            get { return _major; }
        }

        public int Minor {
            get { return _minor; }
        }

        public int Build {
            get { return _build; }
        }

        public string Origin {
            get { return _origin; }
        }

        public override string ToString() {
            return _isValid ? (Major.ToString() + "." + Minor.ToString() + "." + Build.ToString()) : Origin;
        }

        /// <summary>
        /// Returns null when the URL has no such parameter value. Otherwise it returns an
        /// FlpVersion that may still be invalid.
        /// </summary>
        public static FlpVersion FromUrl(string url) {
            string val = BaseUrlUtil.GetUrlParameterValue(url, "sap-shell");
            return val.IsSet() ? new FlpVersion(val) : null;
        }
    }
}
