namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Handler for a canceled login
    /// </summary>
    public delegate void LoginCanceledEventHandler(object sender, LoginCanceledEventArgs e);
}
