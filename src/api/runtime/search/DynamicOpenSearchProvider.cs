using System;
using System.Threading.Tasks;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
	/// <summary>
	/// Dynamically discoverable OpenSearch provider from descriptor (OSDD) URL.
	/// <para>
	/// Descriptor URLs are handed to NWBC either programmatically (via API) or by properties.
	/// </para>
	/// </summary>
	public class DynamicOpenSearchProvider : OpenSearchProvider
	{
		internal DynamicOpenSearchProvider(Connection connection, string descriptionUrl, Template template) : base(connection, descriptionUrl, template)
		{
			IsEnabled = true; // by default
			// A priority of -1 sorts these providers ahead of those with higher values.
			SortPriority = -1; // dynamic search providers go in front of the rest, open search before classic launchpad search.
			// Uses the short name read from the description, which is empty if the tag was
			// missing.
			DisplayName = ShortName;
		}

	    public static async System.Threading.Tasks.Task<DynamicOpenSearchProvider> Create(string url, Connection connection)
	    {
	        var template = await OpenSearchProvider.CreateTemplate(url, connection);
	        return new DynamicOpenSearchProvider(connection, url, template);
	    }
	}

}
