/*
 * Adds HTTP-specific settings to a landscape service; UseSecureLoginClient is nullable, which
 * gives it a third, unset state.
 */
using System;

namespace com.sap.nw.nwbc.model.landscape
{
    public interface IHttpLandscapeService : ILandscapeService
    {
        bool UsesWebDispatcher { get; set; }
        String SaplogonDescr { get; set; }

        Boolean? UseSecureLoginClient { get; set; }

    }
}
