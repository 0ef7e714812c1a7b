using com.sap.nw.nwbc.extension_api.datacontext;
using com.sap.nw.nwbc.model.api.datacontext;
using System;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Internal side of a data context; COM callers get GetComFacade instead.
	/// </summary>
	public interface IDataContextInternal
	{
		/// <summary>
		/// Notifies the current data context, that there are changes. The current view is checked in order to only accept changes of
		/// the active view. If there are no changes done the data context has no chance of resetting the view as the values are
		/// already present (can happen for applications within the same context with WPF views) </summary>
		Task SetCanvasNode(Node newNode, string startupUrl, bool reset, IntPtr canvasHWnd);

		/// <summary>
		/// While this method is similar to the set canvas method, it is is only for internally used to set a sibling node or a children
		/// to the context. The idea is that this context is created and the parent connection information are used, in order to
		/// expand the tree structure as defined by the backend parent tree structure </summary>
		Task SetSuccessorCanvasNode(Node succNode, bool reset, IntPtr canvasHWnd);

		/// <summary>
		/// The returned facade is bound to the given author, and callbacks go through
		/// callbackExecutor.
		/// </summary>
		IDataContext GetComFacade(Author author, CallbackExecutor callbackExecutor);

		/// <summary>
		/// These namespaces keep app data, system values and node values apart.
		/// </summary>
		String NamespaceAppData { get; }
		String NamespaceSystem { get; }
		String NamespaceNode { get; }

		/// <summary>
		/// Raised for the refresh that AsyncRefresh performs.
		/// </summary>
		event EventHandler AsyncRefreshEvent;

		/// <summary>
		/// Optional refresh method in case the contexts are allowed to refresh themselves without anything changed in the
		/// corresponding window externals.
		/// </summary>
		void AsyncRefresh();

		/// <summary>
		/// set xml-data into this context, so properties like CanvasNode, everything that is stored in the SystemInfo is restored.
		/// </summary>
		void FromXml(Author author, string xml, bool mergeWithExisting);

		/// <summary>
		/// Serialization of propertires that are available to the wrapped
		/// window external, the window API, and the runtime.
		/// 
		/// This stream should be able to support full recovery after an
		/// NWBC (complete) restart after a crash. 
		/// </summary>
		String ToXml(Author author);
	}
}
