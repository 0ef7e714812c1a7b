using System.Runtime.InteropServices;
using com.sap.nw.nwbc.model.api.windowexternal;

namespace com.sap.nw.nwbc.model.api.api
{
    /// <summary>
    /// Immutable event record exposed to script through an automatic dual interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class EpcmEvent : IEpcmEvent
    {
        [ComVisible(false)]
        private readonly string _eventNamespace;

        [ComVisible(false)]
        private readonly string _eventName;

        [ComVisible(false)]
        private readonly object _dataObject;

        /// <summary>
        ///     Constructor method takes the namespace, the name and the data object of the event
        /// </summary>
        public EpcmEvent(string eventNamespacePar, string eventNamePar, object dataObjectPar)
        {
            _dataObject = dataObjectPar;
            _eventName = eventNamePar;
            _eventNamespace = eventNamespacePar;
        }

        /// <summary>
        ///     Namespace of the event (always string!)
        /// </summary>
        public string eventNamespace
        {
            get { return _eventNamespace; }
        }

        /// <summary>
        ///     Type of the event (always string!)
        /// </summary>
        public string eventName
        {
            get { return _eventName; }
        }

        /// <summary>
        ///     Value of the type of the events.
        ///     Can be any type.
        ///     For maximum compatibility only string values should be raised(or NULL/Undefined or Numbers)
        /// </summary>
        public object dataObject
        {
            get { return _dataObject; }
        }
    }
}
