namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Handler signature for login events.
	/// </summary>
	public delegate void LoginEventHandler(object sender, LoginEventArgs e);
}
