/*
 * Factory delegate that supplies the login UI for a given connection.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public delegate ILoginUi GetLoginUi(Connection connection);
}
