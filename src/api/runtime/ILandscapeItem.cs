/*
 * Describes an item with settable name, description, GUID and comment text plus read-only and
 * temporary flags.
 */
using System;

namespace com.sap.nw.nwbc.model.api.runtime
{
	public interface ILandscapeItem
	{
		String Name { get; set; }
		String Description { get; set; }
		String GUID { get; set; }
		String Comment { get; set; }
		bool IsReadOnly { get; set; }
		bool IsTemporary { get; set; }
	}
}
