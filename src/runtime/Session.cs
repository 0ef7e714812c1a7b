/*
 * Tracks one open session around a node: a unique id, the node it shows, related session ids, and
 * optional script, data context and idle-timer objects. The connection is read through the current
 * node, so ReplaceNode also changes the reported connection and notifies NodeChanged listeners.
 * Related ids form a lazily created set that ignores the session's own id and duplicates. The
 * script executor, script handler and data context stay null until their setters run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.sap.nw.nwbc.model.api.datacontext;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime {
    public class Session : MarshalByRefObject {
        private HashSet<SessionId> _relatedSessions;
        /// <summary>
        /// Each instance gets a new id, so CreateNewSession yields a session with a different id
        /// and no related sessions.
        /// </summary>
        private SessionId _id = new SessionId();

        protected IDataContextInternal _dataContextInternal;
        private Node _node;
        private ScriptExecutor _scriptExecutor;
        private ScriptHandler _scriptHandler;
        private IIdleTimer _idleTimer;

        public event System.EventHandler NodeChanged;

        public Session(Node node) {
            this._node = node;

            // A null node raises ArgumentNullException.
            if (node == null) {
                throw new ArgumentNullException("node");
            }

            Log.Debug("Session: Created NEW Session: [" + Id + "]");
        }

        public Node Node {
            get {
                return this._node;
            }
        }

        internal void ReplaceNode(Node node) {
            this._node = node;

            // Raised synchronously after the field is updated, so handlers already see the new
            // node and connection.
            this.NodeChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString() {
            return Id + " {" + this.Connection + " -> " + this._node.DisplayName + "}";
        }

        /// <summary>
        /// The finalizer only logs and releases nothing.
        /// </summary>
        ~Session() {
            Log.Debug("Session: Destroy Session: [" + Id + "]");
        }

        public SessionId Id {
            get {
                return this._id;
            }
        }

        public Connection Connection {
            get {
                // Not cached: it reflects whichever node is current.
                return this._node.Connection;
            }
        }

        public ConnectionType ConnectionType {
            get {
                return this.Connection.Type;
            }
        }

        public Session CreateNewSession(Node node) {
            return new Session(node);
        }

        /**
         * Creates a new relation between the id of this session and the given session id
         */
        public void AddRelatedSessionId(SessionId sessionId) {
            using (new Footprint()) {
                if (this._relatedSessions == null) {
                    this._relatedSessions = new HashSet<SessionId>();
                }

                // A session is never related to itself.
                if (_id == sessionId) {
                    Log.Verbose("Session: add related session tries to add themself to related session. " + _id);
                    return;
                }

                // Adding an id that is already present changes nothing and is only logged.
                if (this._relatedSessions.Contains(sessionId)) {
                    Log.Verbose("Session: The Session with " + _id + " is already have relation to session with " + sessionId);
                } else {
                    Log.Verbose("Session: The Session with " + sessionId + " is opener of the session with " + _id + ". Relation between each other was set successfully.");
                    this._relatedSessions.Add(sessionId);
                }
            }
        }

        public void RemoveRelatedSession() {
            using (new Footprint()) {
                if (this._relatedSessions == null) {
                    return;
                }

                // Afterwards RelatedSessions returns null rather than an empty sequence, so
                // callers must check for null.
                this._relatedSessions.Clear();
                this._relatedSessions = null;
            }
        }

        public IEnumerable<SessionId> RelatedSessions {
            get {
                if (this._relatedSessions != null) {
                    return this._relatedSessions.AsEnumerable();
                }

                return null;
            }
        }

        public ScriptExecutor ScriptExecutor {
            get {
                return this._scriptExecutor;
            }
        }

        public ScriptHandler ScriptHandler {
            get {
                return this._scriptHandler;
            }
        }

        public virtual IDataContextInternal DataContextInternal {
            get {
                return _dataContextInternal; 
            }
        }

        public IIdleTimer IdleTimer {
            get {
                return this._idleTimer; }
            set {
                this._idleTimer = value; 
            }
        }

        public void SetScriptExecutor(ScriptExecutor scriptExecutor) {
            this._scriptExecutor = scriptExecutor;
        }

        public void SetScriptHandler(ScriptHandler scriptHandler) {
            this._scriptHandler = scriptHandler;
        }

        /// <summary>
        /// The base implementation keeps only the data context and ignores the callback executor;
        /// overrides may use it.
        /// </summary>
        public virtual void SetDataContext(IDataContextInternal dataContextInternal, CallbackExecutor callbackExecutor) {
            this._dataContextInternal = dataContextInternal;
        }

        /// <summary>
        /// Base sessions never report unsaved changes.
        /// </summary>
        public virtual Task<bool> IsDirty() {
            return Task.FromResult(false);
        }

        public OpenSearchProvider DynamicSearchProvider { get; set; }

        /// <summary>
        /// Disposes the timer but leaves the IdleTimer property set.
        /// </summary>
        public void RemoveIdleTimer() {
            if (IdleTimer != null) {
                ((IDisposable) IdleTimer)?.Dispose();
            }
        }
    }
}
