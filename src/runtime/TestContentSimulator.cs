/*
 * Lets tests replace backend HTTP responses and observe UI events through one shared instance.
 * Responses are registered by key in three ways: as inline strings, as file paths, or as paths
 * that apply only after a number of matching requests. SimulateRequest finds a response by a
 * case-insensitive substring match of the URL or request body against those keys, and returns the
 * text or the loaded XML. The Await methods hand out unstarted tasks, and the matching
 * notification methods start them, so a test can wait for a canvas window change, a finished
 * navigation or a specific dialog message. Dialog texts are recorded by message, so tests can also
 * check dialogs that already appeared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using com.sap.nw.nwbc.model.landscape;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.info;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// One counted path response. ResponseContentPath is served for ResponseKey only once
    /// ActualRetrieveResponseCounter, which starts at 0, has reached RetrieveResponseOnThisCounter.
    /// </summary>
    public class TestContent
    {
        internal string ResponseKey;
        internal string ResponseContentPath;
        internal int RetrieveResponseOnThisCounter;
        internal int ActualRetrieveResponseCounter;

        public TestContent(string responseKey, string responseContentPath, int retrieveResponseOnThisCounter)
        {
            ResponseKey = responseKey;
            ResponseContentPath = responseContentPath;
            RetrieveResponseOnThisCounter = retrieveResponseOnThisCounter;
            ActualRetrieveResponseCounter = 0;
        }
    }

    public class TestContentSimulator
    {
        #region singleton implementation
        private static TestContentSimulator _instance;
        public List<TestContent> ResponsesAsPathWithCounter;

        /// <summary>
        /// These are key fragments that responses can be registered under. Because matching is by
        /// substring, a key such as "~api/getsysteminfo" matches any URL that contains it.
        /// </summary>
        public const string GetSystemInfoString = @"~api/getsysteminfo";
        public const string GetSystemInfoPortalString = @"getinitialdata";
        public const string GetNavTreeString = @"~api/getnavigationtree";
        public const string GetNavTreePortalString = @"getnavigationtree";
        public const string GetResolveSystemAliasString = @"~api/resolvesystemalias";
        public const string EpcmDoNavigateString = @"~api/EPCM_DO_NAVIGATE";
        public const string GetNavUrlPrefixString = @"getnavigationurlprefix";
        public const string LandscapeLocalPath = @"landscapelocal";
        public const string LandscapeGlobalPath = @"landscapeglobal";


        public static TestContentSimulator Instance
        {
            get
            {
                // The instance is created on first access. Reset clears responses but keeps this
                // instance, its awaiter lists and its recorded dialogs.
                return _instance ?? (_instance = new TestContentSimulator());
            }
        }

        private readonly Dictionary<string, string> _responsesAsString = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _responsesAsPath = new Dictionary<string, string>();
        private string _navigationUrl;
        private NavigationContext _navigationContext;
        /// <summary>
        /// Awaiter tasks have empty bodies and are created unstarted, so starting one is what
        /// completes it.
        /// </summary>
        private List<Task> _activeCanvasWindowChangeAwaiters = new List<Task>();
        /// <summary>
        /// Only the first OnNavigationFinished starts this task, and it stays completed after that.
        /// </summary>
        public Task FirstNavigationFinished = new Task(() => { });
        private List<Task> _navigationFinishedAwaiters = new List<Task>();
        /// <summary>
        /// Maps a dialog message to its title; the first title recorded for a message is kept.
        /// </summary>
        private Dictionary<string, string> _dialogTexts = new Dictionary<string, string>();
        /// <summary>
        /// Pairs of message pattern and waiting task, guarded by the _dialogTexts lock rather than
        /// by their own.
        /// </summary>
        private List<KeyValuePair<string, Task>> _messageDialogAwaiters = new List<KeyValuePair<string, Task>>();

        /// <summary>
        /// Constructor.
        /// </summary>
        private TestContentSimulator()
        {
            // ServicesLocal is not set here and stays null until it is assigned.
            HttpRequestUrls = new List<string>();
            ServicesGlobal = new List<ILandscapeService>();
            ResponsesAsPathWithCounter = new List<TestContent>();
        }

        #endregion

        /// <summary>
        /// Enables/disables the use of the backend content simulator.
        /// </summary>
        public static bool UseSimulator { get; set; }

        public bool SimulateHttpRequests { get; set; }

        public bool StoreAllHttpRequests { get; set; }

        public List<string> HttpRequestUrls { get; set; }

        /// <summary>
        /// Flag whether the navigation context shall be stored.
        /// </summary>
        public bool StoreNavigationContext { get; set; }

        /// <summary>
        /// Flag whether the final navigation should not execute.
        /// </summary>
        public bool DoNotNavigate { get; set; }

        /// <summary>
        /// Indicates that a navigation is pending.
        /// </summary>
        public bool NavigationPending { get; set; }

        /// <summary>
        /// Starts all tasks waiting for a change of the active canvas window.
        /// </summary>
        public void OnActiveCanvasWindowChanged()
        {
            // Locks the same list that AwaitCanvasWindowChange locks, so an awaiter cannot be
            // added between the starts and the Clear and then be dropped.
            lock (_activeCanvasWindowChangeAwaiters)
            {
                foreach (var awaiter in _activeCanvasWindowChangeAwaiters)
                {
                    awaiter.Start();
                }

                _activeCanvasWindowChangeAwaiters.Clear();
            }
        }

        /// <summary>
        /// Waits until the active canvas window changes (this means, that a navigation was performed)
        /// </summary>
        public Task AwaitCanvasWindowChange()
        {
            lock (_activeCanvasWindowChangeAwaiters)
            {
                // The task is returned unstarted and completes only when a later
                // OnActiveCanvasWindowChanged starts it. A change that happened before this call
                // does not complete it.
                var task = new Task(() => { });
                _activeCanvasWindowChangeAwaiters.Add(task);
                return task;
            }
        }

        public void OnNavigationFinished()
        {
            Log.Verbose("TestContentSimulator: OnNavigationFinished called.");

            // The status check stops a second call from starting the task again, which would throw
            // InvalidOperationException.
            if (FirstNavigationFinished.Status == TaskStatus.Created)
            {
                FirstNavigationFinished.Start();
            }

            lock (_navigationFinishedAwaiters)
            {
                foreach (Task awaiter in _navigationFinishedAwaiters)
                {
                    awaiter.Start();
                }

                // Clearing makes each awaiter one-shot, so waiting for a later navigation needs a
                // new AwaitNavigationFinished call.
                _navigationFinishedAwaiters.Clear();
            }
        }

        public Task AwaitNavigationFinished()
        {
            Log.Verbose("TestContentSimulator: AwaitNavigationFinished called.");

            lock (_navigationFinishedAwaiters)
            {
                var task = new Task(() => { });
                _navigationFinishedAwaiters.Add(task);
                return task;
            }
        }

        public void ClearDialogTexts()
        {
            lock (_dialogTexts)
            {
                _dialogTexts.Clear();
            }
        }

        /// <summary>
        /// This reads _dialogTexts under the lock used by its writers.
        /// </summary>
        public string DialogTexts()
        {
            var retString = "";
            lock (_dialogTexts)
            {
                foreach (var keyValue in _dialogTexts)
                {
                    // Each entry renders through KeyValuePair.ToString as "[message, title]", and
                    // the entries are joined with no separator.
                    retString += keyValue.ToString();
                }
            }

            return retString;
        }

        public void AddDialogText(string message, string title)
        {
            lock (_dialogTexts)
            {
                // A repeated message keeps its first title, but the awaiters below are still
                // checked on every call.
                if (!_dialogTexts.ContainsKey(message))
                {
                    Log.Verbose("TestContentSimulator.AddDialogText: Adding dialog text with message '" + message + "' and title '" + title + "'.");
                    _dialogTexts.Add(message, title);
                }

                // Check whether this message was awaited
                var stillAwaitMessages = new List<KeyValuePair<string, Task>>();
                foreach (var waiter in _messageDialogAwaiters)
                {
                    var messageToCheck = waiter.Key;
                    bool taskTriggered = false;
                    // A pattern with text matches by substring; a null or empty pattern is started
                    // by any dialog.
                    if (messageToCheck.IsSet())
                    {
                        // In case of messages with placeholders, cut them off
                        if (messageToCheck.Contains("%"))
                            messageToCheck = messageToCheck.Substring(0, messageToCheck.IndexOf('%'));

                        // Example: an awaited pattern "Saved %1 items" is cut to "Saved " and
                        // matches a dialog "Saved 3 items". The comparison is case-sensitive.
                        if (message.Contains(messageToCheck))
                        {
                            waiter.Value.Start();
                            taskTriggered = true;
                        }
                    }
                    else
                    {
                        // Null/Empty string is a wildcard - [all dialog will match] 
                        waiter.Value.Start();
                        taskTriggered = true;
                    }

                    if (!taskTriggered)
                    {
                        stillAwaitMessages.Add(waiter);
                    }
                }

                // The list is rebuilt instead of having entries removed inside the foreach,
                // keeping only the awaiters that nothing matched.
                _messageDialogAwaiters.Clear();
                _messageDialogAwaiters.AddRange(stillAwaitMessages);
            }
        }

        public Task AwaitMessageDialog(string message)
        {
            lock (_dialogTexts)
            {
                // Checking the recorded messages and registering the awaiter under the same lock
                // as AddDialogText means a dialog added between the two steps cannot be missed.
                if (WasMessageShown(message))
                {
                    Log.Verbose("TestContentSimulator.AwaitMessageDialog: Message '" + message + "' was shown, return Task completed.");
                    // A message already shown returns a completed task, unlike the navigation and
                    // window awaiters, which wait only for future events.
                    return Task.CompletedTask;
                }

                var task = new Task(() => { });
                _messageDialogAwaiters.Add(new KeyValuePair<string, Task>(message, task));
                return task;
            }
        }

        public bool WasMessageShown(string message)
        {
            // Null is a wildcard like the empty string
            if (message == null)
                message = "";

            // In case of messages with placeholders, cut them off
            if (message.IsSet() && message.Contains("%"))
                message = message.Substring(0, message.IndexOf('%'));

            // An empty pattern matches any recorded dialog, since every string contains "". It
            // still returns false when no dialog has been recorded.
            bool messageFound = false;
            lock (_dialogTexts)
            {
                foreach (var dialogText in _dialogTexts)
                {
                    if (dialogText.Key.Contains(message))
                    {
                        messageFound = true;
                        break;
                    }
                }
            }

            return messageFound;
        }

        public NavigationContext NavigationContext
        {
            get
            {
                return _navigationContext;
            }
            set
            {
                _navigationContext = value;
            }
        }

        /// <summary>
        /// Global services.
        /// </summary>
        public List<ILandscapeService> ServicesGlobal { get; set; }

        /// <summary>
        /// Local services.
        /// </summary>
        public List<ILandscapeService> ServicesLocal { get; set; }

        /// <summary>
        /// Indicates whether an empty canvas should be opened (only for test purposes).
        /// </summary>
        public bool OpenEmptyCanvas { get; set; }

        /// <summary>
        /// A null or empty url matches nothing and yields false. In that case responseData may be
        /// null.
        /// </summary>
        public bool SimulateRequest(out string responseData, string url = null, string requestData = null)
        {
            responseData = "";
            return GetSimulationContentAsString(url, requestData, out responseData);
        }

        private string GetResponseContentForKey(Dictionary<string, string> responses, string contentKey, string requestData)
        {
            if (!contentKey.IsSet())
                return null;
            foreach (var response in responses)
            {
                // The URL, the request data and the registered key are compared lower-cased.
                // Dictionary order decides which entry wins when several keys match.
                if (contentKey.ToLowerInvariant().Contains(response.Key.ToLowerInvariant()) || (requestData.IsSet() && requestData.ToLowerInvariant().Contains(response.Key.ToLowerInvariant())))
                {
                    // Example: key "getnavigationtree" matches the url
                    // ".../~api/GetNavigationTree?x=1" after lower-casing, and also matches any
                    // request body that contains it.
                    return responses[response.Key];
                }
            }
            return null;
        }

        private bool GetSimulationContentAsString(string contentKey, string requestData, out string responseData)
        {
            using (new Footprint())
            {
                // Check for string responses
                responseData = GetResponseContentForKey(_responsesAsString, contentKey, requestData);
                // A registered empty string counts as no response, so the lookup falls through to
                // the path lookups.
                if (responseData.IsSet())
                {
                    return true;
                }

                // Also check for path responses
                try
                {
                    var xmlDocument = new XmlDocument();
                    var responsePath = GetResponseContentForKey(_responsesAsPath, contentKey, requestData);
                    // Counted responses are consulted only when no plain path response matched.
                    if (!responsePath.IsSet())
                    {
                        if (ResponsesAsPathWithCounter != null && ResponsesAsPathWithCounter.Count > 0)
                        {
                            // responsePath is null here and stays null until a counted entry has
                            // reached its count. In that case Load throws and the catch below
                            // leads to false.
                            responsePath = GetResponseContentUsingCounter(contentKey, requestData, responsePath);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // Load treats the string as a file path or URI, so the file must be
                    // well-formed XML. The returned text is the parsed document's OuterXml, not
                    // the raw file text.
                    xmlDocument.Load(responsePath);
                    responseData = xmlDocument.OuterXml;

                    return true;
                }
                catch (Exception ex)
                {
                    // Load failures, including those from a counted response not yet reached, end
                    // here: the error is logged and the method returns false.
                    Log.LogException(ex, "Backend Simulator: Failed to get content for key " + contentKey);
                }

                return false;
            }
        }

        /// <summary>
        /// Every matching entry is processed: one that has reached its count sets the path, and any
        /// other has its counter advanced by one. Example: RetrieveResponseOnThisCounter 2 gives no
        /// path on the first two matching requests and gives the path on the third and every later
        /// one. If several entries have reached their counts, the last one in list order wins.
        /// </summary>
        private string GetResponseContentUsingCounter(string contentKey, string requestData, string responsePath)
        {
            foreach (TestContent testContent in ResponsesAsPathWithCounter)
            {
                if (contentKey.ToLowerInvariant().Contains(testContent.ResponseKey.ToLowerInvariant())
                    || (requestData.IsSet() && requestData.ToLowerInvariant().Contains(testContent.ResponseKey.ToLowerInvariant())))
                {
                    if (testContent.RetrieveResponseOnThisCounter == testContent.ActualRetrieveResponseCounter
                        || testContent.RetrieveResponseOnThisCounter < testContent.ActualRetrieveResponseCounter)
                    {
                        responsePath = testContent.ResponseContentPath;
                    }
                    else
                    {
                        testContent.ActualRetrieveResponseCounter += 1;
                    }
                }
            }

            return responsePath;
        }

        /// <summary>
        /// Registers a response string with the specified response key.
        /// </summary>
        /// <param name="responseKey">The key for the response.</param>
        /// <param name="responseAsString">The response as string.</param>
        /// <param name="deleteExisting">Indicates whether an existing response entry with the same name shall be overwritten.</param>
        public void SetSimulationResponseAsString(string responseKey, string responseAsString, bool deleteExisting = false)
        {
            // Without deleteExisting the first registration for a key stays, and a repeated call
            // is ignored.
            if (!_responsesAsString.ContainsKey(responseKey) || deleteExisting)
            {
                _responsesAsString[responseKey] = responseAsString;
            }
        }

        /// <summary>
        /// Registers a response path with the specified response key.
        /// </summary>
        /// <param name="responseKey">The key for the response.</param>
        /// <param name="responsePath">The response path.</param>
        /// <param name="deleteExisting">Indicates whether an existing response entry with the same name shall be overwritten.</param>
        public void SetSimulationResponseAsPath(string responseKey, string responsePath, bool deleteExisting = false)
        {
            if (!_responsesAsPath.ContainsKey(responseKey) || deleteExisting)
            {
                _responsesAsPath[responseKey] = responsePath;
            }
        }

        public void RemoveSimulationContentAsString(string simulationType)
        {
            if (_responsesAsString.ContainsKey(simulationType))
            {
                _responsesAsString.Remove(simulationType);
            }
        }

        /// <summary>
        /// Returns the value for the contentKey from _responsesAsPath
        /// </summary>
        public string GetSimulationContentAsPath(string contentKey)
        {
            // Unlike the substring lookup used for requests, this is an exact, case-sensitive key
            // lookup.
            return _responsesAsPath.ContainsKey(contentKey) ? _responsesAsPath[contentKey] : null;
        }

        /// <summary>
        /// Only the string and path responses are cleared. Counted responses, recorded URLs, dialog
        /// texts, awaiters and flags keep their values.
        /// </summary>
        public void Reset()
        {
            _responsesAsPath.Clear();
            _responsesAsString.Clear();
        }

        /// <summary>
        /// Polls NavigationPending once per second and returns when it turns false or after
        /// maxSecondsToSleep polls, so the default waits at most about 60 seconds. A value of 0
        /// returns at once. A negative value never equals the count, so the wait ends only when
        /// NavigationPending clears.
        /// </summary>
        public static void SleepUntilNavigationDone(int maxSecondsToSleep = 60)
        {
            int count = 0;
            while (Instance.NavigationPending && count != maxSecondsToSleep)
            {
                Thread.Sleep(1000);
                count++;
            }
            return;
        }
    }
}
