using com.sap.nw.nwbc.model.node;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// The runtime content service provides access API methods to the data
    /// retrieved on runtime, e.g. favorite items, assigned categories and transactions,...
    /// It contains the backend specific functionality.
    /// It is FLP-independant, so it does not have any windows specific or JavaScript dependencies.
    /// </summary>
    public interface IRuntimeContentService
    {
        /// <summary>
        /// Method to notify the NWBC Framework that the content e.g. the FLP model has changed and
        /// therefore we may need to refresh the windows rendering.
        /// Normally, we should avoid that the model is called every time a model chanes in the JavaScript part.
        /// But for specific cases, this method is needed to notify the .Net application about the changes
        /// </summary>
		void ContentChanged();

		/// <summary>
		/// stub for refresh of the sap browser
		/// </summary>
		void RefreshSapBrowserCanvas();

		/// <summary>
		/// Notify NWBC that the desired intent (coming from the parameter) seems not to
		/// be registered in the FLP.
		/// </summary>
		/// <param name="intent"></param>
		void CannotResolveIntent(string intent);

        /// <summary>
        /// Obtain from FLP version 2.104 the detailed FLP version consisting of three numbers:
        /// major version, minor version and Service pack version; the portal version is a pure
        /// number, so no special interpretation is needed.
        /// 
        /// For newer versions of the FLP, we will use:
        /// 
        /// 2.140.2 or
        /// UI5 1.52.21
        /// 
        /// The parameter may be null, in which case we can not provide detailed information abouth the 
        /// versision.
        /// </summary>
        /// <param name="versionString"></param>
		void GetFlpVersion(string versionString);

        /// <summary>
        /// Obtain the user's favorites on the FLP.
        /// </summary>
        /// <returns></returns>
        Task<IFavorite[]> GetFavorites();

        /// <summary>
        /// Obtain links of the LAST RECENTLY USE tile section in the catalog
        /// </summary>
        /// <returns>Means sort by latest update time</returns>
        IRecent[] GetRecentsLru();

        /// <summary>
        /// Obtain links of the MOST FREQUENTLY USED tile section in the catalog
        /// </summary>
        /// <returns>Means sort by the number of accesses</returns>
        IRecent[] GetRecentsMfu();

        /// <summary>
        /// Tells wheter the accessibility mode is on or off
        /// </summary>
        /// <returns></returns>
        bool IsAccessibilityModeOn();
    }
}
