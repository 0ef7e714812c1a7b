using System;
using System.Net;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.info;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Represents a primary connection to an NWBC WD
    /// </summary>
    public abstract class PrimaryConnection : Connection
    {

        /// <summary>
        /// Constructor for a primary connection
        /// </summary>
        /// <param name="name">The name of the connection</param>
        /// <param name="landscapeService">The landscape service information for the connection</param>
        /// <param name="runtime">the model runtime, never null</param>
        protected PrimaryConnection(String name, Runtime runtime, ILandscapeItem landscapeService)
            : base(name, runtime)
        {

            // A null landscape service leaves the name given to the base constructor in place, and
            // Name returns it.
            if (landscapeService != null)
            {
                LandscapeService = landscapeService;
            }
        }

        /// <summary>
        /// Gets the name of the connection to be displayed to the user
        /// </summary>
        public override String Name
        {
            get
            {
                if (LandscapeService == null)
                {
                    return base.Name;
                }
                return LandscapeService.Name;
            }
        }

        /// <summary>
        /// Method to enhance the request with header settings (Connection Type dependent)
        /// </summary>
        public override void EnhanceRequestWithHeaderSettings(ref HttpWebRequest request)
        {
            string useragent = BasicSystemInformation.GetOriginalUserAgent();
            // Portal connections send SOAP XML, so they get an XML content type, keep-alive and
            // extra headers; all other connections post form-encoded data.
            if (Type.Equals(ConnectionType.PORTAL_SUITE))
            {
                request.KeepAlive = true;
                request.ContentType = "text/xml; charset=utf-8";
                request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
                request.UserAgent = useragent;

                // otherwise we get 501: not implemented - but only for portal system, ok ...
                request.Headers.Add("SOAPAction", "\"\"");
                request.Headers.Add("Pragma", "no-cache");
                request.Headers.Add("Cache-Control", "no-cache");

                var acceptLanguage = WebUtil.GetAcceptLanguage();
                // Accept-Language is only sent when one could be determined; an empty value is
                // never added.
                if (acceptLanguage.IsSet())
                {
                    request.Headers.Add(HttpRequestHeader.AcceptLanguage, acceptLanguage);
                }
            }
            else
            {
                Log.Verbose("Request data:");
                Log.Verbose("\t\tURL :\t", request.RequestUri);
                Log.Verbose("\t\tMETHOD :\t", request.Method);

                request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
                request.Headers.Add(HttpRequestHeader.CacheControl, "no-cache");
                request.Headers.Add(HttpRequestHeader.Pragma, "no-cache");
                request.ContentType = "application/x-www-form-urlencoded";
                request.UserAgent = useragent;
            }
        }

        internal override void EnhanceRequestWithHeaderSettings(ref WinInetHttpRequest request)
        {
            Log.Verbose("Request data:");
            Log.Verbose("\t\tURL :\t", request.Uri);
            Log.Verbose("\t\tMETHOD :\t", request.Method);

            // Unlike the HttpWebRequest path, this one sets no encoding or cache headers.
            if (Type.Equals(ConnectionType.PORTAL_SUITE))
            {
                request.Headers["User-Agent"] = BasicSystemInformation.GetOriginalUserAgent();
                request.Headers.Add("Content-Type", "text/xml; charset=utf-8");

                // otherwise we get 501: not implemented - but only for portal system, ok ...
                request.Headers.Add("SOAPAction", "\"\"");

                var acceptLanguage = WebUtil.GetAcceptLanguage();
                if (acceptLanguage.IsSet())
                {
                    request.Headers.Add("Accept-Language", acceptLanguage);
                }
            }
            else
            {
                request.Headers["User-Agent"] = BasicSystemInformation.GetOriginalUserAgent();
                // Only POST requests carry a body, so only they get a form content type.
                if (request.Method == "POST")
                {
                    request.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                }
            }
        }
    }
}
