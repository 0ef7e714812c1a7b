/*
 * Creates an OpenSearch provider from a description URL at run time, enabled and with priority -1,
 * or returns null when no template could be fetched.
 */
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.runtime {
    public class DynamicOpenSearchProvider : OpenSearchProvider {
        internal DynamicOpenSearchProvider(Connection connection, string descriptionUrl, Template template)
            : base(connection, descriptionUrl, template) {
            this.IsEnabled = true;
            // Assigned after the base constructors run, so it overrides the int.MaxValue default
            // set in SearchProvider.
            this.SortPriority = -1;
            this.DisplayName = this.ShortName;
        }

        public static async Task<DynamicOpenSearchProvider> Create(string url, Connection connection) {
            var template = await GetTemplate(url, connection);
            return template != null ? new DynamicOpenSearchProvider(connection, url, template) : null;
        }
    }
}
