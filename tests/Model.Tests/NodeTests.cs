/*
 * Runs two parallel node models side by side, the runtime types from the node and runtime
 * namespaces and the api.runtime types aliased as A, and checks that both behave alike. The checks
 * cover navigation to the first visible child with a URL, display paths, link handling, wrapper
 * fallback, node equality, URL matching, icon selection, removal of duplicate screen tags and
 * splitting of field tags. Every test builds its own nodes on the static connections Conn and
 * ApiConn. The last test round-trips an XML document between XDocument and XmlDocument through
 * extension methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.model.runtime;
using Xunit;
using A = com.sap.nw.nwbc.model.api.runtime;

namespace Model.Tests
{
    /// <summary>
    /// Minimal A.Runtime that lets an A.Connection be built in tests. Connections returns a new
    /// empty list on every read, so LoadConnections always yields an empty list and nothing added
    /// to it is kept.
    /// </summary>
    internal class TestApiRuntime : A.Runtime
    {
        public override string Name => "test";
        public override List<A.Connection> Connections => new List<A.Connection>();
        public override List<A.Connection> LoadConnections() => Connections;
    }

    public class NodeTests
    {
        /// <summary>
        /// Both connections use the id c1. The equality test compares nodes on Conn with nodes on a
        /// second connection, c2, to show that the connection takes part in node equality.
        /// </summary>
        internal static readonly Connection Conn = new Connection("c1", SyntheticRuntime.Instance);
        internal static readonly A.Connection ApiConn = new A.Connection("c1", new TestApiRuntime());

        [Fact]
        public async Task MutableNodeTreeNavigatesToFirstChildWithUrl()
        {
            // The root has no URL and an Empty canvas type, so the navigation target expected
            // below is one of its children, not the root.
            var root = new MutableNode(Conn, null, "Root", "root", null, CanvasAppType.Empty);
            var hidden = new MutableNode(Conn, root, "Hidden", "hidden", "https://h.test/x", CanvasAppType.BrowserURL);
            // This child is added before child and has a URL of its own. Marking it rarely used is
            // what makes GetNodeForNavigation skip it and land on the second child.
            hidden.Change.IsRarelyUsed = true;
            var child = new MutableNode(Conn, root, "Child", "child", "https://h.test/app", CanvasAppType.BrowserURL);
            root.AddChild(hidden);
            root.AddChild(child);

            Assert.True(await root.HasChildren());
            Assert.Same(child, await root.GetNodeForNavigation());
            // DisplayPath joins display names from the root down with " > ".
            Assert.Equal("Root > Child", child.DisplayPath);
            Assert.Contains("Children: 2", await root.GetTechnicalInfo(TechnicalInfoMode.NormalText));
            // With no special flags set, the XML-snippet mode of GetTechnicalInfo returns an empty
            // string rather than an empty element.
            Assert.Equal("", await root.GetTechnicalInfo(TechnicalInfoMode.SpecialFlagsXmlSnippet));

            // The link is built with child as its node argument. The asserts below show that
            // ToNode yields a node with the link's URL and with child as its Parent.
            var link = new Link("id", "Linked", "https://h.test/l", CanvasAppType.BrowserURL, child, null);
            root.AddLinkCollection(link);
            Assert.Same(link, Assert.Single(await root.GetLinks()));
            var fromLink = link.ToNode();
            Assert.Equal("https://h.test/l", fromLink.Url);
            Assert.Same(child, fromLink.Parent);
        }

        [Fact]
        public async Task ApiMutableNodeTreeNavigatesToFirstChildWithUrl()
        {
            var root = new A.MutableNode(ApiConn, null, "Root", "root", null, A.CanvasAppType.Empty);
            var hidden = new A.MutableNode(ApiConn, root, "Hidden", "hidden", "https://h.test/x", A.CanvasAppType.BrowserURL);
            // The api tree uses IsHidden where the runtime tree uses IsRarelyUsed. Both
            // GetNodeForNavigation and FirstVisibleChild are expected to pass over the hidden
            // child.
            hidden.Change.IsHidden = true;
            var child = new A.MutableNode(ApiConn, root, "Child", "child", "https://h.test/app", A.CanvasAppType.BrowserURL);
            root.AddChild(hidden);
            root.AddChild(child);

            Assert.Same(child, await root.GetNodeForNavigation());
            Assert.Same(child, await A.Node.FirstVisibleChild(root));
            Assert.Equal("Root > Child", child.DisplayPath);
            // This A.Link overload takes only a display name and a node, with no id, URL or canvas
            // type.
            var link = new A.Link("More", child);
            root.AddLinkCollection(link);
            Assert.Same(link, Assert.Single(await root.GetLinks()));
        }

        [Fact]
        public async Task WrapperFallsBackToWrappedNodeUntilChanged()
        {
            var inner = new MutableNode(Conn, null, "Inner", "n1", "https://h.test/a", CanvasAppType.BrowserURL);
            // MutableClone returns a wrapper around inner. Reads fall through to inner until a
            // value is set on the wrapper's Change; after that the wrapper reports its own value,
            // and inner keeps the original, as the three asserts show.
            var wrapper = (MutableNode)inner.MutableClone();
            wrapper.Change.Url = "https://h.test/b";

            Assert.Equal("Inner", wrapper.DisplayName);
            Assert.Equal("https://h.test/b", wrapper.Url);
            Assert.Equal("https://h.test/a", inner.Url);
            // Making the wrapped node a child of its own wrapper throws ArgumentException, and the
            // wrapper still has no children afterwards.
            Assert.Throws<System.ArgumentException>(() => wrapper.AddChild(inner));
            Assert.Empty(await wrapper.GetChildren());
        }

        [Fact]
        public void UpdateDisplayNameShowsOnWrapperOnlyOnce()
        {
            // DetermineDisplayNameLater lets the first UpdateDisplayName on the wrapper take
            // effect while the second call is ignored. The new name lands only on the wrapper, and
            // inner keeps its placeholder "Loading".
            var inner = new MutableNode(Conn, null, "Loading", "n2", "https://h.test/a", CanvasAppType.BrowserURL) { DetermineDisplayNameLater = true };
            var wrapper = new MutableNode(inner);
            wrapper.UpdateDisplayName("Title");
            wrapper.UpdateDisplayName("Ignored");
            Assert.Equal("Title", wrapper.DisplayName);
            Assert.Equal("Loading", inner.DisplayName);

            var apiInner = new A.MutableNode(ApiConn, null, "Loading", "n2", "https://h.test/a", A.CanvasAppType.BrowserURL) { DetermineDisplayNameLater = true };
            var apiWrapper = new A.MutableNode(apiInner);
            apiWrapper.UpdateDisplayName("Title");
            Assert.Equal("Title", apiWrapper.DisplayName);
        }

        [Fact]
        public void NodesAreEqualOnSameConnectionAndId()
        {
            // Equality depends on connection and id only. Display name, URL and canvas type may
            // differ (A vs B, null vs "u"), but a different connection or id makes the nodes
            // unequal.
            var other = new Connection("c2", SyntheticRuntime.Instance);
            var a = new MutableNode(Conn, null, "A", "same", null, CanvasAppType.Empty);
            Assert.Equal(a, new MutableNode(Conn, null, "B", "same", "u", CanvasAppType.BrowserURL));
            Assert.NotEqual(a, new MutableNode(other, null, "A", "same", null, CanvasAppType.Empty));
            Assert.NotEqual(a, new MutableNode(Conn, null, "A", "other", null, CanvasAppType.Empty));
            // Two separate instances compare true with ==, so the api node type overloads == to
            // compare by value.
            Assert.True(new A.MutableNode(ApiConn, "x") == new A.MutableNode(ApiConn, "x"));

            // Two distinct connections, c2 and c3, whose LandscapeService objects carry the same
            // GUID. Nodes with id x on them are equal and hash alike, which the HashSet lookup
            // checks.
            var viaGuid = new[] { new A.Connection("c2", ApiConn.Runtime), new A.Connection("c3", ApiConn.Runtime) }
                .Select(c => { c.LandscapeService = new ApiItem { GUID = "g" }; return new A.MutableNode(c, "x"); }).ToList();
            Assert.Equal(viaGuid[0], viaGuid[1]);
            Assert.Contains(viaGuid[0], new HashSet<A.Node>(viaGuid.Skip(1)));
        }

        [Theory]
        [InlineData("https://h.test/app?a=1&sap-language=DE", true)]   // ignorable parameter differs
        [InlineData("https://h.test/app?a=1.0&sap-theme=x", true)]     // numerically equal
        [InlineData("https://h.test/app?a=2", false)]                  // value differs
        [InlineData("https://h.test/other?a=1", false)]                // path differs
        [InlineData("https://h.test/app?b=7", true)]                   // parameter only on one side
        public void MatchesComparesPathAndNonIgnorableParameters(string url, bool expected)
        {
            // The node URL carries a=1 and two parameters the cases treat as ignorable. The cases
            // expect the path to be compared, only non-ignorable parameters to count, values
            // compared numerically (1 equals 1.0), and a parameter present on one side only (b=7)
            // not to count as a difference.
            const string nodeUrl = "https://h.test/app?a=1&sap-language=EN&sap-theme=y";
            var node = new MutableNode(Conn, null, "N", null, nodeUrl, CanvasAppType.BrowserURL);
            var apiNode = new A.MutableNode(ApiConn, null, "N", null, nodeUrl, A.CanvasAppType.BrowserURL);
            Assert.Equal(expected, node.Matches(CanvasAppType.BrowserURL, url));
            Assert.Equal(expected, apiNode.Matches(A.CanvasAppType.BrowserURL, url));
        }

        [Fact]
        public void MatchesNeedsSameTypeAndComparesRelativeUrlsAsText()
        {
            // For a relative URL, text matching ignores case ("APP/x" matches "app/X"). The canvas
            // type must be the same, and a null URL never matches.
            var node = new MutableNode(Conn, null, "N", null, "app/X", CanvasAppType.BrowserURL);
            Assert.True(node.Matches(CanvasAppType.BrowserURL, "APP/x"));
            Assert.False(node.Matches(CanvasAppType.BrowserBSP, "app/X"));
            Assert.False(node.Matches(CanvasAppType.BrowserURL, null));
        }

        [Fact]
        public void IconsPickBestValidIconInPriorityOrder()
        {
            // Three icons of different types are added; the LocallyDefined one is not a parseable
            // URI, so it is skipped as invalid and the ServerDefined icon wins over Default.
            // BestValidIconUrl48X48 returns the same URL with the 16x16 path segment replaced by
            // 48x48.
            var icons = new Icons();
            icons.AddOrReplaceIconUri(new NodeIconUri("https://h.test/16x16/d.png", NodeIconType.Default));
            icons.AddOrReplaceIconUri(new NodeIconUri("https://h.test/16x16/s.png", NodeIconType.ServerDefined));
            icons.AddOrReplaceIconUri(new NodeIconUri("bad uri %%", NodeIconType.LocallyDefined));

            Assert.Equal("https://h.test/16x16/s.png", icons.BestValidIconUrl);
            Assert.Equal("https://h.test/48x48/s.png", icons.BestValidIconUrl48X48);
            // After the server icon is invalidated, selection falls back to the Default icon.
            icons.InvalidateIconUri("https://h.test/16x16/s.png");
            Assert.Equal("https://h.test/16x16/d.png", icons.BestValidIconUrl);
            // A valid LocallyDefined icon then ranks above Default. Its URL has no 16x16 segment,
            // so the 48x48 variant is the URL unchanged.
            icons.AddOrReplaceIconUri(new NodeIconUri("https://h.test/l.png", NodeIconType.LocallyDefined));
            Assert.Equal("https://h.test/l.png", icons.BestValidIconUrl48X48);
            // An empty Icons collection yields null rather than throwing.
            Assert.Null(new Icons().BestValidIconUrl);
        }

        [Fact]
        public void ApiIconsFileANullUrlUnderItsType()
        {
            var icons = new A.Icons();
            // An icon with a null URL is still stored under its type, so
            // GetIconUriByType(ServerDefined) returns that same object. It does not supply the
            // best URL, which comes from the FavIconTag entry.
            var empty = new A.NodeIconUri(null, A.NodeIconType.ServerDefined);
            icons.AddOrReplaceIconUri(empty);
            icons.AddOrReplaceIconUri(new A.NodeIconUri("https://h.test/16x16/f.png", A.NodeIconType.FavIconTag));

            Assert.Same(empty, icons.GetIconUriByType(A.NodeIconType.ServerDefined));
            Assert.Null(icons.GetIconUriByType(A.NodeIconType.LocallyDefined));
            Assert.Equal("https://h.test/48x48/f.png", icons.BestValidIconUrl48X48);
        }

        [Fact]
        public void ContentNodeIdsConvertAndAreRecognised()
        {
            // GetString maps a ContentNode value to its id string. IsEqual tells whether a string
            // is one of the content-node ids and returns false for an unrelated id or for null.
            Assert.Equal(ContentNodeEnum.FLPHOMEPAGEID, ContentNodeEnum.GetString(ContentNode.FlpHomePage));
            Assert.True(ContentNodeEnum.IsEqual("__index_page__"));
            Assert.False(ContentNodeEnum.IsEqual("root"));
            Assert.False(ContentNodeEnum.IsEqual(null));
            Assert.Equal("__NEW_TAB_PAGE__", A.ContentNodeEnum.GetString(A.ContentNode.NewTabPage));
            Assert.Equal("", A.ContentNodeEnum.GetString(A.ContentNode.NewFioriPage));
        }

        [Fact]
        public void RemoveDuplicateTagsKeepsTheWinnerOfEachTagId()
        {
            // Entries compete by tag id, the third argument. For T1, the entry built with true
            // outranks the plain one. For T2, the exact screen number 100 outranks the wildcard
            // 1*.
            var customer = new SapGuiTagData("P", "100", "T1", "id", true, SapGuiTagData.LifetimeT.Screen);
            var plain = new SapGuiTagData("P", "100", "T1", "id", false, SapGuiTagData.LifetimeT.Screen);
            var specific = new SapGuiTagData("P", "100", "T2", "id", false, SapGuiTagData.LifetimeT.Screen);
            var wildcard = new SapGuiTagData("P", "1*", "T2", "id", false, SapGuiTagData.LifetimeT.Screen);
            var fields = new SapGuiTagData.ScreenFields("P", 100) { plain, wildcard, customer, specific };
            fields.RemoveDuplicateTags();
            // The winners keep their insertion order: customer was added before specific.
            Assert.Equal(new[] { customer, specific }, fields);

            // All three api entries share tag T. The most specific screen pattern, 100*, wins over
            // 10* and the empty screen number, so exactly one entry remains.
            var apiFields = new A.SapGuiTagData.ScreenFields("P", 100)
            {
                new A.SapGuiTagData("P", "", "T", "id", false, A.SapGuiTagData.LifetimeT.Screen),
                new A.SapGuiTagData("P", "10*", "T", "id", false, A.SapGuiTagData.LifetimeT.Screen),
                new A.SapGuiTagData("P", "100*", "T", "id", false, A.SapGuiTagData.LifetimeT.Screen),
            };
            apiFields.RemoveDuplicateTags();
            Assert.Equal("100*", Assert.Single(apiFields).ScreenNumber);
        }

        [Fact]
        public void RemoveDuplicateTagsKeepsTies()
        {
            // Two entries for the same tag rank equally, and RemoveDuplicateTags keeps both
            // instead of picking one.
            var fields = new SapGuiTagData.ScreenFields("P", 100)
            {
                new SapGuiTagData("P", "100", "T", "a", true, SapGuiTagData.LifetimeT.Screen),
                new SapGuiTagData("P", "100", "T", "b", true, SapGuiTagData.LifetimeT.Screen),
            };
            fields.RemoveDuplicateTags();
            Assert.Equal(2, fields.Count);
        }

        [Theory]
        [InlineData("FIELD[3]", "FIELD", "[3]")]
        [InlineData("FIELD", "FIELD", null)]
        [InlineData("FIELD[3", null, null)]
        public void TagAndIndexExpressionSplitAndCombine(string input, string tag, string index)
        {
            // SplitTagFromIndexExpression returns the tag and passes a trailing bracket expression
            // out through idx. For example, "FIELD[3]" gives "FIELD" and "[3]", input without
            // brackets gives a null index, and an unclosed bracket gives null for both.
            // CombineTagAndIndexExpression rebuilds the input from a successful split.
            Assert.Equal(tag, ConvertedFieldData.SplitTagFromIndexExpression(input, out var idx));
            Assert.Equal(index, idx);
            Assert.Equal(tag, A.ConvertedFieldData.SplitTagFromIndexExpression(input, out var apiIdx));
            Assert.Equal(index, apiIdx);
            if (tag != null)
                Assert.Equal(input, ConvertedFieldData.CombineTagAndIndexExpression(tag, idx));
        }

        [Fact]
        public void XmlDocumentsConvertBothWays()
        {
            // ToXmlDocument and ToXDocument are extension methods. The round trip keeps attributes
            // and child text, so the serialized root equals the original.
            var x = XDocument.Parse("<?xml version=\"1.0\"?><root a=\"1\"><child>t</child></root>");
            var xml = x.ToXmlDocument();
            Assert.Equal("t", xml.DocumentElement["child"].InnerText);
            var back = xml.ToXDocument();
            Assert.Equal("1", back.Root.Attribute("a").Value);
            Assert.Equal(x.Root.ToString(), back.Root.ToString());
        }
    }
}
