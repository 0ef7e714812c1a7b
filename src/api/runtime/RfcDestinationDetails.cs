using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Value object class for representing an RFC destination.
    /// </summary>
    public class RfcDestinationDetails
    {
        // Returns the original value
        public String RfcDestination { get; set; }

        // Returns the original value
        public String RfcDescription { get; set; }

        // Returns the original value 
        public String Language { get; set; }

        // Returns the original value 
        public String Client { get; set; }

        // Returns the original value 
        public String User { get; set; }

        // Returns the original value 
        public bool SameUser { get; set; }

        // Returns the original value 
        public String ServerName { get; set; }

        // Returns the original value 
        public String SystemId { get; set; }

        // Returns the original value 
        public bool LoadBalancing { get; set; }

        /// <summary>
        /// Returns the LB group
        /// </summary>
        public String LoadBalancingGroup { get; set; }

        /// <summary>
        /// Whether or not SNC should be used
        /// </summary>
        public Boolean IsSnc { get; set; }

        // Returns the original value 
        public String Convert { get; set; }

        // Returns the original value 
        public int Unicode { get; set; }

        // Returns the original value 
        public int QrfcVers { get; set; }

        // Returns the original value
        public String KeepAliveTimeout { get; set; }

        // Returns the original value 
        public String SncQop { get; set; }

        // Returns the original value 
        public String PnameAppl { get; set; }

        // Returns the original value 
        public String PnameMsg { get; set; }

        /// <summary>
        /// Only the destination and description are included, so logging this value does not expose
        /// the user or server details.
        /// </summary>
        public override string ToString()
        {
            return "Rfc Destination " + RfcDestination + "; Description : " + RfcDescription;
        }
    }
}
