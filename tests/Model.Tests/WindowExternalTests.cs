/*
 * Tests for the window external host object, the EPCM event and navigation API with its sidepanel
 * variant, the JS console and the post-body helpers. The nested Page wires a stub connection, a
 * session on a node URL, a TestHost and a TestEpcm to each other. Its Execute method is the script
 * executor through which the EPCM calls subscriber callbacks: each call is recorded in Calls and
 * answered with Answer. A remoting proxy records calls on the session context events as strings,
 * so tests can check what the EPCM reports to the runtime.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using com.sap.nw.nwbc.browser;
using com.sap.nw.nwbc.extension_api.datacontext;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.model.api.windowexternal;
using com.sap.nw.nwbc.model.api.windowexternal.implementation;
using Xunit;
using WindowExternalAbstract = com.sap.nw.nwbc.model.api.windowexternal.WindowExternalAbstract;
using EmptyWindowExternal = com.sap.nw.nwbc.model.api.windowexternal.EmptyWindowExternal;
using SessionContextEvents = com.sap.nw.nwbc.model.runtime.ISessionContextEvents;

namespace Model.Tests
{
    // The EPCM checks the process-wide unusable flag on every eventing and navigation call.
    [Collection("global state")]
    public class WindowExternalTests
    {
        /// <summary>
        /// Subscribing inquiryProtection in this namespace gives the dirty queries a callback to
        /// ask the page through.
        /// </summary>
        const string WorkProtect = "urn:com.sapportals.portal:workprotect";

        [Fact]
        public void HostObjectRaisesItsEventsWithTheArgsHandlersFill()
        {
            var host = new Page().Host;
            var seen = new List<object>();
            var proxy = new Proxy();
            // The value a handler writes to ScriptToExecuteInScope is what scriptReady returns:
            // "u/" + True + "9" gives "u/True9".
            host.ScriptObjectAvailable += (s, e) => e.ScriptToExecuteInScope = e.Url + e.TopLevel + e.DocumentMode;
            host.MessagePosted += (s, e) => seen.Add(e.Message + e.TargetOrigin + e.TargetWindowId + e.Origin + e.SourceWindowId);
            host.WindowOpening += (s, e) => seen.Add(e.WindowId + e.OpenerWindowId + e.Features + e.OpenerProxy);
            host.MessageReceiverRegistered += (s, e) => seen.Add(e.Receiver + e.WindowId + e.CurrentLocation);
            host.PopupResize += (s, e) => seen.Add(e.Width + "x" + e.Height);
            // getWindowProxy returns whatever the handler stores, here the proxy only for the
            // window named "w".
            host.WindowProxyRequested += (s, e) => e.WindowProxy = e.WindowName == "w" ? proxy : null;
            host.WindowProxiesUpdate += (s, e) => seen.Add(e.ClientWindowId + e.ClientLocation + e.ScriptExecutor + e.MessageDispatcher);

            Assert.Equal("u/True9", host.scriptReady("u/", true, "9"));
            host.postMessage("m", "to", "tw", "o", "sw");
            host.windowOpening("w", "ow", "f", "p");
            host.registerMessageReceiver("r", "w", "l");
            // The double 10.6 is rounded to 11 and the string "20" is parsed, as the "11x20" entry
            // shows.
            host.resizeNwbcPopup(10.6, "20");
            Assert.Same(proxy, host.getWindowProxy("w", "c", "l", null, null));
            host.UpdateWindowProxies("c", "l", "x", "d");
            // Each call raised exactly one event, and its arguments reached the args in call
            // order.
            Assert.Equal(new object[] { "mtotwosw", "wowfp", "rwl", "11x20", "clxd" }, seen);

            host.SetOpenerProxy("opener");
            var context = new DataContext();
            host.SetDataContext(context);
            Assert.Equal("opener", host.OpenerProxy);
            Assert.Same(context, host.DataContext);
            // A new host is disabled until Enabled is set.
            Assert.False(host.IsEnabled());
            host.Enabled = true;
            Assert.True(host.IsEnabled());
        }

        [Fact]
        public void EmptyWindowExternalRelaysTheSameEvents()
        {
            var empty = new EmptyWindowExternal();
            var proxy = new Proxy();
            var seen = new List<object>();
            empty.ScriptObjectAvailable += (s, e) => e.ScriptToExecuteInScope = e.Url;
            empty.WindowProxyRequested += (s, e) => e.WindowProxy = proxy;
            empty.PopupResize += (s, e) => seen.Add(e.Width + "x" + e.Height);
            empty.MessagePosted += (s, e) => seen.Add(e.Message);

            // "7" and 8.4 give 7x8. The non-numeric "x" in the next call raises nothing.
            empty.resizeNwbcPopup("7", 8.4);
            empty.resizeNwbcPopup("x", 8);
            empty.postMessage("m", null, null, null, null);
            empty.SetOpenerProxy("opener");

            // With the handler set, scriptReady returns the script the handler wrote, not a
            // default.
            Assert.Equal("u", empty.scriptReady("u", false, null));
            Assert.Same(proxy, empty.getWindowProxy("w", null, null, null, null));
            Assert.Equal(new object[] { "7x8", "m" }, seen);
            Assert.Equal("opener", empty.OpenerProxy);
        }

        [Theory]
        [InlineData("wide", 20)]
        public void ResizeNwbcPopupIgnoresValuesThatAreNoInt(object width, object height)
        {
            var host = new Page().Host;
            var raised = new List<IPopupResizeEventArgs>();
            host.PopupResize += (s, e) => raised.Add(e);

            host.resizeNwbcPopup(width, height);

            Assert.Empty(raised);
        }

        [Fact]
        public void EpcmSubscribersAreCalledThroughTheScriptExecutor()
        {
            var page = new Page();
            var epcm = page.Epcm;

            var id = epcm.subscribeEvent("ns", "done", "cb", "scope");
            // The id is built from namespace, "$$", name, "#" and a counter starting at 0.
            Assert.Equal("ns$$done#0", id);
            // Subscribing the same callback and scope again returns the first id instead of adding
            // a second subscription.
            Assert.Equal(id, epcm.subscribeEvent("ns", "done", "cb", "scope"));
            Assert.True(epcm.IsSubscribed("ns", "done"));
            Assert.False(epcm.IsSubscribed("ns", "other"));

            page.Answer = "ok";
            object result = null;
            // The subscriber is called through the page's executor, and what it returns (Answer)
            // becomes the result.
            epcm.InternalRaiseEvent("ns", "done", "data", null, ref result, false, false);
            Assert.Equal("ok", result);
            var call = Assert.Single(page.Calls);
            // The executor receives the callback, the scope and an IEpcmEvent carrying namespace,
            // name and data.
            Assert.Equal(("cb", "scope", "ns", "done", (object)"data"), call);

            // An opener event both reaches the subscriber, which raises the call count to 2, and
            // is reported to the session context events.
            epcm.receiveOpenerEvent("ns", "done", "p");
            Assert.Equal(new[] { "EvReceiveEvent(ns,done,p)" }, page.Recorder.Calls);
            Assert.Equal(2, page.Calls.Count);
            // A received event for a namespace and name with no subscriber adds no session event.
            epcm.receiveEvent("ns", "other", "q");
            Assert.Single(page.Recorder.Calls);
        }

        [Fact]
        public void SubscribeEventReliableReplaysTheLastRaisedEvent()
        {
            var page = new Page();
            object result = null;
            // raiseEvent with true remembers each event, so the second raise replaces "old" as the
            // last one.
            page.Epcm.raiseEvent("ns", "e", "old", null, true, ref result);
            page.Epcm.raiseEvent("ns", "e", "new", null, true, ref result);

            // A reliable subscribe replays only the last remembered event, so the subscriber sees
            // "new" once.
            page.Epcm.subscribeEventReliable("ns", "e", "cb");
            page.Epcm.subscribeEventReliable("ns", "e", "cb");   // the same callback again replays nothing

            Assert.Equal(new object[] { "new" }, page.Calls.ConvertAll(c => c.Data));
        }

        [Fact]
        public void ASubscriberMayUnsubscribeWhileHandlingTheEvent()
        {
            var page = new Page();
            var called = new List<object>();
            EpcmApi epcm = null;
            // Each callback unsubscribes by the scope it was given. Its subscription id equals
            // that scope, so the callback removes its own subscription mid-raise.
            epcm = new TestEpcm(EpcmApi.Features.All, (callback, scope, args) =>
            {
                called.Add(callback);
                epcm.unsubscribeEvent("ns", null, scope);
                return null;
            }) { WindowExternal = page.Host };
            epcm.subscribeEvent("ns", "e", "a", "ns$$e#0");
            epcm.subscribeEvent("ns", "e", "b", "ns$$e#1");
            object result = null;

            epcm.InternalRaiseEvent("ns", "e", "data", null, ref result, false, false);

            // Both subscribers are still called although the first removes itself while the event
            // is being raised. Afterwards none remain.
            Assert.Equal(new object[] { "a", "b" }, called);
            Assert.False(epcm.IsSubscribed("ns", "e"));
        }

        [Fact]
        public void AnErrorObjectIsNullWhenTheHandlerGivesNoWindow()
        {
            var error = new InvalidOperationException("m");
            // Both helper variants return null when the window function returns null.
            Assert.Null(com.sap.nw.nwbc.model.api.JsHelper.CreateJsErrorObject(error, () => null));
            Assert.Null(com.sap.nw.nwbc.model.runtime.JsHelper.CreateJsErrorObject(error, () => null));
        }

        [Theory]
        [InlineData("id", true, true)]
        [InlineData("name", false, true)]
        [InlineData("namespace", false, false)]
        public void UnsubscribeEventRemovesByIdThenNameThenNamespace(string by, bool aLeft, bool bLeft)
        {
            // Two subscriptions on "a" and one on "b". Removing by id drops only the first, by
            // name drops all of "a", and by namespace drops everything in "ns".
            var epcm = new Page().Epcm;
            var id = epcm.subscribeEvent("ns", "a", "cb1");
            epcm.subscribeEvent("ns", "a", "cb2");
            epcm.subscribeEvent("ns", "b", "cb1");

            epcm.unsubscribeEvent("ns", by == "namespace" ? null : "a", by == "id" ? id : null);

            Assert.Equal(aLeft, epcm.IsSubscribed("ns", "a"));
            Assert.Equal(bLeft, epcm.IsSubscribed("ns", "b"));
        }

        [Fact]
        public void EventingAndNavigationAreRefusedWithoutTheFeatureOrWhenUnusable()
        {
            var navigationOnly = new Page(EpcmApi.Features.Navigation).Epcm;
            // A page with only navigation refuses subscribing, and one with only eventing refuses
            // navigating, each with UnauthorizedAccessException.
            Assert.Throws<UnauthorizedAccessException>(() => navigationOnly.subscribeEvent("ns", "e"));
            Assert.Throws<UnauthorizedAccessException>(() => new Page(EpcmApi.Features.Eventing).Epcm.doNavigate("app"));

            var epcm = new Page().Epcm;
            object result = null;
            // Local raising is accepted for the browser namespace. Other namespaces throw an
            // exception whose message is the session node's URL.
            epcm.raiseEventLocal("urn:com.sapportals.portal:browser", "load", null, null, ref result);
            var e = Assert.Throws<NotImplementedException>(() => epcm.raiseEventLocal("ns", "e", null, null, ref result));
            Assert.Equal("https://page.test/app", e.Message);

            // MakeUnusable is one-way: the flag is put back through reflection afterwards.
            var unusable = typeof(WindowExternalAbstract).GetField("_unusable", BindingFlags.NonPublic | BindingFlags.Static);
            WindowExternalAbstract.MakeUnusable("closed");
            try
            {
                Assert.True(WindowExternalAbstract.Unusable);
                var refused = Assert.ThrowsAny<SystemException>(() => epcm.subscribeEvent("ns", "e"));
                // The refusal carries the type name UnauthorizedAccessException would not have,
                // and the text passed to MakeUnusable.
                Assert.Equal(("UnusableException", "closed"), (refused.GetType().Name, refused.Message));
            }
            finally
            {
                unusable.SetValue(null, false);
            }
        }

        [Fact]
        public void SidepanelForwardsToItsMainEpcm()
        {
            var page = new Page();
            var helper = new LShape();
            // The main EPCM gets its own helper, so that the sidepanel's Helper can be seen to
            // come from the main one.
            var main = new TestEpcm(EpcmApi.Features.All, page.Execute, helper) { WindowExternal = page.Host };
            var side = new SidepanelEpcmApi(EpcmApi.Features.All, page.Execute);
            side.SetMainEpcm(main);
            main.subscribeEvent("ns", "e", "main");
            side.subscribeEvent("ns", "e", "side");
            object result = null;

            side.raiseEvent("ns", "e", "1", null, true, ref result);
            side.RaiseEventInSidepanel("ns", "e", "2", ref result);
            side.RaiseEventInSidepanelAndMainCanvas("ns", "e", "3", ref result);

            Assert.Same(helper, side.Helper);
            // raiseEvent on the side reaches main and then side. RaiseEventInSidepanel reaches
            // only the side. RaiseEventInSidepanelAndMainCanvas reaches the side and then main.
            Assert.Equal(new object[] { "main1", "side1", "side2", "side3", "main3" },
                page.Calls.ConvertAll(c => c.Callback + (string)c.Data));
        }

        [Fact]
        public void SidepanelSubscribingReliablyGetsTheMainCanvasHistory()
        {
            var page = new Page();
            var side = new SidepanelEpcmApi(EpcmApi.Features.All, page.Execute);
            side.SetMainEpcm(page.Epcm);
            object result = null;
            page.Epcm.raiseEvent("ns", "e", "1", null, true, ref result);

            // The side has no remembered event of its own, so the replayed "1" comes from the main
            // EPCM's history.
            side.subscribeEventReliable("ns", "e", "side");

            Assert.Equal(new object[] { "side1" }, page.Calls.ConvertAll(c => c.Callback + (string)c.Data));
        }

        [Fact]
        public void SidepanelWithoutMainEpcmRaisesOnlyInItself()
        {
            var page = new Page();
            var side = new SidepanelEpcmApi(EpcmApi.Features.All, page.Execute);
            side.subscribeEvent("ns", "e", "side");
            object result = null;

            side.raiseEvent("ns", "e", "1", null, true, ref result);
            side.subscribeEventReliable("ns", "e", "side");
            side.RaiseEventInSidepanelAndMainCanvas("ns", "e", "2", ref result);

            Assert.Null(side.Helper);
            // Without a main EPCM, raiseEvent and the reliable subscribe add no call, Helper is
            // null, and only RaiseEventInSidepanelAndMainCanvas reaches the side subscriber.
            Assert.Equal(new object[] { "2" }, page.Calls.ConvertAll(c => c.Data));
        }

        [Fact]
        public void DoNavigateHandsTheResolvedRequestToTheConnection()
        {
            var page = new Page(type: ConnectionType.PORTAL_SUITE);
            var body = new object[] { new Dictionary<string, object> { { "name", "a" }, { "value", "x y" } } };

            // A blank target returns false and never reaches the connection.
            Assert.False(page.Epcm.doNavigate("   "));
            Assert.Null(page.Conn.Request);
            // The true result is the one TestConnection.ResolveAndNavigate returns.
            Assert.True(page.Epcm.doNavigate("app?x=1", "2", "width=5", "", 1, "Title", "ctx", body));

            var request = page.Conn.Request;
            Assert.Equal("app?x=1", request.NavigationTarget);
            Assert.Equal(LsapiNavMode.NewShellWindow, request.Mode);
            Assert.Matches("^WID[0-9]+$", request.WinName);
            // The name/value pair encodes as "a=x%20y&", and the UsePost and RelativeNavBase
            // parameters are appended after it, which gives the doubled ampersand.
            Assert.Equal("a=x%20y&&UsePost=true&RelativeNavBase=", request.PostBody.AsStringQuery);
            // Features, title, context and history are passed to the request unchanged.
            Assert.Equal(((object)"width=5", "Title", "ctx", 1), (request.WinFeatures, request.TargetTitle, request.Context, request.History));
            Assert.Same(page.Host.Session, request.Session);
        }

        [Theory]
        [InlineData(null, null, false, LsapiNavMode.NewTab)]
        [InlineData("0", null, false, LsapiNavMode.Inplace)]
        [InlineData("3", "f", false, LsapiNavMode.NewAppWindowHeaderless)]
        [InlineData("0", null, true, LsapiNavMode.SidePanel)]
        public void DoNavigateTakesTheModeFromModeFeaturesAndSidepanel(string mode, string features, bool sidepanel, LsapiNavMode expected)
        {
            var page = new Page();
            var epcm = sidepanel ? new SidepanelEpcmApi(EpcmApi.Features.All, page.Execute) { WindowExternal = page.Host } : (EpcmApi)page.Epcm;

            epcm.doNavigate("app", mode, features);

            Assert.Equal(expected, page.Conn.Request.Mode);
        }

        [Fact]
        public async Task DirtyStateAsksThePageWhenNotSetLocally()
        {
            var page = new Page();
            var host = page.Host;
            host.Lsapi = new LShape();
            page.Epcm.subscribeEvent(WorkProtect, "inquiryProtection", "cb");

            // With the array answer, local, global and host dirty all report true, while getDirty
            // stays false because nothing was set locally.
            page.Answer = new Response { Result = new object[] { false, true } };
            Assert.False(page.Epcm.getDirty());
            Assert.True(page.Epcm.getLocalDirty());
            Assert.True(page.Epcm.getGlobalDirty());
            Assert.True(await host.IsDirty());

            page.Answer = new Response { Result = false };
            Assert.False(page.Epcm.getGlobalDirty());
            Assert.False(await host.IsDirty());
            // Once setDirty(true) is called, getDirty and IsDirty report true even though the page
            // now answers false.
            page.Epcm.setDirty(true);
            Assert.True(page.Epcm.getDirty());
            Assert.True(await host.IsDirty());
            Assert.Equal(5, page.Calls.Count);
        }

        [Fact]
        public void DsmKeysVersionAndPopupSize()
        {
            var page = new Page();
            var dsm = page.Epcm.dsm;
            int changed = 0;
            dsm.AttributeKeyChanged += (s, e) => changed++;

            dsm.registerAll("view", "key", "ts");
            // The attribute key joins key and ts with an encoded "&". The view is not part of it.
            Assert.Equal("key%26ts", dsm.AttributeKey);
            dsm.registerFullKey("key");
            // A full key registration leaves AttributeKey null. Each of the two registrations
            // raised the change event.
            Assert.Null(dsm.AttributeKey);
            Assert.Equal(2, changed);
            // The dsm property returns the same instance on each access.
            Assert.Same(dsm, page.Epcm.dsm);

            Assert.Equal(6, page.Epcm.getVersion());
            Assert.Equal(0, page.Epcm.getUAType());
            page.Epcm.nwbcSetPopupSize(300, "200");
            // The popup size is reported to the session context events with the numbers as given
            // and the host session's id.
            Assert.Equal(new[] { "EvEPCMSetPopupSize(300,200," + page.Host.Session.Id + ")" }, page.Recorder.Calls);
        }

        [Fact]
        public void ConsoleRaisesLinesWithTheirLevel()
        {
            var console = new JsConsole();
            var lines = new List<string>();
            console.ConsoleWriteline += (s, e) => lines.Add(e.Level + ":" + e.Text);
            console.ClearConsole += (s, e) => lines.Add("clear");

            console.log("l");
            console.info("i");
            console.warn("w");
            console.error("e");
            console.debug("d");
            // A passing assertion writes nothing. A failing one writes its text at Assert level.
            console.assert(true, "hidden");
            console.assert(false, "a");
            console.clear();

            Assert.Equal(new[] { "Log:l", "Info:i", "Warn:w", "Error:e", "Debug:d", "Assert:a", "clear" }, lines);
        }

        [Fact]
        public async Task ScriptValuesBecomePostBodies()
        {
            var pairs = new object[] { new Dictionary<string, object> { { "name", "a" }, { "value", "1" } }, "script pair" };
            com.sap.nw.nwbc.model.api.runtime.ScriptExecutor executor =
                (o, method, args) => method == "get_name" ? "b" : (object)"x&y";
            com.sap.nw.nwbc.model.runtime.ScriptExecutor asyncExecutor =
                (o, method, args, invalid) => Task.FromResult(executor(o, method, args));

            // The dictionary pair is read directly. The other pair is read through the executor,
            // and its value is encoded as x%26y.
            Assert.Equal("a=1&b=x%26y&", com.sap.nw.nwbc.model.api.JsHelper.GetJsPostBodyForDoNavigate(pairs, false, executor).AsStringQuery);
            Assert.Equal("a=1&b=x%26y&", (await com.sap.nw.nwbc.model.runtime.JsHelper.GetJsPostBodyForDoNavigate(pairs, false, asyncExecutor)).AsStringQuery);
            // Without an executor the script pair contributes only an empty "&".
            Assert.Equal("a=1&&", com.sap.nw.nwbc.model.api.JsHelper.GetJsPostBodyForDoNavigate(pairs, false).AsStringQuery);
            // A string body is kept as is, and with true the UsePost and RelativeNavBase
            // parameters are appended.
            Assert.Equal("a=1&UsePost=true&RelativeNavBase=", com.sap.nw.nwbc.model.api.JsHelper.GetJsPostBodyForDoNavigate("a=1", true).AsStringQuery);
            Assert.Equal("a=1&UsePost=true&RelativeNavBase=", (await com.sap.nw.nwbc.model.runtime.JsHelper.GetJsPostBodyForDoNavigate("a=1", true)).AsStringQuery);
            // A null body still yields a post body object, but its query string is null.
            Assert.Null(com.sap.nw.nwbc.model.api.JsHelper.GetJsPostBodyForDoNavigate(null, true).AsStringQuery);
        }

        /// <summary>The shell's side: one page with its session, connection, window external and EPCM.</summary>
        class Page
        {
            /// <summary>
            /// One entry for each subscriber call made through Execute, so tests can check order
            /// and content.
            /// </summary>
            public readonly List<(object Callback, string Scope, string Namespace, string Name, object Data)> Calls =
                new List<(object, string, string, string, object)>();
            public readonly EventsRecorder Recorder = new EventsRecorder();
            public readonly TestConnection Conn;
            public readonly TestHost Host;
            public readonly TestEpcm Epcm;
            /// <summary>
            /// Returned from every Execute call, so the test decides what the subscribers "answer".
            /// </summary>
            public object Answer;

            public Page(EpcmApi.Features features = EpcmApi.Features.All, ConnectionType type = ConnectionType.FIORI)
            {
                // The runtime's session context events are the recorder's proxy, so every event
                // the EPCM reports lands in Recorder.Calls.
                Conn = new TestConnection(new TestRuntime { Events = (SessionContextEvents)Recorder.GetTransparentProxy() }) { Type = type };
                // The node URL is the message of the exception raiseEventLocal throws for
                // namespaces it does not handle.
                Host = new TestHost(new Session(new MutableNode(Conn, "Page", "n1", "https://page.test/app", CanvasAppType.BrowserURL)));
                Epcm = new TestEpcm(features, Execute) { WindowExternal = Host };
                // Host and EPCM refer to each other: the EPCM reaches the session through
                // WindowExternal, and the host exposes the EPCM.
                Host.Epcm = Epcm;
            }

            public object Execute(object callback, string scope, object[] args)
            {
                // Assumes the first argument is the event object, which holds for every EPCM call
                // in these tests.
                var e = (IEpcmEvent)args[0];
                Calls.Add((callback, scope, e.eventNamespace, e.eventName, e.dataObject));
                return Answer;
            }
        }

        /// <summary>
        /// Provides only session, EPCM, L-shape API and data context. Every other API is null, and
        /// Dispose does nothing.
        /// </summary>
        class TestHost : WindowExternalAbstract
        {
            readonly Session _session;
            public IEpcmApi Epcm;
            public ILShapeApi Lsapi;
            public TestHost(Session session) { _session = session; }
            public override Session Session => _session;
            public override IEpcmApi epcm => Epcm;
            public override ILShapeApi lsapi => Lsapi;
            public override IInternalApi Intapi => null;
            public override IDataContext DataContext => _dataContext;
            public override IShellApi getShellApiOnce() => null;
            public override IShellApi getPrivateShellApi() => null;
            public override IEpcmApi getPrivateEpcm() => null;
            public override IJsConsole console => null;
            public override void Dispose() { }
        }

        /// <summary>The shell's EPCM: raiseEvent remembers the event and raises it here and in the registered targets.</summary>
        class TestEpcm : EpcmApi
        {
            /// <summary>
            /// The helper is what Helper returns, and a sidepanel bound to this EPCM returns it as
            /// well.
            /// </summary>
            public TestEpcm(Features features, ScriptExecutor executor, ILShapeApi helper = null) : base(helper, features, executor) { }

            public override void raiseEvent(string nameSpace, string name, object parameters, object sourceId, object bReturnResult, ref object pReturnResult)
            {
                // The event is remembered before it is raised, so a later reliable subscribe can
                // replay it.
                RememberEvent(nameSpace, name, parameters);
                InternalRaiseEvent(nameSpace, name, parameters, sourceId, ref pReturnResult, true, false);
            }
        }

        class TestRuntime : Runtime
        {
            public SessionContextEvents Events;
            public override string Name => "runtime";
            /// <summary>
            /// A new empty list on each access, so no connections are loaded.
            /// </summary>
            public override List<Connection> Connections => new List<Connection>();
            public override List<Connection> LoadConnections() => Connections;
            public override SessionContextEvents GetSessionContextEvents() => Events;
        }

        class TestConnection : Connection
        {
            public NavTargetResolvingRequest Request;
            public TestConnection(Runtime runtime) : base("conn", runtime) { }
            public override Task<bool> ResolveAndNavigate(NavigationResolvingRequest request)
            {
                // The request is kept for assertions. The cast assumes doNavigate builds a
                // NavTargetResolvingRequest, as the tests check.
                Request = (NavTargetResolvingRequest)request;
                return Task.FromResult(true);
            }
        }

        /// <summary>Records each call on the session context events as "Name(args)".</summary>
        class EventsRecorder : RealProxy
        {
            public readonly List<string> Calls = new List<string>();
            public EventsRecorder() : base(typeof(SessionContextEvents)) { }
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Format is "Name(arg1,arg2)", with in-arguments joined without spaces.
                Calls.Add(call.MethodName + "(" + string.Join(",", call.InArgs) + ")");
                // Every recorded call returns null, which is enough because the tests only check
                // what is recorded.
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        class LShape : ILShapeApi
        {
            /// <summary>
            /// Never dirty and never navigates, so the host's dirty result comes from the EPCM
            /// alone.
            /// </summary>
            public bool isDirty() => false;
            public bool doObjBasedNavigate(object a, object b, object c, object d, object e, object f) => false;
        }

        class Response : IJavascriptResponse { public object Result { get; set; } }
        class Proxy : IWindowProxy { }
        class DataContext : IDataContext { }
    }
}
