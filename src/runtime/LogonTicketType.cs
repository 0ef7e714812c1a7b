/*
 * Kinds of logon ticket, with None and NotLoggedIn kept as separate values.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum LogonTicketType
    {
        None,
        MYSAPSSO2,
        ReentranceTicket,
        NotLoggedIn,
        SapShortcut,
        Snc
    }
}
