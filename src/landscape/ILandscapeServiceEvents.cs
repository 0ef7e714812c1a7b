namespace com.sap.nw.nwbc.model.landscape
{
    /// <summary>
    /// ServiceRenamed passes both the old and the new name, so listeners can re-key entries stored
    /// by name.
    /// </summary>
    public delegate void ServiceAddedDelegate(ILandscapeService service);
    public delegate void ServiceDeletedDelegate(ILandscapeService service);
    public delegate void ServiceRenamedDelegate(ILandscapeService service, string oldName, string newName);

    /// <summary>
    /// Events that can occur during management of landscape services and folders
    /// </summary>
    public interface ILandscapeServiceEvents
    {
        event ServiceAddedDelegate ServiceAdded;
        event ServiceDeletedDelegate ServiceDeleted;
        event ServiceRenamedDelegate ServiceRenamed;
    }
}
