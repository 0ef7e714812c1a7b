/*
 * Provides small runtime helpers. LsapiInfo carries a connection type with defaults of version 200
 * and feature bits "1". RuntimeUtil extracts a decoded context value from a URL, turns a portal
 * target into a navigation backed by a shortcut file, and tests loosely typed arguments for null
 * or emptiness.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;
using System.Collections.Generic;

namespace com.sap.nw.nwbc.model.runtime
{
    public class LsapiInfo
    {
        public LsapiInfo()
        {
        }

        public LsapiInfo(LsapiConnectionType type)
        {
            Type = type;
        }

        public LsapiConnectionType Type { get; set; }
        public int Version { get; set; } = 200;
        public string FeatureBits { get; set; } = "1";
    }

    public class RuntimeUtil
    {
        /// <summary>
        /// Takes the text from just after the first match of the parameter name plus '=' up to the
        /// next '&amp;', or to the end, and passes it to ConvertUtils.UrlDecode. The name is
        /// matched anywhere in the URL, not only after '?' or '&amp;'.
        /// </summary>
        internal static string DecodedNwbcContextValueFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            var startIndex = url.IndexOf("sap-nwbc-context=");
            if (startIndex < 0)
            {
                return null;
            }
            startIndex += "sap-nwbc-context=".Length;
            var endIndex = url.IndexOf("&", startIndex);
            var res = (endIndex >= 0) ? url.Substring(startIndex, endIndex - startIndex) : url.Substring(startIndex);
            return ConvertUtils.UrlDecode(res);
        }
        
        /// <summary>
        /// Fetches the target URL with a GET request. Only a successful response with non-empty
        /// content counts. The content is saved as shortcut.sap in a Temp folder under local
        /// application data, and a session is obtained from that file through the UI callbacks. A
        /// new-tab context is built for a node copying the target's name, id and URL, and is
        /// navigated to when doNavigate is true. The returned context is null when the flag is
        /// false.
        /// </summary>
        public static async Task<KeyValuePair<bool, NavigationContext>> ResolvePortalSapGuiTarget(Node targetNode, Connection connection, bool doNavigate = true, string tabId = null)
        {
            string targetUrl = targetNode.Url;
            bool isSapGuiTarget = false;
            NavigationContext context = null;
            string contentString = null;
    
            using (var res = await WebUtil.SendHttpRequestAsync(targetUrl, connection, "GET", true, null, false, 120000, true, false, true, true))
            {
                contentString = res.ContentString;
                isSapGuiTarget = res.IsSuccessful && contentString.IsSet();
            }
            
            // if content length == 0 something went wrong, we can not complete the shortcut here
            if (isSapGuiTarget)
            {
                // create target file name
                string userTempDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SAP\\NWBC\\Temp\\");
                var strTempShortCut = userTempDir;
                strTempShortCut = strTempShortCut + "shortcut.sap";

                // save content string as etc sap shortcut file
                SystemUtil.SaveString(contentString, strTempShortCut, userTempDir);

                // First we have to create a transient connection using the shortcut paramaters
                var sapGuiSession = RuntimeServices.UiCallbacks.GetSapGuiShortCutSession(strTempShortCut);

                Node fakeNode = new MutableNode(connection, targetNode.DisplayName, targetNode.Id, targetNode.Url, CanvasAppType.SapguiTransaction) { DetermineDisplayNameLater = true };
                context = new NavigationContext(fakeNode) { NavigationMode = LsapiNavMode.NewTab, WindowAttributes = {WindowId = new WindowId(fakeNode.Id)}, PutToHistory = true, Enabled = false, Tag = sapGuiSession, StartUrl = targetUrl, TabId = tabId };

                if (doNavigate)
                {
                    RuntimeServices.UiCallbacks.NavigateInUi(context);
                }
            
            }
            return new KeyValuePair<bool, NavigationContext>(isSapGuiTarget, context);
        }

        internal static bool IsObjectNullOrEmpty(object obj)
        {
            // Null, an empty string and DBNull count as empty. Any other object, such as 0 or
            // false, does not.
            if (obj == null) return true;
            if (obj is string) return string.IsNullOrEmpty((string)obj);
            return obj is DBNull && string.IsNullOrEmpty(obj.ToString());
        }
    }
}
