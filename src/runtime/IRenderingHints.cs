namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Interface to a nodes <see cref="RenderData"/> attributes.
    /// This interface is to be implemented by plugins that specialises on the attributes provided by the <see cref="RenderData"/>.
    /// </summary>
    public interface IRenderingHints
    {
        /// <summary>
        /// Disabled
        /// </summary>
        bool IsDisabled { get; }

        /// <summary>
        /// Emphasized
        /// </summary>
        bool IsEmphasized { get; }

        /// <summary>
        /// Hidden
        /// </summary>
        bool IsHidden { get; }

        /// <summary>
        /// SingleTopLevel
        /// </summary>
        bool IsSingleTopLevel { get; }

        /// <summary>
        /// RarelyUsed
        /// </summary>
		bool IsRarelyUsed { get; }
	}
}
