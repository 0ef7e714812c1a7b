// Stand-in for the shell's BaseUrlUtil (~.util). The logic lives in the library's own
// api/runtime/RuntimeUtil.cs, so this file is compiled into the library and hands on to it.
using com.sap.nw.nwbc.model.api.runtime;

namespace com.sap.nw.nwbc.util
{
    public static class BaseUrlUtil
    {
        public static string GetUrlParameterValue(string url, string paramName) => RuntimeUtil.GetUrlParameterValue(url, paramName);

        public static void AddIntentIfNeeded(ref string url, ref string requestData) => RuntimeUtil.AddIntentIfNeeded(ref url, ref requestData);
    }
}
