/*
 * Tests the hex-backed bit sets of the model: SupportBits, the FeatureBits of both the runtime
 * tree and the API tree, and LogonchoiseBits. SupportBits and FeatureBits are built from hex
 * strings and checked through ToString, which writes upper-case hex, with bit 0 the lowest bit of
 * a byte. LogonchoiseBits follows SAP Logon options kept under HKEY_LOCAL_MACHINE, so its test
 * writes real registry values and puts them back in a finally block. That test sits in the "global
 * state" collection, so xUnit never runs it alongside the other tests of that collection.
 */
using System;
using System.Linq;
using com.sap.nw.nwbc.model.runtime;
using Xunit;
using ApiFeatureBits = com.sap.nw.nwbc.model.api.runtime.FeatureBits;
using WinRegistry = Microsoft.Win32.Registry;

namespace Model.Tests
{
    public class BitsTests
    {
        [Fact]
        public void SupportBitsGoBetweenHexAndBitsAndJoinWithAnd()
        {
            // 0x1F is 0001 1111, so bits 0 to 4 are set and bit 5 is not; Set(6) adds 0x40 and
            // gives 0x5F.
            var bits = new SupportBits("1f");
            Assert.True(bits.Get(0) && bits.Get(4));
            Assert.False(bits.Get(5));
            bits.Set(6);
            Assert.Equal("5F", bits.ToString());

            // Join returns a new value, 0x5F AND 0x0F = 0x0F, and leaves both inputs as they were,
            // while And below changes the instance itself (0x5F AND 0x40 = 0x40).
            var joined = SupportBits.Join(bits, new SupportBits("0F"));
            Assert.Equal("0F", joined.ToString());
            Assert.Equal("5F", bits.ToString());
            bits.And(new SupportBits("40"));
            Assert.Equal("40", bits.ToString());
            // The parameterless constructor gives one zero byte.
            Assert.Equal("00", new SupportBits().ToString());
            // Both sides of And must have the same byte count; one byte against two throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => bits.And(new SupportBits("0000")));
        }

        /// <summary>
        /// The message names the cause: a null string, an odd digit count ("ABC" has three), or the
        /// character that is not hex.
        /// </summary>
        [Theory]
        [InlineData(null, "NULL")]
        [InlineData("ABC", "even")]
        [InlineData("0G", "'G'")]
        public void BadSupportBitsThrowWithTheirDescription(string hex, string described)
        {
            var e = Assert.Throws<SupportBitsException>(() => new SupportBits(hex));
            Assert.Contains(described, e.Message);
        }

        /// <summary>
        /// Both trees agree: a valid string is kept, an odd-length one gives two zero bytes, and a
        /// character that is not hex counts as zero in its place ("G1" gives 0x01).
        /// </summary>
        [Theory]
        [InlineData("12", "12")]
        [InlineData("123", "0000")]
        [InlineData("G1", "01")]
        public void FeatureBitsOfBothTreesReadHexAndSkipBadInput(string hex, string expected)
        {
            var bits = new FeatureBits(hex);
            var apiBits = new ApiFeatureBits(hex);
            Assert.Equal(expected, bits.ToString());
            Assert.Equal(expected, apiBits.ToString());
            // The runtime tree's Set takes the flag and a value, the API tree's only the flag; in
            // both, NWBC_FLP_READY is bit 3, which none of the inputs has set.
            bits.Set(FeatureBits.NWBC_FLP_READY, true);
            apiBits.Set(ApiFeatureBits.NWBC_FLP_READY);
            Assert.True(bits.Get(3) && apiBits.Get(3));
        }

        [Fact]
        public void FeatureBitsWithoutAStringHaveNoBits()
        {
            // Like SupportBits, FeatureBits without a string hold one zero byte.
            Assert.Equal("00", new FeatureBits().ToString());
        }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one after another, so this registry test does not
    /// overlap ConnectionTests, which swaps a static service.
    /// </summary>
    [Collection("global state")]
    public class LogonchoiseBitsTests
    {
        private const string OptionsKey = @"SOFTWARE\Wow6432Node\SAP\SAPLogon\Options";

        /// <summary>
        /// Reads a value straight from HKEY_LOCAL_MACHINE, null when the key or the value is
        /// missing, to see what LogonchoiseBits stored.
        /// </summary>
        private static object Read(string key, string name)
        {
            using (var options = WinRegistry.LocalMachine.OpenSubKey(key))
                return options?.GetValue(name);
        }

        [Fact]
        public void LogonChoicesFollowSncAndTheSapLogonOptions()
        {
            // the first key of the path that is missing now is removed afterwards, else the values are put back
            string created = new[] { @"SOFTWARE\Wow6432Node", @"SOFTWARE\Wow6432Node\SAP", OptionsKey }
                .FirstOrDefault(key => WinRegistry.LocalMachine.OpenSubKey(key) == null);
            // Saved before the test writes anything, so finally can restore them; null means the
            // value was absent.
            object show = Read(OptionsKey, "ShowNoSNCNoSSOMenu"), hide = Read(OptionsKey, "HideSNCNoSSOMenu");
            try
            {
                // The static properties write the registry, as the next check shows with
                // ShowNoSNCNoSSOMenu stored as the string "1"; writing under HKEY_LOCAL_MACHINE
                // needs administrator rights on Windows.
                LogonchoiseBits.ShowNoSncnoSsoMenu = true;
                LogonchoiseBits.HideSncnoSsoMenu = false;
                Assert.Equal("1", Read(OptionsKey, "ShowNoSNCNoSSOMenu"));
                // With SNC on, Show set and Hide clear, the three low bits are all set: 0x07.
                var bits = new LogonchoiseBits(true);
                Assert.Equal("07", bits.ToString());
                Assert.True(bits.IsSncActivated);

                // Turning SNC off clears every bit, not only the SNC one.
                bits.IsSncActivated = false;
                Assert.Equal("00", bits.ToString());

                // With Hide set, only bit 2 (0x04) is left when SNC is on again; once Show is
                // cleared too, a new instance has no bits.
                LogonchoiseBits.HideSncnoSsoMenu = true;
                bits.IsSncActivated = true;
                Assert.Equal("04", bits.ToString());
                LogonchoiseBits.ShowNoSncnoSsoMenu = false;
                Assert.Equal("00", new LogonchoiseBits(true).ToString());
            }
            finally
            {
                // Reset before the registry is restored, so the restore below has the last word on
                // the stored values.
                LogonchoiseBits.ShowNoSncnoSsoMenu = false;
                // DeleteSubKeyTree with false does not throw when the key is already gone.
                if (created != null)
                    WinRegistry.LocalMachine.DeleteSubKeyTree(created, false);
                else
                    using (var options = WinRegistry.LocalMachine.OpenSubKey(OptionsKey, true))
                    {
                        if (show == null) options.DeleteValue("ShowNoSNCNoSSOMenu", false); else options.SetValue("ShowNoSNCNoSSOMenu", show);
                        if (hide == null) options.DeleteValue("HideSNCNoSSOMenu", false); else options.SetValue("HideSNCNoSSOMenu", hide);
                    }
            }
        }
    }
}
