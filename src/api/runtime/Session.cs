/*
 * Represents one runtime session bound to a required navigation Node, from which its connection
 * and connection type are read. Other components attach a script executor, a script handler and a
 * data context through setters, and record related session ids in a lazily created set. An idle
 * timer is created on first access and is active only for application content. As a
 * MarshalByRefObject the session can be used by reference across application domains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Lifetime;
using System.Security.Permissions;
using com.sap.nw.nwbc.model.api.datacontext;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    public class Session : System.MarshalByRefObject
    {
        /// <summary>
        /// A fresh SessionId per instance; it is never reassigned.
        /// </summary>
        private SessionId _id = new SessionId();
        private HashSet<SessionId> _relatedSessions;

        private IDataContextInternal _dataContextInternal;

        private readonly Node _node;
        private ScriptExecutor _scriptExecutor;
        private ScriptHandler _scriptHandler;
        private IdleTimer _idleTimer;

        /// <summary>
        /// Throws ArgumentNullException for a null node, so every constructed session has a Node
        /// that ToString, Connection and IdleTimer can use without checks.
        /// </summary>
        public Session(Node node)
        {
            this._node = node;
            if (node == null)
                throw new ArgumentNullException("node");
            Log.Debug("Session: Created NEW Session: [" + Id + "]");
        }

        public Node Node
        {
            get { return this._node; }
        }

        public override string ToString()
        {
            return _id + " {" + this.Connection + " -> " + _node.DisplayName + "}";
        }

        /// <summary>
        /// The finalizer only logs, so destruction shows in the trace; it releases nothing.
        /// </summary>
        ~Session()
        {
            Log.Debug("Session: Destroy Session: [" + Id + "]");
        }

        public SessionId Id
        {
            get { return _id; }
        }

        public Connection Connection
        {
            get { return _node.Connection; }
        }

        public ConnectionType ConnectionType
        {
            get { return this.Connection.Type; }
        }

        // -------------------------------------------------
        // Navigation Methods
        // -------------------------------------------------
        public Session CreateNewSession(Node node)
        {
            // Uses nothing from this session; the new one gets its own id and no related sessions.
            return new Session(node);
        }

        /// <summary>
        /// Skips its own id and ids already present. The set is created on the first call, even
        /// when the id is then skipped.
        /// </summary>
        public void AddRelatedSessionId(SessionId sessionId)
        {
            using (new Footprint())
            {
                if (_relatedSessions == null)
                {
                    _relatedSessions = new HashSet<SessionId>();
                }

                if (Id == sessionId)
                {
                    Log.Verbose("Session: add related session tries to add themself to related session. " + Id);
                    return;
                }

                if (_relatedSessions.Contains(sessionId))
                {
                    Log.Verbose("Session: The Session with " + Id + " is already have relation to session with " + sessionId);
                    return;
                }
                Log.Verbose("Session: The Session with " + sessionId + " is opener of the session with " + Id + ". Relation between each other was set successfully.");
                _relatedSessions.Add(sessionId);
            }
        }

        /// <summary>
        /// Drops all relations and resets the set to null, so RelatedSessions returns null again
        /// afterwards.
        /// </summary>
        public void RemoveRelatedSession()
        {
            using (new Footprint())
            {
                if (_relatedSessions == null)
                {
                    return;
                }
                _relatedSessions.Clear();
                _relatedSessions = null;
            }
        }

        public IEnumerable<SessionId> RelatedSessions
        {
            get
            {
                // Returns null, not an empty sequence, when no set exists: before any
                // AddRelatedSessionId call, or after RemoveRelatedSession.
                return this._relatedSessions != null ? this._relatedSessions.AsEnumerable() : null;
            }
        }
        public ScriptExecutor ScriptExecutor
        {
            get { return this._scriptExecutor; }
        }

        public ScriptHandler ScriptHandler
        {
            get { return this._scriptHandler; }
        }

        public virtual IDataContextInternal DataContextInternal
        {
            get { return _dataContextInternal; }
        }

        public IdleTimer IdleTimer
        {
            get
            {
                // Created on first access; IsActive is decided once here and this getter never
                // changes it again.
                if (_idleTimer == null)
                {
                    _idleTimer = new IdleTimer();
                    // A browser URL, an empty canvas, the index page and the new tab page leave
                    // IsActive at false, the default for a bool property.
                    if (
                        _node.CanvAppType != CanvasAppType.BrowserURL &&
                        _node.CanvAppType != CanvasAppType.Empty &&
                        _node.Id != ContentNode.IndexPage.GetString() &&
                        _node.Id != ContentNode.NewTabPage.GetString()
                        )
                    {
                        _idleTimer.IsActive = true;
                    }
                }
                return _idleTimer;
            }
        }

        public void SetScriptExecutor(ScriptExecutor scriptExecutor)
        {
            this._scriptExecutor = scriptExecutor;
        }

        public void SetScriptHandler(ScriptHandler scriptHandler)
        {
            this._scriptHandler = scriptHandler;
        }

        /// <summary>
        /// Stores only the data context; callbackExecutor is not used here, though overriding
        /// classes may use it.
        /// </summary>
        public virtual void SetDataContext(IDataContextInternal dataContextInternal, CallbackExecutor callbackExecutor)
        {
            this._dataContextInternal = dataContextInternal;
        }

        /// <summary>
        /// Base sessions always report false; the method is virtual so that derived sessions can
        /// report otherwise.
        /// </summary>
        public virtual bool IsDirty()
        {
            return false;
        }

        public search.OpenSearchProvider DynamicSearchProvider { get; set; }

    }
}
