/*
 * Parameterless delegate that returns an untyped object to its caller.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	public delegate Object ScriptHandler();
}
