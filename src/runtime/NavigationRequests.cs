/*
 * Models navigation requests that arrive as loosely typed objects, and the results resolved from
 * them. The request constructors normalize each argument: null, empty strings and DBNull become
 * null, 0 or false, and other values become strings or converted numbers. ContainsParameters
 * exposes URL parameters, given separately or taken from the target after '?', optionally escaped.
 * The derived request classes add target or object-method data. NavigationResolvingResult is the
 * abstract base for results, with defaults set in its constructor.
 */
using System;
using System.Web.Script.Serialization;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.model.query;

namespace com.sap.nw.nwbc.model.runtime
{
    public class NavigationResolvingRequest
    {
        private NavigationRequestType _requestType;

        public Session Session;
        public LsapiNavMode Mode;
        public Postbody PostBody;
        public string UnescapedParameters;

        public NavigationResolvingRequest(NavigationRequestType type, object postBody, object obnParms, Session session, LsapiNavMode navMode)
        {
            _requestType = type;
            // The body is stored in its ToString form. Null, an empty string or DBNull give null.
            PostBody = !RuntimeUtil.IsObjectNullOrEmpty(postBody) ? new Postbody(postBody.ToString()) : null;
            // Concatenating with "" turns any object into its string form.
            UnescapedParameters = RuntimeUtil.IsObjectNullOrEmpty(obnParms) ? null : "" + obnParms;
            Session = session;
            Mode = navMode;
        }

        public NavigationRequestType RequestType
        {
            get { return _requestType; }
        }

        /// <summary>
        /// Parameters of a navigation that were unescaped so consumer should expect decoded values.
        /// </summary>
        /// <param name="parameters">decoded parameters</param>
        /// <returns>true if parameters were found, false otherwise</returns>
        public virtual bool ContainsParameters(out string parameters)
        {
            // Only a non-empty string counts. An empty one returns false with parameters null.
            parameters = null;
            if (!string.IsNullOrEmpty(UnescapedParameters))
            {
                parameters = UnescapedParameters;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as <see cref="ContainsParameters(out string)"/> but allows escaping.
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="shouldBeEscaped"></param>
        /// <returns></returns>
        public virtual bool ContainsParameters(out string parameters, bool shouldBeEscaped)
        {
            // The virtual call reaches overrides such as NavTargetResolvingRequest's, so escaping
            // also applies to parameters taken from a target URL. Uri.EscapeDataString encodes the
            // separators too, so "a=1&b=2" becomes "a%3D1%26b%3D2".
            var res = ContainsParameters(out parameters);
            parameters = shouldBeEscaped && parameters != null ? Uri.EscapeDataString(parameters) : parameters;
            return res;
        }
    }

    public abstract class NavigationResolvingResult
    {
        /// <summary>
        /// New results start cacheable with AppType NONE. The boolean flags not set here default to
        /// false.
        /// </summary>
        internal NavigationResolvingResult()
        {
            Cacheable = true;
            AppType = AppType.NONE;
        }

        public AppType AppType { get; internal set; }
        public bool Cacheable { get; internal set; }
        public bool SuspendCurrentSession { get; internal set; }
        public bool ResumeLastSession { get; internal set; }
        public LsapiNavMode NavigationMode { get; internal set; }
        internal Node TargetNode { get; set; }
        public string ErrorText { get; protected set; }
        public bool Unresolved { get; set; }
        public string NwbcContext { get; set; }

        public abstract Postbody Postbody { get; set; }
    }

    public class NavTargetResolvingRequest : NavigationResolvingRequest
    {

        public string NavigationTarget;
        public object WinFeatures;
        public string WinName;
        public int History;
        public string TargetTitle;
        public string Context;
        public bool WorkProtect;
        public int LevelsUp;
        public string PathNamesList;

        public NavTargetResolvingRequest(object target, LsapiNavMode mode, object context, object history,
                                         object postBody, object urlParams, Session session,
                                         object targetTitle, object winFeatures, object winName,
                                         object workProtect, object levelsUp, object pathNamesList)
            : base(NavigationRequestType.TargetNavigation, postBody, urlParams, session, mode)
        {

            NavigationTarget = RuntimeUtil.IsObjectNullOrEmpty(target) ? null : "" + target;
            Context = RuntimeUtil.IsObjectNullOrEmpty(context) ? null : "" + context;
            // A missing history gives 0, the value of HistoryMode.Track. A non-numeric string
            // makes Convert.ToInt32 throw, as it does for levelsUp.
            History = RuntimeUtil.IsObjectNullOrEmpty(history) ? 0 : Convert.ToInt32(history);
            TargetTitle = RuntimeUtil.IsObjectNullOrEmpty(targetTitle) ? null : "" + targetTitle;
            WinFeatures = RuntimeUtil.IsObjectNullOrEmpty(winFeatures) ? null : winFeatures;
            WinName = RuntimeUtil.IsObjectNullOrEmpty(winName) ? null : "" + winName;
            // Convert.ToBoolean accepts a bool or the strings "True" and "False" in any letter
            // case; other strings throw.
            WorkProtect = RuntimeUtil.IsObjectNullOrEmpty(workProtect) ? false : Convert.ToBoolean(workProtect);
            WinName = RuntimeUtil.IsObjectNullOrEmpty(winName) ? null : "" + winName;
            LevelsUp = RuntimeUtil.IsObjectNullOrEmpty(levelsUp) ? 0 : Convert.ToInt32(levelsUp);
            PathNamesList = RuntimeUtil.IsObjectNullOrEmpty(pathNamesList) ? null : "" + pathNamesList;
        }

        /// <summary>
        /// Explicitly passed parameters win, but only when a target is set. With an empty target
        /// this returns false even if UnescapedParameters has a value. Otherwise the text after the
        /// first '?' is returned as it stands, so "app?x=1&amp;y=2" gives "x=1&amp;y=2". A target
        /// without '?' gives false.
        /// </summary>
        public override bool ContainsParameters(out string parameters)
        {
            parameters = null;
            // first look if parameters were unescaped already and provided
            if (!string.IsNullOrEmpty(NavigationTarget))
            {
                if (base.ContainsParameters(out parameters))
                {
                    return true;
                }
            }
    
            // if not check in url - strill NOT ESCAPED though
            if (!string.IsNullOrEmpty(NavigationTarget) && NavigationTarget.Contains("?"))
            {
                var index = NavigationTarget.IndexOf("?");
                parameters = NavigationTarget.Substring(index + 1);
                return true;
            }
            return false;
        }

        public string TargetWithoutParameters
        {
            get
            {
                // Cuts at the first '?', so "app?x=1" gives "app". A target without '?', or null,
                // is returned unchanged.
                if (!string.IsNullOrEmpty(NavigationTarget) && NavigationTarget.Contains("?"))
                {
                    var index = NavigationTarget.IndexOf("?");
                    return NavigationTarget.Substring(0, index);
                }
                return NavigationTarget;
            }
        }

        /// <summary>
        /// Holds the same three values as the top-level HistoryMode class.
        /// </summary>
        public class HistoryMode
        {
            public const int Track = 0;
            public const int TrackNoDuplicates = 1;
            public const int DontTrack = 2;
        }
    }

    /// <summary>
    /// Defines the mode (attribute) for history function
    /// </summary>
    public class HistoryMode
    {
        /// <summary>
        /// we track the navigation activity and put a entry to the history stack
        /// </summary>
        public const int Track = 0;

        /// <summary>
        /// we track the navigation activity in case we have not current entry in history stack
        /// </summary>
        public const int TrackNoDuplicates = 1;

        /// <summary>
        /// we do not track the navigation activity at all
        /// </summary>
        public const int DontTrack = 2;
    }


    public class OBNResolvingRequest : NavigationResolvingRequest
    {

        public string SystemAlias;
        public string ObjectName;
        public string MethodName;
        public string ResolvingMode;
        public string DecodedNwbcContext;

        public OBNResolvingRequest(object systemAlias, object objectName, object obnParms, object methodName, object postBodyObj, object resolvingMode, LsapiNavMode navMode, Session session)
            : base(NavigationRequestType.OBN, postBodyObj, obnParms, session, navMode)
        {

            SystemAlias = RuntimeUtil.IsObjectNullOrEmpty(systemAlias) ? null : "" + systemAlias;
            ObjectName = RuntimeUtil.IsObjectNullOrEmpty(objectName) ? null : "" + objectName;
            MethodName = RuntimeUtil.IsObjectNullOrEmpty(methodName) ? null : "" + methodName;
            ResolvingMode = RuntimeUtil.IsObjectNullOrEmpty(resolvingMode) ? null : "" + resolvingMode;
            // The decoded context value from the URL of the session's node. It is null when the
            // session, its node, the URL or the parameter is missing.
            DecodedNwbcContext = session != null && session.Node != null ? RuntimeUtil.DecodedNwbcContextValueFromUrl(session.Node.Url) : null;
        }
    }
}
