using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.api.runtime
{
	/// <summary>
	/// Each member redeclares its base with new to add a setter; implementers must return the same
	/// value through both views.
	/// </summary>
	public interface IMutableNode2 : IImmutableNode2
	{
		new String Description { get; set; }

		new String DisplayName { get; set; }

		new String Url { get; set; }

		new CanvasAppType CanvAppType
		{
			get;
			set;
		}

		new LsapiNavMode NavigationMode
		{
			get;
			set;
		}

		new String ServiceMapIconURL { get; set; }

		new bool IsServiceMap { get; set; }

		new Task<IList<Node>> GetSidePanelApplications();
		/// <summary>
		/// Sets the list that GetSidePanelApplications returns.
		/// </summary>
		void SetSidePanelApplications(IList<Node> sidePanelApplications);

		/// <summary>
		/// Set the flag if the application should be hidden from the application navigation </summary>
		new bool IsHidden { get; set; }

		/// <summary>
		/// Set the flag if the application is disabled in FLP </summary>
		new bool IsDisabled { get; set; }

		/// <summary>
		/// Set the flag if the application is emphasized in FLP </summary>
		new bool IsEmphasized { get; set; }

		/// <summary>
		/// Set the flag if the application is rarely used in FLP </summary>
		new bool IsRarelyUsed { get; set; }

		/// <summary>
		/// Set the flag if the application allows only one running instance </summary>
		new bool IsSingleTopLevel { get; set; }

		/// <summary>
		/// Direct child nodes of this node.
		/// </summary>
		List<Node> Children { get; set; }
	}
}
