/*
 * Supplies Joule scripts and URLs; IsJouleBootstrapInfoAvailable tells whether the bootstrap info
 * exists.
 */
using System;

namespace com.sap.nw.nwbc.model.runtime
{
    public interface IJouleService
    {
        String JouleBootstrapInfoScript { get; }
        bool IsJouleBootstrapInfoAvailable { get; }
        String WebClientBridgeScript { get; }
        String WebClientBridgeUrl { get; }
        String StandaloneJouleUrl { get; }
    }
}
