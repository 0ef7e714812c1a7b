/*
 * Signature for calling a named callback asynchronously, with an invalid-context action.
 */
using System;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.runtime
{
    public delegate Task<object> ScriptExecutor(object callbackObj, string callbackMethod, object[] args, Action onInvalidContext);
}
