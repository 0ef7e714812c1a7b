namespace com.sap.nw.nwbc.model.api.windowexternal
{
	/// <summary>
	/// Script-visible shell API handed out by window.external; the shell implements it.
	/// </summary>
	public interface IShellApi
	{
	}
}
