using System;
using System.Text;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{

    /**
     * Stores information about the SupportBits logon event from ABAP
     */
    public class FeatureBits
    {
        /**
         * The constant numbers of the bits: (The definitions is supposed to be in active position)
         */
        /// <summary>
        /// Bit 0 - Native SAPGUI usage support ? can use "openurl" to launch a SAPGUI client
        /// </summary>
        public static int NWBC_NATIVE_SAPGUI_NAV = 0;
        /// <summary>
        /// Bit 1 - Support the logout event. SAP backend invokes the client by the logout request and have to reset his internal
        /// storage
        /// Remark: It is more part of NWBC Common as of NWBC Desktop
        /// </summary>
        public static int NWBC_FLP_LOGOUT = 1;
        /// <summary>
        /// Bit 2 - Host client supports navigation mode #FLP and #CLS?. If URL has a mode #CLS, a new instance have to be created.
        /// </summary>
        public static int NWBC_NAVMODES = 2;
        /// <summary>
        /// Bit 3 - Host client supports setWindowsReady call so the AI can reload pending instances of running iviews at
        /// "simply expand" (before and after resizing window) the FLP. Note: It is critical feature and should not be disabled
        /// for regular NWBC Clients, since its behavior defines the starting time of an FLP application.
        /// </summary>
        public static int NWBC_FLP_READY = 3;
        /// <summary>
        /// Bit 4 - Host client supports setWindowsReady callback to NWBC
        /// </summary>
        public static int NWBC_FLP_READY_CALLBACK = 4;

        /**
         * The maximum number of bit supporting by NWBC
         */
        private static int _MaxSupportBit = 5;

        /**
         * The bit object, which contain support information
         */
        private System.Collections.BitArray _featuretBits;

        /// <summary>
        /// Default size is _MaxSupportBit (5 bits), all off. ToString pads that to one byte, for
        /// example "00".
        /// </summary>
        public FeatureBits()
        {
            _featuretBits = new System.Collections.BitArray(_MaxSupportBit);
        }

        /// <summary>
        /// A null string gives the default bits of the parameterless constructor, all off.
        /// </summary>
        public FeatureBits(string value)
        {
            SetupFromString(value);
        }

        /**
         * Set the value of the bit.
         *
         * @param bit the number of the bit
         * @param value value of the bit
         */
        public void Set(int bit, bool value)
        {
            _featuretBits.Set(bit, value);
        }

        /// <summary>
        /// Set the value of the bit to 'ON'/'TRUE'/'Active'. 
        /// </summary>
        /// <param name="bit">the number of the bit</param>
        public void Set(int bit)
        {
            _featuretBits.Set(bit, true);
        }

        /**
         * Get the value of the bit.
         *
         * @param bitIndex bit number
         * @return value of bit
         */
        public bool Get(int bitIndex)
        {
            return _featuretBits.Get(bitIndex);
        }

        /**
         * Initializes the supportbits to the given hexadecimal String. All other values (supportbits) are reset.
         *
         * @param value hexadecimal String, which contain most significant bit (most left)
         */
        void SetupFromString(string value)
        {
            if (value == null)
            {
                Log.Error("HttpRuntime: The SupportBits string is NULL");
                _featuretBits = new System.Collections.BitArray(_MaxSupportBit);
                return;
            }
            int length = value.Length;
            // Sized at 4 bits per hex character, so the number of bits follows the input length
            // rather than _MaxSupportBit. Indexes beyond that length throw on Get or Set. On
            // odd-length input the array keeps this size but every bit stays off.
            _featuretBits = new System.Collections.BitArray(length * 4);

            if (length > 0)
            {
                value = value.ToUpperInvariant(); // workaround for lower/upper case letters
                // There are parts of the backend who create lower_case
                // and other parts who still have upper_case supportby bits.
                if (length % 2 == 0) // must be divided by 2
                {
                    // Pairs are read low character first, so each byte's low nibble fills the
                    // lower bit indexes. For example, "12" sets bit 1 (from '2', nibble 0) and bit
                    // 4 (from '1', nibble 1).
                    for (int i = 0; i < length; i += 2)
                    {
                        AddCharToBits(value[(i + 1)], i * 4);
                        AddCharToBits(value[(i + 0)], (i + 1) * 4);
                    }
                }
                else
                {
                    Log.Error("HttpRuntime: The SupportBits string is incorrect. The SupportBits length must be even number.");
                }
            }
        }

        /// <summary>
        /// Sets the four bits of one hex digit starting at index, least significant bit first. Only
        /// bits are turned on, never off. An invalid character is logged and counts as 0.
        /// </summary>
        void AddCharToBits(char v, int index)
        {
            int nBitArr = 0;

            if (v >= 'A' && v <= 'F')
            {
                nBitArr = (v - 'A') + 10;
            }
            else if (v >= '0' && v <= '9')
            {
                nBitArr = (v - '0') + 0;
            }
            else
            {
                Log.Error("Symbol '" + v + "' is not correct");
            }

            if ((nBitArr & 0x1) != 0)
            {
                _featuretBits.Set(index, true);
            }
            if ((nBitArr & 0x2) != 0)
            {
                _featuretBits.Set(index + 1, true);
            }
            if ((nBitArr & 0x4) != 0)
            {
                _featuretBits.Set(index + 2, true);
            }
            if ((nBitArr & 0x8) != 0)
            {
                _featuretBits.Set(index + 3, true);
            }
        }

        /**
         * Return hexa-decimal String which should be the same as the String in the ABAP.
         * Its external representation has to be the same as SapLogonPara.supportBits, which is String of hex numbers
         * ("0-9", "A-F") two chars form one byte. All bytes (two hex symbols) are separated with some separator to pass to the server.
         *
         * @return hexa-decimal String
         */
        public override string ToString()
        {
            int length = _featuretBits.Length;

            if (length > 0)
            {
                // Rounds up to whole bytes; bits beyond Length read as 0. For example, 5 bits give
                // 1 byte and 2 characters.
                int byteNum = (length + 7) / 8;
                var sb = new StringBuilder(byteNum * 2);

                for (int byteIndex = 0; byteIndex < byteNum; byteIndex++)
                {
                    int nBitArr = 0;
                    // The high nibble is written first, mirroring how SetupFromString reads each
                    // pair. A string built from uppercase hex of even length therefore survives
                    // the round trip unchanged.
                    for (int i = 7; i >= 4; i--)
                    {
                        int bitNumber = byteIndex * 8 + i;
                        if (bitNumber < length && _featuretBits.Get(bitNumber))
                        {
                            nBitArr += 1 << (i - 4);
                        }
                    }
                    sb.Append(nBitArr >= 10 ? (char)('A' + nBitArr - 10) : (char)('0' + nBitArr));

                    nBitArr = 0;
                    for (int i = 3; i >= 0; i--)
                    {
                        int bitNumber = byteIndex * 8 + i;
                        if (bitNumber < length && _featuretBits.Get(bitNumber))
                        {
                            nBitArr += 1 << i;
                        }
                    }
                    sb.Append(nBitArr >= 10 ? (char)('A' + nBitArr - 10) : (char)('0' + nBitArr));
                }
                return sb.ToString();
            }
            return "";
        }
    }
}
