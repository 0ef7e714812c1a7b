using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace com.sap.nw.nwbc.model.runtime {
    /// <summary>
    /// Matches kept in buckets keyed by priority, lowest key first, each bucket ordered by
    /// OrderedId and holding at most one match per UnorderedId.
    /// </summary>
    public class SortedMatches : IEnumerable<Match> {
        private readonly int _maxEntries;
        /// <summary>
        /// Counts net additions: rejected or replaced adds are subtracted again.
        /// </summary>
        private int _addCalls;

        public bool HasMoreItems;
        public bool IsDirty;

        public override string ToString()
        {
            return InternalCount + " (adds: " + _addCalls + ")";
        }

        public Dictionary<int, LinkedList<Match>> _sortedLists = new Dictionary<int, LinkedList<Match>>();

        public SortedMatches(int maxEntries) {
            this._maxEntries = maxEntries;
        }

        /// <summary>
        /// Unlike enumeration, this includes buckets of disabled or hidden providers.
        /// </summary>
        public List<Match> GetAllmatches() {
            var allItems = new List<Match>();
            var sortedListKeys = new List<int>(this._sortedLists.Keys);
            sortedListKeys.Sort();

            foreach (var sortedListKey in sortedListKeys) {
                if (this._sortedLists[sortedListKey].Count > 0) {
                    allItems.AddRange(this._sortedLists[sortedListKey]);
                }
            }

            return allItems;
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }

        public IEnumerator<Match> GetEnumerator() {
            var allItems = new List<Match>();
            var sortedListKeys = new List<int>(this._sortedLists.Keys);
            sortedListKeys.Sort();

            foreach (var sortedListKey in sortedListKeys) {
                if (this._sortedLists[sortedListKey].Count > 0) {
                    var match = this._sortedLists[sortedListKey].First();
                    if (match.SearchProvider.IsEnabled && !match.SearchProvider.IsHidden) {
                        allItems.AddRange(this._sortedLists[sortedListKey]);
                    }
                }
            }
            return allItems.GetEnumerator();
        }

        public int Count {
            get {
                return this.InternalCount;
            }
        }
        public int InternalCount {
            get {
                return _sortedLists.Sum(sortedList => sortedList.Value.Count);
            }
        }
        public int AddCalls {
            get {
                return this._addCalls;
            }
        }

        /// <summary>
        /// Keeps the best-ordered match per UnorderedId within a bucket; duplicates are only
        /// detected within the same priority.
        /// </summary>
        public void Add(Match item) {
            _addCalls++;
            IsDirty = true;

            LinkedList<Match> list;

            // Get sorted List based on priority
            var priority = item._priority;
            if (!this._sortedLists.TryGetValue(priority, out list)) {
                list = new LinkedList<Match>();
                this._sortedLists[priority] = list;
            }

            if (list == null) {
                throw new System.NullReferenceException("List not found for item priority: " + item._priority);
            }

            var listElement = list.First;
            var found = false;

            // The first item in a bucket needs no ordering or duplicate check; it skips the loop
            // but still reaches the cap check.
            if (listElement == null) {
                list.AddFirst(item);
            }

            while (listElement != null) {
                var isSameNodeId =
                    listElement.Value.UnorderedId.CompareTo(item.UnorderedId) == 0;
                var isGreaterOrEqualInOrder =
                    listElement.Value.OrderedId.CompareTo(item.OrderedId) <= 0;
                var isGreaterInOrder =
                    listElement.Value.OrderedId.CompareTo(item.OrderedId) > 0;

                // An equal or better match for the same id is already ahead, so the new item is
                // dropped.
                if (isSameNodeId && isGreaterOrEqualInOrder) {
                    _addCalls--;
                    break; // found node and it's already better
                } else if (found) { // were already before the new item

                    // if and old item found after the new one, remove it. Can't stop here, since there might be more olds
                    if (isSameNodeId) {
                        // Next is read after Remove; a removed node has Next null, so the scan
                        // stops after the first removal.
                        list.Remove(listElement);
                        _addCalls--;
                    }

                    // need to check if there's more after that one
                    listElement = listElement.Next;
                } else if (isGreaterOrEqualInOrder) { // not found, but better ranking
                    // The new item ranks after every entry, so it is appended at the end.
                    if (listElement == list.Last) { 
                        list.AddAfter(listElement, item);
                        break; // item inserted, new item is the lowest ranking overall
                    } else {  // found by ordering, but there might be an old one later on
                        listElement = listElement.Next;
                    }
                } else if (isGreaterInOrder) { // found and only greater ones after
                    list.AddBefore(listElement, item);
                    found = true; // item inserted, but there might be an old one further down
                } else { // not found and not greater => Match in lower bucket
                    this._addCalls--;
                    break;
                }
            }

            // Over the cap, one entry is dropped from the largest bucket, not necessarily the
            // worst overall.
            if (InternalCount <= this._maxEntries) { 
                return;
            }

            LinkedList<Match> largestBucket = new LinkedList<Match>();
            foreach (var sortedList in this._sortedLists) {
                // With equal sizes the bucket found first in the dictionary loses its last entry.
                if (sortedList.Value.Count > largestBucket.Count) { 
                    largestBucket = sortedList.Value;
                }
            }

            largestBucket.RemoveLast(); 
        }

    }
}
