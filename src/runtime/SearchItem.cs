/*
 * Plain data for one search result. A subclass wraps an existing node and copies its display
 * fields at construction.
 */
using com.sap.nw.nwbc.model.node;

namespace com.sap.nw.nwbc.model.runtime {
    public class SearchItem {
        public string Title;
        public string Description;
        public string Url;
        public string ImageUrl;
        /// <summary>
        /// Stays int.MaxValue until something assigns a rank.
        /// </summary>
        public int Rank = int.MaxValue;

        public override string ToString() {
            // The title is left-aligned and padded to 30 characters, followed by a tab and the
            // description.
            return string.Format("{0,-30}\t{1}", this.Title, this.Description);
        }
    }

    public class SearchItemWithNode : SearchItem {
        private readonly Node _node;

        public SearchItemWithNode(Node node) {
            if (node == null) {
                throw new System.ArgumentNullException("node");
            }
            this._node = node;

            // Copied once, so later changes to the node are not reflected in these fields.
            this.Title = node.DisplayName;
            this.Description = node.Description;
            this.Url = node.Url;
        }

        public Node Node {
            get {
                return this._node;
            }
        }
    }
}
