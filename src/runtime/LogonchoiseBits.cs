/*
 * Keeps a small bit vector of logon choices, using three defined bits: SNC with SSO, SNC without
 * SSO, and neither. These bits are derived from whether SNC is activated and from two machine-wide
 * registry options. Assigning IsSncActivated recomputes them, Set and Get give direct access by
 * index, and ToString renders the vector as hex digits, two per group of eight bits. The two
 * static option properties read the registry on access and write to it through their internal
 * setters.
 */
using System;
using System.Collections;
using System.Text;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    public class LogonchoiseBits
    {
        /// <summary>
        /// The array is sized to _MaxSupportBit, which is 4 bits, so only indexes 0 to 3 are valid.
        /// BitArray throws ArgumentOutOfRangeException for any other index passed to Set or Get.
        /// </summary>
        private BitArray _logonChoiseBits;
        private bool _isSncActivated;
        public bool IsSncActivated
        {
            get
            {
                return _isSncActivated;
            }
            set
            {
                _isSncActivated = value;
                // Every assignment recomputes bits 0 to 2 from the new flag, which overwrites any
                // earlier direct Set calls on those bits.
                ChangeBits(value);
            }
        }
        public LogonchoiseBits(bool isSncActivated)
        {
            _logonChoiseBits = new BitArray(_MaxSupportBit);
            _isSncActivated = isSncActivated;
            ChangeBits(isSncActivated);
        }

        /// <summary>
        /// The two SNC bits are on only when SNC is activated and the hide option is off. The
        /// neither bit is on only when SNC is activated and the show option is on. Example: SNC on,
        /// hide off and show off gives bits 0 and 1 set and bit 2 clear. Each call reads both
        /// static options, which can mean registry reads.
        /// </summary>
        private void ChangeBits(bool sncActivated)
        {
            if (!HideSncnoSsoMenu && sncActivated)
            {
                _logonChoiseBits.Set(SNC_LOGON_WITH_SSO, true);
                _logonChoiseBits.Set(SNC_LOGON_WITHOUT_SSO, true);
            }
            else if (HideSncnoSsoMenu || !sncActivated)
            {
                _logonChoiseBits.Set(SNC_LOGON_WITH_SSO, false);
                _logonChoiseBits.Set(SNC_LOGON_WITHOUT_SSO, false);
            }

            if (ShowNoSncnoSsoMenu && sncActivated)
            {
                _logonChoiseBits.Set(LOGON_WITH_NEITHER_SNC_NOR_SSO, true);
            }
            else if (!ShowNoSncnoSsoMenu || !sncActivated)
            {
                _logonChoiseBits.Set(LOGON_WITH_NEITHER_SNC_NOR_SSO, false);
            }
        }

        public void Set(int bit, bool value)
        {
            _logonChoiseBits.Set(bit, value);
        }

        public void Set(int bit)
        {
            _logonChoiseBits.Set(bit, true);
        }

        /// <summary>
        /// Get the bit set for the passed index
        /// </summary>
        /// <param name="bitIndex">the index to check</param>
        /// <returns>the value of this index</returns>
        public bool Get(int bitIndex)
        {
            return _logonChoiseBits.Get(bitIndex);
        }

        public override string ToString()
        {
            int len = _logonChoiseBits.Length;
            if (len > 0)
            {
                // Each group of eight bits yields two hex characters: bits 7 to 4 form the first
                // digit and bits 3 to 0 the second. Example: the 4-bit vector with bits 0 and 1
                // set gives sbLen 1, a high nibble of 0 and a low nibble of 3, so the result is
                // "03".
                int sbLen = (len + 7) / 8;
                StringBuilder sb = new StringBuilder(sbLen * 2);
                for (int iOuter = 0; iOuter < sbLen; iOuter++)
                {
                    int chVal = 0;
                    for (int i = 7; i >= 4; i--)
                    {
                        int index = iOuter * 8 + i;
                        // Positions past the array length count as zero, which pads the last group
                        // of eight bits.
                        if (index < len)
                            if (_logonChoiseBits.Get(index))
                                chVal += 1 << (i - 4);
                    }
                    sb.Append((char)(chVal >= 10 ? 'A' + (chVal - 10) : '0' + chVal));
                    chVal = 0;
                    for (int i = 3; i >= 0; i--)
                    {
                        int index = iOuter * 8 + i;
                        if (index < len)
                            if (_logonChoiseBits.Get(index))
                                chVal += 1 << i;
                    }
                    sb.Append((char)(chVal >= 10 ? 'A' + (chVal - 10) : '0' + chVal));
                }
                return sb.ToString();
            }
            return "";
        }
        /// <summary>
        /// Value of SAPLogon Option-Value: ShowNoSNCNoSSOMenu
        /// </summary>
        public static bool ShowNoSncnoSsoMenu
        {
            get
            {
                // Only a true value is cached, so a false result is read from the registry again
                // on every access.
                if (_showNoSncnoSsoMenu)
                    return _showNoSncnoSsoMenu;
                Registry reg = new Registry(Microsoft.Win32.Registry.LocalMachine, true, null);
                var result = reg.GetString(@"SOFTWARE\Wow6432Node\SAP\SAPLogon\Options", "ShowNoSNCNoSSOMenu");
                // Only the exact string "1" counts as enabled; "0", any other text or a missing
                // value give false.
                _showNoSncnoSsoMenu = result.IsSet() && result.Equals("1");
                return _showNoSncnoSsoMenu;
            }
            internal set
            {
                // Clearing the cached flag makes the next get read the registry again, so it sees
                // the value just written.
                _showNoSncnoSsoMenu = false;
                Registry reg = new Registry(Microsoft.Win32.Registry.LocalMachine, true, null);
                reg.SetString(@"SOFTWARE\Wow6432Node\SAP\SAPLogon\Options", "ShowNoSNCNoSSOMenu", value ? "1" : "0");
            }
        }

        /// <summary>
        /// Value of SAPLogon Option-Value: HideSncnoSsoMenu
        /// </summary>
        public static bool HideSncnoSsoMenu
        {
            get
            {
                if (_hideSncnoSsoMenu)
                    return _hideSncnoSsoMenu;
                Registry reg = new Registry(Microsoft.Win32.Registry.LocalMachine, true, null);
                var result = reg.GetString(@"SOFTWARE\Wow6432Node\SAP\SAPLogon\Options", "HideSNCNoSSOMenu");
                // The registry result is returned without being stored in _hideSncnoSsoMenu, so
                // each get reads the registry.
                return result.IsSet() && result.Equals("1");
            }
            internal set
            {
                // The cached flag is reset before the write, as in the ShowNoSncnoSsoMenu setter.
                _hideSncnoSsoMenu = false;
                Registry reg = new Registry(Microsoft.Win32.Registry.LocalMachine, true, null);
                reg.SetString(@"SOFTWARE\Wow6432Node\SAP\SAPLogon\Options", "HideSNCNoSSOMenu", value ? "1" : "0");
            }
        }

        #region constants
        /// <summary>
        /// Bit for logon with SNC and SSO.
        /// </summary>
        public static int SNC_LOGON_WITH_SSO = 0;

        /// <summary>
        /// Bit for logon with SNC without SSO.
        /// </summary>
        public static int SNC_LOGON_WITHOUT_SSO = 1;

        /// <summary>
        /// Bit for logon with neither SNC nor SSO.
        /// </summary>
        public static int LOGON_WITH_NEITHER_SNC_NOR_SSO = 2;
        /// <summary>
        /// Four bits are allocated, while only indexes 0 to 2 have names.
        /// </summary>
        private static int _MaxSupportBit = 4;
        private static bool _showNoSncnoSsoMenu = false;
        private static bool _hideSncnoSsoMenu = false;
        #endregion
    }
}
