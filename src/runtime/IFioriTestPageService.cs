/*
 * Supplies a Fiori test page with its language, theme, user, version and workzone values as
 * strings, and resolves intents per session. It also parses target mapping and application JSON
 * into nested string dictionaries.
 */
using System;
using System.Collections.Generic;

namespace com.sap.nw.nwbc.model.runtime
{
    public interface IFioriTestPageService
    {
        event Action<object> TestPageResultReturned;
        /// <summary>
        /// An event can only be raised by its declaring class, so this method lets other code
        /// trigger TestPageResultReturned.
        /// </summary>
        void FireTestPageResultReturned(Object result);

        String TestPageGetLanguage { get;  }
        String TestPageGetTheme { get; }
        String TestPageGetUserId { get;  }
        String TestPageGetVersion { get;  }
        String TestPageGetIsWorkzone { get;  }
        String TestPageResolveIntent(String intent, SessionId sessionId);

        Dictionary<String, Dictionary<string, string>> GetListOfTargetMappingsFromJson(string json);
        Dictionary<String, Dictionary<string, string>> GetListOfApplicationsFromJson(string json);
    }
}
