/*
 * Remembers the most recent event raised for each namespace and name pair. Add replaces any
 * earlier entry with the same pair and appends the new one, so the list holds at most one entry
 * per pair. Find wraps the match in a SingleEventHistory, or returns null when there is none. Both
 * lock the shared list, so adds and lookups from different threads do not interleave.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace com.sap.nw.nwbc.model.api.api
{
    public class EventData
    {
        internal EventData(string nameSpace, string name, object parameter)
        {
            Namespace = nameSpace;
            Name = name;
            Parameter = parameter;
        }

        private string Namespace { get; set; }
        private string Name { get; set; }
        public object Parameter { get; private set; }

        public bool Matches(string nameSpace, string name)
        {
            // String equality is ordinal and treats two nulls as equal, so an event added with a
            // null namespace matches a lookup with a null namespace.
            return Namespace == nameSpace && Name == name;
        }

        public bool Matches(EventData other)
        {
            return Matches(other.Namespace, other.Name);
        }
    }

    public class EventHistory
    {
        private readonly List<EventData> _data = new List<EventData>();

        public SingleEventHistory Find(string nameSpace, string name)
        {
            SingleEventHistory result = null;
            lock (_data)
            {
                foreach (EventData evd in _data)
                {
                    if (evd.Matches(nameSpace, name))
                    {
                        if (result == null)
                        {
                            result = new SingleEventHistory(nameSpace, name);
                        }
                        result.Add(evd);
                    }
                }
            }
            return result;
        }

        public void Add(string nameSpace, string name, object parameters)
        {
            Add(new EventData(nameSpace, name, parameters));
        }

        [ComVisible(false)]
        private void Add(EventData evt)
        {
            lock (_data)
            {
                // Removing and re-adding moves the pair to the end, so the list is ordered by when
                // each pair was last raised.
                EventData removeMe = null;
                foreach (EventData evd in _data)
                {
                    if (evd.Matches(evt))
                    {
                        removeMe = evd;
                        break;
                    }
                }
                if (removeMe != null)
                {
                    _data.Remove(removeMe);
                }

                _data.Add(evt);
            }
        }
    }

    public class SingleEventHistory : List<EventData>
    {
        private readonly string _name;
        private readonly string _namespace;

        public SingleEventHistory(string nameSpace, string name)
        {
            _namespace = nameSpace;
            _name = name;
        }
    }
}
