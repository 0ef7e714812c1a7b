/*
 * Maps the ContentNode enum to fixed page id strings through the GetString extension method; the
 * four constants hold the ids for the index, new tab, empty GUI and easy access pages.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
    public static class ContentNodeEnum
    {
        public const string INDEXPAGEID = "__INDEX_PAGE__";
        public const string NEWTABPAGEID = "__NEW_TAB_PAGE__";
        public const string EMPTYGUIPAGEID = "__EMPTY_GUI_PAGE__";
        public const string EASYACCESSPAGEID = "__EASY_ACCESS_PAGE__";

        /// <summary>
        /// Gets a string value of content node enum structure
        /// </summary>
        /// <param name="eContentNode">structure enumerator</param>
        /// <returns>returns string value of structure</returns>
        public static string GetString(this ContentNode eContentNode)
        {
            // Starts as string.Empty so that any ContentNode value without a case below yields an
            // empty string instead of throwing.
            var result = string.Empty;

            switch (eContentNode)
            {
                case ContentNode.IndexPage: { result = INDEXPAGEID; break; }
                case ContentNode.NewTabPage: { result = NEWTABPAGEID; break; }
                case ContentNode.EmpyGuiPage: { result = EMPTYGUIPAGEID; break; }
                case ContentNode.EasyAccessPage: { result = EASYACCESSPAGEID; break; }
                default: { break; }
            }

            return result;
        }
    }
}
