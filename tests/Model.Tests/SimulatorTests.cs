/*
 * Tests the shared test content simulator, which answers HTTP requests from both WebUtil classes
 * with canned XML and fires awaitable events for navigation, canvas changes and dialogs. Responses
 * come from a string, from a file path, or from a path with a counter that lets matching requests
 * pass first. The simulator is a singleton switched on by a static flag, so each test instance
 * cleans both up in Dispose and the class runs in the "global state" collection.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using com.sap.nw.nwbc.model.runtime;
using Xunit;
using Api = com.sap.nw.nwbc.model.api.runtime;

namespace Model.Tests
{
    [Collection("global state")]
    public class SimulatorTests : IDisposable
    {
        // a closed port on this machine, never reached while the simulator answers
        private const string Host = "http://127.0.0.1:9/sap/bc/ui2/nwbc/";
        /// <summary>
        /// Both tests use this single shared instance, so anything they register stays unless
        /// Dispose removes it.
        /// </summary>
        private readonly TestContentSimulator _simulator = TestContentSimulator.Instance;
        /// <summary>
        /// A per-instance random folder keeps the response files of different test runs apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "simulator-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Dispose clears the counter list and the dialog texts with their own calls besides
            // Reset, and deletes the folder with its files.
            TestContentSimulator.UseSimulator = false;
            _simulator.Reset();
            _simulator.ResponsesAsPathWithCounter.Clear();
            _simulator.ClearDialogTexts();
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private string XmlFile(string name, string content)
        {
            // The folder is created on first use, and the method returns the full path for the
            // path-based responses.
            Directory.CreateDirectory(_folder);
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public async Task SimulatorAnswersBothWebUtilsFromStringsPathsAndCounters()
        {
            const string navigate = "<?xml version=\"1.0\"?><navigate/>";
            TestContentSimulator.UseSimulator = true;
            _simulator.SetSimulationResponseAsString(TestContentSimulator.EpcmDoNavigateString, navigate);
            _simulator.SetSimulationResponseAsPath(TestContentSimulator.GetNavTreeString, XmlFile("tree.xml", "<NavTree/>"));
            // The counter of 1 belongs to the entry for system info requests.
            _simulator.ResponsesAsPathWithCounter.Add(new TestContent(TestContentSimulator.GetSystemInfoString, XmlFile("info.xml", "<SystemInfo/>"), 1));

            // the key with capitals matches URL and request data whatever their case
            var answer = WebUtil.SendHttpRequest(Host + "~api/epcm_do_navigate?x=1");
            Assert.Equal(navigate, answer.ContentString);
            Assert.True(WebUtil.IsValidXml(answer));
            // The API WebUtil shares the same simulator, and the upper-case path still matches the
            // key.
            Assert.Equal(navigate, (await Api.WebUtil.SendHttpRequestAsync(Host + "~API/EPCM_DO_NAVIGATE")).ContentString);
            // A match in the request body is enough, even when the URL path differs.
            Assert.Equal(navigate, Api.WebUtil.SendHttpRequest(Host + "other", requestData: "cmd=~api/epcm_do_navigate").ContentString);

            // A file response comes back as re-serialised XML, "<NavTree />", not as the raw file
            // text.
            Assert.Equal("<NavTree />", (await WebUtil.SendHttpRequestAsync(Host + "~api/getnavigationtree")).ContentString);

            // the counter entry lets one matching request pass unanswered, then answers
            Assert.Equal(HttpStatusCode.BadRequest, WebUtil.SendHttpRequest(Host + "~api/getsysteminfo").StatusCode);
            var info = Api.WebUtil.SendHttpRequest(Host + "~api/getsysteminfo");
            Assert.True(info.IsSuccessful);
            Assert.Equal("<SystemInfo />", info.ContentString);

            // After Reset the string and path responses no longer answer, so both requests fail.
            _simulator.Reset();
            Assert.False(WebUtil.SendHttpRequest(Host + "~api/getnavigationtree").IsSuccessful);
            Assert.False(Api.WebUtil.SendHttpRequest(Host + "~api/epcm_do_navigate").IsSuccessful);
        }

        [Fact]
        public void AwaitersCompleteWhenTheirEventComes()
        {
            // All three awaiters are created before any event, so they start out incomplete.
            var navigation = _simulator.AwaitNavigationFinished();
            var canvas = _simulator.AwaitCanvasWindowChange();
            var dialog = _simulator.AwaitMessageDialog("Saved %1");
            Assert.False(navigation.IsCompleted || canvas.IsCompleted || dialog.IsCompleted);

            _simulator.OnNavigationFinished();
            _simulator.OnActiveCanvasWindowChanged();
            // Each Wait has a five-second limit, so a missing event fails the test instead of
            // hanging it.
            Assert.True(navigation.Wait(5000));
            Assert.True(canvas.Wait(5000));

            _simulator.AddDialogText("Order saved", "Info");
            // "Order saved" does not match the pattern "Saved %1", so the dialog awaiter stays
            // open.
            Assert.False(dialog.Wait(100));
            // "Saved order 42" matches, with "%1" standing for the rest of the text.
            _simulator.AddDialogText("Saved order 42", "Info");
            Assert.True(dialog.Wait(5000));
            Assert.True(_simulator.WasMessageShown("Saved %1"));
            Assert.False(_simulator.WasMessageShown("Deleted"));
            // A dialog text recorded earlier completes a new awaiter at once.
            Assert.True(_simulator.AwaitMessageDialog("Order").IsCompleted);
        }
    }
}
