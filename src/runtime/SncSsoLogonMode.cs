/*
 * Three logon modes combining Snc and Sso; SncAndSso is the zero default.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum SncSsoLogonMode
    {
        SncAndSso,
        SncNoSso,
        NoSncNoSso
    }
}
