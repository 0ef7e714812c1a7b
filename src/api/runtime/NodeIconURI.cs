using System;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Models an icon's URI as <a
    /// href="http://www.ietf.org/rfc/rfc1630.txt">defined in RFC1630</a>.
    /// </summary>
    public class NodeIconUri
    {

        private NodeIconType _type;

        private Uri _uri;

        private bool _isValid;


        /// <summary>
        /// Constructor checks validity of the given icon URI string, so IsValid
        /// can be used to validate. In case of unsuitable icon URI, IsValid will
        /// be false and uri set to "/".
        /// </summary>
        /// <param name="iconUrl">icon URI</param>
        /// <param name="type">icon type</param>
        public NodeIconUri(String iconUrl, NodeIconType type)
        {
            // With a null URL the object keeps Uri null and IsValid false, but takes the passed type.
            if (iconUrl == null)
            {
                Type = type;
                return;
            }

            try {
               if (Uri.IsWellFormedUriString(iconUrl, UriKind.RelativeOrAbsolute))
               {
                   Uri = new Uri(iconUrl, UriKind.RelativeOrAbsolute);
                   IsValid = true;
               }
            } catch (Exception) {
            } finally {
                // Runs for malformed strings and for constructor exceptions alike, so a non-null
                // URL always leaves Uri set, falling back to "/" with IsValid false.
                if (!IsValid)
                {
                   Log.Verbose("IconUrl has invalid format: ", iconUrl);
                   Uri = new Uri("/", UriKind.Relative);
                }
            }
            Type = type;
        }

        /// <summary>
        /// Gets or sets type information for the icon to which the URI is bound.
        /// </summary>
        public NodeIconType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Gets or sets the URI of the icon.
        /// </summary>
        public Uri Uri
        {
            get
            {
                return _uri;
            }
            set
            {
                _uri = value;
            }
        }


        /// <summary>
        /// Determines if the URI is well formed. This is set when an icon URI is initially resolved, so that
        /// invalid icons can be flaged for usage from other places.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                _isValid = value;
            }
        }


        /// <summary>
        /// Returns the URI of the icon with the size markers 16x16 and 48x48 removed.
        /// </summary>
        /// <returns>icon name; may be null</returns>
        public String IconName
        {
            get
            {
                if (_uri != null)
                {
                    try
                    {
                        // Markers are stripped from OriginalString, so "icons/16x16/a.png" yields
                        // "icons//a.png"; both sizes map to the same name.
                        String iconname = _uri.OriginalString.Contains("16x16") ? _uri.OriginalString.Replace("16x16", "") : _uri.OriginalString;
                        iconname = iconname.Contains("48x48") ? iconname.Replace("48x48", "") : iconname;

                        return iconname;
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
