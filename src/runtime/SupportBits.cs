using System;
using System.Collections;
using System.Text;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// A bit vector of runtime features agreed with the LsAPI side. It travels as hex text, two
    /// characters per byte.
    /// </summary>
    public class SupportBits
    {
        private BitArray _supportBits;
        public SupportBits()
        {
            // A default instance holds _MaxSupportBit bits, all false.
            _supportBits = new BitArray(_MaxSupportBit);
        }

        /// <summary>
        /// A string of length n yields a vector of n*4 bits. A null string, an odd length or a
        /// non-hex character throws SupportBitsException.
        /// </summary>
        public SupportBits(string value)
        {
            SetupFromString(value);
        }

        /// <summary>
        /// An index outside the vector length throws ArgumentOutOfRangeException from BitArray.
        /// </summary>
        public void Set(int bit, bool value)
        {
            _supportBits.Set(bit, value);
        }

        public void Set(int bit)
        {
            _supportBits.Set(bit, true);
        }

        /// <summary>
        /// Get the bit set for the passed index
        /// </summary>
        /// <param name="bitIndex">the index to check</param>
        /// <returns>the value of this index</returns>
        public bool Get(int bitIndex)
        {
            return _supportBits.Get(bitIndex);
        }

        // As Nwbc Runtime and LsAPI (LConn) must have exchanged information about the supported functions
        // we send the supported flags/bits as hex characters in a string, four bits per character.
        private void SetupFromString(string value)
        {
            if (null == value)
                throw new SupportBitsException("NwbcRuntime: The SupportBits string is NULL");

            int len = value.Length;
            _supportBits = new BitArray(len * 4);
            if (len > 0)
            {
                // Upper-casing lets lower-case hex digits pass the 'A' to 'F' check.
                value = value.ToUpperInvariant();
                if (len % 2 == 0)
                    for (int i = 0; i < len; i += 2)
                    {
                        // Each pair is written low nibble first. For "12", the '2' sets bits 0 to
                        // 3 (bit 1 on), and the '1' sets bits 4 to 7 (bit 4 on). This mirrors
                        // ToString.
                        AddCharToBits(value[i + 1], i * 4);
                        AddCharToBits(value[i], (i + 1) * 4);
                    }
                else
                    throw new SupportBitsException(
                        "NwbcRuntime: The SupportBits string is incorrect. The SupportBits length must be even number.");
            }
        }

        /// <summary>
        /// Sets four bits starting at index from one hex digit, with the least significant bit
        /// first. Bits are only ever set and never cleared.
        /// </summary>
        private void AddCharToBits(char v, int index)
        {
            int nibble = 0;
            if (v >= 'A' && v <= 'F')
                nibble = (v - 'A') + 10;
            else if (v >= '0' && v <= '9')
                nibble = v - '0';
            else
                throw new SupportBitsException("Symbol '" + v + "' is not correct");

            if ((nibble & 1) != 0)
                _supportBits.Set(index, true);
            if ((nibble & 2) != 0)
                _supportBits.Set(index + 1, true);
            if ((nibble & 4) != 0)
                _supportBits.Set(index + 2, true);
            if ((nibble & 8) != 0)
                _supportBits.Set(index + 3, true);
        }

        /// <summary>
        /// Join 2 SupportBits together with the AND function
        /// </summary>
        /// <param name="sb1">to add</param>
        /// <param name="sb2">to add</param>
        public static SupportBits Join(SupportBits sb1, SupportBits sb2)
        {
            return sb1.Join(sb2);
        }

        /// <summary>
        /// BitArray.And throws ArgumentException when the two vectors differ in length, so both
        /// sides must have the same size.
        /// </summary>
        public void And(SupportBits sb)
        {
            _supportBits.And(sb._supportBits);
        }

        /// <summary>
        /// Combine another SupportBits vector with the existing one using AND.
        /// returns a new vector without changing the existing one.
        /// </summary>
        /// <param name="joinBits">the vector to add</param>
        /// <returns>the new vector</returns>
        public SupportBits Join(SupportBits joinBits)
        {
            // The parameterless constructor allocates an array that is replaced right away by the
            // clone.
            SupportBits ret = new SupportBits { _supportBits = (BitArray)_supportBits.Clone() };
            ret.And(joinBits);
            return ret;
        }

        // Retrieve Support Bits as String to transfer through other environment - like LsAPI
        // We combine 4 bits to per nibble(hex cipher) to write one simple text character per four bits
        public override string ToString()
        {
            int len = _supportBits.Length;
            if (len > 0)
            {
                int sbLen = (len + 7) / 8;
                StringBuilder sb = new StringBuilder(sbLen * 2);
                for (int iOuter = 0; iOuter < sbLen; iOuter++)
                {
                    int chVal = 0;
                    for (int i = 7; i >= 4; i--)
                    {
                        int index = iOuter * 8 + i;
                        if (index < len)
                            if (_supportBits.Get(index))
                                chVal += 1 << (i - 4);
                    }
                    sb.Append((char)(chVal >= 10 ? 'A' + (chVal - 10) : '0' + chVal));
                    chVal = 0;
                    for (int i = 3; i >= 0; i--)
                    {
                        int index = iOuter * 8 + i;
                        if (index < len)
                            if (_supportBits.Get(index))
                                chVal += 1 << i;
                    }
                    sb.Append((char)(chVal >= 10 ? 'A' + (chVal - 10) : '0' + chVal));
                }
                return sb.ToString();
            }
            return "";
        }

        #region constants
        public static int NWBC_Navigation = 0;

        public static int NWBC_OBN_Navigation = 1;

        public static int NWBC_TABBED_Browsing = 2;

        public static int NWBC_NATIVE_SAPGUI_NAV = 3;

        public static int NWBC_PUSH_CHANNEL_INTEGRATION = 4;
        private static int _MaxSupportBit = 5;
        #endregion
    }

    /// <summary>
    /// Exception to handle all exceptions in Support bits parsing.
    /// </summary>
    public class SupportBitsException : Exception
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SupportBitsException(string description) : base(description) {

            Log.Error("\r\n" + description + "\r\n");
        }
    }
}
