/*
 * Base navigation request holding its type, mode, post body, session and unescaped URL parameters;
 * subclasses may override how parameters are found.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class NavigationResolvingRequest
    {
        private NavigationRequestType _requestType;
        public LsapiNavMode Mode;
        public Postbody PostBody;
        public Session Session;
        public string UnescapedParameters;


        public NavigationResolvingRequest(NavigationRequestType type, object postBody, object obnParms,
            Session session, LsapiNavMode navMode)
        {
            _requestType = type;
            // PostBody stays null for a null or empty post body; otherwise its string form is
            // wrapped.
            if (!RuntimeUtil.IsObjectNullOrEmpty(postBody)) PostBody = new Postbody(postBody.ToString());
            // Null or empty parameters become null.
            UnescapedParameters = RuntimeUtil.IsObjectNullOrEmpty(obnParms) ? null : String.Concat(obnParms);
            Session = session;
            Mode = navMode;
        }

        public NavigationRequestType RequestType
        {
            get { return _requestType; }
        }


        public virtual bool ContainsParameters(out string parameters)
        {
            parameters = null;
            if (!string.IsNullOrEmpty(UnescapedParameters))
            {
                parameters = UnescapedParameters;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Calls the virtual one-argument overload, so a subclass's search is used; escapes only
        /// when asked, e.g. 'a=1&amp;b=2' becomes 'a%3D1%26b%3D2'.
        /// </summary>
        public virtual bool ContainsParameters(out string parameters, bool shouldBeEscaped)
        {
            bool containsParameters = ContainsParameters(out parameters);
            parameters = shouldBeEscaped && parameters != null ? Uri.EscapeDataString(parameters) : parameters;
            return containsParameters;
        }
    }
}
