using System;

namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// This Interface reflects the Fiori client service that is related
    /// to the active server connection
    /// </summary>
    public interface IFioriService
    {
        FlpVersion CurrentFlpVersion { get;  }
        String CurrentFlpLocale { get; }
        String CurrentFlpParams { get; }
        String FlpVersionScript { get; }
        String CurrentUserIdScript { get;  }
        String HashChangedScript { get; }

        /// <summary>
        /// Builds a script that resolves the intent for the given launchpad version and session.
        /// </summary>
        String GetResolveIntentScript(EpcmNavMode mode, String intent, FlpVersion flpVersion, SessionId id);
    }
}
