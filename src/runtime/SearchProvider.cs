/*
 * Represents one search source: its connection, display settings, sort priority and the services
 * that perform the searches. Create chooses the kind of provider from the URL. A URL containing
 * "{0}" becomes a plain provider with, optionally, one ClassicCanvasSearchService; any other URL
 * goes to OpenSearchProvider.Create. ToString lists the name and each service, and GUID is derived
 * from that text once and then cached.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime {
    public class SearchProvider : MarshalByRefObject {
        private readonly List<SearchService> _searchServices = new List<SearchService>();
        private readonly Connection _connection;
        private bool _sortingEnabled = true;
        private string _guid;

        private const string DEFAULT_SEARCH_PATTERN = "{0}";
        public const string SEARCH_NODE_PREFIX = "SYNTH:";

        public object BitmapImage {
            get;
            set;
        }

        public string ThemeNameForInternalBitmapImage {
            get;
            set;
        }

        public string ThemedImageIconUrl {
            get;
            set;
        }

        public static async Task<SearchProvider> Create(Connection connection, string url, bool autoResolveServices, CanvasAppType canvasAppType) {
            if (!url.IsSet()) {
                // Raised for any URL that IsSet rejects, not only null.
                throw new ArgumentNullException("url");
            }

            SearchProvider searchProvider;
            // "{0}" marks a classic URL template; without it the URL is treated as an OpenSearch
            // description.
            if (url.Contains(DEFAULT_SEARCH_PATTERN)) {
                searchProvider = new SearchProvider(connection);
                // When autoResolveServices is false, the provider has no services until the caller
                // adds some.
                if (autoResolveServices) {
                    searchProvider.Services.Add(new ClassicCanvasSearchService(url, DEFAULT_SEARCH_PATTERN, canvasAppType));
                }
            }
            else {
                // The OpenSearch path ignores the flag and only logs a warning.
                if (!autoResolveServices) {
                    Log.Warn("Assuming OpenSearch, ignoring NOT to auto resolve services");
                }
                searchProvider = await OpenSearchProvider.Create(url, connection);
            }
            return searchProvider;
        }

        protected SearchProvider(Connection connection) {
            this._connection = connection;
            // Default priority for providers that set none; DynamicOpenSearchProvider overrides it
            // with -1.
            this.SortPriority = int.MaxValue;
        }

        public bool IsMixedIn {
            get;
            set;
        }

        public virtual string DisplayName {
            get;
            set;
        }

        public string Mnemonic {
            get;
            set;
        }

        public int SortPriority {
            get;
            set;
        }

        public bool IsEnabled {
            get;
            set;
        }

        public bool IsHidden {
            get;
            set;
        }

        public Connection Connection {
            get {
                return this._connection;
            }
        }

        /// <summary>
        /// Returns the live list, so callers add or remove services directly on it.
        /// </summary>
        public virtual List<SearchService> Services {
            get {
                return this._searchServices;
            }
        }

        public virtual string ImageUrl {
            get;
            set;
        }

        public string GUID {
            get {
                if (!this._guid.IsSet()) {
                    // Computed from ToString on first read and then kept. Renaming the provider or
                    // changing its services afterwards does not change the GUID unless the setter
                    // assigns a new one.
                    this._guid = this.ToString().Sha512();
                }
                return this._guid;
            }
            set {
                this._guid = value;
            }
        }
        public bool SortingEnabled {
            get {
                return this._sortingEnabled;
            }
            set {
                this._sortingEnabled = value;
            }
        }

        public override string ToString() {
            var sb = new StringBuilder();
            sb.Append("SearchProvider: ");
            sb.Append(this.DisplayName);
            foreach (var searchService in this.Services) {
                sb.Append(" ");
                sb.Append(searchService);
            }
            return sb.ToString();
        }
    }
}
