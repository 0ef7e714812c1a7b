/*
 * Holds at most one icon URI per NodeIconType and picks the best usable one. BestValidIconUri
 * walks a fixed priority of locally defined, server defined, favicon tag and default, and skips
 * entries flagged invalid. The two URL properties derive from that choice. InvalidateIconUri
 * clears the valid flag of an entry found by its URI text, so the next read of BestValidIconUri
 * falls through to the next type in the priority.
 */
using com.sap.nw.nwbc.util;
using System;
using System.Linq;

namespace com.sap.nw.nwbc.model.node
{
    public class Icons : System.Collections.Generic.Dictionary<NodeIconType, NodeIconUri>
    {
        /// <summary>
        /// Returns null when none of the four listed types has a valid entry. Any other key type is
        /// never chosen here.
        /// </summary>
        public virtual NodeIconUri BestValidIconUri
        {
            get
            {
                if (ContainsKey(NodeIconType.LocallyDefined) &&
                    this[NodeIconType.LocallyDefined].IsValid)
                {
                    return this[NodeIconType.LocallyDefined];
                }
                else if (ContainsKey(NodeIconType.ServerDefined) &&
                    this[NodeIconType.ServerDefined].IsValid)
                {
                    return this[NodeIconType.ServerDefined];
                }
                else if (ContainsKey(NodeIconType.FavIconTag) &&
                    this[NodeIconType.FavIconTag].IsValid)
                {
                    return this[NodeIconType.FavIconTag];
                }
                else if (ContainsKey(NodeIconType.Default) &&
                    this[NodeIconType.Default].IsValid)
                {
                    return this[NodeIconType.Default];
                }

                return null;
            }
        }

        public virtual string BestValidIconUrl
        {
            get
            {
                // BestValidIconUri is evaluated again on each access, so the result follows the
                // current IsValid flags.
                if (BestValidIconUri != null && BestValidIconUri.Uri != null)
                    return BestValidIconUri.Uri.ToString();

                return null;
            }
        }

        public string BestValidIconUrl48X48
        {
            get
            {
                // Only the "16x16" text is swapped, e.g. "icons/16x16/home.png" becomes
                // "icons/48x48/home.png". URLs without that text come back unchanged.
                if (BestValidIconUrl.IsSet() && BestValidIconUrl.Contains("16x16"))
                    return BestValidIconUrl.Replace("16x16", "48x48");

                return BestValidIconUrl;
            }
        }
        public virtual NodeIconUri GetIconUriByType(NodeIconType type)
        {
            // Returns null instead of letting the indexer throw for an absent type.
            if (!ContainsKey(type))
                return null;

            return this[type];
        }

        public virtual NodeIconUri GetIconUriByUri(string uri)
        {
            // Matches the Uri's ToString text exactly; a stored entry with a null Uri never
            // matches.
            return this.Where(nodeIconUri => nodeIconUri.Value.Uri != null && nodeIconUri.Value.Uri.ToString().Equals(uri)).Select(nodeIconUri => nodeIconUri.Value).FirstOrDefault();
        }

        public virtual void InvalidateIconUri(string absoluteUri)
        {
            // Only the first entry whose URI text equals absoluteUri is flagged. It stays in the
            // dictionary, but BestValidIconUri skips it from then on.
            NodeIconUri nodeIconUri = GetIconUriByUri(absoluteUri);

            if (nodeIconUri != null)
                nodeIconUri.IsValid = false;
        }

        /// <summary>
        /// Returns true when url is set and an entry of this type exists, replacing that entry's
        /// Uri with url if its text differs. IsValid is left as it was. Returns false and changes
        /// nothing when url is unset or the type is absent.
        /// </summary>
        public bool ContainsIconUrisThisUrl(NodeIconType type, string url)
        {
            if (url.IsSet())
            {
                if (Count > 0 && ContainsKey(type))
                {
                    if (!url.Equals(this[type].Uri?.ToString()))
                        this[type].Uri = new Uri(url, UriKind.RelativeOrAbsolute);

                    return true;
                }
            }

            return false;
        }

        public void AddOrReplaceIconUri(NodeIconUri value)
        {
            // The entry is keyed by value.Type. Removing first lets a new value replace an
            // existing one of the same type, since Add throws on a duplicate key.
            if (ContainsKey(value.Type))
                Remove(value.Type);

            Add(value.Type, value);
        }
    }
}
