/*
 * Declares a delegate taking a callback object, a method name and an expected Author recipient.
 */
using com.sap.nw.nwbc.model.api.runtime;
using System;

namespace com.sap.nw.nwbc.model.api.datacontext
{
	public delegate void CallbackExecutor(Object callbackObj, String callbackMethod, Author expectedRecipient);
}
