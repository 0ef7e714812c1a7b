using System;
using System.Collections.Generic;
using System.Linq;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// A container for Icons, their types and locations.
    /// </summary>
    public class Icons : Dictionary<NodeIconType, NodeIconUri>
    {
        /// <summary>
        /// Checks which icon URIs are present, and returns the one with the highest
        /// priority. LocallyDefined wins over ServerDefined, which wins over
        /// FavIconTag etc. Returns null if no icon is valid, so calling code can
        /// react accordingly.
        /// </summary>
        public virtual NodeIconUri BestValidIconUri
        {
            get
            {

                // Checks run in fixed priority order; the first valid entry wins even if a
                // lower-priority one is also valid. An entry that is present but invalidated is
                // skipped, not returned.
                if (ContainsKey(NodeIconType.LocallyDefined) && this[NodeIconType.LocallyDefined].IsValid)
                {
                    return this[NodeIconType.LocallyDefined];
                }
                else if (ContainsKey(NodeIconType.ServerDefined) && this[NodeIconType.ServerDefined].IsValid)
                {
                    return this[NodeIconType.ServerDefined];
                }
                else if (ContainsKey(NodeIconType.FavIconTag) && this[NodeIconType.FavIconTag].IsValid)
                {
                    return this[NodeIconType.FavIconTag];
                }
                else if (ContainsKey(NodeIconType.Default) && this[NodeIconType.Default].IsValid)
                {
                    return this[NodeIconType.Default];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Same as BestValidIconUri, but returns a string URL for the icon's position,
        /// or null if no icon is valid.
        /// </summary>
        public virtual String BestValidIconUrl
        {
            get
            {
                // BestValidIconUri is evaluated up to three times here, each pass walking the
                // priority chain again; a subclass override that is not stable between calls could
                // yield different objects.
                if (BestValidIconUri != null && BestValidIconUri.Uri != null)
                {
                    return BestValidIconUri.Uri.ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Workaround: multiple icon size URIs are defined in UCF file: 16x16, 32x32, 48x48 but only 16x16 is
        /// transmitted.
        /// </summary>
        /// <value>URI for 48x48 icon</value>
        public String BestValidIconUrl48X48
        {
            get
            {
                var url = BestValidIconUrl;

                // Only the first size marker family is rewritten: ".../16x16/a.png" becomes
                // ".../48x48/a.png", while a URL without "16x16" comes back unchanged, including
                // null when no icon is valid.
                return url.IsSet() && url.Contains("16x16")
                    ? url.Replace("16x16", "48x48")
                    : url;
            }
        }

        /// <summary>
        /// Returns the NodeIconURI if the list contains the given icon.
        /// </summary>
        /// <param name="type">the icon type</param>
        /// <returns>the URI, or null if no such icon is available</returns>
        public virtual NodeIconUri GetIconUriByType(NodeIconType type)
        {
            if (ContainsKey(type))
            {
                return this[type];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns first NodeIconUri that matches the (absolute) URI.
        /// </summary>
        /// <param name="uri">the URI string (absolute)</param>
        /// <returns>the icon URI, or null if no icon matches the icon Uri</returns>
        public virtual NodeIconUri GetIconUriByUri(String uri)
        {
            // Comparison is exact and case-sensitive on Uri.ToString(), so a relative stored URI
            // never matches an absolute query string. An entry whose Uri is null never matches.
            return this.Where(pair => pair.Value.Uri != null && pair.Value.Uri.ToString().Equals(uri))
                .Select(pair => pair.Value)
                .FirstOrDefault();
        }

        /// <summary>
        /// Looks for an icon which URI exactly matches the given URI, and then
        /// invalidates this icon.
        /// </summary>
        /// <param name="absoluteUri">the absolute URI string</param>
        public virtual void InvalidateIconUri(String absoluteUri)
        {
            // Only the first match is invalidated; other types sharing the same URI stay valid.
            NodeIconUri nodeIconUri = GetIconUriByUri(absoluteUri);
            if (nodeIconUri != null)
            {
                nodeIconUri.IsValid = false;
            }
        }

        /// <summary>
        /// Checks if there is an uri bound to the icon type. Sets the new <c>url</c>, if necessary.
        /// </summary>
        public bool ContainsIconUrisThisUrl(NodeIconType type, String url)
        {
            // Returns true whenever the type is present, whether or not the URI had to be
            // replaced; false means nothing was changed.
            if (url != null && Count > 0 && ContainsKey(type)) {
                if (!url.Equals(this[type].Uri?.ToString()))
                {
                    this[type].Uri = new Uri(url, UriKind.RelativeOrAbsolute);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a new icon. If eventually an icon of same type already exists, it will be replaced.
        /// </summary>
        public void AddOrReplaceIconUri(NodeIconUri value)
        {
            // Remove before Add because Dictionary.Add throws on a duplicate key.
            if (ContainsKey(value.Type))
            {
                Remove(value.Type);
            }
            Add(value.Type, value);
        }

    }

    public static class IconsExtensionMethods
    {
        /// <summary>
        /// Builds a fresh set of NodeIconUri objects from each URI's string form, so the copies are
        /// revalidated by the constructor and changes to them do not touch the source entries;
        /// entries with a null Uri are dropped.
        /// </summary>
        public static Icons ToResIcons(this Icons icons)
        {
            var resIcons = new Icons();
            foreach (NodeIconType type in icons.Keys)
            {
                NodeIconUri iconUri = icons[type];
                if (iconUri.Uri != null)
                {
                    string path = iconUri.Uri.ToString();
                    iconUri = new NodeIconUri(path, iconUri.Type);
                    resIcons[type] = iconUri;
                }
            }
            return resIcons;
        }
    }
}
