/*
 * Tests the search layer of both node trees. It covers ranking and capping of matches in
 * SortedMatches, camel-case query splitting, root paths, building providers from a URL template or
 * an OpenSearch description, type-ahead suggestions in JSON and XML, request spacing, and turning
 * search items into nodes. SearchServer is a local HttpListener that serves fixed bodies by path
 * and logs every path and query it receives, so provider tests fetch descriptions and suggestions
 * from it and then assert on the exact URLs sent. SearchProviderTests is placed in the "global
 * state" xUnit collection so it does not run in parallel with other members of that collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using R = com.sap.nw.nwbc.model.runtime;
using RNode = com.sap.nw.nwbc.model.node.MutableNode;
using A = com.sap.nw.nwbc.model.api.runtime.search;
using ANode = com.sap.nw.nwbc.model.api.runtime.MutableNode;
using AApi = com.sap.nw.nwbc.model.api.runtime;

namespace Model.Tests
{
    /// <summary>Connections of both trees for the nodes that matches and search items create.</summary>
    static class Conn
    {
        /// <summary>
        /// Unlike the runtime in the node tests, this one returns the same list instance on every
        /// read, so connections added to it stay.
        /// </summary>
        sealed class ApiRuntime : AApi.Runtime
        {
            public override string Name => "test";
            public override List<AApi.Connection> Connections { get; } = new List<AApi.Connection>();
            public override List<AApi.Connection> LoadConnections() => Connections;
        }

        public static readonly R.Connection R = new R.Connection("search", null);
        public static readonly AApi.Connection A = new AApi.Connection("search", new ApiRuntime());
    }

    public class SearchRankingTests
    {
        /// <summary>
        /// Creates a template provider with a {0} placeholder and sets IsEnabled. SortedMatches
        /// enumerates only matches whose provider is enabled, so the default is true.
        /// </summary>
        static async Task<R.SearchProvider> RProvider(bool enabled = true)
        {
            var p = await R.SearchProvider.Create(Conn.R, "http://h/?q={0}", true, R.CanvasAppType.BrowserURL);
            p.IsEnabled = enabled;
            return p;
        }

        static R.Match RMatch(R.SearchProvider provider, string name, int priority, R.Match.SubPriority sub, RNode parent = null)
        {
            // Builds a node named name under parent and wraps it in a Match keyed by the
            // lower-cased name, with 0 as the last argument. Subprioritized and SearchProvider are
            // set afterwards; the ranking and enumeration asserts depend on them.
            var m = new R.Match(new RNode(Conn.R, parent, name, null, null, R.CanvasAppType.Empty), name.ToLowerInvariant(), priority, 0);
            m.Subprioritized = sub;
            m.SearchProvider = provider;
            return m;
        }

        [Fact]
        public async Task MatchesAreOrderedByPriorityThenSubpriorityThenName()
        {
            var provider = await RProvider();
            var root = new RNode(Conn.R, "Root", "r", null, R.CanvasAppType.Empty);
            // Capacity 10 is above the four matches added, so nothing is dropped in this test.
            var matches = new R.SortedMatches(10);
            matches.Add(RMatch(provider, "Create Sales Order", 1, R.Match.SubPriority.WithinSegment, root));
            matches.Add(RMatch(provider, "Sales Report", 1, R.Match.SubPriority.FirstSegmentStart, root));
            matches.Add(RMatch(provider, "Sales Order", 1, R.Match.SubPriority.FirstSegmentStart, root));
            matches.Add(RMatch(provider, "Old Sales Order", 0, R.Match.SubPriority.AnySegmentStart, root));

            // The lower priority number comes first, 0 before 1. Within priority 1,
            // FirstSegmentStart ranks above WithinSegment. Equal subpriorities fall back to name
            // order, so Sales Order precedes Sales Report.
            Assert.Equal(new[] { "Old Sales Order", "Sales Order", "Sales Report", "Create Sales Order" }, matches.Select(m => m.NavigationNodeOrLink.DisplayName));
            // OrderedId is a ranking prefix, a tab, then UnorderedId. UnorderedId is the
            // lower-cased match text and the root path joined by a tab, so two matches on the same
            // text under the same path share an UnorderedId.
            Assert.Equal("00010000\tsales order\tRoot", matches.ElementAt(1).OrderedId);
            Assert.Equal("sales order\tRoot", matches.ElementAt(1).UnorderedId);
            Assert.Equal(4, matches.Count);
            // Every match here has a different id, so AddCalls equals Count. The duplicate test
            // below shows it does not grow when a match replaces or loses to an existing one.
            Assert.Equal(4, matches.AddCalls);

            // The api tree repeats the ordering check with three matches; its provider is enabled
            // explicitly as well.
            var aProvider = await A.SearchProvider.Create(Conn.A, "http://h/?q={0}", true, AApi.CanvasAppType.BrowserURL);
            aProvider.IsEnabled = true;
            var aMatches = new A.SortedMatches(10);
            foreach (var (name, priority, sub) in new[] { ("Create Sales Order", 1, A.Match.SubPriority.WithinSegment), ("Sales Order", 1, A.Match.SubPriority.FirstSegmentStart), ("Old Sales Order", 0, A.Match.SubPriority.AnySegmentStart) })
            {
                var m = new A.Match(new ANode(Conn.A, name, null, null, AApi.CanvasAppType.Empty), name.ToLowerInvariant(), priority, 0) { Subprioritized = sub, SearchProvider = aProvider };
                aMatches.Add(m);
            }
            Assert.Equal(new[] { "Old Sales Order", "Sales Order", "Create Sales Order" }, aMatches.Select(m => m.NavigationNodeOrLink.DisplayName));
        }

        [Theory]
        [InlineData("SaOr x", "^sa|^or|x")]
        [InlineData("  sales  order ", "sales|order")]
        [InlineData("", "")]
        public void CamelCasedQueriesSplitIntoLowerCasedSubqueries(string query, string expected)
        {
            // Each whitespace-separated word is split at upper-case letters, and parts that began
            // upper-case get a ^ to anchor them to a word start. All parts are lower-cased,
            // lower-case words stay whole and unanchored, and blank input gives no subqueries. For
            // example, "SaOr x" becomes ^sa, ^or, x.
            Assert.Equal(expected, string.Join("|", R.Match.SplitCamelCasedQueryToLowerCasedSubqueries(query)));
            Assert.Equal(expected, string.Join("|", A.Match.SplitCamelCasedQueryToLowerCasedSubqueries(query)));
        }

        [Fact]
        public void PathFromRootStartsAtTheParentForANodeAndAtTheNodeForALink()
        {
            var root = new RNode(Conn.R, "Root", "r", null, R.CanvasAppType.Empty);
            var child = new RNode(Conn.R, root, "Child", "c", null, R.CanvasAppType.Empty);
            // For a node, the path runs from the root down to its parent, so a root gives "". For
            // a link, it runs down to and including the link's node, giving "Root > Child".
            Assert.Equal("Root", R.Match.PathFromRoot(child));
            Assert.Equal("Root > Child", R.Match.PathFromRoot(new R.Link("More", child)));
            Assert.Equal("", R.Match.PathFromRoot(root));

            var aRoot = new ANode(Conn.A, "Root", "r", null, AApi.CanvasAppType.Empty);
            var aChild = new ANode(Conn.A, aRoot, "Child", "c", null, AApi.CanvasAppType.Empty);
            Assert.Equal("Root", A.Match.PathFromRoot(aChild));
            Assert.Equal("Root > Child", A.Match.PathFromRoot(new AApi.Link("More", aChild)));
        }

        [Fact]
        public async Task DuplicatesKeepTheBetterMatchAndTheCapDropsFromTheLargestBucket()
        {
            // A disabled provider: its matches are stored and count toward the cap but are left
            // out of enumeration.
            var provider = await RProvider();
            var hidden = await RProvider(enabled: false);
            var matches = new R.SortedMatches(3);
            // All three Sales Order matches get the same id, because their text matches and none
            // has a parent. The match with the better subpriority is kept whether it arrives
            // before or after a worse one.
            matches.Add(RMatch(provider, "Sales Order", 1, R.Match.SubPriority.WithinSegment));
            var better = RMatch(provider, "Sales Order", 1, R.Match.SubPriority.FirstSegmentStart);
            matches.Add(better);                                                                   // same id, ranks better: replaces
            matches.Add(RMatch(provider, "Sales Order", 1, R.Match.SubPriority.AnySegmentStart));   // worse duplicate: dropped
            Assert.Same(better, Assert.Single(matches));
            // Replacing and rejecting duplicates leaves AddCalls at 1.
            Assert.Equal(1, matches.AddCalls);

            matches.Add(RMatch(hidden, "Sales Area", 2, R.Match.SubPriority.FirstSegmentStart));
            matches.Add(RMatch(provider, "Sales Report", 1, R.Match.SubPriority.FirstSegmentStart));
            // The fourth distinct match pushes the count past the cap of 3. Priority 1 is the
            // largest bucket (Book, Order, Report in rank order), so its last entry, Sales Report,
            // is dropped.
            matches.Add(RMatch(provider, "Sales Book", 1, R.Match.SubPriority.FirstSegmentStart)); // over the cap: bucket 1 loses its last
            Assert.Equal(new[] { "Sales Book", "Sales Order" }, matches.Select(m => m.NavigationNodeOrLink.DisplayName));
            // Count includes the hidden Sales Area, which the enumeration above leaves out.
            Assert.Equal(3, matches.Count);
            // GetAllmatches returns matches of disabled providers too, in rank order, so the
            // priority-2 match comes last.
            Assert.Equal("Sales Area", matches.GetAllmatches().Last().NavigationNodeOrLink.DisplayName);

            // IsEnabled is never set on aProvider, and the final assert shows it is not enabled.
            // The kept match is therefore visible only through GetAllmatches.
            var aProvider = await A.SearchProvider.Create(Conn.A, "http://h/?q={0}", true, AApi.CanvasAppType.BrowserURL);
            var aMatches = new A.SortedMatches(10);
            foreach (var sub in new[] { A.Match.SubPriority.WithinSegment, A.Match.SubPriority.FirstSegmentStart, A.Match.SubPriority.AnySegmentStart })
                aMatches.Add(new A.Match(new ANode(Conn.A, "Sales Order", null, null, AApi.CanvasAppType.Empty), "sales order", 1, 0) { Subprioritized = sub, SearchProvider = aProvider });
            // Among the three duplicates, FirstSegmentStart survives regardless of arrival order,
            // as in the runtime tree.
            Assert.Equal(A.Match.SubPriority.FirstSegmentStart, Assert.Single(aMatches.GetAllmatches()).Subprioritized);
            Assert.Equal(1, aMatches.AddCalls);
            Assert.Empty(aMatches);   // the provider is not enabled
        }

        [Fact]
        public async Task TheFirstMatchOfANewPriorityAlsoMeetsTheCap()
        {
            var provider = await RProvider();
            // The cap is 2, and the third add opens a new priority bucket. The cap still applies
            // to it, so only two matches remain in total.
            var matches = new R.SortedMatches(2);
            matches.Add(RMatch(provider, "Sales Order", 1, R.Match.SubPriority.FirstSegmentStart));
            matches.Add(RMatch(provider, "Sales Report", 1, R.Match.SubPriority.FirstSegmentStart));
            matches.Add(RMatch(provider, "Sales Area", 2, R.Match.SubPriority.FirstSegmentStart));
            Assert.Equal(2, matches.GetAllmatches().Count());

            var aProvider = await A.SearchProvider.Create(Conn.A, "http://h/?q={0}", true, AApi.CanvasAppType.BrowserURL);
            var aMatches = new A.SortedMatches(2);
            foreach (var (name, priority) in new[] { ("Sales Order", 1), ("Sales Report", 1), ("Sales Area", 2) })
                aMatches.Add(new A.Match(new ANode(Conn.A, name, null, null, AApi.CanvasAppType.Empty), name.ToLowerInvariant(), priority, 0) { SearchProvider = aProvider });
            Assert.Equal(2, aMatches.GetAllmatches().Count());
        }
    }

    /// <summary>Serves fixed bodies by path on 127.0.0.1 and records the requested URLs.</summary>
    sealed class SearchServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Maps an absolute request path to the content type and body sent for it.
        /// </summary>
        readonly Dictionary<string, (string type, string body)> _routes = new Dictionary<string, (string, string)>();
        /// <summary>
        /// Written by the background Serve loop under a lock on the list itself. Each entry is the
        /// path plus query string, so tests can check how search terms were encoded.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        public readonly string Base;

        public SearchServer()
        {
            // Port 0 lets the OS pick a free loopback port, which is read and then released.
            // HttpListener needs a concrete port in its prefix and cannot choose one itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Base = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Base + "/");
            _listener.Start();
            // The accept loop runs on a pool thread for the server's lifetime and is not awaited;
            // Dispose ends it.
            Task.Run(Serve);
        }

        public SearchServer Route(string path, string type, string body)
        {
            // Bodies may contain {base}, which is replaced with this server's address so that
            // templates and suggestion URLs point back here. The method returns this so routes can
            // be chained.
            _routes[path] = (type, body.Replace("{base}", Base));
            return this;
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // Once Dispose stops the listener, GetContextAsync throws, and the bare catch ends
                // the loop quietly.
                try { ctx = await _listener.GetContextAsync(); } catch { return; }
                // Every request is logged before routing, including those that get a 404.
                lock (Requests) Requests.Add(ctx.Request.Url.PathAndQuery);
                // Routing uses AbsolutePath only, so the query string never changes which body is
                // served.
                if (_routes.TryGetValue(ctx.Request.Url.AbsolutePath, out var route))
                {
                    var bytes = Encoding.UTF8.GetBytes(route.body);
                    ctx.Response.ContentType = route.type;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    // An unknown path gets a 404 with no body. This is what the /missing cases
                    // rely on.
                    ctx.Response.StatusCode = 404;
                }
                // Closing the response sends it and frees the context for the next loop pass.
                ctx.Response.Close();
            }
        }

        public void Dispose() => _listener.Stop();
    }

    [Collection("global state")]
    public class SearchProviderTests
    {
        /// <summary>
        /// An OpenSearch 1.1 description with four Url templates: HTML results, JSON suggestions,
        /// XML suggestions and RSS. The tests expect the HTML template as the standard service and
        /// the XML suggestions as the type-ahead service, with RSS and here JSON ignored.
        /// </summary>
        const string Description = @"<OpenSearchDescription xmlns=""http://a9.com/-/spec/opensearch/1.1/"">
  <ShortName>Docs</ShortName><Description>Document search</Description><Tags>doc</Tags>
  <Url type=""text/html"" template=""{base}/find?q={searchTerms}&amp;n={count?}""/>
  <Url type=""application/x-suggestions+json"" template=""{base}/json?q={searchTerms}""/>
  <Url type=""application/x-suggestions+xml"" template=""{base}/xml?q={searchTerms}&amp;s={startIndex?}""/>
  <Url type=""application/rss+xml"" template=""{base}/rss?q={searchTerms}""/>
</OpenSearchDescription>";
        /// <summary>
        /// Uses the alternative OpenSearch namespace form and offers only JSON suggestions, so its
        /// type-ahead service is the JSON one.
        /// </summary>
        const string JsonOnly = @"<OpenSearchDescription xmlns=""http://www.opensearch.org/Specifications/OpenSearch/1.1"">
  <ShortName>Json</ShortName>
  <Url type=""text/html"" template=""{base}/find?q={searchTerms}""/>
  <Url type=""application/x-suggestions+json"" template=""{base}/json?q={searchTerms}""/>
</OpenSearchDescription>";
        /// <summary>
        /// A suggestions array of the query, the completions, their descriptions and their URLs.
        /// Only the first two completions have a description and URL entry; the tests expect later
        /// ones to get a URL built from the standard template.
        /// </summary>
        const string Suggestions = @"[""SaOr"", [""xyz"", ""Sales Order"", ""Sales Report"", ""Sales Sport Order"", ""SalesOrder""], [""d1"", ""d2""], [""{base}/1"", ""{base}/2""]]";
        /// <summary>
        /// Two suggestion items; only the second has a description and an image.
        /// </summary>
        const string SuggestionsXml = @"<SearchSuggestion xmlns=""http://opensearch.org/searchsuggest2""><Section>
  <Item><Text>xyz</Text><Url>{base}/x</Url></Item>
  <Item><Text>Sales Order</Text><Description>d</Description><Url>{base}/1</Url><Image source=""{base}/i.png""/></Item>
</Section></SearchSuggestion>";

        /// <summary>
        /// Each call starts a fresh server on a new port. The /none description has a ShortName but
        /// no Url elements.
        /// </summary>
        static SearchServer Serve() => new SearchServer()
            .Route("/osd", "application/xml", Description).Route("/json-osd", "application/xml", JsonOnly)
            .Route("/json", "application/json", Suggestions).Route("/xml", "application/xml", SuggestionsXml)
            .Route("/none", "application/xml", "<OpenSearchDescription xmlns=\"http://a9.com/-/spec/opensearch/1.1/\"><ShortName>N</ShortName></OpenSearchDescription>");

        /// <summary>
        /// Renders a match's text runs with the highlighted runs bracketed; for example, "Sales
        /// Order" against SaOr gives "[Sa]les [Or]der".
        /// </summary>
        static string Runs(R.Match m) => string.Concat(m.Select(t => t._highlight ? "[" + t._text + "]" : t._text));
        static string Runs(A.Match m) => string.Concat(m.Select(t => t._highlight ? "[" + t._text + "]" : t._text));

        [Fact]
        public async Task ProvidersAreCreatedFromATemplateOrAnOpenSearchDescription()
        {
            // In the template, {0} receives the form-encoded query (space as +, & as %26) and
            // {count?} is filled with 100, as the expected node URL shows.
            var classic = await R.SearchProvider.Create(Conn.R, "http://h/s?q={0}&n={count?}", true, R.CanvasAppType.BrowserURL);
            classic.DisplayName = "Web";
            var node = ((R.ClassicCanvasSearchService)Assert.Single(classic.Services)).GetSearchNode(classic, "a b&c");
            // The search node's id is the URL with a "SYNTH:" prefix, and its display name is the
            // provider's DisplayName.
            Assert.Equal("SYNTH:http://h/s?q=a+b%26c&n=100", node.Id);
            Assert.Equal("http://h/s?q=a+b%26c&n=100", node.Url);
            Assert.Equal("Web", node.DisplayName);
            // With the third argument false, a template provider gets no services.
            Assert.Empty((await R.SearchProvider.Create(Conn.R, "http://h/s?q={0}", false, R.CanvasAppType.BrowserURL)).Services);

            using (var server = Serve())
            {
                // Given a description URL instead of a template, Create fetches the document and
                // returns an OpenSearchProvider filled from ShortName, Description and Tags.
                var open = (R.OpenSearchProvider)await R.SearchProvider.Create(Conn.R, server.Base + "/osd", false, R.CanvasAppType.BrowserURL);
                Assert.Equal(new[] { "Docs", "Document search", "doc" }, new[] { open.ShortName, open.Description, open.Tags });
                Assert.Equal(new[] { "Standard(" + server.Base + "/find?q={searchTerms}&n={count?})", "TypeAhead(application/x-suggestions+xml@" + server.Base + "/xml?q={searchTerms}&s={startIndex?})" },
                    open.Services.Select(s => s.ToString()));
                // The standard service fills {searchTerms} with the encoded query and {count?}
                // with 100.
                Assert.Equal(server.Base + "/find?q=x+y&n=100", ((R.ClassicCanvasSearchService)open.Services[0]).GetSearchNode(open, "x y").Url);

                var dynamic = await R.DynamicOpenSearchProvider.Create(server.Base + "/osd", Conn.R);
                // A dynamic provider takes DisplayName from ShortName, starts enabled and has
                // SortPriority -1.
                Assert.Equal(new object[] { "Docs", true, -1 }, new object[] { dynamic.DisplayName, dynamic.IsEnabled, dynamic.SortPriority });

                var api = (A.OpenSearchProvider)await A.SearchProvider.Create(Conn.A, server.Base + "/osd", true, AApi.CanvasAppType.BrowserURL);
                Assert.Equal("Docs", api.ShortName);
                Assert.Equal(open.Services.Select(s => s.ToString()), api.Services.Select(s => s.ToString()));
                // The JSON-only description gives a JSON type-ahead service at index 1, after the
                // standard service.
                var apiDynamic = await A.DynamicOpenSearchProvider.Create(server.Base + "/json-osd", Conn.A);
                Assert.Equal("Json", apiDynamic.DisplayName);
                Assert.Equal("TypeAhead(application/x-suggestions+json@" + server.Base + "/json?q={searchTerms})", apiDynamic.Services[1].ToString());
            }
        }

        [Fact]
        public async Task ADescriptionWithoutUsableTemplateGivesNoProviderOrNoServices()
        {
            using (var server = Serve())
            {
                // In the runtime tree, a 404 for the description makes both Create methods return
                // null. A description without Url templates yields a provider with no services.
                Assert.Null(await R.SearchProvider.Create(Conn.R, server.Base + "/missing", true, R.CanvasAppType.BrowserURL));
                Assert.Null(await R.DynamicOpenSearchProvider.Create(server.Base + "/missing", Conn.R));
                Assert.Empty((await R.SearchProvider.Create(Conn.R, server.Base + "/none", true, R.CanvasAppType.BrowserURL)).Services);

                // The api tree instead returns a provider with an empty service list for a missing
                // description.
                var api = await A.SearchProvider.Create(Conn.A, server.Base + "/missing", true, AApi.CanvasAppType.BrowserURL);
                Assert.Empty(api.Services);
                Assert.Empty((await A.DynamicOpenSearchProvider.Create(server.Base + "/none", Conn.A)).Services);
            }
            // An empty string in the runtime tree and null in the api tree both throw
            // ArgumentNullException rather than producing a provider.
            await Assert.ThrowsAsync<ArgumentNullException>(() => R.SearchProvider.Create(Conn.R, "", true, R.CanvasAppType.BrowserURL));
            await Assert.ThrowsAsync<ArgumentNullException>(() => A.SearchProvider.Create(Conn.A, null, true, AApi.CanvasAppType.BrowserURL));
        }

        [Fact]
        public async Task TypeAheadAddsSuggestionsAsRankedMatches()
        {
            using (var server = Serve())
            {
                var provider = await R.DynamicOpenSearchProvider.Create(server.Base + "/json-osd", Conn.R);
                var matches = new R.SortedMatches(10);
                // Services[1] is the type-ahead service. GetSearchItems requests suggestions for
                // the query, adds one match per completion to matches and returns the parsed
                // items.
                var items = await ((R.TypeAheadSearchService)provider.Services[1]).GetSearchItems(provider, "SaOr", matches, CancellationToken.None);

                // Items are paired with URLs by position: xyz takes /1 and Sales Order takes /2.
                // Sales Report has no URL entry, so it gets the standard template filled with its
                // text.
                Assert.Equal(new[] { server.Base + "/1", server.Base + "/2", server.Base + "/find?q=Sales+Report" }, items.Take(3).Select(i => i.Url));
                Assert.Equal(new[] { "d1", "d2", null }, items.Take(3).Select(i => i.Description));
                Assert.Contains("/json?q=SaOr", server.Requests);
                // the server's order is kept; a suggestion that does not match still shows, and
                // the ones after it are still matched against the split query; a start-of-word
                // subquery landing mid-word is passed over
                Assert.Equal(new[] { "xyz", "[Sa]les [Or]der", "Sales Report", "[Sa]les Sport [Or]der", "[Sa]les[Or]der" }, matches.Select(Runs));
                // Every added match carries the provider it came from, which the enumeration uses
                // to filter out disabled providers.
                Assert.All(matches, m => Assert.Same(provider, m.SearchProvider));

                var plain = new R.SortedMatches(10);   // lower-case subqueries match anywhere
                await ((R.TypeAheadSearchService)provider.Services[1]).GetSearchItems(provider, "sa port", plain, CancellationToken.None);
                // Because the server order is kept, index 3 is the Sales Sport Order completion.
                Assert.Equal("[Sa]les S[port] Order", plain.Select(Runs).ElementAt(3));
                await ((R.TypeAheadSearchService)provider.Services[1]).GetSearchItems(provider, "a&b", new R.SortedMatches(10), CancellationToken.None);
                Assert.Contains("/json?q=a%26b", server.Requests);   // the search text is escaped

                // This provider is created without setting IsEnabled, which is why the last assert
                // of this test finds nothing enumerable.
                var xmlProvider = (R.OpenSearchProvider)await R.SearchProvider.Create(Conn.R, server.Base + "/osd", true, R.CanvasAppType.BrowserURL);
                var xmlMatches = new R.SortedMatches(10);
                var xmlItems = await ((R.TypeAheadSearchService)xmlProvider.Services[1]).GetSearchItems(xmlProvider, "SaOr", xmlMatches, CancellationToken.None);
                Assert.Equal(server.Base + "/i.png", xmlItems[1].ImageUrl);
                Assert.Equal("d", xmlItems[1].Description);
                // In the XML template, {startIndex?} is filled with 0.
                Assert.Contains("/xml?q=SaOr&s=0", server.Requests);
                await ((R.TypeAheadSearchService)xmlProvider.Services[1]).GetSearchItems(xmlProvider, "a#b", new R.SortedMatches(10), CancellationToken.None);
                // The # in the query is sent escaped as %23, so it is not read as a URL fragment.
                Assert.Contains("/xml?q=a%23b&s=0", server.Requests);
                Assert.Equal(new[] { "xyz", "[Sa]les [Or]der" }, xmlMatches.GetAllmatches().Select(Runs));
                Assert.Empty(xmlMatches);   // a provider not enabled is left out of the enumeration
            }
        }

        [Fact]
        public async Task ApiTreeTypeAheadAddsSuggestionsAsRankedMatches()
        {
            using (var server = Serve())
            {
                var provider = await A.DynamicOpenSearchProvider.Create(server.Base + "/json-osd", Conn.A);
                var matches = new A.SortedMatches(10);
                var items = await ((A.TypeAheadSearchService)provider.Services[1]).GetSearchItems(provider, "SaOr", matches, CancellationToken.None);
                Assert.Equal(new[] { server.Base + "/1", server.Base + "/2", server.Base + "/find?q=Sales+Report" }, items.Take(3).Select(i => i.Url));
                // this tree sorts suggestions like other matches: by subpriority, then name
                Assert.Equal(new[] { "[Sa]les [Or]der", "[Sa]les Sport [Or]der", "[Sa]les[Or]der", "Sales Report", "xyz" }, matches.Select(Runs));

                var xmlProvider = await A.DynamicOpenSearchProvider.Create(server.Base + "/osd", Conn.A);
                var xmlMatches = new A.SortedMatches(10);
                var xmlItems = await ((A.TypeAheadSearchService)xmlProvider.Services[1]).GetSearchItems(xmlProvider, "SaOr", xmlMatches, CancellationToken.None);
                Assert.Equal(server.Base + "/i.png", xmlItems[1].ImageUrl);
                // The api tree also ranks XML suggestions, placing the matching Sales Order ahead
                // of xyz.
                Assert.Equal(new[] { "[Sa]les [Or]der", "xyz" }, xmlMatches.Select(Runs));
                await ((A.TypeAheadSearchService)provider.Services[1]).GetSearchItems(provider, "a&b", new A.SortedMatches(10), CancellationToken.None);
                await ((A.TypeAheadSearchService)xmlProvider.Services[1]).GetSearchItems(xmlProvider, "a#b", new A.SortedMatches(10), CancellationToken.None);
                Assert.Contains("/json?q=a%26b", server.Requests);
                Assert.Contains("/xml?q=a%23b&s=0", server.Requests);
            }
        }

        [Fact]
        public async Task SuggestionJsonGivesItemsOnlyWithAUrl()
        {
            // Two completions, no descriptions and one URL: "a" takes u1, and "b" falls back to
            // the standard template when the provider has one.
            const string noUrls = @"[""q"", [""a"", ""b""], [], [""u1""]]";
            using (var server = Serve())
            {
                var withClassic = await R.DynamicOpenSearchProvider.Create(server.Base + "/json-osd", Conn.R);
                var without = (R.OpenSearchProvider)await R.SearchProvider.Create(Conn.R, server.Base + "/none", true, R.CanvasAppType.BrowserURL);
                var aWithClassic = await A.DynamicOpenSearchProvider.Create(server.Base + "/json-osd", Conn.A);
                var aWithout = await A.DynamicOpenSearchProvider.Create(server.Base + "/none", Conn.A);
                // The two trees return different item types, so the local helper reads Title and
                // Url through dynamic.
                string Items(IEnumerable<dynamic> items) => string.Join("|", items.Select(i => (string)i.Title + "=" + (string)i.Url));

                Assert.Equal("a=u1|b=" + server.Base + "/find?q=b", Items(withClassic.ParseJson(noUrls, CancellationToken.None)));
                Assert.Equal("a=u1|b=" + server.Base + "/find?q=b", Items(aWithClassic.ParseJson(noUrls, CancellationToken.None)));
                // Without a standard template, a completion with no URL entry produces no item.
                Assert.Equal("a=u1", Items(without.ParseJson(noUrls, CancellationToken.None)));
                Assert.Equal("a=u1", Items(aWithout.ParseJson(noUrls, CancellationToken.None)));
                // fewer than four entries, or no array at all, give no items (the first tree throws on the latter)
                Assert.Empty(without.ParseJson(@"[""q"", [""a""], [""d""]]", CancellationToken.None));
                Assert.Empty(aWithout.ParseJson(@"[""q"", [""a""], [""d""]]", CancellationToken.None));
                Assert.Empty(aWithout.ParseJson(@"{""q"": 1}", CancellationToken.None));
                // In the runtime tree, a JSON object where an array is expected throws
                // InvalidOperationException instead of giving no items.
                Assert.Throws<InvalidOperationException>(() => without.ParseJson(@"{""q"": 1}", CancellationToken.None));
            }
        }

        [Fact]
        public async Task RequestsOfOneProviderAreSpacedBy200Milliseconds()
        {
            using (var server = Serve())
            {
                var provider = await R.DynamicOpenSearchProvider.Create(server.Base + "/json-osd", Conn.R);
                var typeAhead = (R.TypeAheadSearchService)provider.Services[1];
                var cancelled = new CancellationToken(true);   // throttled, but nothing is sent
                var watch = Stopwatch.StartNew();
                // With an already cancelled token, each call returns no items. The second call is
                // still held back until about 200 ms after the first.
                Assert.Empty(await typeAhead.GetSearchItems(provider, "a", new R.SortedMatches(5), cancelled));
                Assert.Empty(await typeAhead.GetSearchItems(provider, "a", new R.SortedMatches(5), cancelled));
                // The lower bound is 190 ms rather than 200 ms to allow for timer resolution.
                Assert.True(watch.ElapsedMilliseconds >= 190, watch.ElapsedMilliseconds.ToString());
                Assert.DoesNotContain(server.Requests, r => r.StartsWith("/json?"));
            }
        }

        [Fact]
        public void SearchItemsBecomeBrowserNodesUnlessTheyCarryANode()
        {
            var carried = new RNode(Conn.R, "Carried", "c1", "http://h/c", R.CanvasAppType.Empty);
            // ToNodes returns the node carried by a SearchItemWithNode as is. A plain item becomes
            // a new node on the given connection.
            var nodes = R.OpenSearchExtensionMethods.ToNodes(new List<R.SearchItem> { new R.SearchItemWithNode(carried), new R.SearchItem { Title = "T", Description = "D", Url = "http://h/t" } }, Conn.R);
            Assert.Same(carried, nodes[0]);
            // The new node takes the item's title, description and URL, and always has the
            // BrowserURL canvas type.
            Assert.Equal(new object[] { "T", "D", "http://h/t", R.CanvasAppType.BrowserURL }, new object[] { nodes[1].DisplayName, nodes[1].Description, nodes[1].Url, nodes[1].CanvAppType });

            // The api tree's ToNodes also produces BrowserURL nodes from plain items.
            var aNodes = A.OpenSearchExtensionMethods.ToNodes(new List<A.SearchItem> { new A.SearchItem { Title = "T", Url = "http://h/t" } }, Conn.A);
            Assert.Equal(AApi.CanvasAppType.BrowserURL, aNodes[0].CanvAppType);
        }
    }
}
