using System;
using System.Security;
 
 
namespace com.sap.nw.nwbc.model.api.runtime
{

    /// <summary>
    /// Interface that provides access to all relevant properties of an existing connection.
    /// </summary>
    public interface IConnectionInfo 
    {
        /// <summary>
        /// Provides access to the corresponding SAP system identifier.
        /// </summary>
        string SystemId { get; }

        /// <summary>
        /// Provides access to the corresponding SAP application server name.
        /// </summary>
        string ServerName { get; }

        /// <summary>
        /// Provides access to the connection type.
        /// </summary>
        ConnectionType ConnectionType { get; }

        /// <summary>
        /// Provides access to the connection type back-end neme.
        /// </summary>
        string ConnectionName { get; }
        
        /// <summary>
        /// Specifies whether this connection is logged on.
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Gets addtional SAP logon system information.
        /// </summary>
		/// <param name="param">system parameter</param>
		/// <param name="pValue">value of parameter</param>
		void GetSysParamValue(SystemInfoParamT param, out object pValue);

        /// <summary>
        /// Returns current SAP  user name (logon name).
        /// </summary>
        string LogonUserName { get; }

        /// <summary>
        /// Returns current SAP logon language.
        /// </summary>
        string LoginLanguage { get; }

        /// <summary>
        /// Returns current SAP logon client.
        /// </summary>
        string Client { get; }

        /// <summary>
        /// Returns current SAP user forename.
        /// </summary>
        string Forename { get; }

        /// <summary>
        /// Returns current SAP user surname.
        /// </summary>
        string Surname { get; }

        /// <summary>
        /// Returns current SAP user fullname.
        /// </summary>
        string Fullname { get; }

        /// <summary>
        /// Returns current SAP user time zone.
        /// </summary>
        string TimeZone { get; }

        /// <summary>
        /// Returns current SAP user date format.
        /// </summary>
        string DateFormat { get; }

        /// <summary>
        /// Returns current SAP user time format.
        /// </summary>
        string TimeFormat { get; }

        /// <summary>
        /// Returns current SAP user decimal notation format.
        /// </summary>
        string DecimalNotation { get; }

        /// <summary>
        /// Returns current SAP user email.
        /// </summary>
        string Email { get; }

        /// <summary>
        /// Specifies whether the SAP UI transaction code should be retrieved and displayed or not.
        /// </summary>
        bool ShowTransactionCodes { get; }

        /// <summary>
        /// Specifies whether accessibility mode is enforced in this connection.
        /// </summary>
        bool AccessibilityMode { get; }

        /// <summary>
        /// Specifies whether RTL mode is enforced in this connection.
        /// </summary>
        bool RtlMode { get; }

        /// <summary>
        /// Provides access to the cached roles key for logon page usage.
        /// </summary>
        string RolesKey { get; }

        /// <summary>
        /// Provides access to the cached roles last changed indicator for logon page usage.
        /// </summary>
        string RolesLastChanged { get; }
        /// <summary>
        /// Provides access to the configured base URL of the connection
        /// </summary>
        string BaseUrl { get; }


        /// <summary>
        /// Provides access to the configured proxy credentials
        /// </summary>
        void GetProxyCredentials(out string user, out SecureString password);
    }
}
