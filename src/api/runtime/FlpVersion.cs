using System;
using System.Text.RegularExpressions;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// <para>
    /// This class holds information about the SAP Fiori Launchpad version string, which
    /// determines the version of the container. </para>
    /// <para>
    /// Example:
    /// <code>
    /// 1.105.2.20210811143901-201907311041
    /// 1.56.33.20190131132532-201907311041
    /// </code>
    /// </para>
    /// </summary>
    /// <seealso cref="com.sap.nw.nwbc.model.api.runtime.RuntimeUtil.GetFlpVersion(string)"/>
    /// <seealso cref="com.sap.nw.nwbc.model.api.runtime.RuntimeUtil.GetFlpVersionFromUrl(string)"/>
    public class FlpVersion
    {
        private int _major;
        private int _minor;
        private int _build;
        private bool _isValid;
        private string _origin = "";

        /// <summary>
        /// The flpVersionString string will be parsed into the three parts major,
        /// minor and build.
        /// </summary>
        public FlpVersion(string flpVersionString)
        {
            // The version must end the string, so text before the major number is ignored;
            // "1.105.2.20210811143901-201907311041" yields major 1, minor 105, build 2, while the
            // timestamp and qualifier are matched but not kept.
            string pattern = "(?<major>\\d+)\\.(?<minor>\\d+)\\.(?<build>\\d+)\\.?(?<timestamp>\\d+)?(?<qualifier>-[a-zA-Z\\d]+)?$";
            Regex pat = new Regex(pattern);

            // When the pattern does not match, Origin stays empty and every number stays zero, so
            // ToString returns an empty string.
            if (pat.IsMatch(flpVersionString))
            {
                _origin = flpVersionString;
                var match = pat.Match(flpVersionString);
                if (match.Groups.Count >= 4)
                {
                    try
                    {
                        // A digit run too long for an int throws here; the version is then treated
                        // as invalid and ToString falls back to Origin.
                        _major = Convert.ToInt32(match.Groups["major"].Value);
                        _minor = Convert.ToInt32(match.Groups["minor"].Value);
                        _build = Convert.ToInt32(match.Groups["build"].Value);
                        _isValid = true;
                    } catch (Exception exception)
                    {
                        Log.LogException(exception, "Failed to parse FLP Version!");
                        _isValid = false;
                    }
                }
                else
                {
                    _isValid = false;
                }
            }
        }

        /// <summary>
        /// return major of flp version
        /// </summary>
        public int Major
        {
            get { return _major; }
        }

        /// <summary>
        /// return minor of flp version
        /// </summary>
        public int Minor
        {
            get { return _minor; }
        }

        /// <summary>
        /// return patch/build of flp version
        /// </summary>
        public int Build
        {
            get { return _build; }
        }

        /// <summary>
        /// return origin flp version string
        /// </summary>
        public string Origin
        {
            get { return _origin; }
        }

        /// <summary>
        /// return major.minor.patch, or return origin flp version
        /// </summary>
        public override string ToString()
        {
            // Only a fully parsed version prints as major.minor.build; anything else prints the
            // raw input.
            if (_isValid)
            {
                return $"{Major}.{Minor}.{Build}";
            }

            return Origin;
        }
    }
}
