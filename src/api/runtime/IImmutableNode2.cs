using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Read-only view of a node; IMutableNode2 adds setters to the same members.
	/// </summary>
	public interface IImmutableNode2
	{
		String Description { get; }

		String DisplayName { get; }

		/// <summary>
		/// We need to document all the reserved words that are interpreted
		/// by the resolver. </summary>
		String Url { get; }

		/// <summary>
		/// The property is named CanvAppType, not CanvasAppType as in IFavorite.
		/// </summary>
		CanvasAppType CanvAppType
		{
			get;
		}

		/// <summary>
		/// Uses LsapiNavMode, not EpcmNavMode.
		/// </summary>
		LsapiNavMode NavigationMode
		{
			get;	
		}

		String ServiceMapIconURL { get; }

		/// <summary>
		/// This is a terribly ugly hack. A node may have the information
		/// if there is a expandable child node associated to it. The
		/// actual node life cycle will be ended as soon as EPCM pulls
		/// transient node data (a node that has not been issued to a
		/// broadcast event route). </summary>
		/// <returns> if we the service map at hand is named "SAPGUI_EXPAND",
		///         which represents the expandable child node scenario. </returns>
		bool IsServiceMap { get; }

		/// <summary>
		/// Async because side panel apps may have to be loaded first.
		/// </summary>
		Task<IList<Node>> GetSidePanelApplications();

		/// <summary>
		/// @return if the application should be hidden from the application navigation
		/// </summary>
		bool IsHidden { get; }

		/// <summary>
		/// @return if the application is disabled in FLP </summary>
		bool IsDisabled { get; }

		/// <summary>
		/// @return if the application is emphasized in FLP </summary>
		bool IsEmphasized { get; }

		/// <summary>
		/// @return if the application is rarely used in FLP </summary>
		bool IsRarelyUsed { get; }

		/// <summary>
		/// @return if the application allows only one running instance </summary>
		bool IsSingleTopLevel { get; }
	}
}
