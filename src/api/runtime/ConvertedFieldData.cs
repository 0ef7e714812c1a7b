/*
 * Holds a converted field value keyed by a tag, and splits or joins tag strings that carry a
 * bracketed index suffix.
 */
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class ConvertedFieldData
    {
        // do not translate
        public override string ToString()
        {
            string res = "";
            res += "intValue='" + (InternalValue != null ? InternalValue.ToString() : "<null>") + "'";
            res += ", tag='" + TagId + "'";
            return res;
        }

        public string TagId { get; set; }

        public string InternalValue { get; set; }

        public static string CombineTagAndIndexExpression(string tag, string indexExpression)
        {
            return tag + indexExpression;
        }

        /// <summary>
        /// Example: "FIELD[3]" returns "FIELD" with indexExpression "[3]"; "FIELD" returns itself
        /// with indexExpression null; "FIELD[3" returns null. The brackets stay in indexExpression,
        /// so CombineTagAndIndexExpression rebuilds the input by plain concatenation.
        /// </summary>
        public static string SplitTagFromIndexExpression(string tagWithIndex, out string indexExpression)
        {
            indexExpression = null;
            var openBracktPos = tagWithIndex.IndexOf('[');
            if (openBracktPos < 0)
                return tagWithIndex; // no index expression found

            var closeBracktPos = tagWithIndex.IndexOf(']');
            if (closeBracktPos < 0) // invalid format 
                return null; 

            indexExpression = tagWithIndex.Substring(openBracktPos, closeBracktPos - openBracktPos + 1);
            return tagWithIndex.Substring(0, openBracktPos);
        }
    }
}
