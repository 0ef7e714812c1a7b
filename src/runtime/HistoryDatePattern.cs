namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// to be used in view filter based on last access date
    /// </summary>
    public enum HistoryDatePattern
    {
        All,
        Today,
        Yesterday,
        LastWeek,
        Older
    }
}
