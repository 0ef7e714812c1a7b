using System;
using System.Collections;
using System.Text;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Class represents SupportBits from Backend. It contains methods to switch on/off bits. 
    /// The bits used to control some features in the UI is defined.
    /// </summary>
    public class FeatureBits
    {
        private BitArray _featuretBits;
        /// <summary>
        /// Default number of bits for the empty constructor; parsed strings size the array from
        /// their length instead.
        /// </summary>
        private static int _MaxSupportBit = 5;
        public static int NWBC_NATIVE_SAPGUI_NAV = 0;
        public static int NWBC_FLP_LOGOUT = 1;
        public static int NWBC_NAVMODES = 2;
        public static int NWBC_FLP_READY = 3;
        public static int NWBC_FLP_READY_CALLBACK = 4;

        public FeatureBits()
        {
            _featuretBits = new BitArray(_MaxSupportBit);
        }

        public FeatureBits(string value)
        {
            // A null string gives the default bits, all off.
            SetupFromString(value);
        }

        public void Set(int bit, bool value)
        {
            _featuretBits.Set(bit, value);
        }

        public void Set(int bit)
        {
            _featuretBits.Set(bit, true);
        }

        public bool Get(int bitIndex)
        {
            return _featuretBits.Get(bitIndex);
        }

        /// <summary>
        /// Method try to parse string SupportBits for bits
        /// 
        /// Assumptions:
        ///  - value is the hex string 
        ///  - every two symbols form one byte, the first symbol holds the high four bits
        ///    and the second symbol the low four bits
        /// </summary>
        private void SetupFromString(string value)
        {
            if (value == null)
            {
                Log.Error("HttpRuntime: The SupportBits string is NULL");
                _featuretBits = new BitArray(_MaxSupportBit);
                return;
            }
            int len = value.Length;
            // Each hex character gives four bits, so "0F" makes eight bits; an odd length keeps
            // all bits false.
            _featuretBits = new BitArray(len * 4);

            if (len > 0)
            {
                value = value.ToUpperInvariant();

                if (len % 2 == 0)
                {
                    for (int i = 0; i < len; i += 2)
                    {
                        // Within each byte the low character fills bits 0 to 3 and the high one
                        // bits 4 to 7, so "01" sets bit 0 and "10" sets bit 4.
                        AddCharToBits(value[i + 1], i * 4);
                        AddCharToBits(value[i], (i + 1) * 4);
                    }
                }
                else
                {
                    Log.Error("HttpRuntime: The SupportBits string is incorrect. The SupportBits length must be even number.");
                }
            }
        }

        ///<summary>Push a char to bits array</summary>
        private void AddCharToBits(char v, int index)
        {
            int val = 0;
            // Invalid characters are logged and add no bits, so parsing goes on with value 0.
            if ((v >= 'A') && (v <= 'F'))
                val = v - 'A' + 10;
            else if ((v >= '0') && (v <= '9'))
                val = v - '0';
            else
                Log.Error("Symbol '" + v + "' is not correct");
            if ((val & 1) != 0)
                _featuretBits.Set(index, true);
            if ((val & 2) != 0)
                _featuretBits.Set(index + 1, true);
            if ((val & 4) != 0)
                _featuretBits.Set(index + 2, true);
            if ((val & 8) != 0)
                _featuretBits.Set(index + 3, true);
        }

        /// <summary>
        /// return bits string that can be used with CS wrapper. This swaps bits.
        /// </summary>
        public override string ToString()
        {
            int len = _featuretBits.Length;
            if (len > 0)
            {
                // Bits are written eight per byte as two hex characters, high half first, the
                // reverse of parsing; eight bits parsed from "1F" give "1F" again.
                int octets = (len + 7) / 8;
                var s = new StringBuilder(octets * 2);
                for (int i = 0; i < octets; i++)
                {
                    int v = 0;
                    for (int j = 7; j >= 4; j--)
                    {
                        int index = i * 8 + j;
                        if (index < len)
                        {
                            if (_featuretBits.Get(index))
                                v += 1 << (j - 4);
                        }
                    }
                    // Characters are upper case, since values 10 to 15 map to "A" to "F".
                    s.Append((char) ((v >= 10) ? ('A' + v - 10) : ('0' + v)));
                    v = 0;
                    for (int j = 3; j >= 0; j--)
                    {
                        int index = i * 8 + j;
                        if (index < len)
                        {
                            if (_featuretBits.Get(index))
                                v += 1 << j;
                        }
                    }
                    s.Append((char) ((v >= 10) ? ('A' + v - 10) : ('0' + v)));
                }
                return s.ToString();
            }
            return "";
        }
    }
}
