/*
 * Pairs a tag id with an internal value and offers static helpers that join a tag with a bracketed
 * index expression or split such a string back into both parts.
 */
using System;

namespace com.sap.nw.nwbc.model.runtime
{
    public class ConvertedFieldData
    {
        public override string ToString()
        {
            string result = "";
            result += "intValue='" + (InternalValue != null ? InternalValue.ToString() : "<null>") + "'";
            result += ", tag='" + TagId + "'";
            return result;
        }

        public string TagId { get; set; }
        public string InternalValue { get; set; }

        public static string CombineTagAndIndexExpression(string tag, string indexExpression)
        {
            return tag + indexExpression;
        }

        /// <summary>
        /// Cuts at the first '[' and the first ']': "Amount[2]" returns "Amount" with
        /// indexExpression "[2]". A tag without '[' comes back whole with a null index, and a '['
        /// without any ']' returns null.
        /// </summary>
        public static string SplitTagFromIndexExpression(string tagWithIndex, out string indexExpression)
        {
            indexExpression = null;
            var idxStart = tagWithIndex.IndexOf('[');
            if (idxStart < 0)
            {
                // No index found. Return complete tag
                return tagWithIndex;
            }

            var idxEnd = tagWithIndex.IndexOf(']');
            if (idxEnd < 0)
            {
                return null;
            }

            indexExpression = tagWithIndex.Substring(idxStart, idxEnd - idxStart + 1);
            return tagWithIndex.Substring(0, idxStart);
        }
    }
}
