/*
 * Read-only display flags for disabled, emphasized, hidden, single top-level and rarely used
 * states.
 */
namespace com.sap.nw.nwbc.model.api.runtime
{
	public interface IRenderingHints
	{
		bool IsDisabled { get; }
		bool IsEmphasized { get; }
		bool IsHidden { get; }
		bool IsSingleTopLevel { get; }
		bool IsRarelyUsed { get; }
	}
}
