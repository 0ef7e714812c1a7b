/*
 * Delegate that invokes a named method on an object with an argument array and returns an object.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	public delegate Object ScriptExecutor(Object callbackObj, String callbackMethod, Object[] args);
}
