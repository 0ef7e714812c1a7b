using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Keeps the list of search providers, merging backend-delivered and dynamically discovered
    /// providers with the known ones.
    /// </summary>
    public interface ISearchProviderService
    {
        /// <summary>
        /// Key prefix for a provider's stored sort priority.
        /// </summary>
        string SortPrioPfx { get; }
        /// <summary>
        /// Key prefix for a provider's stored enabled flag.
        /// </summary>
        string IsEnabledPfx { get; }

        /// <summary>
        /// Mixes a search provider delivered by the backend into the known search providers.
        /// </summary>
        /// <param name="searchProvider"></param>
        void MixinBackendSearchProvider(SearchProvider searchProvider);

        /// <summary>
        /// Returns the provider list to its initial state.
        /// </summary>
        void Reset();

        /// <summary>
        /// Removes the stored provider state.
        /// </summary>
        void Remove();

        /// <summary>
        /// Asynchronous variant that returns every known provider.
        /// </summary>
        Task<List<SearchProvider>> GetAllAsync();
        /// <summary>
        /// Returns the providers that apply to the given sub-connection.
        /// </summary>
        List<SearchProvider> GetAll(Connection subConnection);

        /// <summary>
        /// Returns the provider of the requested type, if one is registered.
        /// </summary>
        TSearchProvider TryGet<TSearchProvider>();

        /// <summary>
        /// Called when a page in the session advertises an OpenSearch description at the given URL.
        /// </summary>
        void DynamicSearchProviderAdded(Session session, string openSearchUrl);
    }
}
