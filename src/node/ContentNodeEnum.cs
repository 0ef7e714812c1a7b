/*
 * Maps each ContentNode value to a reserved page id string and recognises such ids in text.
 * GetString turns an enum value into its id, and IsEqual tells whether any node id is one of the
 * seven reserved ids, ignoring letter case.
 */
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.node
{
    public static class ContentNodeEnum
    {
        /// <summary>
        /// All reserved ids are upper-case. IsEqual relies on that because it upper-cases its input
        /// before comparing.
        /// </summary>
        public const string INDEXPAGEID = "__INDEX_PAGE__";
        public const string NEWTABPAGEID = "__NEW_TAB_PAGE__";
        public const string EMPTYGUIPAGEID = "__EMPTY_GUI_PAGE__";
        public const string EASYACCESSPAGEID = "__EASY_ACCESS_PAGE__";
        public const string FLPHOMEPAGEID = "__FLP_HOME_PAGE__";
        public const string FLPNEWHOMEPAGEID = "__FLP_NEW_HOME_PAGE__";
        public const string GUITRANSACTIONPAGEID = "__GUI_TRANSACTION_PAGE__";

        public static string GetString(ContentNode eContentNode)
        {
            // Stays empty for any ContentNode value the switch does not list, so callers get an
            // empty string rather than an exception.
            string nodeId = string.Empty;
            switch (eContentNode)
            {
                case ContentNode.IndexPage:
                    nodeId = INDEXPAGEID;
                    break;
                case ContentNode.NewTabPage:
                    nodeId = NEWTABPAGEID;
                    break;
                case ContentNode.EmpyGuiPage:
                    nodeId = EMPTYGUIPAGEID;
                    break;
                case ContentNode.GuiTransactionPage:
                    nodeId = GUITRANSACTIONPAGEID;
                    break;
                case ContentNode.EasyAccessPage:
                    nodeId = EASYACCESSPAGEID;
                    break;
                case ContentNode.FlpHomePage:
                    nodeId = FLPHOMEPAGEID;
                    break;
                case ContentNode.NewFioriPage:
                    nodeId = FLPNEWHOMEPAGEID;
                    break;
            }

            return nodeId;
        }

        public static bool IsEqual(string nodeId)
        {
            // An unset id returns false here, before ToUpper would be called on it.
            if (!nodeId.IsSet())
                return false;

            // Upper-casing makes the match case-insensitive: "__new_tab_page__" becomes
            // "__NEW_TAB_PAGE__" and matches NEWTABPAGEID.
            string id = nodeId.ToUpper();

            if (
           id.Equals(INDEXPAGEID)
            || id.Equals(NEWTABPAGEID)
            || id.Equals(EMPTYGUIPAGEID)
            || id.Equals(GUITRANSACTIONPAGEID)
            || id.Equals(EASYACCESSPAGEID)
            || id.Equals(FLPHOMEPAGEID)
            || id.Equals(FLPNEWHOMEPAGEID))
                return true;

            return false;
        }
    }
}
