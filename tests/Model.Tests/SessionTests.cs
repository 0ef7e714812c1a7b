/*
 * Unit tests for the runtime session model and its API counterpart: session bookkeeping and id
 * lookup, idle timers, author equality, the system info summary line, and UI status notifications.
 * Two small fakes stand in for the idle timer and the status handler, so tests can check disposal
 * and the order of calls. UiStatus tests share a static handler, so they sit in the "global state"
 * collection and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using com.sap.nw.nwbc.model.api;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.plugin_api;
using Xunit;
using A = com.sap.nw.nwbc.model.api.runtime;

namespace Model.Tests
{
    /// <summary>
    /// Records only whether Dispose ran. Session.RemoveIdleTimer is expected to dispose the timer
    /// it holds, and the test checks that flag.
    /// </summary>
    internal class FakeIdleTimer : IIdleTimer, IDisposable
    {
        public bool Disposed;
        public void Stop() { }
        public void Start() { }
        public void Reset() { }
        public TimeSpan IdleTime => TimeSpan.Zero;
        public void Dispose() => Disposed = true;
    }

    internal class RecordingUiStatusHandler : IUiStatusHandler
    {
        /// <summary>
        /// Each handler call adds "started " or "finished " plus the translated message, so a test
        /// can compare the calls and their order.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        public void Started(UiStatus uiStatus) => Calls.Add("started " + uiStatus.TranslatedMessage);
        public void Finished(UiStatus uiStatus) => Calls.Add("finished " + uiStatus.TranslatedMessage);
    }

    public class SessionTests
    {
        /// <summary>
        /// Builds a browser URL node on the shared test connection; the id must differ between
        /// nodes so that the sessions and authors can be told apart.
        /// </summary>
        private static MutableNode Node(string id, string name = "N", string url = "https://h.test/a") =>
            new MutableNode(NodeTests.Conn, null, name, id, url, CanvasAppType.BrowserURL);

        [Fact]
        public void SessionTracksRelatedSessionsNodeAndHandlers()
        {
            var session = new Session(Node("s1"));
            var opener = session.CreateNewSession(Node("s2"));
            // The second add of the same id and the add of the session's own id must both be
            // ignored, leaving exactly one related session.
            session.AddRelatedSessionId(opener.Id);
            session.AddRelatedSessionId(opener.Id);
            session.AddRelatedSessionId(session.Id);
            Assert.Same(opener.Id, Assert.Single(session.RelatedSessions));
            // After removal the list is null, not empty.
            session.RemoveRelatedSession();
            Assert.Null(session.RelatedSessions);

            var replacement = Node("s3", "Other");
            var changed = 0;
            // The handler checks that Node already holds the replacement when NodeChanged fires,
            // so the event must be raised after the assignment.
            session.NodeChanged += (s, e) => { changed++; Assert.Same(replacement, ((Session)s).Node); };
            session.ReplaceNode(replacement);
            Assert.Equal(1, changed);
            // ToString ends with the name of the current node, here "Other".
            Assert.EndsWith("-> Other}", session.ToString());

            session.SetScriptHandler(() => 42);
            Assert.Equal(42, session.ScriptHandler());
            var timer = new FakeIdleTimer();
            session.IdleTimer = timer;
            session.RemoveIdleTimer();
            Assert.True(timer.Disposed);
            // Parsing an id's own string form must give back the same instance, not an equal copy;
            // an unknown number such as #0 gives null.
            Assert.Same(session.Id, session.Id.ToString().FetchSessionId());
            Assert.Null("cs-session:#0".FetchSessionId());
            Assert.Throws<ArgumentNullException>(() => new Session(null));

            // The ids are created and dropped at once. After a full collection and pending
            // finalizers, each registry of created ids must hold fewer than 500 of them, so the
            // registries must not keep unreferenced ids alive.
            for (var i = 0; i < 1000; i++) { new SessionId(); new A.SessionId(); }
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.True(SessionId._createdIds.Count < 500 && A.SessionId._createdIds.Count < 500);
        }

        [Fact]
        public void ApiSessionCreatesIdleTimerActiveOnlyForApps()
        {
            // Of the three API sessions, only the BrowserBSP node that is not the index page gets
            // an active idle timer. The index page id and a BrowserURL node both get an inactive
            // one.
            var app = new A.Session(new A.MutableNode(NodeTests.ApiConn, null, "N", "a", "u", A.CanvasAppType.BrowserBSP));
            var index = new A.Session(new A.MutableNode(NodeTests.ApiConn, null, "N", "__INDEX_PAGE__", "u", A.CanvasAppType.BrowserBSP));
            var url = new A.Session(new A.MutableNode(NodeTests.ApiConn, null, "N", "b", "u", A.CanvasAppType.BrowserURL));

            Assert.True(app.IdleTimer.IsActive);
            // Repeated reads of IdleTimer must return the same instance.
            Assert.Same(app.IdleTimer, app.IdleTimer);
            Assert.False(index.IdleTimer.IsActive);
            Assert.False(url.IdleTimer.IsActive);
            app.AddRelatedSessionId(url.Id);
            Assert.Same(url.Id, Assert.Single(app.RelatedSessions));
            Assert.Same(url.Id, A.SessionIdConversionExtension.FetchSessionId(url.Id.ToString()));
            // Session ids print with the "cs-session:#" prefix, which the id lookup parses back.
            Assert.StartsWith("cs-session:#", url.Id.ToString());
        }

        [Fact]
        public void AuthorsCompareByKeyNotDisplayText()
        {
            var s1 = new Session(Node("x1"));
            Assert.Equal(Author.ForShell(), Author.ForShell());
            // Two side panel authors built from different node ids but the same name compare
            // equal, while a Joule author never equals a side panel author.
            Assert.True(Author.ForSidepanel(Node("p1", "Panel")) == Author.ForSidepanel(Node("p2", "Panel")));
            Assert.True(Author.ForSidepanel(Node("p1", "Panel")) != Author.ForJoule(Node("p1", "Panel2")));
            Assert.Equal("<Sidepanel: #p1 (Panel)>", Author.ForSidepanel(Node("p1", "Panel")).ToString());
            // Plugin authors print the extension's implementation type.
            Assert.Equal("<Plugin: Ext>", Author.ForPlugin(new ExtensionInfo { ImplementationType = "Ext" }).ToString());
            Assert.Equal(Author.ForCanvas(s1), Author.ForCanvas(s1));
            Assert.NotEqual(Author.ForCanvas(s1), Author.ForCanvas(new Session(Node("x2"))));
            // A canvas author without a session must still hash the same way each time.
            Assert.Equal(Author.ForCanvas(null).GetHashCode(), Author.ForCanvas(null).GetHashCode());
            // The equality operator must handle a null right operand and return false.
            Assert.False(Author.ForShell() == null);

            var apiNode = new A.MutableNode(NodeTests.ApiConn, null, "Canvas", "c", "u", A.CanvasAppType.BrowserURL);
            Assert.Equal(A.Author.ForCanvas(apiNode), A.Author.ForCanvas(apiNode));
            Assert.NotEqual(A.Author.ForShell(), A.Author.ForSidepanel(apiNode));
            // API canvas authors print the node id and name as "<MainCanvas: #c (Canvas)>".
            Assert.Equal("<MainCanvas: #c (Canvas)>", A.Author.ForCanvas(apiNode).ToString());
        }

        [Theory]
        [InlineData(null, null, null, "SID (100) | JDOE [EN]")]
        [InlineData("2", "quartz", SapGuiSncState.Encrypted, "SID (2) 100 | JDOE [EN]")]
        public void SystemInfoDataSummarisesAndReadsStatusBar(string sessionNr, string design, SapGuiSncState? snc, string expected)
        {
            // With no design there is no status bar, and snc stays null; snc.Value is read only on
            // the branch that builds a bar.
            var bar = design == null ? null : new SapGuiStatusBarInfo
            {
                UsedDesign = design, SncStateValue = snc.Value, ScriptingState = SapGuiScriptingState.Running, PersonasTooltip = "p"
            };
            // Summary traced: with no session number the client goes in parentheses, "SID (100)".
            // With session "2" the number takes the parentheses and the client follows, "SID (2)
            // 100", then "| user [language]".
            var data = new SystemInfoData("100", "SID", "EN", "JDOE", sessionNr, sapGuiStatusBarInfo: bar);
            Assert.Equal(expected, data.ToString());
            // In the runtime class, Belize, SNC, scripting state and Personas tooltip all come
            // from the status bar. Without one they fall back to false, Disabled and "".
            Assert.Equal(bar != null, data.IsBelizeEnabled);
            Assert.Equal(bar != null, data.IsSncEnabled);
            Assert.Equal(bar != null ? SapGuiScriptingState.Running : SapGuiScriptingState.Disabled, data.SapGuiScriptingState);
            Assert.Equal(bar != null ? "p" : "", data.PersonasTooltip);

            var apiBar = design == null ? null : new A.SapGuiStatusBarInfo { UsedDesign = design, SncStateValue = (A.SapGuiSncState)snc.Value };
            var apiData = new A.SystemInfoData("100", "SID", "EN", "JDOE", sessionNr, sapGuiStatusBarInfo: apiBar);
            Assert.Equal(expected, apiData.ToString());
            // The API class reports Belize as off even when a bar with a design is given, but it
            // still reads SNC from the bar.
            Assert.False(apiData.IsBelizeEnabled);
            Assert.Equal(bar != null, apiData.IsSncEnabled);
            Assert.Equal("", apiData.ScriptingTooltip);
        }

        [Fact]
        public void SystemInfoDataWithoutLoadedBackendStaysEmpty()
        {
            // A null connection leaves every part empty, but the separators remain: " () |  []".
            Assert.Equal(" () |  []", new SystemInfoData((Connection)null).ToString());
            // With a connection whose backend data is not loaded, the system id and scripting
            // tooltip are null rather than "".
            var data = new SystemInfoData(NodeTests.Conn);
            Assert.Null(data.SystemId);
            Assert.Null(data.ScriptingTooltip);
        }
    }

    [Collection("global state")]
    public class UiStatusTests
    {
        [Fact]
        public void UiStatusNotifiesHandlerAndRecordsEnd()
        {
            var handler = new RecordingUiStatusHandler();
            // SetHandler is static, so the handler stays registered for all later UiStatus
            // instances until it is reset.
            Assert.True(typeof(UiStatus).GetMethod(nameof(UiStatus.SetHandler)).IsPublic);   // the shell registers its handler
            UiStatus.SetHandler(handler);
            try
            {
                // Disposing the status ends it, which reports Finished to the handler.
                using (var status = new UiStatus(new CanvasWindowId(), "Loading"))
                {
                    // While running, ToString carries "(running)" before the message.
                    Assert.EndsWith("(running) Loading", status.ToString());
                }
                Assert.Equal(new[] { "started Loading", "finished Loading" }, handler.Calls);
            }
            finally
            {
                // Resetting in finally keeps the recording handler from receiving statuses in
                // later tests of the collection.
                UiStatus.SetHandler(null);
            }
        }

        [Fact]
        public void UiStatusWithoutHandlerRecordsEndAndRejectsMissingArguments()
        {
            // Clears any handler left by another test, so Finished runs with no handler
            // registered.
            UiStatus.SetHandler(null);
            var status = new UiStatus(new CanvasWindowId(), "Saving");
            status.Finished();
            Assert.DoesNotContain("(running)", status.ToString());
            // A finished status prints as "#<number> <start>-<end> <message>", with times made of
            // digits, colons and dots.
            Assert.Matches(@"^#\d+ [\d:.]+-[\d:.]+ Saving$", status.ToString());
            Assert.Throws<ArgumentNullException>(() => new UiStatus(null, "m"));
            // An empty message is rejected with ArgumentNullException, the same as a null window
            // id.
            Assert.Throws<ArgumentNullException>(() => new UiStatus(new CanvasWindowId(), ""));
        }
    }
}
