/*
 * Tests the URL helpers of the runtime and API layers: building query strings without duplicate
 * pairs, reading FLP versions, adding or replacing URL parameters, reading clients, comparing
 * servers and moving intents between URLs. FindConnectionTests matches a URL to a configured
 * connection by host, port, path and client. It seeds the static cache of resolved server names,
 * so it runs in the "global state" collection and removes its entries afterwards.
 */
using System;
using com.sap.nw.nwbc.model.query;
using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.util;
using Xunit;
using A = com.sap.nw.nwbc.model.api.runtime;

namespace Model.Tests
{
    public class UrlTests
    {
        [Fact]
        public void QueryStringJoinsPairsAndSkipsDuplicates()
        {
            // Leading "?" or "&" is stripped. The repeated "a=1" is skipped, and another query
            // string can be appended as a whole.
            var query = new UrlQueryString("?a=1");
            query.Append("&b=2");
            query.Append("a=1");
            query.Append(new UrlQueryString("c=3"));
            Assert.Equal("a=1&b=2&c=3", query.ToString());

            // The body takes a snapshot, so "d=4" added to the query afterwards does not show up
            // in it.
            var body = new Postbody(query);
            query.Append("d=4");
            Assert.Equal("a=1&b=2&c=3", body.AsStringQuery);
            body.Empty();
            Assert.False(body.IsSet());
            // IsSet is an extension method, so it can be called on a null query and returns false.
            Assert.False(((UrlQueryString)null).IsSet());

            var apiQuery = new A.UrlQueryString("&x=1");
            // "&x=1" and "?x=1" are the same pair once the separator is stripped, so only "y=2" is
            // added.
            apiQuery.Append("?x=1");
            apiQuery.Append("y=2");
            Assert.Equal("x=1&y=2", new A.Postbody(apiQuery).AsStringQuery);
            Assert.True(A.BasicExtensionMethods.IsSet(apiQuery));
            Assert.False(A.BasicExtensionMethods.IsSet(new A.UrlQueryString("")));
        }

        [Fact]
        public void QueryDuplicateCheckComparesWholeParameters()
        {
            var query = new UrlQueryString("id=10&userid=5");
            // Duplicates are whole "name=value" parameters. "id=1" is not taken as part of
            // "id=10", nor "id=5" as part of "userid=5", so both are appended.
            query.Append("id=1");
            query.Append("id=5");
            Assert.Equal("id=10&userid=5&id=1&id=5", query.ToString());

            var apiQuery = new A.UrlQueryString("id=10&userid=5");
            apiQuery.Append("id=1");
            apiQuery.Append("id=5");
            Assert.Equal("id=10&userid=5&id=1&id=5", apiQuery.AsStringQuery);
        }

        [Theory]
        [InlineData("1.105.2.20210811143901-201907311041", "1.105.2", 105)]
        [InlineData("no version", "", 0)]
        [InlineData("99999999999.1.2", "99999999999.1.2", 0)]
        public void FlpVersionParsesMajorMinorBuild(string text, string expected, int minor)
        {
            // Only the first three numeric parts are kept, so "1.105.2.2021...-2019..." gives
            // "1.105.2" with minor 105. Text without a version gives "" and 0. A major beyond int
            // range keeps the text, but Minor reads 0.
            Assert.Equal(expected, new FlpVersion(text).ToString());
            Assert.Equal(minor, new FlpVersion(text).Minor);
            Assert.Equal(expected, new A.FlpVersion(text).ToString());
        }

        [Fact]
        public void FlpVersionIsReadFromSapShellParameter()
        {
            // The version comes from the sap-shell query parameter and stops at the "-"; the
            // fragment is ignored.
            Assert.Equal("1.71.3", FlpVersion.FromUrl("https://h.test/ui?sap-shell=1.71.3-abc#Shell-home").ToString());
            Assert.Null(FlpVersion.FromUrl("https://h.test/ui?x=1"));
            // The API lookup matches the parameter name in any case, and returns null for text
            // that is not a URL.
            Assert.Equal(1, A.RuntimeUtil.GetFlpVersionFromUrl("https://h.test/ui?SAP-SHELL=1.2.3").Major);
            Assert.Null(A.RuntimeUtil.GetFlpVersionFromUrl("not a url"));
            Assert.Equal("v", BaseUrlUtil.GetUrlParameterValue("https://h.test/ui?p=v", "p"));
        }

        [Theory]
        [InlineData("a", "a?p=1")]
        [InlineData("a?", "a?p=1")]
        [InlineData("a?x=1", "a?x=1&p=1")]
        [InlineData("a#f", "a?p=1#f")]
        [InlineData("a?#f", "a?p=1#f")]
        public void AddUrlParameterPicksSeparatorAndKeepsFragmentLast(string url, string expected)
        {
            // Traced: "a#f" has no "?", so "?p=1" goes in before the fragment. "a?" already ends
            // in "?", so no separator is added. "a?x=1" gets "&p=1".
            A.RuntimeUtil.AddUrlParameter(ref url, "p=1");
            Assert.Equal(expected, url);
        }

        [Theory]
        [InlineData("https://h.test/a", "https://h.test/a?p=2")]
        [InlineData("https://h.test/a#f", "https://h.test/a?p=2#f")]
        [InlineData("https://h.test/a?P=1&q=3", "https://h.test/a?P=2&q=3")]
        [InlineData("https://h.test/a?q=3", "https://h.test/a?q=3&p=2")]
        [InlineData("https://h.test/a?q=3#f", "https://h.test/a?q=3&p=2#f")]
        [InlineData("a?q=3", "a?q=3")]
        public void AddOrReplaceUrlParameterReplacesOrAppends(string url, string expected)
        {
            // An existing parameter is replaced whatever its case, and the original name "P" is
            // kept. Otherwise it is appended before any fragment. The relative "a?q=3" is left
            // unchanged.
            A.RuntimeUtil.AddOrReplaceUrlParameter(ref url, "p", "2");
            Assert.Equal(expected, url);
        }

        [Theory]
        [InlineData("https://h.test/a?x=1&SAP-Client=200", "200")]
        [InlineData("https://h.test/a", "")]
        [InlineData("https://h.test/a?sap-client=1", "")]
        public void ParseClientTakesThreeCharacters(string url, string expected)
        {
            // The sap-client value is matched in any case and must be three characters; "1" gives
            // "", as does a missing parameter.
            Assert.Equal(expected, A.RuntimeUtil.ParseClient(new Uri(url)));
        }

        [Theory]
        [InlineData("https://h.test/a", "https://h.test:443/b?x", false)]
        [InlineData("https://h.test/a", "https://i.test/a", true)]
        [InlineData("ftp://h.test/a", "https://i.test/a", false)]
        [InlineData(null, "https://i.test/a", false)]
        public void AreBothUrlsDifferentComparesSchemeHostAndPort(string first, string second, bool expected)
        {
            // The same host with an explicit port 443 counts as the same server, whatever the path
            // and query. A different host gives true. An ftp first URL or a null gives false.
            Assert.Equal(expected, A.RuntimeUtil.AreBothUrlsDifferent(first, second));
        }

        [Fact]
        public void AddIntentMovesFragmentAndLanguageParameters()
        {
            string url = "https://h.test/x", longUrl = "https://h.test/flp?sap-client=100&sap-language=EN#Shell-home";
            // The fragment and the sap-client and sap-language parameters of the long URL are
            // added to the short one, and the long URL loses its fragment.
            A.RuntimeUtil.AddIntentIfNeeded(ref url, ref longUrl);
            Assert.Equal("https://h.test/x?sap-client=100&sap-language=EN#Shell-home", url);
            Assert.Equal("https://h.test/flp?sap-client=100&sap-language=EN", longUrl);

            url = "https://h.test/x";
            longUrl = "sap-ui-language=DE#Shell-home";
            // A long URL without scheme or host still hands over its sap-ui-language parameter and
            // fragment.
            BaseUrlUtil.AddIntentIfNeeded(ref url, ref longUrl);
            Assert.Equal("https://h.test/x?sap-ui-language=DE#Shell-home", url);

            url = "https://h.test/x";
            longUrl = "https://h.test/flp";
            // A long URL without a fragment leaves the short URL unchanged.
            A.RuntimeUtil.AddIntentIfNeeded(ref url, ref longUrl);
            Assert.Equal("https://h.test/x", url);
        }

        [Fact]
        public void ConnectionUrlAndTypeParameters()
        {
            var named = new A.Connection("c", new TestApiRuntime()) { Url = "https://h.test/a", Type = A.ConnectionType.FIORI };
            // A named connection yields its URL, while a connection with an empty name yields
            // null.
            Assert.Equal("https://h.test/a", A.RuntimeUtil.GetConnectionUrl(named));
            Assert.Null(A.RuntimeUtil.GetConnectionUrl(new A.Connection("", new TestApiRuntime()) { Url = "u" }));
            Assert.Equal("&sap-nwbc-connection-type=1&sap-nwbc-login-url=https%3A%2F%2Fh.test%2Fa", A.RuntimeUtil.GetConnectionTypeAndUrl(named));
            // A null connection gives null rather than an empty parameter string.
            Assert.Null(A.RuntimeUtil.GetConnectionTypeAndUrl(null));
        }
    }

    [Collection("global state")]
    public class FindConnectionTests
    {
        [Theory]
        [InlineData("https://h.test/sap/bc/ui2/flp?x=1", false, "fiori")]
        [InlineData("https://h.test/sap/bc/gui/sap/its/webgui/~canvas/x?sap-client=200", false, "abap")]
        [InlineData("https://h.test/sap/bc/gui/sap/its/webgui/~canvas/x?sap-client=300", false, null)]
        [InlineData("https://h.test/other?sap-client=200", true, "abap")]
        [InlineData("https://h.test/other?sap-client=200", false, null)]
        [InlineData("https://i.test/sap/bc/ui2/flp", false, null)]
        [InlineData("res://h.test/sap/bc/ui2/flp", false, null)]
        public void FindConnectionByUrlMatchesHostPathAndClient(string url, bool ignorePath, string expected)
        {
            // Traced: the flp URL matches "fiori" by host and path, even without a client in the
            // URL. The webgui URL matches "abap" only with client 200, and 300 matches nothing.
            // The unrelated path matches "abap" only when the path is ignored. Host i.test and the
            // res scheme match none.
            var rt = new TestApiRuntime();
            var connections = new[]
            {
                // another port, a longer host name: not the host of any URL below
                new A.Connection("port", rt) { Url = "https://h.test:8443/sap/bc/ui2/flp", Type = A.ConnectionType.FIORI },
                new A.Connection("longer", rt) { Url = "https://h.testing/sap/bc/ui2/flp", Type = A.ConnectionType.FIORI },
                new A.Connection("fiori", rt) { Url = "https://h.test/sap/bc/ui2/flp?sap-client=100", Client = "100", Type = A.ConnectionType.FIORI },
                new A.Connection("abap", rt) { Url = "https://h.test/sap/bc/gui/sap/its/webgui", Client = "200", Type = A.ConnectionType.ABAP },
            };
            // Resolved host names are cached; seeding the cache keeps the lookup off the network.
            A.RuntimeUtil.ResolvedServers["h.test"] = "https://h.test:443";
            // Both host names used in the inline data are seeded, so every case resolves from the
            // cache.
            A.RuntimeUtil.ResolvedServers["i.test"] = "https://i.test:443";
            try
            {
                // The matched connection's name is compared; null means no connection matched.
                Assert.Equal(expected, A.RuntimeUtil.FindConnectionByUrl(url, connections, ignorePath)?.Name);
            }
            finally
            {
                // Removing the seeded entries in finally keeps later tests resolving these host
                // names for themselves.
                A.RuntimeUtil.ResolvedServers.Remove("h.test");
                A.RuntimeUtil.ResolvedServers.Remove("i.test");
            }
        }
    }
}
