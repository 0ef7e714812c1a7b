/*
 * Builds a target-navigation request from loosely typed arguments, turning null or empty values
 * into null, 0 or false and the rest into strings, ints or a bool. The base class keeps the post
 * body, URL parameters, session and mode, while parameters may also come from the target's query
 * after its first '?'.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class NavTargetResolvingRequest : NavigationResolvingRequest
    {
        /// <summary>
        /// Values for the History field; a missing history argument gives 0, which is Track.
        /// </summary>
        public class HistoryMode
        {
            public const int Track = 0;
            public const int TrackNoDuplicates = 1;
            public const int DontTrack = 2;
        }

        public string Context;
        public int History;
        public int LevelsUp;
        public string NavigationTarget;
        public string PathNamesList;
        public string TargetTitle;
        public object WinFeatures;
        public string WinName;
        public bool WorkProtect;

        public NavTargetResolvingRequest(object target, LsapiNavMode mode, object context, object history,
            object postBody, object urlParams, Session session,
            object targetTitle, object winFeatures, object winName, object workProtect,
            object levelsUp, object pathNamesList) : base(NavigationRequestType.TargetNavigation, postBody, urlParams,
                                                          session, mode)
        {
            // String.Concat gives any non-empty object's string form, and null or empty becomes
            // null, so later checks need only IsNullOrEmpty.
            NavigationTarget = RuntimeUtil.IsObjectNullOrEmpty(target) ? null : String.Concat(target);
            Context = RuntimeUtil.IsObjectNullOrEmpty(context) ? null : String.Concat(context);
            // Convert.ToInt32 throws for a string that is not a number, so such a history argument
            // fails the constructor.
            History = RuntimeUtil.IsObjectNullOrEmpty(history) ? 0 : Convert.ToInt32(history);

            TargetTitle = RuntimeUtil.IsObjectNullOrEmpty(targetTitle) ? null : string.Concat(targetTitle);
            WinFeatures = RuntimeUtil.IsObjectNullOrEmpty(winFeatures) ? null : winFeatures;
            WinName = RuntimeUtil.IsObjectNullOrEmpty(winName) ? null : String.Concat(winName);
            // Short-circuit: an empty argument gives false without calling Convert.ToBoolean.
            WorkProtect = !RuntimeUtil.IsObjectNullOrEmpty(workProtect) && Convert.ToBoolean(workProtect);

            WinName = RuntimeUtil.IsObjectNullOrEmpty(winName) ? null : String.Concat(winName);
            LevelsUp = RuntimeUtil.IsObjectNullOrEmpty(levelsUp) ? 0 : Convert.ToInt32(levelsUp);
            PathNamesList = RuntimeUtil.IsObjectNullOrEmpty(pathNamesList) ? null : String.Concat(pathNamesList);
        }

        /// <summary>
        /// Parameters count only when a target is set; the base's URL parameters win, otherwise the
        /// text after the first '?' is used, e.g. target 'App?x=1' with no URL parameters yields
        /// 'x=1'.
        /// </summary>
        public override bool ContainsParameters(out string parameters)
        {
            parameters = null;
            if (!string.IsNullOrEmpty(NavigationTarget) && base.ContainsParameters(out parameters))
            {
                return true;
            }

            if (!string.IsNullOrEmpty(NavigationTarget) && NavigationTarget.Contains("?"))
            {
                int index = NavigationTarget.IndexOf("?");
                parameters = NavigationTarget.Substring(index + 1);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Cuts at the first '?': 'App?x=1' gives 'App'; a null target or one without '?' comes
        /// back unchanged.
        /// </summary>
        public string TargetWithoutParameters
        {
            get
            {
                if (!string.IsNullOrEmpty(NavigationTarget) && NavigationTarget.Contains("?"))
                {
                    int index = NavigationTarget.IndexOf("?");
                    return NavigationTarget.Substring(0, index);
                }
                else
                {
                    return NavigationTarget;
                }
            }
        }
    }
}
