/*
 * Raised by IF_UNUSABLE_THROW_EXCEPTION, carrying the reason given to MakeUnusable.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	internal class UnusableException : SystemException
	{
		public UnusableException(string reason) : base(reason)
		{
		}
	}
}
