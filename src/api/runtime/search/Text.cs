using System;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// Small container object for a splitted text with highlighting.
    /// </summary>
    public class Text
    {
        /// <summary>The text.</summary>
        public readonly String _text;

        /// <summary>Flag, whether this text should be highlighted.</summary>
        public readonly Boolean _highlight;

        /// <summary>
        /// Only code inside this assembly can create instances. The text and highlight flag cannot
        /// change after construction.
        /// </summary>
        internal Text(String text, Boolean highlight)
        {
            _text = text;
            _highlight = highlight;
        }

        /// <returns>the text of this instance.</returns>
        public override String ToString()
        {
            return _text;
        }
    }
}
