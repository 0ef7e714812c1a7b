using System;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Application data for a ABAP system
    /// </summary>
    public class RfcDestinationDetails
    {
        /// <summary>
        /// If the RFC destination is set, then it will be used.
        /// </summary>
        public String RfcDestination { get; set; }

        /// <summary>
        /// Description of RFC destination, (maybe null), depends on logon dialog.
        /// </summary>
        public String RfcDescription { get; set; }

        /// <summary>
        /// Logon language
        /// </summary>
        public String Language { get; set; }

        /// <summary>
        /// Logon client
        /// </summary>
        public String Client { get; set; }

        /// <summary>
        /// Logon user
        /// </summary>
        public String User { get; set; }

        /// <summary>
        /// If true, keep the SAP gui user and use this user always for logon
        /// </summary>
        public Boolean SameUser { get; set; }

        /// <summary>
        /// Name of the application server.
        /// </summary>
        public String ServerName { get; set; }

        public String SystemId { get; set; }

        /// <summary>
        /// If set, use load balancing for the application.
        /// </summary>
        public Boolean LoadBalancing { get; set; }


        /// <summary>
        /// Group used for load balancing.
        /// </summary>
        public String LoadBalancingGroup { get; set; }

        /// <summary>
        /// If true, SNC is activated.
        /// </summary>
        public Boolean IsSnc { get; set; }

        /// <summary>
        /// Character set for network transfer (on/off set: None, etc)
        /// </summary>
        public String Convert { get; set; }

        /// <summary>
        /// 4.6C Unicode status (0: normal, 1: low level, 2: high level)
        /// </summary>
        public Int32 Unicode { get; set; }

        /// <summary>
        /// 0: do not use, 1: just stateful, 2: +RFC+, 4=dynpro
        /// </summary>
        public Int32 QrfcVers { get; set; }

        /// <summary>
        /// Keep SAP gui connection alive in minutes
        /// Default (None or 0) is 60 Minutes.
        /// </summary>
        public String KeepAliveTimeout { get; set; }

        /// <summary>
        /// If SNC is activated, this is the QOP value:
        /// 1: Authentication only <br/>
        /// 2: Integrity protection <br/>
        /// 3: Privacy protection <br/>
        /// 8: default value.
        /// </summary>
        public String SncQop { get; set; }

        /// <summary>
        /// SAPGui calls RFC with this function module during 
        /// applet startup
        /// usually RYCA_APPLICATION_SERVER
        /// </summary>
        public String PnameAppl { get; set; }

        /// <summary>
        /// SAP gui calls RFC with this function module during every request
        /// usually RCKU_TRANSFER_MESSAGES
        /// </summary>
        public String PnameMsg { get; set; }

        /// <summary>
        /// ToString() method
        /// </summary>
        /// <returns>Description for debug</returns>
        public override String ToString()
        {
            return "Rfc Destination " + RfcDestination + "; Description : " + RfcDescription;
        }
    }
}
