using com.sap.nw.nwbc.util;
using System;
using System.Linq;

namespace com.sap.nw.nwbc.model.node
{
    public class Icons : System.Collections.Generic.Dictionary<NodeIconType, NodeIconUri>
    {
        public virtual NodeIconUri BestValidIconUri
        {
            get
            {
                Icons _this = this;

                // Priority order: locally defined, then server defined, then favicon tag, then
                // default. The first valid entry wins, and null is returned if none is valid.
                if (_this.ContainsKey(NodeIconType.LocallyDefined) &&
                    _this[NodeIconType.LocallyDefined].IsValid)
                {
                    return _this[NodeIconType.LocallyDefined];
                }
                else if (_this.ContainsKey(NodeIconType.ServerDefined) &&
                    _this[NodeIconType.ServerDefined].IsValid)
                {
                    return _this[NodeIconType.ServerDefined];
                }
                else if (_this.ContainsKey(NodeIconType.FavIconTag) &&
                    _this[NodeIconType.FavIconTag].IsValid)
                {
                    return _this[NodeIconType.FavIconTag];
                }
                else if (_this.ContainsKey(NodeIconType.Default) &&
                    _this[NodeIconType.Default].IsValid)
                {
                    return _this[NodeIconType.Default];
                }

                return null;
            }
        }

        public virtual string BestValidIconUrl
        {
            get
            {
                if (BestValidIconUri != null && BestValidIconUri.Uri != null)
                    return BestValidIconUri.Uri.ToString();

                return null;
            }
        }

        public string BestValidIconUrl48X48
        {
            get
            {
                // Derives the large icon by name, e.g. ".../16x16/a.png" becomes
                // ".../48x48/a.png"; other urls are returned unchanged.
                if (BestValidIconUrl.IsSet() && BestValidIconUrl.Contains("16x16"))
                    return BestValidIconUrl.Replace("16x16", "48x48");

                return BestValidIconUrl;
            }
        }
        public virtual NodeIconUri GetIconUriByType(NodeIconType type)
        {
            Icons _this = this;

            if (!_this.ContainsKey(type))
                return null;

            return _this[type];
        }

        public virtual NodeIconUri GetIconUriByUri(string uri)
        {
            Icons _this = this;

            // Matches the Uri's ToString text exactly; a stored entry with a null Uri never
            // matches.
            return _this.Where(nodeIconUri => nodeIconUri.Value.Uri != null && nodeIconUri.Value.Uri.ToString().Equals(uri)).Select(nodeIconUri => nodeIconUri.Value).FirstOrDefault();
        }

        public virtual void InvalidateIconUri(string absoluteUri)
        {
            NodeIconUri nodeIconUri = GetIconUriByUri(absoluteUri);

            if (nodeIconUri != null)
                nodeIconUri.IsValid = false;
        }

        public bool ContainsIconUrisThisUrl(NodeIconType type, string url)
        {
            Icons _this = this;
            if (url.IsSet())
            {
                if (_this.Count > 0 && _this.ContainsKey(type))
                {
                    // Updates the Uri of an existing entry in place and reports true even if it
                    // already matched; a missing type or unset url gives false and adds nothing.
                    if (!url.Equals(_this[type].Uri?.ToString()))
                        _this[type].Uri = new Uri(url, UriKind.RelativeOrAbsolute);

                    return true;
                }
            }

            return false;
        }

        public void AddOrReplaceIconUri(NodeIconUri value)
        {
            Icons _this = this;

            // Remove before Add, because Dictionary.Add throws on a duplicate key.
            if (_this.ContainsKey(value.Type))
                _this.Remove(value.Type);

            _this.Add(value.Type, value);
        }
    }
}
