/*
 * Exposes to page scripts, through COM, an object that lets them register event callbacks, raise
 * and receive events, track a dirty flag and start navigation. Subscriptions live in an
 * EventRegistrations table keyed by namespace and name. InternalRaiseEvent looks up that table,
 * invokes each callback through the script executor and can forward the event once to registered
 * outer EpcmApi instances. Events stored by RememberEvent are replayed by RaiseHistoricalEvent
 * when subscribeEventReliable adds a new registration. Script-facing calls such as subscribeEvent,
 * unsubscribeEvent and doNavigate check the Features flags granted at construction. Dispose clears
 * the shared references, and eventing calls that test for a null table then return early.
 */
using com.sap.nw.nwbc.browser;
using com.sap.nw.nwbc.model.api;
using com.sap.nw.nwbc.model.api.api;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using ISessionContextEvents = com.sap.nw.nwbc.model.runtime.ISessionContextEvents;

namespace com.sap.nw.nwbc.model.api.windowexternal.implementation
{
    /// <summary>
    /// Implementation of the EPCM object used by JavaScript
    /// </summary>
    [ComVisible(true)]
    public abstract class EpcmApi : IEpcmApi, IDisposable, ICloneable
    {
        /// <summary>
        /// Shared by all instances and incremented atomically in the constructor, so each instance
        /// gets its own number.
        /// </summary>
        [ComVisible(false)]
        private static int _instanceCounter = 0;

        /// <summary>
        /// Sequence number taken from _instanceCounter when the instance is built; the first
        /// instance in the process gets 1.
        /// </summary>
        [ComVisible(false)]
        protected readonly int _instanceNumber;

        /// <summary>
        /// Created lazily by RememberEvent and read by RaiseHistoricalEvent to replay events to new
        /// reliable subscribers; null until the first event is remembered.
        /// </summary>
        [ComVisible(false)]
        protected EventHistory _raiseEventHistory;

        [ComVisible(false)]
        private ILShapeApi _helper;

        /// <summary>
        /// Fixed at construction; CheckEventingAllowed and CheckNavigationAllowed each test one bit
        /// of it.
        /// </summary>
        [ComVisible(false)]
        private readonly Features _features;

        /// <summary>
        /// Local dirty flag set by script through setDirty; getGlobalDirty and getLocalDirty only
        /// ask other windows when it is false.
        /// </summary>
        [ComVisible(false)]
        private bool _dirtyState;

        /// <summary>
        /// Reads through WindowExternal and its Session without null checks, so both must be set
        /// before this is used.
        /// </summary>
        [ComVisible(false)]
        private SessionId SessionId
        {
            get
            {
                return WindowExternal.Session.Id;
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply its own helper; null after Dispose.
        /// </summary>
        public virtual ILShapeApi Helper
        {
            get
            {
                return _helper;
            }
        }

        /// <summary>
        /// Runs script callbacks in InternalRaiseEvent and is handed to the post-body helper in
        /// doNavigate; cleared by Dispose.
        /// </summary>
        [ComVisible(false)]
        private ScriptExecutor _scriptExecutor;

        /// <summary>
        /// Subscription table for this instance; after Dispose it is null and the methods that test
        /// for null return without doing anything.
        /// </summary>
        [ComVisible(false)]
        protected EventRegistrations _subscibedEvents = new EventRegistrations();

        /// <summary>
        /// Other instances that get a forwarded copy of each event raised here with forwarding
        /// enabled; maintained by RegisterEventTarget and UnregisterEventTarget.
        /// </summary>
        [ComVisible(false)]
        protected List<EpcmApi> _outerEventTargets = new List<EpcmApi>();

/// <summary>
/// Bit flags meant to be combined with |, e.g. Eventing | Navigation gives 3, which passes both
/// feature checks.
/// </summary>
[System.Flags]
        public enum Features
        {
            None = 0,
            Eventing = 1,
            Navigation = 2,
            Others = 4,
            All = 268435455
        };

        /// <summary>
        /// Created on the first read of the dsm property and cleared by Dispose.
        /// </summary>
        [ComVisible(false)]
        protected IDSM _dsm;


        /// <summary>
        /// C'Tor 
        /// </summary>
        protected EpcmApi(ILShapeApi helper, Features features, ScriptExecutor scriptExecutor)
        {
            // Interlocked keeps the numbers distinct when instances are created on several threads
            // at once.
            _instanceNumber = Interlocked.Increment(ref _instanceCounter);

            _helper = helper;
            _features = features;
            _scriptExecutor = scriptExecutor;
        }

        /// <summary>
        /// Kill references, events and decouple from hosting window class
        /// </summary>
        [ComVisible(false)]
        public virtual void Dispose()
        {
            // Drops every reference so the window, helper and executor can be released; the null
            // subscription table then makes eventing calls return early, and the null target list
            // makes RegisterEventTarget and UnregisterEventTarget do nothing.
            WindowExternal = null;
            _helper = null;
            _scriptExecutor = null;
            _subscibedEvents = null;
            _dsm = null;
            _outerEventTargets = null;
        }

        /// <summary>
        /// Clone the EpcmApiInstance (e.g. needed for window opener)
        /// </summary>
        [ComVisible(false)]
        public object Clone()
        {
            // MemberwiseClone is a shallow copy: the clone shares the subscription table, outer
            // target list, helper and executor with this instance, so a subscription made through
            // either is seen by both; the instance number is copied too.
            return MemberwiseClone();
        }

        /// <summary>
        /// Hosting window object; the session, its connection and the current node URL are all
        /// reached through it.
        /// </summary>
        [ComVisible(false)]
        public WindowExternalAbstract WindowExternal
        {
            get;
            set;
        }

        [ComVisible(false)]
        protected string CurrentUrl
        {
            get
            {
                // Null when the window, session or node is missing, so logging calls can use it
                // before a page is attached.
                return WindowExternal == null || WindowExternal.Session == null || WindowExternal.Session.Node == null
                           ? null
                           : WindowExternal.Session.Node.Url;
            }
        }

        [ComVisible(false)]
        protected string Scope
        {
            get
            {
                try
                {
                    // Asks the trace helper for the scope one frame up, which serves as the caller
                    // label in the API log.
                    return com.sap.nw.nwbc.util.trace.Scope.Current(1);
                }
                catch (Exception)
                {
                    // A failure is only logged verbosely and replaced by fixed text, so logging a
                    // call never throws from here.
                    Log.Verbose("Could not determine Scope.");
                    return "unknown Scope";
                }
            }
        }

        public virtual String getNwbcFeatureBits()
        {
            // Builds a new FeatureBits on each call and returns its text form.
            return new FeatureBits().ToString();
        }


        public int getVersion()
        {
            ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

            return 6;
        }


        public int getLevel()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public int getUAType()
        {
            ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

            // The value comes from the OTHER property, which also logs a call, so one getUAType
            // call writes two log entries.
            return OTHER;
        }


        public int getUAVersion()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public int getUAPlatform()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public string getInstanceId()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public string getUniqueWindowId()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void relaxDocumentDomain()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public object getGlobalHistory()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        /// <summary>
        /// Der Event Consumer kann ein Event abonnieren.
        /// </summary>
        public object subscribeEvent(string nameSpace, string name, object parA = null, object parB = null, object parC = null)
        {
            // The Footprint is disposed when the using block ends, bracketing the whole call in
            // the trace.
            using (new Footprint( "subscribeEvent", nameSpace, "::", name, "(", parA, ",", parB, ",", parC, ")"))
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

                // Throws when the window is unusable or Eventing is not granted, before the table
                // is touched.
                CheckEventingAllowed();
                if (_subscibedEvents == null)
                    return null;

                bool newRegistration;
                // Returns the existing id when a matching registration is already present,
                // otherwise a new id of the form key#counter; the new-registration flag is ignored
                // here, so no history is replayed.
                return _subscibedEvents.Add(nameSpace, name, parA, parB, parC, out newRegistration);
            }
        }

        [ComVisible(false)]
        protected void CheckEventingAllowed()
        {
            WindowExternalAbstract.IF_UNUSABLE_THROW_EXCEPTION();
            // A zero result means the Eventing bit is absent; e.g. features Navigation (2) &
            // Eventing (1) gives 0 and the call throws.
            if ((_features & Features.Eventing) == 0)
            {
                throw new UnauthorizedAccessException("Eventing is not supported by this instance");
            }
        }

        [ComVisible(false)]
        protected void CheckNavigationAllowed()
        {
            WindowExternalAbstract.IF_UNUSABLE_THROW_EXCEPTION();
            // Same test for the Navigation bit; e.g. features Eventing (1) & Navigation (2) gives
            // 0 and the call throws.
            if ((_features & Features.Navigation) == 0)
            {
                throw new UnauthorizedAccessException("Navigation is not supported by this instance");
            }
        }


        /// <summary>
        /// Der Event Consumer kann ein Event abonnieren.
        /// </summary>
        public object subscribeEventReliable(
            object nameSpace = null, object name = null, object parA = null, object parB = null, object parC = null)
        {
            // Arguments arrive as object because script may pass any type; the "as string" casts
            // turn non-string values into null before tracing.
            using (new Footprint(
                "subscribeEventReliable", nameSpace as string, "::", name as string, "(", parA, ",", parB, ",", parC, ")"))
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

                CheckEventingAllowed();
                if (_subscibedEvents == null)
                    return null;

                bool newRegistration;
                // A non-string name or namespace becomes null and then adds empty text to the key;
                // history is replayed only for a new registration, so subscribing twice with the
                // same callback does not deliver remembered events twice.
                string eventId = _subscibedEvents.Add(nameSpace as string, name as string, parA, parB, parC, out newRegistration);

                // Replay History, only for a new registration
                if (newRegistration)
                    RaiseHistoricalEvent(nameSpace as string, name as string);

                // The id is returned whether or not history was replayed, so script can later hand
                // it to unsubscribeEvent.
                return eventId;
            }
        }


        [ComVisible(false)]
        public void RegisterEventTarget(EpcmApi outer)
        {
            // Ignored after Dispose; duplicates are not checked, so registering the same target
            // twice forwards each event to it twice.
            if (_outerEventTargets != null)
                _outerEventTargets.Add(outer);
        }


        [ComVisible(false)]
        public void UnregisterEventTarget(EpcmApi outer)
        {
            // List.Remove takes out only the first occurrence, undoing one earlier
            // RegisterEventTarget call.
            if (_outerEventTargets != null)
                _outerEventTargets.Remove(outer);
        }


        /// <summary>
        /// Der Event Consumer kann ein Event abbestellen.
        /// </summary>
        public void unsubscribeEvent(object nameSpace = null, object name = null, object eventListenerId = null)
        {
            using (new Footprint( "unsubscribeEvent", nameSpace as string, "::", name as string))
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

                CheckEventingAllowed();
                if (_subscibedEvents == null)
                    return;

                // The most specific argument wins: an id removes one registration, a name removes
                // every registration for that namespace and name, and with neither the whole
                // namespace is removed.
                if (eventListenerId != null)
                {
                    // A non-string id becomes null, and since generated ids are never null,
                    // nothing is removed.
                    _subscibedEvents.RemoveId(eventListenerId as string);
                }
                else if (name != null)
                {
                    _subscibedEvents.RemoveEvent(nameSpace as string, name as string);
                }
                else
                {
                    _subscibedEvents.RemoveNamespace(nameSpace as string);
                }
            }
        }


        public virtual void raiseEvent([Optional][DefaultParameterValue(null)] string nameSpace, [Optional][DefaultParameterValue(null)] string name, [Optional][DefaultParameterValue(null)] Object parameters, [Optional][DefaultParameterValue(null)] Object sourceId, [Optional][DefaultParameterValue(null)] Object bReturnResult, [Optional][DefaultParameterValue(null)] ref Object pReturnResult)
        {
            throw new NotImplementedException();
        }

        [ComVisible(false)]
        public virtual void InternalRaiseEvent(
            string nameSpace, 
            string name, 
            object parameters, 
            object sourceId, 
            ref object pReturnResult, 
            bool dispatchToOuterEventTargets, 
            bool bChildToParentsNamespaceCheck)
        {
            // Only the first 20 characters of a string parameter reach the trace, e.g. a
            // 50-character payload is cut to 20; non-string parameters are traced as null.
            using (new Footprint( "InternalRaiseEvent", nameSpace, "::", name, "(", parameters is string ? (parameters as string).Substring(0, Math.Min((parameters as string).Length, 20)) : null, ")"))
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

                CheckEventingAllowed();
                if (_subscibedEvents == null)
                    return;

                // Lookup is by the exact namespace and name key; no wildcard or prefix matching is
                // done.
                SingleEventRegistrations eventList = _subscibedEvents.Find(nameSpace, name);
                if (eventList != null && eventList.Count > 0)
                {
                    // A copy is walked, so a subscriber may subscribe or unsubscribe from its callback.
                    foreach (EventRegistration eventDef in new List<EventRegistration>(eventList))
                    {
                        // Each callback gets its own event object wrapping the same namespace,
                        // name and parameters.
                        IEpcmEvent epcmEventObj = new EpcmEvent(nameSpace, name, parameters);

                        object[] callbackArgs = { epcmEventObj };
                        
                        var args = eventDef.Params;
                        // Params holds the three subscribe arguments in order; the first is the
                        // script callback and the second, when set, is the scope text for the
                        // executor, otherwise empty text.
                        var scriptObject = args[0];
                        string parentScope = args[1] == null ? "" : args[1].ToString();
                        // Each invocation overwrites pReturnResult, so with several subscribers
                        // the caller sees only the last callback's return value.
                        pReturnResult = _scriptExecutor.Invoke(scriptObject, parentScope, callbackArgs);
                    }
                }
                // Outer targets are called with forwarding set to false, so they do not forward
                // again; this stops endless loops when two instances register each other.
                if (dispatchToOuterEventTargets)
                {
                    // The list is copied so a target may register or unregister during delivery
                    // without breaking the loop.
                    foreach (EpcmApi outer in new List<EpcmApi>(_outerEventTargets))
                        outer.InternalRaiseEvent(nameSpace, name, parameters, sourceId, ref pReturnResult, false, bChildToParentsNamespaceCheck);
                }
            }
        }

        public virtual void raiseOpenerEvent(string nameSpace, string name, object parameters, object sourceId = null)
        {
            throw new NotImplementedException();
        }

        [ComVisible(false)]
        public virtual void receiveOpenerEvent(string nameSpace, string name, object parameters, object sourceId = null)
        {
            using (new Footprint(null, "receiveOpenerEvent", nameSpace, "::", name, "(", parameters is string ? (parameters as string).Substring(0, Math.Min((parameters as string).Length, 20)) : null, ",", sourceId, ")"))
            {
                Log.Verbose("Notify LSAPI subscribers of opener event");
                // Session listeners in the runtime are told through receiveEvent first, then this
                // instance's own callbacks run; forwarding to outer targets is off for opener
                // events.
                receiveEvent(nameSpace, name, parameters);

                Log.Verbose("Notify EPCM subscribers (WD-Control) of opener event");
                Object pReturnResult = null;
                InternalRaiseEvent(nameSpace, name, parameters, sourceId, ref pReturnResult, /*dispatchToOuterEventTargets=*/false, /*bChildToParentsNamespaceCheck=*/false);
            }
        }


        [ComVisible(false)]
        public void receiveOriginalOpenerEvent(string nameSpace, string name, object parameters, object sourceId = null)
        {
            using (new Footprint(
                null, "receiveOriginalOpenerEvent", nameSpace, "::", name, "(", parameters is string ? (parameters as string).Substring(0, Math.Min((parameters as string).Length, 20)) : null, ",", sourceId, ")"))
            {
                // Non-string parameters reach the session events as null.
                string parStr = parameters as string;
                
                // Reads the table without a null check, so this needs an instance that has not
                // been disposed.
                SingleEventRegistrations eventList = _subscibedEvents.Find(nameSpace, name);
                if (eventList != null && eventList.Count > 0)
                {
                    Log.Verbose("SessionId " + WindowExternal.Session.Id + " positively matched to subscriber " + nameSpace + "::" + name);

                    // The runtime is told only when a session connection exists: as a received
                    // event when a subscriber matched, or as an unsubscribed event when none did.
                    if (Runtime != null)
                    {
                        Runtime.GetSessionContextEvents().EvReceiveEvent(nameSpace, name, parStr);
                    }
                }
                else
                {
                    Log.Verbose("no matching subscriber found => try to run JS 'epcm.raiseEvent' in browser-canvas");

                    if (Runtime != null)
                    {
                        Runtime.GetSessionContextEvents().EvUnsubscribedReceiveEvent(nameSpace, name, parStr);
                    }
                }

                Object bReturnResult = true;
                object pReturnResult = null;
                // Afterwards the event is passed to the virtual raiseEvent with a return result
                // requested; the returned value is discarded.
                raiseEvent(nameSpace, name, parameters, sourceId, bReturnResult, ref pReturnResult);
            }
        }

        private runtime.Runtime Runtime
        {
            get
            {
                // Null when the window, session or connection is missing; the receive methods test
                // it before use.
                return WindowExternal == null ||
                    WindowExternal.Session == null ||
                    WindowExternal.Session.Connection == null 
                        ? null 
                        : WindowExternal.Session.Connection.Runtime;
            }
        }


        [ComVisible(false)]
        public virtual void receiveEvent(string nameSpace, string name, object parameters)
        {
            using (new Footprint(null, "receiveEvent", nameSpace, "::", name, "(", parameters is string ? (parameters as string).Substring(0, Math.Min((parameters as string).Length, 20)) : null, ")"))
            {
                string parStr = parameters as string;

                // Unlike receiveOriginalOpenerEvent, a missing subscriber here is only logged and
                // nothing else runs.
                SingleEventRegistrations eventList = _subscibedEvents.Find(nameSpace, name);
                if (eventList != null && eventList.Count > 0)
                {
                    Log.Verbose("receiveEvent (SessionId " + WindowExternal.Session.Id + ") positively matched to subscriber " + nameSpace + "::" + name);

                    if (Runtime != null)
                    {
                        Runtime.GetSessionContextEvents().EvReceiveEvent(nameSpace, name, parStr);
                    }
                }
                else
                {
                    Log.Verbose("no matching subscriber found");
                }
            }
        }
        

        /// <summary>
        /// Replays the remembered events of the given namespace and name to the current subscribers.
        /// </summary>
        [ComVisible(false)]
        public virtual void RaiseHistoricalEvent(string nameSpace, string name)
        {
            using (new Footprint(null, "RaiseHistoricalEvent", nameSpace, "::", name))
            {
                CheckEventingAllowed();
                // Nothing is replayed until RememberEvent has created the history.
                if (_raiseEventHistory != null)
                {
                    SingleEventHistory eventList = _raiseEventHistory.Find(nameSpace, name);
                    if (eventList != null)
                    {
                        foreach (EventData eventData in eventList)
                        {
                            Object pReturnResult = null;

                            // Replay goes through InternalRaiseEvent, so every current subscriber
                            // of the event receives each stored event, not only the new one, and
                            // forwarding is on, so registered outer instances receive it as well.
                            InternalRaiseEvent(nameSpace, name, eventData.Parameter, /*sourceId=*/null, ref pReturnResult, /*dispatchToOuterEventTargets=*/true, /*bChildToParentsNamespaceCheck=*/true);
                        }
                    }
                }
            }
        }

        public void raiseEventLocal(string nameSpace, string name, [Optional][DefaultParameterValue(null)] Object parameters, [Optional][DefaultParameterValue(null)] Object sourceId, [Optional][DefaultParameterValue(null)] ref Object pReturnResult)
        {
            using (new Footprint("raiseEventLocal", nameSpace, "::", name, "(", parameters, ",", sourceId, ")"))
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

                CheckEventingAllowed();

                // do not throw exception for browser events
                if ("urn:com.sapportals.portal:browser".Equals(nameSpace) && name != null)
                {
                    // For the browser namespace these five page lifecycle names return quietly
                    // before the code below is reached.
                    switch (name)
                    {
                        //this is for IE WebBrowser
                        case "preload":
                        case "preunload":
                        case "load":
                        case "unload":
                        case "resize":
                            return;
                    }
                }

                if (CurrentUrl != null)
                    throw new NotImplementedException(CurrentUrl);

                throw new NotImplementedException();
            }
        }


        public void storeClientData(string nameSpace, string name, string value)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public string loadClientData(string nameSpace, string name)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void deleteClientData(string nameSpace, string name)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void setDirty(Boolean dirty)
        {
            ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
            // Sets only this instance's flag; other frames and popups are asked by getGlobalDirty
            // and getLocalDirty.
            _dirtyState = dirty;
        }


        public Boolean getDirty()
        {
            ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
            return _dirtyState;
        }


        public Boolean getGlobalDirty()
        {
            ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

            Boolean result = _dirtyState;

            // Only when the local flag is clear are other frames and popups asked through the
            // work-protect inquiry event.
            if (!_dirtyState)
            {
                // stimmt das Flag in der aktuellen Session nicht, dann ist evtl. eine andere Sessions (frames/popups) dirty
                Object dirtyFlag = false;

                // raiseEvent is virtual, so what answers depends on the subclass; dirtyFlag starts
                // as false and stays false when nothing replaces it.
                raiseEvent("urn:com.sapportals.portal:workprotect", // nameSpace:
                            "inquiryProtection", // name:
                            null, // parameters:
                            null, // sourceId:
                            true, // bReturnResult:
                            ref dirtyFlag);
                
                // A Boolean answer replaces the result, while an array answer sets true if any
                // element is true, e.g. [false, true, false] gives true; any other result type
                // leaves the local flag.
                if (dirtyFlag != null && dirtyFlag is IJavascriptResponse)
                {
                    var JsResponse = (IJavascriptResponse)dirtyFlag;
                    if (JsResponse.Result is Boolean)
                    {
                        result = (Boolean)JsResponse.Result;
                    }
                    else if (JsResponse.Result is Array)
                    {
                        var resultAsArray = (Array)JsResponse.Result;
                        for (int i = 0; i < resultAsArray.Length; i++)
                        {
                            // Each element is cast to bool directly, so an array element that is
                            // not a bool throws InvalidCastException.
                            bool resultAsBool = (bool)resultAsArray.GetValue(i);
                            if (resultAsBool)
                            {
                                result = true;
                            }
                        }
                    }
                }
            }

            return result;
        }


        public Boolean isWorkProtectDirtyInquiry()
        {
            // Returns true on every call, with no condition and no logging.
            return true;
        }

        public Boolean getLocalDirty()
        {
            // Goes through getDirty, which logs the call; the inquiry below then follows the same
            // rules as getGlobalDirty.
            Boolean result = getDirty();

            if (!result)
            {
                //  => Anwendungen zur Beantwortung befragen.
                Object dirtyFlags = false;

                raiseEvent("urn:com.sapportals.portal:workprotect", // nameSpace:
                           "inquiryProtection", // name:
                           null, // parameters:
                           null, // sourceId:
                           true, // bReturnResult:
                           ref dirtyFlags);

                if (dirtyFlags != null && dirtyFlags is IJavascriptResponse)
                {
                    var JsResponse = (IJavascriptResponse)dirtyFlags;
                    if (JsResponse.Result is Boolean)
                    {
                        result = (Boolean)JsResponse.Result;
                    }
                    else if (JsResponse.Result is Array)
                    {
                        var resultAsArray = (Array)JsResponse.Result;
                        for (int i = 0; i < resultAsArray.Length; i++)
                        {
                            bool resultAsBool = (bool)resultAsArray.GetValue(i);
                            if (resultAsBool)
                            {
                                result = true;
                            }
                        }
                    }
                }
            }

            return result;
        }

        public virtual Boolean doNavigate(
            string target, 
            object modeObj = null, 
            object winFeatures = null, 
            object winName = null, 
            object history = null, 
            object targetTitle = null, 
            object context = null, 
            object postBodyObj = null)
        {
            using (new Footprint())
            {
                // don't navigate to empty or whitespace target
                if (!target.IsSet())
                {
                    // An empty or whitespace target returns false before logging or any feature
                    // check.
                    return false;
                }
                
                // if not SAPGui, than do not navigate to SAPGui applications
                if (target.Contains(RuntimeUtil.EpFlpTransactionViewPrefix) && !RuntimeUtil.IsRequiredSapguiVersionInstalled)
                {
                    // A target containing the transaction view prefix returns false when the
                    // required GUI version is not installed, so no navigation is attempted.
                    return false;
                }

                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

                // Checked after the early returns, so an instance without Navigation still gets
                // false, not an exception, for an empty target.
                CheckNavigationAllowed();

                // Parses modeObj with SHOW_INPLACE as the fallback mode.
                EpcmNavMode mode = EnumExtensionMethods.Parse(EpcmNavMode.SHOW_INPLACE, modeObj);
                // Any mode other than in-place, with no window features, is forced to
                // SHOW_EXTERNAL; e.g. NotSpecified with winFeatures null becomes SHOW_EXTERNAL,
                // while SHOW_INPLACE is kept.
                if (mode != EpcmNavMode.SHOW_INPLACE && winFeatures == null)
                {
                    // BugFix 02934EA2F96E46528300/2012, guarantee a positive value for SHOW_EXTERNAL 
                    mode = EpcmNavMode.SHOW_EXTERNAL;
                }

                // 
                // BugFix: Always create a 'unique' Window-Name when navigate without 'explicit' NameOfTargetObj/parameter
                //       : Explicit means that the user wants to have a reference to the popup window. And for this reason 
                //         he needs to have access to the widow object (e.g. the window.opener of the popup). If he never 
                //         gets (or will never get) access to the window object it does not matter how the window name will 
                //         be.
                //       : And in some cases it is not wished to have the same popup. By setting a 'unique' window name 
                //         we guarantee that always a new popup will be created, if necessary.
                //
                if (winName != null) // e.g.win32 does not support value null
                {
                    // An empty or DefaultExternal name gets a tick-based suffix, e.g. "" becomes
                    // WID followed by the current ticks, so each call opens its own window; any
                    // other name is kept so the caller can reach that window again.
                    if ("".Equals(winName) || "DefaultExternal".Equals(winName))
                    {
                        winName = "WID" + winName + DateTime.UtcNow.Ticks;
                    }
                }

                // Needs WindowExternal and its Session; whether the connection is a portal suite
                // decides how the post body is built.
                Connection conn = WindowExternal.Session.Connection;
                Postbody postBody = JsHelper.GetJsPostBodyForDoNavigate(
                    postBodyObj, conn.Type == ConnectionType.PORTAL_SUITE, this._scriptExecutor);

                if (this is SidepanelEpcmApi)
                {
                    // Only for the side-panel subclass, in-place or unspecified modes are moved
                    // into the side panel; other modes pass through unchanged.
                    if (mode == EpcmNavMode.SHOW_INPLACE || mode == EpcmNavMode.NotSpecified)
                    {
                        mode = EpcmNavMode.SHOW_INPLACE_SIDEPANEL;
                    }
                }
                var request = new NavTargetResolvingRequest(
                    target, 
                    mode.ToLsapiNavMode(), 
                    context, 
                    history, 
                    postBody, 
                    null, 
                    WindowExternal.Session, 
                    targetTitle, 
                    winFeatures, 
                    winName, 
                    false, 
                    null, 
                    null);
                // Resolution and navigation are handed to the connection; returning true only
                // means the request was issued.
                conn.ResolveAndNavigate(request);

                return true;
            }
        }



        public Boolean doRelativeNavigate(
            object basenodename = null, 
            object levelsUp = null, 
            object pnameslist = null, 
            object mode = null, 
            object winFeat = null, 
            object winName = null, 
            object history = null, 
            object addParams = null, 
            object targetTitle = null, 
            object context = null,
            object postBodyObj = null)
        {
            CheckNavigationAllowed();
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public Boolean doObjBasedNavigate(
            object systemAlias = null, 
            object objectName = null, 
            object obnParms = null, 
            object methodName = null, 
            object postBodyObj = null,
            object resolvingMode = null)
        {
            using (new Footprint())
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

                CheckNavigationAllowed();

                // After logging and the navigation check, the call is delegated to the helper and
                // its result is passed back to script.
                return Helper.doObjBasedNavigate(systemAlias, objectName, obnParms, methodName, postBodyObj, resolvingMode);
            }
        }


        public void init(string url)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void processSession(Object sessInfo, Object frameRef)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void notifyMonitor(Object sessInfo)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void registerSession(Object sessInfo)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void removeSessionByGUSID(String gusid)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void terminateByGUSID(String gusid)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void terminateAll()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public Object getAllToArray()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public Object getSize()
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public Object getSAPTop()
        {
            ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);

            return null;
        }


        public void registerFullKey(string key, Object tstamp)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void registerSessionKey(string key)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }


        public void registerAttrKey(string key)
        {
            if (CurrentUrl != null)
                throw new NotImplementedException(CurrentUrl);

            throw new NotImplementedException();
        }
        


        public string dalNameSpace
        {
            get
            {
                if (CurrentUrl != null)
                    throw new NotImplementedException(CurrentUrl);

                throw new NotImplementedException();
            }
        }


        public Object dal
        {
            get
            {
                if (CurrentUrl != null)
                    throw new NotImplementedException(CurrentUrl);

                throw new NotImplementedException();
            }
        }


        /// <summary>
        /// Check if there are currently any subscribers registered for the given event
        /// </summary>
        [ComVisible(false)]
        public Boolean IsSubscribed(string nameSpace, string name)
        {
                // Returns false after Dispose rather than throwing.
                if (_subscibedEvents == null)
                    return false;

                SingleEventRegistrations eventList = _subscibedEvents.Find(nameSpace, name);
                // A key can map to an empty list after RemoveId removes its last entry, so the
                // count is checked as well as null.
                return eventList != null && eventList.Count > 0;
        }




        /// <summary>
        /// Read-only record of one subscription; the Params array has three entries in subscribe
        /// order.
        /// </summary>
        protected class EventRegistration
        {
            readonly string _name;
            readonly string _namespace;
            readonly object[] _params;
            readonly string _id;

            internal EventRegistration(string id, string nameSpace, string name, object[] parameters)
            {
                _id = id;
                _name = name;
                _params = parameters;
                _namespace = nameSpace;
            }

            public string Id
            {
                get
                {
                    return _id;
                }
            }

            public object[] Params
            {
                get
                {
                    return _params;
                }
            }
        }

        /// <summary>
        /// All registrations for one namespace and name key; Namespace lets RemoveNamespace match
        /// entries without parsing the key.
        /// </summary>
        protected class SingleEventRegistrations : List<EventRegistration>
        {
            readonly string _name;

            public SingleEventRegistrations(string nameSpace, string name)
            {
                Namespace = nameSpace;
                _name = name;
            }

            public string Namespace
            {
                get;
                private set;
            }
        };


        protected class EventRegistrations
        {
            /// <summary>
            /// Keyed by namespace + "$$" + name; every public method locks on this dictionary.
            /// </summary>
            readonly Dictionary<string, SingleEventRegistrations> _data =
                new Dictionary<string, SingleEventRegistrations>();
            /// <summary>
            /// One counter for all keys, so ids keep rising, e.g. the first two registrations get
            /// suffixes 0 and 1 even for different events.
            /// </summary>
            int _idCounter = 0;

            public string Add(string nameSpace, string name, object parA, object parB, object parC, out bool newRegistration)
            {
                lock (_data)
                {
                    SingleEventRegistrations singleEventRegistrations;
                    // A registration with the same callback and matching second argument returns
                    // its existing id, so repeated subscriptions do not pile up.
                    var eventDef = Find(nameSpace, name, parA, parB, parC, out singleEventRegistrations);
                    if (eventDef != null)
                    {
                        newRegistration = false;
                        return eventDef.Id;
                    }

                    string eventKey = CalcEventKey(nameSpace, name);

                    if (singleEventRegistrations == null)
                    {
                        singleEventRegistrations = new SingleEventRegistrations(nameSpace, name);
                        // The per-key list is created on first use.
                        _data[eventKey] = singleEventRegistrations;
                    }

                    // Stored as [parA, parB, parC]; InternalRaiseEvent reads index 0 as the
                    // callback and index 1 as the scope.
                    var parameterArray = new object[] { parA, parB, parC };
                    // e.g. namespace ns, name ev and counter 3 give the id ns$$ev#3.
                    var id = NewId(eventKey);
                    var el = new EventRegistration(id, nameSpace, name, parameterArray);
                    singleEventRegistrations.Add(el);
                    newRegistration = true;
                    return id;
                }
            }

            public void RemoveId(string id)
            {
                lock (_data)
                {
                    foreach (KeyValuePair<string, SingleEventRegistrations> entry in _data)
                    {
                        // Removes the first registration with that id and returns at once, so the
                        // changed list is not enumerated further; an emptied list stays in the
                        // dictionary.
                        foreach (var e in entry.Value)
                        {
                            if (e.Id == id)
                            {
                                entry.Value.Remove(e);
                                return;
                            }
                        }
                    }
                }
            }

            public void RemoveEvent(string nameSpace, string name)
            {
                lock (_data)
                {
                    string key = CalcEventKey(nameSpace, name);

                    SingleEventRegistrations singleEventRegistrations;
                    // Removes the whole key, and with it every registration for that event.
                    if (_data.TryGetValue(key, out singleEventRegistrations))
                    {
                        if (singleEventRegistrations != null)
                        {
                            _data.Remove(key);
                        }
                    }
                }
            }

            public void RemoveNamespace(string nameSpace)
            {
                lock (_data)
                {
                    // Keys are gathered first because the dictionary cannot be changed while it is
                    // enumerated.
                    var removeList = new List<string>();

                    foreach (KeyValuePair<string, SingleEventRegistrations> entry in _data)
                    {
                        var singleEventRegistrations = entry.Value;
                        // Plain string equality on the namespace; a null namespace matches lists
                        // created with a null namespace.
                        if (singleEventRegistrations.Namespace == nameSpace)
                        {
                            removeList.Add(entry.Key);
                        }
                    }

                    foreach (var key in removeList)
                    {
                        _data.Remove(key);
                    }
                }
            }

            public SingleEventRegistrations Find(string nameSpace, string name)
            {
                // Returns the live list, not a copy; InternalRaiseEvent copies it before iterating
                // outside the lock.
                lock (_data)
                {
                    string key = CalcEventKey(nameSpace, name);
                    SingleEventRegistrations list;
                    _data.TryGetValue(key, out list);
                    return list;
                }
            }

            EventRegistration Find(string nameSpace, string name, object parA, object parB, object parC, out SingleEventRegistrations regList)
            {
                lock (_data)
                {
                    // C# lock is re-entrant on the same thread, so calling the public Find inside
                    // this lock does not block.
                    regList = Find(nameSpace, name);
                    if (regList != null)
                    {
                        foreach (var e in regList)
                        {
                            // Reference equality: the same callback object and the same
                            // second-argument object match regardless of the third argument.
                            if (e.Params[0] == parA && e.Params[1] == parB)
                                return e;

                            // Adds a match when the second arguments are distinct strings with
                            // equal text and the first and third arguments are the same
                            // references, e.g. the same callback with a scope string built anew.
                            if (e.Params[0] == parA && e.Params[2] == parC && e.Params[1] == parB || // string compare
                                e.Params[0] == parA && e.Params[2] == parC &&
                                parB is string && e.Params[1] is string && (parB as string) == (e.Params[1] as string))
                                return e;
                        }
                    }
                    return null;
                }
            }

            static string CalcEventKey(string nameSpace, string name)
            {
                // A null namespace or name becomes empty text, so (null, x) and ("", x) share the
                // key $$x.
                return nameSpace + "$$" + name;
            }

            /// <summary>
            /// Increments the shared counter, so it must only be called while the dictionary lock
            /// is held, as Add does.
            /// </summary>
            string NewId(string eventKey)
            {
                // eventId == '<eventKey>#<id>'
                return eventKey + "#" + _idCounter++;
            }
        }
        
        [ComVisible(true)]
        public IDSM dsm
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                
                // One Dsm per instance, created on first read; after Dispose a read creates a new
                // one.
                if (_dsm == null)
                    _dsm = new Dsm();
                
                return _dsm;
            }
        }


        /// <summary>
        /// Each user-agent constant getter logs the call before returning its fixed value.
        /// </summary>
        public int OTHER
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 0;
            }
        }

        public int MSIE
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 1;
            }
        }

        public int NETSCAPE
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 2;
            }
        }

        public int MOZILLA
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 21;
            }
        }

        public int OPERA
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 3;
            }
        }

        public int NOKIA
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 4;
            }
        }

        public int UP
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 5;
            }
        }

        public int ERICSSON
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 6;
            }
        }

        public int MSPIE
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 7;
            }
        }

        public int PALM
        {
            get
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                return 8;
            }
        }

        [ComVisible(false)]
        protected void RememberEvent(string nameSpace, string name, object parameters)
        {
            using (new Footprint(null, "RememberEvent", nameSpace, "::", name, "(", parameters is string ? (parameters as string).Substring(0, Math.Min((parameters as string).Length, 20)) : null, ")"))
            {
                // The history is created when the first event is remembered.
                if (_raiseEventHistory == null)
                    _raiseEventHistory = new EventHistory();

                // Stored per namespace and name so RaiseHistoricalEvent can replay it to later
                // reliable subscribers.
                _raiseEventHistory.Add(nameSpace, name, parameters);
            }
        }


        public void nwbcSetPopupSize(object width, object height)
        {
            using (new Footprint())
            {
                ShellApiLog.Instance.LogMethodCall(Scope, CurrentUrl);
                
                // Uses Runtime without a null check, so it needs a window with a session
                // connection; the session id is passed as text, or null when there is none.
                Runtime.GetSessionContextEvents()
                    .EvEPCMSetPopupSize(width, height, SessionId?.ToString());
            }
        }
    }
}
