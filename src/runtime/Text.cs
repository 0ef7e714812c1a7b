/*
 * A piece of text with a highlight flag that only code in its own assembly can create. ToString
 * returns the text and drops the flag.
 */
namespace com.sap.nw.nwbc.model.runtime {
    public class Text {
        public readonly string _text;
        public readonly bool _highlight;

        internal Text(string text, bool highlight) {
            this._text = text;
            this._highlight = highlight;
        }

        public override string ToString() {
            return this._text;
        }
    }
}
