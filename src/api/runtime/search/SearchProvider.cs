using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Threading.Tasks;
using System.Net.Http;

using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// <para>This class represents a search provider. A search provider is a 'mount' of a 
    /// search web service through multiple systems (e.g. experience and direct accesses to the search web service.
    /// Currently it supports
    /// </para>
    /// 
    /// <list type="number">
    /// <item><term> OpenSearch</term> which is a search specification as an Atom-based XML and RSS interface. 
    /// More information at <seealso href="http://www.opensearch.org"/></item>
    /// <item><term> UrlSearch</term> is a service provider based a standard NWBC service definition. These
    /// services are defined as web applications, e.g. as described in UrlApplication</item>
    /// </list>
    /// 
    /// <para>A search provider consists of one or more services which can be different to ther names of 
    /// 'standards' (like 'open search' provider or 'url search' provider). Currently, search providers support:</para>
    /// 
    /// <list type="number">
    /// <item><term>typeahead suggestions</term> which allow a search provider to resolve typed words or to complete
    /// partly typed words to complete search strings to present search results for, even without issueing the 
    /// search</item>
    /// <item><term>standalone search execution</term> which allows a search to be executed if the search results
    /// are determined in the NWBC, e.g. by opening the URL contained for this purpose</item>
    /// 
    /// </list>
    /// 
    /// <para>Typead suggestions enable users to quickly sketch the intended search text and search results 
    /// can quickly been seen on the search matching list box. In this list the result can be selected and the actual
    /// search is issued. Standalone search does not require such a matching list to execute a search on the search engine.
    /// Therefore, the NWBC must offer a framework to have access to the URL of the search service even before the 
    /// search query has been captured in full. Therefore, the standalone search url is provided with a placeholder, which
    /// will be replaced as soon as the search text is available. Then the result is presented to the user.</para>
    /// 
    /// <para>Technically, it is possible that a search provider only consists of either a typeahead service or standalone
    /// service, although this is unusual.</para>
    /// 
    /// </summary>
    public class SearchProvider : MarshalByRefObject
    {
        private readonly Connection _connection;
        private readonly List<SearchService> _searchServices = new List<SearchService>();
        private String _guid;

        /// <summary>
        /// Default placeholder for standalone search node service requests.
        /// </summary>
        private const String DEFAULT_SEARCH_PATTERN = "{0}";

        /// <summary>
        /// A synthetic search service node prefix which indicates that the url is part of the xml 
        /// envelope or the search configuration, respectively.
        /// </summary>
        public const String SEARCH_NODE_PREFIX = "SYNTH:";

        /// <summary>
        /// The search provider's bitmap image object.
        /// </summary>
        public Object BitmapImage { get; set; }

        /// <summary>
        /// Name of the theme to be applied for this search provider's bitmap image.
        /// </summary>
        public String ThemeNameForInternalBitmapImage { get; set; }

        /// <summary>
        /// Imageurl of the image associated with this search provider. To be used to update the image after theme change.
        /// </summary>
        public String ThemedImageIconUrl { get; set; }

        /// <summary>
        /// Creates a new search provider with attached services, e.g. the described typeahead service.
        /// </summary>
        /// <param name="connection">the connection where the provider belongs to</param>
        /// <param name="url">the search provider url to present a search result for a query text</param>
        /// <param name="autoResolveServices">specifies if services shall be detected and resolved automatically</param>
        /// <param name="canvasAppType">specifies the type of the app which shall be placed in the canvas area</param>
        /// <returns>the mounted type ahead service</returns>
        public static async Task<SearchProvider> Create(Connection connection, String url, bool autoResolveServices, CanvasAppType canvasAppType)
        {
            // An unset url is rejected before any provider is built, so both branches below may
            // assume a url exists.
            if (!url.IsSet())
            {
                throw new ArgumentNullException("url");
            }

            SearchProvider searchProvider;
            // check if this is a standalone url without typeahead suggestion url
            if (url.Contains(DEFAULT_SEARCH_PATTERN))
            {
                // create typeAheadService as 'open search service equivalent' for a
                // standalone webservice providing the exact search page as result 
                // set type ahead service
                searchProvider = new SearchProvider(connection);

                // When auto resolution is off, the provider is returned with no services at all.
                // Callers must be able to cope with an empty Services list.
                if (autoResolveServices)
                {
                    // if it shall be resolve to automatically, it is a classic fixed 
                    // search url which only adds the parameter to the provided service
                    searchProvider.Services.Add(new ClassicCanvasSearchService(url, DEFAULT_SEARCH_PATTERN, canvasAppType));
                }
            }
            else // handle standard OpenSearch providers
            {
                // Any url without the "{0}" placeholder is treated as an OpenSearch description,
                // so autoResolveServices has no effect on this branch.
                if (!autoResolveServices)
                {
                    Log.Warn("Assuming OpenSearch, ignoring NOT to auto resolve services");
                }

                searchProvider = await OpenSearchProvider.Create(url, connection);
            }

            return searchProvider;
        }

        /// <summary>
        /// Fetches a search provider's search services
        /// </summary>
        /// <returns>a list of the search provider's search services</returns>
        public virtual List<SearchService> Services
        {
            get
            {
                return _searchServices;
            }
        }

        /// <summary>
        /// Protected default constructor, used to avoid external class instance creation.
        /// </summary>
        /// <param name="connection">the connection where the provider belongs to</param>
        protected SearchProvider(Connection connection)
        {
            // The connection is kept for the lifetime of the provider. Nodes built for search
            // results are created against it.
            _connection = connection;
            // lowest priority by default. have to be set externally in order to be respected
            SortPriority = Int32.MaxValue;
        }

        /// <summary>
        /// Generate a GUID to identify this search provider instance.
        /// </summary>
        public String GUID
        {
            get
            {
                // The GUID is derived lazily from ToString(), which includes DisplayName and every
                // service. It is cached after the first read, so later changes to the name or
                // services do not change it. Assigning null or empty makes it recompute on the
                // next read.
                if (!_guid.IsSet())
                {
                    _guid = ToString().Sha512();
                }
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        /// <summary>
        /// Returns a flag if this search provider was mixed-in, e.g. the NWBC2.0 search provider.
        /// </summary>
        public bool IsMixedIn { get; set; }

        /// <summary>
        /// The display name which is used to present the search provider, e.g. as 
        /// selection entry for the user.
        /// </summary>
        public virtual String DisplayName { get; set; }

        /// <summary>
        /// Mnemonic to select this instat via keyboard
        /// </summary>
        public String Mnemonic { get; set; }

        /// <summary>
        /// Priority to sort this search provider with search providers and with other search results,
        /// e.g. transactions.
        /// </summary>
        public int SortPriority { get; set; }

        /// <summary>
        /// Flag to let this search provider rest unused in the current scope.
        /// </summary>
        public Boolean IsEnabled { get; set; }

        /// <summary>
        /// Flag to hide this search provider from appearing in the search drop down menu.
        /// </summary>
        public Boolean IsHidden { get; set; }

        /// <summary>
        /// The connection where this search provider was created at
        /// </summary>
        public Connection Connection { get { return _connection; } }

        /// <see cref="Object.ToString" />
        public override String ToString()
        {
            // The output is the basis of the default GUID, so changing its format changes the
            // identity of providers that rely on the hash.
            StringBuilder sb = new StringBuilder();
            sb.Append("SearchProvider: ");
            sb.Append(DisplayName);

            foreach (SearchService searchService in Services)
            {
                sb.Append(" ");
                sb.Append(searchService);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Holds the url to an image which shall be presented for this search provider
        /// </summary>
        public virtual String ImageUrl { get; set; }
    }
}
