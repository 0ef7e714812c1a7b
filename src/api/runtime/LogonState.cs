namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Represent all possible login states. Consists with respective enum in java.
	/// </summary>
	public enum LogonState
	{
		/// <summary>not logged in </summary>
		NotLoggedIn = 0,
		/// <summary>log in failed </summary>
		LogInFailed = 1,
		/// <summary>user abdort the connectio creation </summary>
		UserAborted = 2,
		/// <summary>self explains </summary>
		LoggedIn = 3,
	}
}
