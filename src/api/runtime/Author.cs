/*
 * Labels a source as the shell, a plugin, a side panel app or a main canvas app. Static factories
 * each build a fixed-format key string. Equality and hashing use only that key, while ToString
 * prefers the optional display name, so side panel authors compare by a hash but still print
 * readably.
 */
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class Author
    {
        /// <summary>
        /// Key used for equality and hashing; for side panels it is the Hash value, for the other
        /// factories the readable label itself.
        /// </summary>
        private readonly string _author;
        private readonly string _displayName;

        private Author(string author)
        {
            _author = author;
        }

        private Author(string author, string displayName)
        {
            _author = author;
            _displayName = displayName;
        }

        public static Author ForShell()
        {
            return new Author("<Shell>");
        }

        public static Author ForPlugin(ExtensionInfo extensionInfo)
        {
            return new Author("<Plugin: " + extensionInfo.ImplementationType + ">");
        }

        public static Author ForSidepanel(Node sidepanelApp)
        {
            // Side panels with the same Url and DisplayName get the same key, so they compare
            // equal even when their Ids differ.
            return new Author(Hash(sidepanelApp), "<Sidepanel: #" + sidepanelApp.Id + " (" + sidepanelApp.DisplayName + ")>");
        }

        public static Author ForCanvas(Node canvasApp)
        {
            return new Author("<MainCanvas: #" + canvasApp.Id + " (" + canvasApp.DisplayName + ")>");
        }

        /// <summary>
        /// A null node gives an empty string instead of a hash.
        /// </summary>
        public static string Hash(Node sidepanelNode)
        {
            if (sidepanelNode == null)
            {
                return "";
            }
            return (sidepanelNode.Url + " " + sidepanelNode.DisplayName).Sha512();
        }

        public override string ToString()
        {
            return _displayName.IsSet() ? _displayName : _author;
        }

        public bool Equals(Author other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other._author, _author);
        }

        public override bool Equals(object obj)
        {
            return obj is Author && Equals((Author) obj);
        }

        public static bool operator ==(Author first, Author second)
        {
            return Equals(first, second);
        }

        public static bool operator !=(Author first, Author second)
        {
            return !(first == second);
        }

        public override int GetHashCode()
        {
            return _author == null ? 0 : _author.GetHashCode();
        }
    }
}
