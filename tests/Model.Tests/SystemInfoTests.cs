/*
 * Tests that parsing a system info XML document fills configuration, user info, whitelist and
 * caching sections, and that GetValue returns typed, derived values from them. Values missing from
 * the document get defaults, such as port 443 for https or language EN. Host adaptation is checked
 * for both the runtime Configuration and the API one, which is built from a dictionary and a
 * connection.
 */
using System.Collections.Generic;
using com.sap.nw.nwbc.model.runtime;
using Xunit;
using ApiInfo = com.sap.nw.nwbc.model.api.runtime.systeminfo;

namespace Model.Tests
{
    public class SystemInfoTests
    {
        /// <summary>
        /// The shared sample document; its full host carries an explicit port, and RTL uses "X" as
        /// a true flag.
        /// </summary>
        internal const string Document = @"<?xml version=""1.0""?>
<SYSTEM_INFO>
  <CONFIGURATION>
    <SYSTEM_ID>Q01</SYSTEM_ID>
    <FULL_QUALIFIED_HOST>https://q01.example.test:44300</FULL_QUALIFIED_HOST>
    <USE_THEMES>X</USE_THEMES>
    <SYSTEM_MAX_ALT_MODES>6</SYSTEM_MAX_ALT_MODES>
  </CONFIGURATION>
  <USER_INFO>
    <USER>JDOE</USER>
    <CLIENT>100</CLIENT>
    <LANGUAGE>EN</LANGUAGE>
    <RTL>X</RTL>
  </USER_INFO>
  <WHITE_LIST>
    <item><PROTOCOL>https</PROTOCOL><HOST>*.example.test</HOST><PORT>443</PORT><URL>/sap/*</URL></item>
  </WHITE_LIST>
</SYSTEM_INFO>";

        [Fact]
        public void ParseFillsTheValuesThatGetValueReturns()
        {
            var info = SystemInfo.Parse(Document);

            Assert.Equal("Q01", info.GetValue(SystemInfoParamT.SIP_SYSTEM_ID));
            Assert.Equal("q01.example.test", info.GetValue(SystemInfoParamT.SIP_FUll_HOST_ONLY));
            Assert.Equal("44300", info.GetValue(SystemInfoParamT.SIP_SERVER_PORT));
            Assert.Equal("JDOE", info.GetValue(SystemInfoParamT.SIP_USER));
            Assert.Equal("100", info.GetValue(SystemInfoParamT.SIP_CLIENT));
            // GetValue returns typed objects: a bool for the "X" flag and an int for the maximum
            // modes, not strings.
            Assert.Equal(true, info.GetValue(SystemInfoParamT.SIP_IS_RTL));
            Assert.Equal(6, info.GetValue(SystemInfoParamT.MAX_ALT_MODES));
            Assert.Single(info.WhiteListEntries);
        }

        [Fact]
        public void ParseFillsCachingInfoDictionariesAndHostRelativeUrls()
        {
            var info = SystemInfo.Parse(@"<SYSTEM_INFO><CONFIGURATION>
  <FULL_QUALIFIED_HOST>https://q01.test</FULL_QUALIFIED_HOST><THEME_ATTRIBUTES>a=1;b=2;c</THEME_ATTRIBUTES>
  <SYSTEM_TROUBLE_SHOOTING_URL>/sap/help</SYSTEM_TROUBLE_SHOOTING_URL><BRANDING_IMAGE>/logo.png</BRANDING_IMAGE>
</CONFIGURATION><GENERAL_BUFFER_INFO><GUI_TAGS_COUNT>many</GUI_TAGS_COUNT><GUI_TAGS_MAX_REQUEST_SIZE>500</GUI_TAGS_MAX_REQUEST_SIZE></GENERAL_BUFFER_INFO></SYSTEM_INFO>");

            // "a=1;b=2;c" splits on semicolons, and the item "c" without "=" is dropped.
            Assert.Equal(new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" }, info.GetValue(SystemInfoParamT.SIP_THEME_ATTRIBUTES));
            // Values starting with "/" are prefixed with the full host, giving an absolute URL.
            Assert.Equal("https://q01.test/sap/help", info.GetValue(SystemInfoParamT.SIP_SYSTEM_TROUBLE_SHOOTING_URL));
            Assert.Equal("https://q01.test/logo.png", info.GetValue(SystemInfoParamT.SIP_BRANDING_IMAGE));
            // The full host has no port, so the https default "443" is returned; the missing
            // language defaults to "EN".
            Assert.Equal("443", info.GetValue(SystemInfoParamT.SIP_SERVER_PORT));
            Assert.Equal("EN", info.GetValue(SystemInfoParamT.SIP_LANGUAGE));
            // A document without a WHITE_LIST element leaves the entries null, not empty.
            Assert.Null(info.WhiteListEntries);
            // The non-numeric tag count "many" becomes -1, while 500 parses normally.
            Assert.Equal(-1, info.ServerCachingInfo.TagsCount);
            Assert.Equal(500, info.ServerCachingInfo.TagsMaxRequestSize);
        }

        [Fact]
        public void AdaptFullHostKeepsSchemeAndAuthorityAndABadHostGivesNull()
        {
            var configuration = SystemInfo.Parse(Document).Configuration;
            // Only the scheme and authority become FullHost, while FullBaseUrl keeps the whole
            // URL, including path and query.
            configuration.AdaptFullHost("http://wd.test:8080/sap/bc/ui2?x=1");
            Assert.Equal("http://wd.test:8080", configuration.FullHost);
            Assert.Equal("http://wd.test:8080/sap/bc/ui2?x=1", configuration.FullBaseUrl);

            // An unparseable URL leaves the earlier FullHost unchanged.
            configuration.AdaptFullHost("no url");
            Assert.Equal("http://wd.test:8080", configuration.FullHost);

            var info = new SystemInfo();
            info.Configuration.FullHost = "no url";
            // The bare host of an unparseable full host comes back as null.
            Assert.Null(info.GetValue(SystemInfoParamT.SIP_FUll_HOST_ONLY));
        }

        [Fact]
        public void ApiConfigurationTakesTheHostFromAWebDispatcherConnection()
        {
            var settings = new Dictionary<string, string> { ["FULL_QUALIFIED_HOST"] = "https://backend.test:44300", ["FULL_QUALIFIED_BASE_URL"] = "https://backend.test:44300/nwbc" };
            // This connection runs through a web dispatcher with its own URL, which differs from
            // the backend host in the settings.
            var dispatched = new ApiPrimary("wd", null) { UsesWebDispatcher = true, Url = "https://wd.test:8443/sap/bc/ui2/flp" };

            // With the dispatcher connection, FullHost is the connection URL's scheme and
            // authority, and FullBaseUrl is the whole connection URL. Without a connection, the
            // FULL_QUALIFIED_HOST setting is used.
            var config = ApiInfo.Configuration.Initialize(settings, dispatched);
            Assert.Equal("https://wd.test:8443", config.FullHost);
            Assert.Equal(dispatched.Url, config.FullBaseUrl);
            Assert.Equal("https://backend.test:44300", ApiInfo.Configuration.Initialize(settings).FullHost);

            // The menu timestamp is kept as the raw string, and the non-numeric tag count again
            // becomes -1.
            var caching = ApiInfo.ServerCachingInfo.Initialize(new Dictionary<string, string> { ["SAP_MENU_TIMESTAMP"] = "20240101", ["GUI_TAGS_COUNT"] = "x" });
            Assert.Equal("20240101", caching.SapMenuTimeStamp);
            Assert.Equal(-1, caching.TagsCount);
        }

        [Fact]
        public void AnEmptyWhiteListKeepsTheSectionsAfterIt()
        {
            // The empty WHITE_LIST element comes first, so parsing must go on to the sections
            // after it.
            var info = SystemInfo.Parse("<SYSTEM_INFO><WHITE_LIST/><CONFIGURATION><SYSTEM_ID>Q01</SYSTEM_ID></CONFIGURATION><USER_INFO><USER>JDOE</USER></USER_INFO></SYSTEM_INFO>");

            // A present but empty whitelist gives an empty list, unlike the null when the element
            // is absent.
            Assert.Empty(info.WhiteListEntries);
            Assert.Equal("Q01", info.GetValue(SystemInfoParamT.SIP_SYSTEM_ID));
            Assert.Equal("JDOE", info.GetValue(SystemInfoParamT.SIP_USER));
        }

        [Fact]
        public void MalformedDocumentGivesNull()
        {
            // The CONFIGURATION element is never closed, so Parse returns null instead of
            // throwing.
            Assert.Null(SystemInfo.Parse("<SYSTEM_INFO><CONFIGURATION></SYSTEM_INFO>"));
        }
    }
}
