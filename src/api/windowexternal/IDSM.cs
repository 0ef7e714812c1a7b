/*
 * Declares a script-callable interface for registering sessions by view id and key, terminating
 * them by several selectors, and processing a session. DispIds 1, 20 to 23 and 30 fix the dispatch
 * numbers. Most parameters are Object with null defaults, so late-bound callers may omit them.
 */
using System;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.windowexternal
{
    public interface IDSM
    {
        /// <summary>
        /// registerAll carries no DispId, so this declaration does not fix its dispatch number.
        /// </summary>
        void registerAll([In] String ViewId, [In] String key, [In] String timestamp = null);
        [DispId(1)]
        void registerFullKey([In] String key, [In] String timestamp = null);
        [DispId(20)]
        void terminateAll([In] Object cmdOrBool = null);
        [DispId(21)]
        void terminateByGUSID([In] Object GUSID = null, [In] Object cmdOrBool = null);
        [DispId(22)]
        void terminateByKey([In] Object skey = null, [In] Object cmdOrBool = null);
        [DispId(23)]
        void terminateByAttrKey([In] Object akey = null, [In] Object cmdOrBool = null);
        String TerminatorURL { get; }
        String AttributeKey { get; }
        [DispId(30)]
        void processSession([In] Object si = null, [In] Object frameRef = null);

        event EventHandler<EventArgs> AttributeKeyChanged;
    }
}
