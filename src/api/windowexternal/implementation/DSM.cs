/*
 * Holds a session key and timestamp registered from script and exposes them combined as
 * AttributeKey. Each registration raises AttributeKeyChanged so listeners can reread the key.
 * registerAll also stores a view id and then delegates to registerFullKey. The terminate and
 * processSession methods do nothing beyond opening a Footprint around their arguments.
 */
using System;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal.implementation
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Dsm : IDSM
    {
        private string _viewId;

        private string _key;
        private string _timestamp;

        private const string TERMINATORURL = "/irj/servlet/prt/portal/prtroot/com.sap.portal.dsm.Terminator";

        public event EventHandler<EventArgs> AttributeKeyChanged; 
        public void OnAttributeKeyChanged()
        {
            using (new Footprint())
            {
                // The null check lets registration run when nobody has subscribed.
                if (AttributeKeyChanged!=null)
                {
                    AttributeKeyChanged(this,new EventArgs());
                }
            }
        }
        
        public string TerminatorURL
        {
            get { return TERMINATORURL; }
        }

        public string AttributeKey
        {
            get 
            {
                // Both parts must be non-empty, and the separator is the escaped ampersand. So key
                // "K1" with timestamp "42" gives "K1%2642", while a key registered without a
                // timestamp gives null.
                if (!string.IsNullOrEmpty(_key) && !string.IsNullOrEmpty(_timestamp))
                {
                    return _key + Uri.EscapeDataString("&") + _timestamp;
                }

                return null;
            }
        }

        public void registerAll(
            [In] string viewId, 
            [In] string key, 
            [In] string timestamp = null)
        {
            using (new Footprint("EPCM.DSM.registerAll(", viewId, key, timestamp, ")"))
            {
                // The view id is stored before the key, so it is already set when the change event
                // fires.
                _viewId = viewId;
                registerFullKey(key, timestamp);
            }
        }

        /// <summary>
        /// The explicit DispId values fix the dispatch ids that COM callers see for these members.
        /// </summary>
        [DispId(1)]
        public void registerFullKey(
            [In] string key, 
            [In] string timestamp = null)
        {
            using (new Footprint("EPCM.DSM.registerFullKey(", key, timestamp, ")"))
            {
                // Both fields are overwritten on each call, even with null. The event fires even
                // when the resulting AttributeKey is null.
                _key = key;
                _timestamp = timestamp;

                this.OnAttributeKeyChanged();
            }
        }

        [DispId(20)]
        public void terminateAll([In] object cmdOrBool = null)
        {
            using (new Footprint("EPCM.DSM.terminateAll(", cmdOrBool, ")"))
            {
            }
        }

        [DispId(21)]
        public void terminateByGUSID(
            [In] object GUSID = null, 
            [In] object cmdOrBool = null)
        {
            using (new Footprint("EPCM.DSM.terminateByGUSID(", GUSID, cmdOrBool, ")"))
            {
            }
        }

        [DispId(22)]
        public void terminateByKey(
            [In] object skey = null, 
            [In] object cmdOrBool = null)
        {
            using (new Footprint("EPCM.DSM.terminateByKey(", skey, cmdOrBool, ")"))
            {
            }
        }

        [DispId(23)]
        public void terminateByAttrKey(
            [In] object akey = null, 
            [In] object cmdOrBool = null)
        {
            using (new Footprint("EPCM.DSM.terminateByAttrKey(", akey, cmdOrBool, ")"))
            {
            }
        }

        [DispId(30)]
        public void processSession(
            [In] object si = null, 
            [In] object frameRef = null)
        {
            using (new Footprint("EPCM.DSM.processSession(", si, frameRef, ")"))
            {
                
            }
        }
    }
}
