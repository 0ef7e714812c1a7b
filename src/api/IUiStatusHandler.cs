namespace com.sap.nw.nwbc.model.api
{
    /// <summary>
    /// Shows the running status messages of the canvas windows; the shell implements it.
    /// </summary>
    public interface IUiStatusHandler
    {
        void Started(UiStatus uiStatus);

        void Finished(UiStatus uiStatus);
    }
}
