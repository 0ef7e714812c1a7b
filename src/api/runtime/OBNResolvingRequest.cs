/*
 * Builds an OBN request: system alias, object, method and resolving mode become strings or null,
 * while parameters and post body go to the base.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class OBNResolvingRequest : NavigationResolvingRequest
    {
        public string DecodedNwbcContext;
        public string MethodName;
        public string ObjectName;
        public string ResolvingMode;

        public string SystemAlias;


        public OBNResolvingRequest(object systemAlias, object objectName, object obnParms, object methodName,
            object postBodyObj, object resolvingMode, LsapiNavMode navMode,
            Session session) : base(NavigationRequestType.OBN, postBodyObj, obnParms, session, navMode)
        {
            SystemAlias = RuntimeUtil.IsObjectNullOrEmpty(systemAlias) ? null : String.Concat(systemAlias);
            ObjectName = RuntimeUtil.IsObjectNullOrEmpty(objectName) ? null : String.Concat(objectName);
            MethodName = RuntimeUtil.IsObjectNullOrEmpty(methodName) ? null : String.Concat(methodName);
            ResolvingMode = RuntimeUtil.IsObjectNullOrEmpty(resolvingMode) ? null : String.Concat(resolvingMode);
            // Reads sap-nwbc-context from the current session node's URL and URL-decodes it; null
            // when the session, its node or the parameter is missing.
            DecodedNwbcContext = (session?.Node != null) ? RuntimeUtil.DecodedNwbcContextValueFromUrl(session.Node.Url) : null;
        }
    }
}
