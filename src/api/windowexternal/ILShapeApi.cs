namespace com.sap.nw.nwbc.model.api.windowexternal
{
	/// <summary>
	/// Script-visible shell API for navigation and dirty state (window.external.lsapi); the shell
	/// implements it.
	/// </summary>
	public interface ILShapeApi
	{
		bool isDirty();

		bool doObjBasedNavigate(object systemAlias, object objectName, object obnParms, object methodName, object postBodyObj, object resolvingMode);
	}
}
