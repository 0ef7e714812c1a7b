/*
 * IsActive treats a null connection as inactive and every state except Inactive, Offline included,
 * as active.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
    public static class ExtensionMethods
    {
        public static bool IsActive(this Connection connection)
        {
            return connection != null && connection.Status.State != ConnectionState.Inactive;
        }
    }
}
