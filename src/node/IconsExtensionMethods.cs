namespace com.sap.nw.nwbc.model.node
{
    public static class IconsExtensionMethods
    {
        /// <summary>
        /// Return resources.Icons where native Uri has been converted to a normal string.
        /// </summary>
        public static Icons ToResIcons(this Icons icons)
        {
            Icons resIcons = new Icons();
            // Entries without a Uri are dropped. The copies are rebuilt from the string and
            // revalidated, so the previous validity flag is not kept.
            foreach (NodeIconType type in icons.Keys)
            {
                NodeIconUri iconUri = icons[type];
                if (iconUri.Uri != null)
                {
                    string path = iconUri.Uri.ToString();
                    NodeIconUri resIcon = new NodeIconUri(path, iconUri.Type);
                    resIcons[type] = resIcon;
                }
            }
            return resIcons;

        }
    }
}
