using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using com.sap.nw.nwbc.model.api.windowexternal.implementation;
using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.windowexternal.implementation
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class JouleEpcmApi : EpcmApi
    {
        private ScriptExecutor _jouleScriptExecutor;

        /// <summary>
        /// Reference back to the Main Canvas' EPCM object.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        EpcmApi _mainEpcm;

        public override api.windowexternal.ILShapeApi Helper
        {
            get
            {
                // Null until SetMainEpcm connects a main EPCM.
                if (_mainEpcm == null)
                {
                    return null;
                }
                return _mainEpcm.Helper;
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public void SetMainEpcm(EpcmApi outer)
        {
            // Unregistering from the previous main EPCM first keeps this object from receiving
            // events from two canvases. Passing null only detaches it.
            if (_mainEpcm != null)
            {
                _mainEpcm.UnregisterEventTarget(this);
            }
            _mainEpcm = outer;
            if (_mainEpcm != null)
            {
                _mainEpcm.RegisterEventTarget(this);
            }
        }

        // this must be in opposite direction as it is the Joule case (raising events for main canvas)
        public override void raiseEvent(string nameSpace, string name, [System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.DefaultParameterValue(null)] object parameters, [System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.DefaultParameterValue(null)] object sourceId, [System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.DefaultParameterValue(null)] object bReturnResult, [System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.DefaultParameterValue(null)] ref object pReturnResult)
        {
            // Only the first 20 characters of a string parameter are traced. Non-string parameters
            // are traced as null.
            using (new Footprint("raiseEvent", nameSpace, "::", name, "(", parameters is string ? (parameters as string).Substring(0, Math.Min((parameters as string).Length, 20)) : null, ",", sourceId, ")"))
            {
                // The check runs before delegation, so it applies even when no main EPCM is
                // connected.
                CheckEventingAllowed();
                // We delegate the API method call to the real object in the MAIN CANVAS
                if (_mainEpcm != null)
                {
                    _mainEpcm.raiseEvent(nameSpace, name, parameters, sourceId, bReturnResult, ref pReturnResult);
                }
                else
                {
                    // Without a main EPCM nothing is raised, and pReturnResult keeps its incoming
                    // value.
                    Log.Debug("Note event was not raised as main EPCM is NOT connected!");
                }
            }
        }

        /// <summary>
        /// Creates a <see cref="JouleEpcmApi"/> implementation. 
        /// </summary>
        /// <param name="features"> object providing access to client features </param>
        /// <param name="scriptExecutor"> object providing access to script execution in the browser </param>
        public JouleEpcmApi(EpcmApi.Features features, ScriptExecutor scriptExecutor)
                        : base(null, features, scriptExecutor)
        {
            // The same executor is passed to the base constructor and also kept here.
            _jouleScriptExecutor = scriptExecutor;
        }


        public override string ToString()
        {
            // Trace form "JouleEpcmApi#2=>" followed by the main EPCM's text, which is empty when
            // none is connected.
            string ret = "JouleEpcmApi#" + _instanceNumber + "=>" + _mainEpcm?.ToString();
            return ret;
        }



        //---------------------------

        [System.Runtime.InteropServices.ComVisible(false)]
        public Task<object> RaiseEventInJouleWindow(string nameSpace, string name, object parameters, object defaultResult)
        {
            // Raised on this object itself, not forwarded to the main EPCM the way raiseEvent is.
            return InternalRaiseEvent(nameSpace, name, parameters, null, defaultResult, false, false);
        }



        public override bool doNavigate(string target, object modeObj = null, object winFeatures = null, object winName = null, object history = null, object targetTitle = null, object context = null, object postBodyObj = null)
        {
            using (new Footprint())
            {
                string nodeUrl = target;

                // Use MAIN CANVAS session for intent resolution
                var mainSessionId = _mainEpcm?.WindowExternal?.Session?.Id;
                // Returns false only when no main session is connected.
                if (mainSessionId == null)
                {
                    Log.Error("doNavigate: No main canvas session available for intent resolution");
                    return false;
                }

                // Every call opens in a new tab, and all arguments except target are ignored. True
                // means the intent was handed over, not that the navigation succeeded.
                RuntimeServices.UiCallbacks.ResolveAndStartIntent(nodeUrl, LsapiNavMode.NewTab, mainSessionId);
                return true;
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public async Task<object> RaiseEventInJouleWindowAndMainCanvas(string nameSpace, string name, object parameters, object defaultResult)
        {
            // Raised in the Joule window first. Its result becomes the default result for the main
            // canvas raise below, and that raise's result is what gets returned.
            object ret = await RaiseEventInJouleWindow(nameSpace, name, parameters, defaultResult);

            if (_mainEpcm != null)
            {
                // issue event inversely - this makes no return propagation to other event raisers (like Joule canvas)
                // so just a one-time forwarding
                ret = await _mainEpcm.InternalRaiseEvent(nameSpace, name, parameters, null, ret, false, false);
            }

            return ret;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public override void RaiseHistoricalEvent(string nameSpace, string name)
        {
            using (new Footprint("RaiseHistoricalEvent", nameSpace, "::", name))
            {
                // We delegate the API method call to the real object in the MAIN CANVAS
                if (_mainEpcm != null)
                {
                    _mainEpcm.RaiseHistoricalEvent(nameSpace, name);
                }
                else
                {
                    Log.Debug("Note event was not raised as main EPCM is NOT connected!");
                }
            }
        }

        /// <summary>
        /// Requests a semantic description of a particular part of the NWBC UI tree. 
        /// If no parameters are passed, the description refers to NWBC as a whole.
        /// </summary>
        /// <param name="rootElementId">
        /// Empty string or the ElementId of a NWBC UI tree node (e.g. nwbc-view-78)
        /// </param>
        /// <param name="includedProperties">
        /// Optional list of properties which is exclusively used for description
        /// </param>
        /// <param name="excludedElementTypes">
        /// Optional list of UI5 element types which should be ignored along description
        /// </param>
        /// <returns>
        /// A stringified JSON object containing the semantic description.
        /// </returns>
        public async Task<string> DescribeUi(string rootElementId = "", string includedProperties = "", string excludedElementTypes = "")
        {
            using (new Footprint("DescribeUi"))
            {
                try
                {
                    var mainSessionId = _mainEpcm?.WindowExternal?.Session?.Id;
                    // Without a main session this returns null rather than throwing. Callback
                    // failures are logged and rethrown with their original stack.
                    if (mainSessionId != null)
                    {
                        var result = await RuntimeServices.UiCallbacks.DescribeUiAsync(mainSessionId, rootElementId, includedProperties, excludedElementTypes);
                        return result;
                    }

                    Log.Warn("DescribeUi: No main canvas session available");
                    return null;
                }
                catch (Exception e)
                {
                    Log.Error("Error in DescribeUi: ", e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Executes JavaScript script in the browser of the main canvas.
        /// </summary>
        /// <param name="script">JS code</param>
        /// <param name="bExecuteAsFunction">
        /// JS "eval" or script injection (<script/> tag with inner HTML set).
        /// </param>
        /// <param name="parameters">
        /// Script parameters. We wrap any call into an async self invoking function. 
        /// The passed parameters are contained in the '_input_' argument object of that function.
        /// </param>
        /// <returns>Script result as string</returns>
        public async Task<string> ExecuteScript(string script, bool bExecuteAsFunction, string parameters = null)
        {
            using (new Footprint("ExecuteScript"))
            {
                try
                {
                    var mainSessionId = _mainEpcm?.WindowExternal?.Session?.Id;
                    // Same contract as DescribeUi: null without a main session, and errors are
                    // logged and rethrown.
                    if (mainSessionId != null)
                    {
                        var result = await RuntimeServices.UiCallbacks.ExecuteScriptAsync(mainSessionId, script, bExecuteAsFunction, parameters);
                        return result;
                    }

                    Log.Warn("ExecuteScript: No main canvas session available");
                    return null;
                }
                catch (Exception e)
                {
                    Log.Error("Error in ExecuteScript: ", e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Executes typical Guided Procedures  
        /// Enter string value
        /// Click action button
        /// Confirm guided step       
        /// Open attachment download dialog to capture file
        /// </summary>
        /// <param name="script">JS code</param>
        /// <param name="bExecuteAsFunction">
        /// JS "eval" or script injection (<script/> tag with inner HTML set).
        /// </param>
        /// <param name="parameters">
        /// Script parameters. We wrap any call into an async self invoking function. 
        /// The passed parameters are contained in the '_input_' argument object of that function.
        /// </param>
        /// <returns>Script result as string</returns>
        public async Task<string> ExecuteGuidedScript(string script, bool bExecuteAsFunction, string parameters = null)
        {
            using (new Footprint("ExecuteGuidedScript"))
            {
                try
                {
                    var mainSessionId = _mainEpcm?.WindowExternal?.Session?.Id;
                    // Same contract as DescribeUi: null without a main session, and errors are
                    // logged and rethrown.
                    if (mainSessionId != null)
                    {
                        var result = await RuntimeServices.UiCallbacks.ExecuteGuidedScriptAsync(mainSessionId, script, bExecuteAsFunction, parameters);
                        return result;
                    }

                    Log.Warn("ExecuteGuidedScript: No main canvas session available");
                    return null;
                }
                catch (Exception e)
                {
                    Log.Error("Error in ExecuteGuidedScript: ", e);
                    throw;
                }
            }
        }

        /// <summary>
        /// A Joule canvas is able to modify the window title. The tab header text gets overwritten
        /// the same way - this is the window title of that tab. It shows the conversation title.
        /// </summary>
        /// <param name="title"> string containing the title to be set </param>
        /// <param name="conversationId">
        /// identifies the "tab" (a NWBC model Session) this call will set the title for.
        /// </param>
        public void SetTitle(string title, string conversationId)
        {
            // Called even without a main EPCM, passing a null session id. Unlike the async methods
            // above, there is no early return.
            var mainSessionId = _mainEpcm?.WindowExternal?.Session?.Id;
            RuntimeServices.UiCallbacks.SetTitle(mainSessionId, title, conversationId);
        }

        /// <summary>
        /// Toggles the availability of the back button (LS and tab navigation). 
        /// </summary>
        /// <param name="available"></param>
        public void SetBackButtonAvailable(bool available)
        {
            // A null session id is forwarded when no main EPCM is connected.
            var mainSessionId = _mainEpcm?.WindowExternal?.Session?.Id;
            RuntimeServices.UiCallbacks.SetBackButtonAvailable(mainSessionId, available);
        }

        /// <summary>
        /// This method allows toggling the debug availability. As you know, Joule
        /// canvas opens a modal dialog when starting describeUi etc., which negatively 
        /// impacts the Ctrl+F7 debug. The effect is that the Ctrl+F7 works as usual and starts 
        /// the Chrome DevTools console - but it is not focused and does not show up correctly.
        /// </summary>
        public void SetDebugAllowed(bool allowed)
        {
            // A null session id is forwarded when no main EPCM is connected.
            var mainSessionId = _mainEpcm?.WindowExternal?.Session?.Id;
            RuntimeServices.UiCallbacks.SetDebugAllowed(mainSessionId, allowed);
        }

        /// <summary>
        /// Allows setting focus to the main canvas when sending the event back in order to
        /// continue operations there. Otherwise it gets difficult to operate at both canvases, 
        /// which is required - e.g. shortcut press handling.
        /// </summary>
        public void FocusIntoCanvas()
        {
            // A null session id is forwarded when no main EPCM is connected.
            var mainSessionId = _mainEpcm?.WindowExternal?.Session?.Id;
            RuntimeServices.UiCallbacks.FocusIntoJouleCanvas(mainSessionId);
        }

        /// <summary>
        /// Provides Joule the string GetContext delivers.
        /// NOTE: Method signature is used within NWBC at the CanvasConnectorController
        /// based on expectation that this method is implemented.
        /// That's why we declare it on the implementation - and even though it's not in interface, and even though
        /// we don't even implement rejection processing (raising an NWBC Error event)
        /// </summary>
        /// <returns></returns>
        public string GetContext()
        {
            // A null session id is forwarded when no main EPCM is connected.
            var mainSessionId = _mainEpcm?.WindowExternal?.Session?.Id;
            var context = RuntimeServices.UiCallbacks.GetContext(mainSessionId);
            return context;
        }

        /// <summary>
        /// Provides the current Client Locale the string GetLocale delivers.
        /// NOTE: Method signature is used within NWBC at the CanvasConnectorController
        /// based on expectation that this method is implemented.
        /// That's why we declare it on the implementation - and even though it's not in interface, and even though
        /// we don't even implement rejection processing (raising an NWBC Error event)
        /// </summary>
        /// <returns></returns>
        public string GetLocale()
        {
            // Unlike the other calls, this does not depend on a main EPCM and works before
            // SetMainEpcm is called.
            string locale = RuntimeServices.UiCallbacks.GetLocale();
            return locale;
        }
    }
}
