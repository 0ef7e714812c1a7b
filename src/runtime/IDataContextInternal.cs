/*
 * Internal side of the data context. It is fed the canvas node and successor nodes asynchronously,
 * can be cleared, is serialized to and from XML on behalf of an Author, and hands out a COM-facing
 * IDataContext. AsyncRefresh pairs with AsyncRefreshEvent.
 */
namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// bridge to data context object 
    /// </summary>
    public interface IDataContextInternal
    {
        System.Threading.Tasks.Task SetCanvasNode(ISessionInfo sessionInfo, System.String startupUrl, System.IntPtr canvasHWnd);
        System.Threading.Tasks.Task SetSuccessorCanvasNode(com.sap.nw.nwbc.model.node.Node succNode, bool reset, System.IntPtr canvasHWnd);

        void Clear();

        /// <summary>
        /// Each facade is bound to the given Author and CallbackExecutor.
        /// </summary>
        com.sap.nw.nwbc.extension_api.datacontext.IDataContext GetComFacade(
            Author author,
            com.sap.nw.nwbc.model.api.datacontext.CallbackExecutor callbackExecutor);

        System.String NamespaceAppData { get; }
        System.String NamespaceSystem { get; }
        System.String NamespaceNode { get; }

        event System.EventHandler AsyncRefreshEvent;
        void AsyncRefresh();

        void FromXml(Author author, System.String xml, bool mergeWithExisting);
        System.String ToXml(Author author);

    }
}
