using com.sap.nw.nwbc.util.trace;
using System;

namespace com.sap.nw.nwbc.model.node
{
    public class NodeIconUri
    {
        // iconUrl type filter when get/delete iconUrl
        private NodeIconType _type;

        // the iconUrl
        private Uri _uri;

        // flag for indicating iconUrls status...
        private bool _isValid;

        // build the iconUrls object
        public NodeIconUri(String iconUrl, NodeIconType type)
        {
            // A null url leaves Uri null and IsValid false. A malformed url gets the placeholder
            // "/" and stays invalid, so it is never chosen as the best icon.
            if (iconUrl != null)
            {
                try
                {
                    if (Uri.IsWellFormedUriString(iconUrl, UriKind.RelativeOrAbsolute))
                    {
                        Uri = new Uri(iconUrl, UriKind.RelativeOrAbsolute);
                        IsValid = true;
                    }
                }
                catch (Exception)
                {
                    // not put to exception handler, as most of the times invalid URLs are created
                    // try/catch/print logging is good enough..
                }

                if (!IsValid)
                {
                    Log.Verbose("IconUrl has invalid format: ", iconUrl);
                    Uri = new Uri("/", UriKind.Relative);
                }
            }
            Type = type;
        }

        /// <summary>
        /// Get or set the type
        /// </summary>
        public NodeIconType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Get or set icon uri.
        /// </summary>
        public Uri Uri
        {
            get { return _uri; }
            set { _uri = value; }
        }

        /// <summary>
        /// Is this icon valid?
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }

        public String IconName
        {
            get
            {
                if (_uri != null)
                {

                    try
                    {
                        // Strips the size markers so that, for example, "x/16x16/a.png" and
                        // "x/48x48/a.png" give the same name.
                        var iconName = _uri.OriginalString.Contains("16x16") ? _uri.OriginalString.Replace("16x16", "") : _uri.OriginalString;
                        iconName = iconName.Contains("48x48") ? iconName.Replace("48x48", "") : iconName;
                        return iconName;
                    }
                    catch (Exception e)
                    {
                        Log.LogException(e, "Exception occured while getting of icon name");
                    }
                }
                return null;
            }
        }
    }
}
