/*
 * Selects which backend tree IBackend.GetTree returns: navigation, menu, help, personalization or
 * search categories.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    public enum BackendTreeType 
    {
        NavigationTree,
        MenuTree,
        HelpTree,
        PersonalizationTree,
        SearchCategoryTree
    };
}
