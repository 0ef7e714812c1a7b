/*
 * Tests navigation in the runtime tree and, next to it, the same behaviour in the API tree (alias
 * A): how a NavigationContext picks its mode from its node and from itself, how contexts clone and
 * compare, how resolving requests split target and parameters, how window.open feature strings are
 * parsed, and how the enum helpers map between EPCM and LSAPI modes and between canvas, app and
 * connection types. NodeWith builds the runtime-tree nodes that most tests use. API values are
 * often reached by casting a runtime enum value, which keeps its number, so those checks hold only
 * while both trees number these enums alike.
 */
using com.sap.nw.nwbc.model.landscape;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.model.query;
using com.sap.nw.nwbc.model.runtime;
using Xunit;
using A = com.sap.nw.nwbc.model.api.runtime;

namespace Model.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// Builds a browser node titled "N" with no parent, on NodeTests.Conn unless a connection
        /// is given, and sets its navigation mode through Change.
        /// </summary>
        private static MutableNode NodeWith(LsapiNavMode mode, string id = "n", string url = "https://h.test/a", Connection conn = null)
        {
            var node = new MutableNode(conn ?? NodeTests.Conn, null, "N", id, url, CanvasAppType.BrowserURL);
            node.Change.NavigationMode = mode;
            return node;
        }

        /// <summary>
        /// Rows read node mode, context mode, result: a mode set on the context wins, except that a
        /// node asking for NewExternalBrowser keeps it; with no context mode the node's mode is
        /// used, and Existing when neither is set.
        /// </summary>
        [Theory]
        [InlineData(LsapiNavMode.NotSpecified, LsapiNavMode.NotSpecified, LsapiNavMode.Existing)]
        [InlineData(LsapiNavMode.NewTab, LsapiNavMode.NewExternalBrowser, LsapiNavMode.NewExternalBrowser)]
        [InlineData(LsapiNavMode.NewExternalBrowser, LsapiNavMode.Inplace, LsapiNavMode.NewExternalBrowser)]
        [InlineData(LsapiNavMode.NewTab, LsapiNavMode.NotSpecified, LsapiNavMode.NewTab)]
        [InlineData(LsapiNavMode.NewTab, LsapiNavMode.Inplace, LsapiNavMode.Inplace)]
        public void NavigationModeFollowsPrecedence(LsapiNavMode nodeMode, LsapiNavMode contextMode, LsapiNavMode expected)
        {
            var context = new NavigationContext(NodeWith(nodeMode)) { NavigationMode = contextMode };
            Assert.Equal(expected, context.NavigationMode);

            var apiNode = new A.MutableNode(NodeTests.ApiConn, null, "N", "n", "https://h.test/a", A.CanvasAppType.BrowserURL);
            apiNode.Change.NavigationMode = (A.LsapiNavMode)nodeMode;
            var apiContext = new A.NavigationContext(apiNode) { NavigationMode = (A.LsapiNavMode)contextMode };
            Assert.Equal((A.LsapiNavMode)expected, apiContext.NavigationMode);
        }

        [Fact]
        public void CloneKeepsSettingsAndResolvesModeAgainstNewNode()
        {
            var context = new NavigationContext(NodeWith(LsapiNavMode.NewTab)) { Postbody = new Postbody("a=1"), PutToHistory = false, StartUrl = "s" };
            // The context set no mode of its own, so the clone takes its new node's Inplace
            // instead of the old node's NewTab.
            var clone = context.Clone(NodeWith(LsapiNavMode.Inplace, "m"));

            // The post body is the same instance, not a copy.
            Assert.Same(context.Postbody, clone.Postbody);
            Assert.False(clone.PutToHistory);
            Assert.Equal("s", clone.StartUrl);
            Assert.Equal(LsapiNavMode.Inplace, clone.NavigationMode);
            // The nodes have the ids "n" and "m", so the contexts differ although the URLs match.
            Assert.NotEqual(context, clone);

            // In the API tree a mode set on the context carries over to the clone, and so does
            // Tag.
            var apiContext = new A.NavigationContext(new A.MutableNode(NodeTests.ApiConn, "x")) { NavigationMode = A.LsapiNavMode.SidePanel, Tag = 5 };
            var apiClone = apiContext.Clone(new A.MutableNode(NodeTests.ApiConn, "y"));
            Assert.Equal(A.LsapiNavMode.SidePanel, apiClone.NavigationMode);
            Assert.Equal(5, apiClone.Tag);
        }

        [Fact]
        public void ContextsAreEqualForSameNodeOrSameIdAndUrl()
        {
            var other = new Connection("c3", SyntheticRuntime.Instance);
            var context = new NavigationContext(NodeWith(LsapiNavMode.NewTab));

            // These four cases show: on the same connection, contexts are equal when the ids
            // match, whatever the URL or mode; across connections, ids and URLs must both match,
            // and two null URLs do not count as a match.
            Assert.Equal(context, new NavigationContext(NodeWith(LsapiNavMode.Inplace, url: null)));
            Assert.Equal(context, new NavigationContext(NodeWith(LsapiNavMode.NewTab, conn: other)));
            Assert.NotEqual(context, new NavigationContext(NodeWith(LsapiNavMode.NewTab, url: "https://h.test/b", conn: other)));
            Assert.NotEqual(new NavigationContext(NodeWith(LsapiNavMode.NewTab, url: null)),
                new NavigationContext(NodeWith(LsapiNavMode.NewTab, url: null, conn: other)));
        }

        [Fact]
        public void NavTargetRequestSplitsParametersFromTarget()
        {
            // Going by the checks below, "2" is read as the history, "x=1" as the post body and
            // "true" as the work-protect flag.
            var request = new NavTargetResolvingRequest("app?a=1 b", LsapiNavMode.NewTab, null, "2", "x=1", null, null,
                "T", null, null, "true", null, null);
            // With true, the text after '?' comes back encoded ('=' as %3D, the space as %20), and
            // the target is cut at the '?'.
            Assert.True(request.ContainsParameters(out var parameters, true));
            Assert.Equal("a%3D1%20b", parameters);
            Assert.Equal("app", request.TargetWithoutParameters);
            Assert.Equal(2, request.History);
            Assert.True(request.WorkProtect);
            Assert.Equal("x=1", request.PostBody.AsStringQuery);

            // With no '?' in the target, the parameters come from the separate parameter argument.
            var apiRequest = new A.NavTargetResolvingRequest("app", A.LsapiNavMode.NewTab, null, null, null, "p=1", null,
                null, null, null, null, null, null);
            Assert.True(apiRequest.ContainsParameters(out var apiParameters));
            Assert.Equal("p=1", apiParameters);
            Assert.Equal("app", apiRequest.TargetWithoutParameters);
        }

        [Fact]
        public void NavTargetRequestWithoutTargetHasNoParameters()
        {
            // An empty target gives no parameters and a null TargetWithoutParameters, even though
            // "p=1" is passed.
            var request = new NavTargetResolvingRequest("", LsapiNavMode.NewTab, null, null, null, "p=1", null,
                null, null, null, null, null, null);
            Assert.False(request.ContainsParameters(out var parameters));
            Assert.Null(parameters);
            Assert.Null(request.TargetWithoutParameters);
            // A history that is not a number makes the constructor throw FormatException.
            Assert.Throws<System.FormatException>(() => new NavTargetResolvingRequest("a", LsapiNavMode.NewTab, null, "x",
                null, null, null, null, null, null, null, null, null));
        }

        [Fact]
        public void ObnRequestReadsContextFromSessionNode()
        {
            // The session's node URL carries sap-nwbc-context percent-encoded, and the request
            // decodes it, so a%2Fb gives "a/b".
            var session = new Session(NodeWith(LsapiNavMode.NewTab, url: "https://h.test/a?sap-nwbc-context=a%2Fb&x=1"));
            var request = new OBNResolvingRequest("SYS", "Obj", "k=v", "display", null, "", LsapiNavMode.Inplace, session);
            Assert.Equal(NavigationRequestType.OBN, request.RequestType);
            Assert.Equal("a/b", request.DecodedNwbcContext);
            Assert.Null(request.ResolvingMode);
            // For OBN, the parameters are the third argument as given.
            Assert.True(request.ContainsParameters(out var parameters));
            Assert.Equal("k=v", parameters);

            var apiNode = new A.MutableNode(NodeTests.ApiConn, null, "N", "n", "https://h.test/a?sap-nwbc-context=c%20d", A.CanvasAppType.BrowserURL);
            var apiRequest = new A.OBNResolvingRequest("SYS", "Obj", null, "m", null, null, A.LsapiNavMode.Inplace, new A.Session(apiNode));
            Assert.Equal("c d", apiRequest.DecodedNwbcContext);
            // Without a session there is no node URL to read, so the context is null.
            Assert.Null(new A.OBNResolvingRequest("SYS", "Obj", null, "m", null, null, A.LsapiNavMode.Inplace, null).DecodedNwbcContext);
        }

        [Fact]
        public void WindowOpenAttributesParseFeatures()
        {
            // In the runtime tree, ';' and ',' both separate entries, names and values ignore
            // case, and empty entries are skipped.
            var attributes = WindowOpenAttributes.Parse("Width=400;height=300,forceExternalInNwbc=TRUE,,flag");
            Assert.Equal(400, attributes.Width);
            Assert.Equal(300, attributes.Height);
            Assert.True(attributes.ForceExternalInNwbc);
            attributes.WindowId = new WindowId("w1");
            Assert.Equal(new WindowId("w1"), attributes.WindowId);

            // In the API tree, a height that is not a number stays null, a name without a value
            // leaves the flag false, and an empty string sets nothing.
            var api = A.WindowOpenAttributes.Parse("height=abc,forceexternalinnwbc");
            Assert.Null(api.Height);
            Assert.False(api.ForceExternalInNwbc);
            Assert.False(A.WindowOpenAttributes.Parse("").HasAttributes);
            // the usual window.open style puts a space after each comma
            var spaced = WindowOpenAttributes.Parse("width=400, height=300, forceExternalInNwbc=true");
            var apiSpaced = A.WindowOpenAttributes.Parse("width=400, height=300, forceExternalInNwbc=true");
            Assert.Equal((400, 300, true), (spaced.Width, spaced.Height, spaced.ForceExternalInNwbc));
            Assert.Equal((400, 300, true), (apiSpaced.Width, apiSpaced.Height, apiSpaced.ForceExternalInNwbc));
            // Two API WindowIds built from null are not equal, while runtime WindowIds with the
            // same id are, as checked above.
            Assert.NotEqual(new A.WindowId(null), new A.WindowId(null));
        }

        /// <summary>
        /// xUnit passes each value boxed: a string, a short, an int or null; digit strings and
        /// either integer type are read, and anything else gives NotSpecified.
        /// </summary>
        [Theory]
        [InlineData("3", EpcmNavMode.SHOW_EXTERNAL_HEADERLESS)]
        [InlineData("x", EpcmNavMode.NotSpecified)]
        [InlineData((short)77, EpcmNavMode.SHOW_INPLACE_SIDEPANEL)]
        [InlineData(5, EpcmNavMode.SHOW_INPLACE_UNCHANGED_FRAMEWORK)]
        [InlineData(null, EpcmNavMode.NotSpecified)]
        public void EpcmNavModeParsesStringsAndNumbers(object value, EpcmNavMode expected)
        {
            // The value Parse is called on is no fallback: the API call on SHOW_INPLACE still
            // gives NotSpecified for "x" or null.
            Assert.Equal(expected, EpcmNavMode.NotSpecified.Parse(value));
            Assert.Equal((A.EpcmNavMode)expected, A.EnumExtensionMethods.Parse(A.EpcmNavMode.SHOW_INPLACE, value));
        }

        [Fact]
        public void NavModesConvertBetweenEpcmAndLsapi()
        {
            // LsapiNavMode parses the same way: "x" gives NotSpecified, not the Inplace it is
            // called on.
            Assert.Equal(LsapiNavMode.NewTab, LsapiNavMode.Inplace.Parse("2"));
            Assert.Equal(LsapiNavMode.NotSpecified, LsapiNavMode.Inplace.Parse("x"));
            Assert.Equal(LsapiNavMode.SidePanel, EpcmNavMode.SHOW_INPLACE_SIDEPANEL.ToLsapiNavMode());
            // An EPCM value with no named member becomes NewTab.
            Assert.Equal(LsapiNavMode.NewTab, ((EpcmNavMode)42).ToLsapiNavMode());
            Assert.Equal(EpcmNavMode.SHOW_EXTERNAL_PORTAL, LsapiNavMode.NewShellWindow.ToEpcmNavMode());
            // SidePanel does not map back to SHOW_INPLACE_SIDEPANEL but to SHOW_EXTERNAL.
            Assert.Equal(EpcmNavMode.SHOW_EXTERNAL, LsapiNavMode.SidePanel.ToEpcmNavMode());
            Assert.Equal(A.LsapiNavMode.NewAppWindowHeaderless, A.EnumExtensionMethods.ToLsapiNavMode(A.EpcmNavMode.SHOW_EMBEDDED_EXTERNAL_HEADERLESS));
            Assert.Equal(A.LsapiNavMode.NewTab, A.EnumExtensionMethods.ToLsapiNavMode(A.EpcmNavMode.SHOW_EXTERNAL));
        }

        [Fact]
        public void EnumsConvertTypesAndBusinessLines()
        {
            Assert.Equal(BusinessLine.BL_SAP, Enums.ToBusinessLine("SAP"));
            // A business line text it does not know gives BL_OTHER, and null gives BL_NONE.
            Assert.Equal(BusinessLine.BL_OTHER, Enums.ToBusinessLine("X"));
            Assert.Equal(BusinessLine.BL_NONE, com.sap.nw.nwbc.model.api.Enums.ToBusinessLine(null));
            Assert.Equal(CanvasType.SapGui, CanvasAppType.SapguiTransaction.ToCanvasType());
            Assert.Equal(CanvasType.Browser, CanvasAppType.BrowserJoule.ToCanvasType());
            Assert.Equal(A.CanvasType.WPF, com.sap.nw.nwbc.model.api.Enums.ToCanvasType(A.CanvasAppType.WPFServiceMap));
            Assert.Equal(CanvasAppType.BrowserFiori, AppType.FLP.ToCanvasAppType());
            // An unknown app type falls back to a plain browser URL canvas.
            Assert.Equal(A.CanvasAppType.BrowserURL, com.sap.nw.nwbc.model.api.Enums.ToCanvasAppType(A.AppType.UNKNOWN));
            Assert.Equal(AppType.WD, CanvasAppType.BrowserWebDynpro.ToAppType());
            // SAPGUI favorites count as SAPGUI connections, and ABAP maps to the R3 id.
            Assert.Equal(ConnectionType.SAPGUI, NwbcConnectionTypeID.SAPGUI_FAVORITE.ToConnectionType());
            Assert.Equal(NwbcConnectionTypeID.R3, ConnectionType.ABAP.ToConnectionTypeID());
            Assert.Equal(2, ConnectionType.SAPGUI.ToBackendConnectionType());
            // The backend type is a number, and PORTAL_SUITE gives -1.
            Assert.Equal(-1, A.EnumExtensionMethods.ToBackendConnectionType(A.ConnectionType.PORTAL_SUITE));
        }
    }
}
