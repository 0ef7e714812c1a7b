/*
 * Names the built-in content pages, numbered implicitly from zero in declared order.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public enum ContentNode
	{
		IndexPage,
		NewTabPage,
		EmpyGuiPage,
		NewFioriPage,
		EasyAccessPage,
	}
}
