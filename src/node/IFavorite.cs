/*
 * Describes a saved favorite: its target (node id, URL, canvas app type, connection type), its
 * icon, given inline as Base64 or as a path, with FavIconIsResourceKey marking a resource key, and
 * the root it belongs to.
 */
using System;

using com.sap.nw.nwbc.model.runtime;

namespace com.sap.nw.nwbc.model.node
{
    public interface IFavorite
    {
        String Id { get; set; }
        String Name { get; set; }
        String NodeId { get; set; }
        CanvasAppType CanvasAppType { get; set; }
        String Url { get; set; }
        String FavIconBase64 { get; set; }
        String FavIconPath { get; set; }
        bool FavIconIsResourceKey { get; set; }
        ConnectionType Type { get; set; }
        bool IsUsed { get; }
        FavoritesRootType RootType { get; set; }
    }
}
