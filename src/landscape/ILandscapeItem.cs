using System;

namespace com.sap.nw.nwbc.model.landscape
{
    /// <summary>
    /// The basic implementation of a landscape item
    /// (e.g. folder or a service.
    /// </summary>
    public interface ILandscapeItem
    {
        String Name { get; set; }
        String Description { get; set; }
        String GUID { get; set; }
        String Comment { get; set; }
        /// <summary>
        /// Going by its name, marks entries that may not be edited; IsTemporary likewise marks
        /// entries that are not kept.
        /// </summary>
        bool IsReadOnly { get; set; }

        bool IsTemporary { get; set; }
    }
}
