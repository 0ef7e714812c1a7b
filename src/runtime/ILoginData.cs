using System;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Inputs for one login attempt.
    /// </summary>
    public interface ILoginData
    {
        Connection Connection { get; set; }


        /// If set, this URL will be used for the login
        ///
        /// The login page is shown everytime, anyway.
        /// Username and password again have to be entered in order to construct a safe session.
        String RedirectedLoginUrl { get; set; }

        /// The runtime framework selected for this session Ext, Lzb (or Auto)
        String AbapRuntimeVersion { get; set; }

        /// The Language to be used
        String LoginLanguage {  get; set;  }

        /// The backend client to be used
        String Client { get; set; }

        /// The user to login in the backend System
        String LoginUser { get; set; }

        /// Only used for informational purpose
        String ConnectionName { get; set; }

        /// The server to be connected 
        String Server { get; set; }

        /// the url base other than the normal one e.g hostname + port + path
        String LogonUrl { get; set; }
        
        /// the url base other than the normal one e.g hostname + port + path
        String ConnectionUrl { get; set; }

        /// indication whether we should login primarily via SAML or in a "classical" SAP way
        bool IsBasicAuthentification { get; set; }

        /// <summary>
        /// Setter is declared before the getter, with no effect on behaviour.
        /// </summary>
        bool IsAccessibilityMode { set;  get;  }

        String ReentranceTicket { get; set; }

        /// <summary>
        /// Redeclared so that implementations must provide a text form.
        /// </summary>
        String ToString();

    }
}
