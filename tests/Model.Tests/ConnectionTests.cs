/*
 * Tests the runtime tree's Runtime and Connection and the API tree's PrimaryConnection over small
 * fakes. TestRuntime turns each FakeService in its list into a Connection and refuses SAPGUI
 * services. FakeEvents raises the landscape events the runtime subscribes to, and
 * FakeLandscapeAccess takes the place of the static RuntimeServices.LandscapeAccess. xUnit builds
 * a new instance for each test, so the constructor swaps the fake in and the landscape gets one
 * FIORI service, Q01, before every test, and Dispose restores the saved service afterwards. The
 * "global state" collection keeps these tests from running at the same time as the other tests in
 * that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.sap.nw.nwbc.model.landscape;
using com.sap.nw.nwbc.model.runtime;
using Xunit;
using Api = com.sap.nw.nwbc.model.api.runtime;

namespace Model.Tests
{
    internal class FakeService : ILandscapeService
    {
        public string Name { get; set; } public string Description { get; set; } public string GUID { get; set; }
        public string Comment { get; set; } public bool IsReadOnly { get; set; } public bool IsTemporary { get; set; }
        public NwbcConnectionTypeID Type { get; set; } public string SystemID { get; set; } public string Client { get; set; }
        public string User { get; set; } public string Language { get; set; } public string Url { get; set; }
        public string AppServer { get; set; } public string MsgServer { get; set; }
    }

    internal class FakeLandscapeAccess : ILandscapeAccessService
    {
        /// <summary>
        /// A test sets this to mark a landscape reset; the runtime clears it when it reloads, as
        /// the first test checks.
        /// </summary>
        public bool ResetWasDone { get; set; }
        public bool IsCreatedByAdmin(string uuid) => false;
    }

    /// <summary>
    /// Each raiser invokes its event directly, so a handler must be subscribed first
    /// (RegisterEventHandler does so) or the call throws NullReferenceException.
    /// </summary>
    internal class FakeEvents : ILandscapeServiceEvents
    {
        public event ServiceAddedDelegate ServiceAdded;
        public event ServiceDeletedDelegate ServiceDeleted;
        public event ServiceRenamedDelegate ServiceRenamed;
        public void Add(ILandscapeService s) => ServiceAdded(s);
        public void Delete(ILandscapeService s) => ServiceDeleted(s);
        public void Rename(ILandscapeService s, string oldName, string newName) => ServiceRenamed(s, oldName, newName);
    }

    /// <summary>The shell's runtime: one connection per landscape service, SAPGUI services are not its own.</summary>
    internal class TestRuntime : Runtime
    {
        /// <summary>
        /// The landscape this runtime loads from; tests add to it before the first read of
        /// Connections.
        /// </summary>
        public readonly List<ILandscapeService> Services = new List<ILandscapeService>();
        public TestRuntime() { Name = "Test"; }
        protected override List<Connection> LoadConnections() => Services.Select(CreateConnection).ToList();
        protected override Connection CreateConnection(ILandscapeService service) => new Connection(this, service);
        /// <summary>
        /// SAPGUI services are refused, so the SAPGUI service raised in the event test adds no
        /// connection.
        /// </summary>
        protected override bool CanHandleService(ILandscapeService service) => service.Type != NwbcConnectionTypeID.SAPGUI;
        public override ILandscapeService CreateTempLandscapeService(Uri uri, string user, string language, string abapClient,
            ConnectionType type, string systemId = null, bool addToLocalLandscape = false)
            => new FakeService { Name = uri.Host, Url = uri.ToString(), User = user, Language = language, Client = abapClient, SystemID = systemId, IsTemporary = addToLocalLandscape };
    }

    internal class ApiRuntime : Api.Runtime
    {
        public override string Name => "Api";
        /// <summary>
        /// Builds a new empty list on each read, so nothing added to it is kept.
        /// </summary>
        public override List<Api.Connection> Connections => new List<Api.Connection>();
        public override List<Api.Connection> LoadConnections() => Connections;
    }

    internal class ApiItem : Api.ILandscapeItem
    {
        public string Name { get; set; } public string Description { get; set; } public string GUID { get; set; }
        public string Comment { get; set; } public bool IsReadOnly { get; set; } public bool IsTemporary { get; set; }
    }

    internal class ApiPrimary : Api.PrimaryConnection
    {
        /// <summary>
        /// Each instance gets its own ApiRuntime, whose name "Api" shows in ToString.
        /// </summary>
        public ApiPrimary(string name, Api.ILandscapeItem item) : base(name, new ApiRuntime(), item) { }
    }

    [Collection("global state")]
    public class ConnectionTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the service that was
        /// there before the fake is swapped in.
        /// </summary>
        private readonly ILandscapeAccessService _savedAccess = RuntimeServices.LandscapeAccess;
        private readonly FakeLandscapeAccess _access = new FakeLandscapeAccess();
        private readonly TestRuntime _runtime = new TestRuntime();

        public ConnectionTests()
        {
            RuntimeServices.LandscapeAccess = _access;
            // SystemID Q01 and GUID g1 give the settings scope "Q01_g1_" checked later.
            _runtime.Services.Add(new FakeService { Name = "Q01", SystemID = "Q01", GUID = "g1", Type = NwbcConnectionTypeID.FIORI, Url = "https://q01.test/" });
        }

        public void Dispose() => RuntimeServices.LandscapeAccess = _savedAccess;

        [Fact]
        public void ConnectionsComeFromTheLandscapeAndReloadAfterAReset()
        {
            // The collection initializer adds to the existing Services list, so both extra
            // runtimes share Q01.
            var added = new TestRuntime { Services = { _runtime.Services[0] } };
            // Added before Connections is read, the new connection still comes after the one
            // loaded from the landscape.
            added.AddConnection(new Connection("first", added));
            var renamed = new TestRuntime { Services = { _runtime.Services[0] } };
            // A rename of a service this runtime has not seen, with a null old name, adds a
            // connection under the new name.
            renamed.EvServiceRenamed(new FakeService { Name = "old", Type = NwbcConnectionTypeID.R3 }, null, "R01");
            Assert.Equal(new[] { "Q01", "first" }, added.Connections.Select(c => c.Name));
            Assert.Equal(new[] { "Q01", "R01" }, renamed.Connections.Select(c => c.Name));

            Assert.Equal(new[] { "Q01" }, _runtime.Connections.Select(c => c.Name));
            Assert.Equal(ConnectionType.FIORI, _runtime.Connections[0].Type);

            // A second connection with the same name is not added, so the count stays at Q01 plus
            // one "extra".
            _runtime.AddConnection(new Connection("extra", _runtime));
            _runtime.AddConnection(new Connection("extra", _runtime));
            Assert.Equal(2, _runtime.Connections.Count);

            // After a reset, the next read of Connections reloads from the landscape, drops
            // "extra" and clears the flag.
            _access.ResetWasDone = true;
            Assert.Equal(new[] { "Q01" }, _runtime.Connections.Select(c => c.Name));
            Assert.False(_access.ResetWasDone);
        }

        [Fact]
        public async Task LandscapeEventsAddRenameAndDeleteConnections()
        {
            var events = new FakeEvents();
            // Subscribes the runtime to the fake's events; without this the raisers below would
            // throw.
            _runtime.RegisterEventHandler(events);
            var online = _runtime.Connections[0];
            // Q01 is connected here; deleting its service below leaves this connection in the
            // list, unlike P01.
            await online.Connect(null);
            var added = new FakeService { Name = "P01", Type = NwbcConnectionTypeID.R3 };

            // Adding the same service twice makes one connection.
            events.Add(added);
            events.Add(added);
            events.Add(new FakeService { Name = "GUI", Type = NwbcConnectionTypeID.SAPGUI });
            Assert.Equal(new[] { "Q01", "P01" }, _runtime.Connections.Select(c => c.Name));

            // A rename changes the ServiceName of the existing connection instead of adding one.
            events.Rename(added, "P01", "P02");
            Assert.Equal("P02", _runtime.Connections[1].ServiceName);

            events.Delete(added);
            events.Delete(online.LandscapeService);
            Assert.Equal(new[] { online }, _runtime.Connections);
        }

        [Fact]
        public void TemporaryConnectionKeepsItsSystemId()
        {
            // The arguments are URI, user, language, client, type and system id; the connection is
            // also added to the runtime's list.
            var connection = _runtime.CreateTemporaryConnection(new Uri("https://t01.test/x"), "JDOE", "DE", "001", ConnectionType.ABAP, "T01");

            Assert.True(connection.IsTemporaryConnection);
            Assert.Equal(ConnectionType.ABAP, connection.Type);
            Assert.Equal("T01", connection.SystemId);
            Assert.Equal("JDOE", connection.User);
            Assert.Contains(connection, _runtime.Connections);
        }

        [Fact]
        public async Task LifeCycleRaisesStateChangesOnlyWhenTheStateChanges()
        {
            var connection = _runtime.Connections[0];
            var states = new List<ConnectionState>();
            // Records each state change, to show which calls raise one.
            connection.ConnectionStateChanged += (c, s) => states.Add(s);

            await connection.Connect(null);
            // Setting the state the connection already has raises nothing, so Online is recorded
            // once.
            connection.SetStatus(ConnectionState.Online);
            Assert.True(connection.IsLoggedIn);
            connection.Disconnect("timeout");
            // ToString writes "Connection: ", a short state ("off"), any details in braces, the
            // name, and the runtime name in brackets; after Deactivate there are no details.
            Assert.Equal("Connection: off {timeout} Q01 [Test]", connection.ToString());
            connection.Deactivate();
            Assert.Equal("Connection: dis Q01 [Test]", connection.ToString());
            // Shutdown leaves the state at Inactive, so no further event is raised; only the
            // details change.
            connection.Shutdown();

            Assert.Equal("Online Offline Inactive", string.Join(" ", states));
            Assert.Equal("Inactive {Connection shut down}", connection.Status.ToString());
            // Default gives each state a stock detail text; ShutingDown is the enum member as
            // named.
            Assert.Equal("ShutingDown {Shutting down}", ConnectionStatus.Default(ConnectionState.ShutingDown).ToString());
        }

        [Fact]
        public void OwnValuesComeBeforeTheLandscapeService()
        {
            var service = new FakeService { Name = "Q01", Url = "https://q01.test/", Language = "EN", Client = "100", User = "JDOE" };
            // Values set on the connection come before the service's; an empty string counts as
            // unset, so User falls back to "JDOE", and Client comes from the service because the
            // connection has none.
            var connection = new Connection(_runtime, service) { Url = "https://own.test/", User = "" };

            Assert.Equal("https://own.test/", connection.Url);
            Assert.Equal("JDOE", connection.User);
            Assert.Equal("100", connection.Client);
            // A connection built from a name alone has no service to fall back to, so Language is
            // null.
            Assert.Null(new Connection("none", _runtime).Language);
            // SettingsScope joins system id and GUID, each followed by an underscore, using NO-SID
            // and NO-GUID where the service has none.
            Assert.Equal("NO-SID_NO-GUID_", connection.SettingsScope);
            Assert.Equal("Q01_g1_", _runtime.Connections[0].SettingsScope);
            Assert.Equal(LsapiConnectionType.Default, connection.Lsapi.Type);
            // With no access service, CreatedByAdmin is false and nothing throws; Dispose puts the
            // saved service back afterwards.
            RuntimeServices.LandscapeAccess = null;
            Assert.False(connection.CreatedByAdmin);
        }

        [Fact]
        public async Task SyntheticRuntimeHoldsTheInternalConnections()
        {
            // The synthetic connections belong to SyntheticRuntime.Instance but are not in its
            // Connections list.
            Assert.Same(SyntheticRuntime.Instance, SyntheticRuntime.NO_CONNECTION.Runtime);
            Assert.Empty(SyntheticRuntime.Instance.Connections);
            Assert.Equal(ConnectionState.Inactive, SyntheticRuntime.NO_CONNECTION.Status.State);
            Assert.Equal("Offline {Disconnected}", SyntheticRuntime.WEB_CONNECTION.Status.ToString());
            Assert.Equal(ConnectionType.WEB, SyntheticRuntime.WEB_CONNECTION.Type);
            Assert.Equal(ConnectionType.TEMP, SyntheticRuntime.TEMP_CONNECTION.Type);

            var local = SyntheticRuntime.LOCAL_CONNECTION;
            await local.Connect(null);
            Assert.Equal("Inactive {file protocol}", local.Status.ToString());
            Assert.Equal(new[] { "file:///*" }, local.Whitelist);
        }

        [Fact]
        public void ApiPrimaryConnectionIsNamedWithOrWithoutALandscapeService()
        {
            // With no landscape item the given name is used, and the hash code is that name's hash
            // code; an item's name takes its place when there is one.
            var connection = new ApiPrimary("given", null);
            Assert.Equal("given", connection.Name);
            Assert.Equal("given".GetHashCode(), connection.GetHashCode());
            Assert.Equal("Q01", new ApiPrimary("given", new ApiItem { Name = "Q01" }).Name);

            // The API tree's ToString has the same form as the runtime tree's but without the
            // "Connection: " prefix.
            connection.Disconnect("timeout");
            Assert.Equal("off {timeout} given [Api]", connection.ToString());
            connection.Shutdown();
            Assert.Equal("Connection shut down", connection.Status.Details);
            Assert.Equal("ShutingDown {Shutting down}", Api.ConnectionStatus.Default(Api.ConnectionState.ShutingDown).ToString());
        }
    }
}
