/*
 * Abstract navigation result whose internal constructor lets only this assembly derive it; every
 * result starts cacheable with AppType NONE.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
    public abstract class NavigationResolvingResult
    {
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
        /// <summary>
        /// Each concrete result decides how its post body is stored.
        /// </summary>
        public abstract Postbody Postbody { get; set; }
    }
}
