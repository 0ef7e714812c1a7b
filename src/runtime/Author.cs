/*
 * Identifies where something in the shell runtime comes from: the shell itself, a plugin, a
 * sidepanel or Joule app node, or a canvas session. Each factory method builds a comparison key.
 * Node-based authors also get a separate readable label. Equality and hashing use only the key,
 * while ToString prefers the label.
 */
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.runtime {
    public class Author {
        /// <summary>
        /// Comparison key. For sidepanel and Joule authors it is the hash of the node's URL and
        /// display name, so the node Id does not affect equality.
        /// </summary>
        private readonly string _author;
        /// <summary>
        /// Readable label used only by ToString. It stays null for shell, plugin and canvas
        /// authors.
        /// </summary>
        private readonly string _displayName;

        private Author(string author) {
            this._author = author;
        }

        private Author(string author, string displayName) {
            this._author = author;
            this._displayName = displayName;
        }

        public static Author ForShell() {
            return new Author("<Shell>");
        }

        public static Author ForPlugin(ExtensionInfo extensionInfo) {
            return new Author("<Plugin: " + extensionInfo.ImplementationType + ">");
        }

        public static Author ForSidepanel(Node sidepanelApp) {
            // Two sidepanel nodes with the same URL and display name but different Ids give equal
            // authors, because the Id appears only in the label.
            return new Author(Hash(sidepanelApp), "<Sidepanel: #" + sidepanelApp.Id + " (" + sidepanelApp.DisplayName + ")>");
        }

        public static Author ForJoule(Node jouleApp) {
            return new Author(Hash(jouleApp), "<Joule: #" + jouleApp.Id + " (" + jouleApp.DisplayName + ")>");
        }

        public static Author ForCanvas(Session canvasSession) {
            return new Author("<MainCanvas: #" + canvasSession?.Id);
        }

        public static string Hash(Node sidepanelNode) {
            if (sidepanelNode == null) { return ""; }
            // The key is the Sha512 extension applied to the URL, a space and the display name.
            return (sidepanelNode.Url + " " + sidepanelNode.DisplayName).Sha512();
        }
        
        public override string ToString() {
            if (!this._displayName.IsSet()) {
                return this._author;
            }
            return this._displayName;
        }

        #region Equals and GetHasCode implementation
        public bool Equals(Author other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            // Keys are compared with object.Equals, so two null keys count as equal.
            return Equals(other._author, _author);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            return obj is Author && Equals((Author)obj);
        }

        public static bool operator ==(Author first, Author second) {
            // Static object.Equals handles null on either side before calling the virtual Equals,
            // so comparing null with null is true without dereferencing anything.
            return Equals(first, second);
        }

        public static bool operator !=(Author first, Author second) {
            return !(first == second);
        }

        /// <summary>
        /// Hashes the same key that Equals compares, so equal authors always produce equal hash
        /// codes.
        /// </summary>
        public override int GetHashCode() {
            if (this._author == null) {
                return 0;
            }
            return this._author.GetHashCode();
        }
        #endregion
    }
}
