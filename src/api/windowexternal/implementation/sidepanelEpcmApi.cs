using System;
using System.Linq;
using com.sap.nw.nwbc.model.api.api;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util.trace;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal.implementation
{
    /// <summary>
    /// EPCM API for a side panel. Events and the helper are delegated to the main canvas's EpcmApi
    /// once one is connected, and it is constructed with no main EPCM.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class SidepanelEpcmApi : EpcmApi
    {
        [ComVisible(false)]
        private EpcmApi _mainEpcm;

        public SidepanelEpcmApi(Features features, ScriptExecutor scriptExecutor)
            : base(null, features, scriptExecutor)
        {
        }

        /// <summary>
        ///     Helper contains nonstandard methods. Those could change between releases.
        ///     Use with caution!
        ///     Include 003_Helper.js if you want to use them.
        /// </summary>
        public override ILShapeApi Helper
        {
            // Stays null until SetMainEpcm connects a main EPCM.
            get
            {
                if (_mainEpcm == null)
                {
                    return null;
                }
                return _mainEpcm.Helper;
            }
        }

        [ComVisible(false)]
        public void SetMainEpcm(EpcmApi outer)
        {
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

        /// <summary>
        ///     Forwards the event to the EPCM API of the main canvas (outer.raiseEvent(...)).
        ///     If no main EPCM is connected, the event is not raised.
        /// </summary>
        /// <param name="nameSpace">MESSAGE_TYPE or "" (empty). Determines global string value that will be raised.</param>
        /// <param name="name">MESSAGE_ID Unique string should be used. Determines the event with name on[MESSAGE_ID]</param>
        /// <param name="parameters">data of the event</param>
        /// <param name="sourceId">Optional! Passed on to the main EPCM</param>
        /// <param name="bReturnResult">determines whether result is returned or not</param>
        /// <param name="pReturnResult">optional result, type can be any, but string is about most compatible. Output parameter.</param>
        public override void raiseEvent(string nameSpace, string name, [Optional] [DefaultParameterValue(null)] object parameters,
            [Optional] [DefaultParameterValue(null)] object sourceId, [Optional] [DefaultParameterValue(null)] object bReturnResult,
            [Optional] [DefaultParameterValue(null)] ref object pReturnResult)
        {
            // The trace shows at most the first 20 characters of a string parameter. Example: a
            // 50-character string is logged as its first 20 characters.
            using (new Footprint("raiseEvent", nameSpace, "::", name, "(",
                parameters is string ? (parameters as string).Substring(0, Math.Min((parameters as string).Length, 20)) : null,
                ",", sourceId, ")"))
            {
                // The permission check runs first, so it applies even when no main EPCM is
                // connected.
                CheckEventingAllowed();
                if (_mainEpcm != null)
                {
                    _mainEpcm.raiseEvent(nameSpace, name, parameters, sourceId, bReturnResult, ref pReturnResult);
                }
                else
                {
                    Log.Debug("Note event was not raised as main EPCM is NOT connected!");
                }
            }
        }

        /// <summary>
        /// Opener events are not available from a side panel, so any call throws.
        /// </summary>
        public override void raiseOpenerEvent(string nameSpace, string name, object parameters, object sourceId)
        {
            throw new NotSupportedException();
        }

        public override void receiveOpenerEvent(string nameSpace, string name, object parameters, object sourceId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        ///     Raises an custom event only in all open sidepanel windows(calling window/Navigation site included).
        /// </summary>
        [ComVisible(false)]
        public void RaiseEventInSidepanel(string nameSpace, string name, object parameters, ref object pReturnResult)
        {
            InternalRaiseEvent(nameSpace, name, parameters, null, ref pReturnResult, false, false);
        }

        /// <summary>
        ///     For internal use only! Will be removed in the future without any notice!
        ///     Raises an custom event in all open sidepanel windows as well as in the main canvas.
        /// </summary>
        [ComVisible(false)]
        public void RaiseEventInSidepanelAndMainCanvas(string nameSpace, string name, object parameters,
            ref object pReturnResult)
        {
            // The side panels get the event first, then the main canvas. Both raises share
            // pReturnResult, so the main canvas can overwrite the side panel's result.
            RaiseEventInSidepanel(nameSpace, name, parameters, ref pReturnResult);
            if (_mainEpcm != null)
            {
                _mainEpcm.InternalRaiseEvent(nameSpace, name, parameters, null, ref pReturnResult, false, false); 
            }
        }

        [ComVisible(false)]
        public override void RaiseHistoricalEvent(string nameSpace, string name)
        {
            using (new Footprint("RaiseHistoricalEvent", nameSpace, "::", name))
            {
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

        public override string ToString()
        {
            return "SidepanelEpcmApi#" + _instanceNumber + "=>" + _mainEpcm;
        }
    }
}
