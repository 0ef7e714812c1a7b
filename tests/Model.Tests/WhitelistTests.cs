/*
 * Tests for the URL whitelist checks, which compare a URL against the entries a connection
 * supplies and against the connection's own server. A stub connection exposes a mutable entry
 * list, and a remoting proxy replaces the connection service so that a synthetic connection can be
 * resolved to an active one. The checks keep each connection's built whitelist in process-wide
 * state until ClearWhiteList runs. For that reason the constructor and Dispose clear it and
 * restore the connection service, the unit-test flag and DISPLAY, and the class joins the "global
 * state" collection so xunit serializes it with other tests on that state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.model.security;
using Xunit;

namespace Model.Tests
{
    /// <summary>
    /// Connection whose whitelist is the public Entries list. Url is the connection's own server:
    /// the first theory shows that a URL on that host passes even with another scheme and port.
    /// </summary>
    internal class WhitelistConnection : Connection
    {
        /// <summary>
        /// Whitelist returns this list itself, so adding to it changes what the next whitelist
        /// build reads.
        /// </summary>
        public readonly List<string> Entries;
        /// <summary>
        /// With no entries given, the connection's whitelist is empty.
        /// </summary>
        public WhitelistConnection(string name, string url, params string[] entries) : base(name, new TestRuntime())
        {
            Url = url;
            Entries = new List<string>(entries);
        }
        public override IEnumerable<string> Whitelist => Entries;
    }

    /// <summary>The shell's connection service, reduced to its active connection.</summary>
    internal class ActiveConnectionService : RealProxy
    {
        private readonly Connection _active;
        private ActiveConnectionService(Connection active) : base(typeof(IConnectionService)) { _active = active; }
        /// <summary>
        /// The transparent proxy implements IConnectionService and routes every member call into
        /// Invoke.
        /// </summary>
        public static IConnectionService Of(Connection active) => (IConnectionService)new ActiveConnectionService(active).GetTransparentProxy();
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            // Only the ActiveConnection getter is answered, so any other use of the service fails
            // the test with the member's name.
            if (call.MethodName != "get_ActiveConnection")
                throw new NotSupportedException(call.MethodName);
            // Returns _active with no out arguments; when _active is null, the getter yields null.
            return new ReturnMessage(_active, null, 0, call.LogicalCallContext, call);
        }
    }

    [Collection("global state")]
    public class WhitelistTests : IDisposable
    {
        /// <summary>
        /// Captured when the instance is built, before any test replaces them, so that Dispose can
        /// put them back.
        /// </summary>
        private readonly IConnectionService _savedConnections = RuntimeServices.Connections;
        private readonly string _savedDisplay = Environment.GetEnvironmentVariable("DISPLAY");

        /// <summary>
        /// Each test starts with no cached whitelists, so entries cached by an earlier test cannot
        /// decide its results.
        /// </summary>
        public WhitelistTests() => SecurityUtil.ClearWhiteList();

        public void Dispose()
        {
            SecurityUtil.ClearWhiteList();
            SecurityUtil.UnitTestMode = false;
            RuntimeServices.Connections = _savedConnections;
            Environment.SetEnvironmentVariable("DISPLAY", _savedDisplay);
        }

        [Theory]
        [InlineData("https://q01.example.test/sap/x", IsUrlOkResult.Ok)]
        [InlineData("https://q01.example.test/other", IsUrlOkResult.Risky)]
        [InlineData("http://app.test:8000/any", IsUrlOkResult.Ok)]
        [InlineData("", IsUrlOkResult.Ok)]
        [InlineData("javascript:document.close();setTimeout('window.close()',0)", IsUrlOkResult.Ok)]
        [InlineData("noscheme", IsUrlOkResult.UrlInvalid)]
        public void UrlsAreCheckedAgainstTheConnectionsWhitelistAndItsServer(string url, IsUrlOkResult expected)
        {
            var connection = new WhitelistConnection("wl", "https://app.test:44300/sap/bc/gui", "HTTPS://*.example.test:443/sap/*", " ");

            Assert.Equal(expected, SecurityUtil.IsUrlOkUsingNwbcWhitelist(url, connection));
            Assert.False(SecurityUtil.IsWhiteListEmpty(connection));
        }

        [Fact]
        public void AnEmptyWhitelistAllowsAllUntilClearedAndRebuilt()
        {
            var connection = new WhitelistConnection("empty", null);
            // A null Url and no entries give an empty whitelist.
            Assert.True(SecurityUtil.IsWhiteListEmpty(connection));
            Assert.False(SecurityUtil.IsWhiteListEmpty(new WhitelistConnection("other", null, "https://only.test/*")));
            // Still empty: building another connection's whitelist does not change this one.
            Assert.True(SecurityUtil.IsWhiteListEmpty(connection));
            // An empty whitelist lets any URL through.
            Assert.Equal(IsUrlOkResult.Ok, SecurityUtil.IsUrlOkUsingNwbcWhitelist("https://any.test/x", connection));

            connection.Entries.Add("https://only.test/*");
            // The added entry is not seen, because the whitelist built earlier stays in use.
            Assert.Equal(IsUrlOkResult.Ok, SecurityUtil.IsUrlOkUsingNwbcWhitelist("https://any.test/x", connection));
            SecurityUtil.ClearWhiteList();
            Assert.Equal(IsUrlOkResult.Risky, SecurityUtil.IsUrlOkUsingNwbcWhitelist("https://any.test/x", connection));
            Assert.False(SecurityUtil.IsWhiteListEmpty(connection));
        }

        [Fact]
        public void ASyntheticConnectionIsCheckedThroughTheActiveConnection()
        {
            RuntimeServices.Connections = ActiveConnectionService.Of(null);
            // A synthetic connection with no active connection behind it gives Unknown rather than
            // Ok or Risky.
            Assert.Equal(IsUrlOkResult.Unknown, SecurityUtil.IsUrlOkUsingNwbcWhitelist("https://q01.test/x", SyntheticRuntime.WEB_CONNECTION));

            RuntimeServices.Connections = ActiveConnectionService.Of(new WhitelistConnection("active", null, "https://q01.test/*"));
            // The synthetic web connection is checked against the active connection's entries:
            // q01.test matches and p01.test does not.
            Assert.Equal(IsUrlOkResult.Ok, SecurityUtil.IsUrlOkUsingNwbcWhitelist("https://q01.test/x", SyntheticRuntime.WEB_CONNECTION));
            Assert.Equal(IsUrlOkResult.Risky, SecurityUtil.IsUrlOkUsingNwbcWhitelist("https://p01.test/x", SyntheticRuntime.WEB_CONNECTION));
        }

        [Fact]
        public void AnInvalidEntryWarnsAndTheOtherEntriesStillApply()
        {
            // The first entry puts a wildcard inside a path segment, which the checks treat as
            // invalid.
            var connection = new WhitelistConnection("invalid", null, "https://host.test/a*b", "https://ok.test/*");
            SecurityUtil.UnitTestMode = true;
            // In unit-test mode the warning is reported through the out flag. Only the valid entry
            // is kept.
            Assert.Single(SecurityUtil.GetWhitelist(connection, out bool warned));
            Assert.True(warned);

            // Clearing forces a rebuild outside unit-test mode, where the warning takes the
            // message-box path.
            SecurityUtil.ClearWhiteList();
            SecurityUtil.UnitTestMode = false;
            Environment.SetEnvironmentVariable("DISPLAY", null); // the message box must not wait for a user
            Assert.Equal(IsUrlOkResult.Ok, SecurityUtil.IsUrlOkUsingNwbcWhitelist("https://ok.test/x", connection));
            // Risky: the dropped entry no longer covers a1b, while the remaining entry still
            // applies.
            Assert.Equal(IsUrlOkResult.Risky, SecurityUtil.IsUrlOkUsingNwbcWhitelist("https://host.test/a1b", connection));
        }

        [Fact]
        public void WhitelistFileGivesTheBlocksForTheIdAndForAll()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SAP\\NWBC\\Whitelist") + ".ini";
            // Any existing file is kept so the finally block can restore it.
            string saved = File.Exists(file) ? File.ReadAllText(file) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The content has a comment line, a [*] block, an id written with spaces inside its
            // brackets followed by a blank line, a second id, and a header with no closing
            // bracket.
            File.WriteAllText(file, "; comment\n[*]\nhttps://all.test/*\n[  Q01  ]\n\nhttps://q01.test/*\n[P01]\nhttps://p01.test/*\n[broken\nhttps://broken.test/*\n");
            try
            {
                // The [*] entries come first, then those of Q01. The padded header still matches,
                // the blank line adds nothing, and the P01 and broken-header entries are left out.
                Assert.Equal(new[] { "https://all.test/*", "https://q01.test/*" }, SecurityUtil.GetWhitelistFromFile("Q01"));
                // An id with no block of its own gets only the [*] entries.
                Assert.Equal(new[] { "https://all.test/*" }, SecurityUtil.GetWhitelistFromFile("X01"));
                // An empty id gets nothing, not even the [*] block.
                Assert.Empty(SecurityUtil.GetWhitelistFromFile(""));
            }
            finally
            {
                if (saved == null) File.Delete(file); else File.WriteAllText(file, saved);
            }
        }

        [Theory]
        [InlineData("HTTPS:", "Q01.Example.Test:", "0", "/sap/", "https://q01.example.test:*/sap/")]
        [InlineData("https", "h.test", "x", null, "https://h.test:-1/*")]
        [InlineData("mailto", "example.test", null, "*", "mailto:*@example.test")]
        [InlineData("file", null, null, "C:/Temp/*", "file:///c:/temp/*")]
        [InlineData(null, "h.test", "8080", "/x", "*://h.test:8080/x")]
        [InlineData(null, null, null, null, "*:*")]
        [InlineData("sapgui", null, null, "/H/host", "sapgui:/h/host")]
        public void WhitelistPatternsAreBuiltFromTheEntryParts(string protocol, string host, string port, string url, string expected)
        {
            Assert.Equal(expected, SecurityUtil.FormatWhiteListPattern(WhiteList.Create(protocol, host, port, url)));
        }

        [Fact]
        public void FileUrlsAreCanonicalizedAndClosingScriptsRecognized()
        {
            // The space is percent-encoded, the path is lower-cased and the wildcard is kept.
            Assert.Equal("file:///tmp/a%20b/*.txt", SecurityUtil.CanonicalizeFileUrl("file:///tmp/A B/*.txt"));
            // Input that does not parse as a URL comes back as a marker string starting with
            // "<invalid:" instead of throwing.
            Assert.StartsWith("<invalid:", SecurityUtil.CanonicalizeFileUrl("not a url"));
            // Only the exact close sequence is recognized, and the scheme is matched
            // case-insensitively. A bare window.close(), the sequence embedded in another URL, and
            // null all fail.
            Assert.True(SecurityUtil.IsJavascriptWndClosingUrl("JavaScript:document.close();setTimeout('window.close()',0)"));
            Assert.False(SecurityUtil.IsJavascriptWndClosingUrl("javascript:window.close()"));
            Assert.False(SecurityUtil.IsJavascriptWndClosingUrl("http://x.test/?javascript:document.close();settimeout;window.close()"));
            Assert.False(SecurityUtil.IsJavascriptWndClosingUrl(null));
        }
    }
}
