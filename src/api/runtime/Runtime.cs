/*
 * Abstract model runtime that names itself and lists its connections; its virtual members return
 * null or empty defaults, so a derived runtime overrides only the event sources and connections it
 * supports.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using ISessionContextEvents = com.sap.nw.nwbc.model.runtime.ISessionContextEvents;
namespace com.sap.nw.nwbc.model.api.runtime
{
    public abstract class Runtime : MarshalByRefObject
    {
        public abstract String Name { get; }

        public abstract List<Connection> Connections { get; }

        public abstract List<Connection> LoadConnections();

        public virtual List<Connection> SubConnections
        {
            // A new empty list is built on every read, so items a caller adds to it are not kept.
            get { return new List<Connection>(); }
            internal set { return; }
        }

        public virtual IRuntimeEvents GetFoundationEvents()
        {
            return null;
        }

        public virtual Connection ActivePrimaryConnection()
        {
            return null;
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual ISessionContextEvents GetSessionContextEvents()
        {
            return null;
        }
    }
}
