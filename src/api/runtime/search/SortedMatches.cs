using System;
using System.Collections.Generic;
using System.Linq;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    /// <summary>
    /// <para>This class holds a sorted list of possible matches in the Search Extension.
    /// In this list only entries with the same query are listed. So when a new item is
    /// entered, this item has to be inserted at the correct position so the user is able
    /// to select it.</para>
    ///
    /// <para>Therefore we sort the List by priority, id and insertion index. 
    /// In every list we just insert the item one time. When we put a new item into the 
    /// list, we have to check if it's duplicated.</para>
    /// </summary>
    public class SortedMatches : IEnumerable<Match>
    {
        /// <summary>
        /// The lists are keyed by match priority, and each list is ordered by OrderedId.
        /// Enumeration visits keys in ascending order, so a lower priority value is shown first.
        /// </summary>
        public readonly Dictionary<Int32, LinkedList<Match>> _sortedLists = new Dictionary<Int32, LinkedList<Match>>();
        private readonly Int32 _maxEntries;
        private Int32 _addCalls;

        /// <summary>
        /// Flag to indicate if these matches still have more results
        /// </summary>
        public Boolean HasMoreItems;

        /// <summary>
        /// Flag to indicate if these matches are complete
        /// </summary>
        public Boolean IsDirty;

        /// <summary>
        /// A new instance of can hold up to maxEntries query results.
        /// </summary>
        /// <param name="maxEntries">Max entries of query hits, which this item can hold</param>
        public SortedMatches(Int32 maxEntries)
        {
            _maxEntries = maxEntries;
        }

        /// <summary>
        /// Fetches all matches in this set
        /// </summary>
        /// <returns>all matches in this set</returns>
        public List<Match> GetAllmatches()
        {
            // This returns every match, including those from disabled or hidden providers. The
            // enumerator, by contrast, filters them out.
            List<Match> entries = new List<Match>();

            List<Int32> keyList = new List<Int32>(_sortedLists.Keys);
            keyList.Sort();

            foreach (Int32 key in keyList) 
            {
                if (_sortedLists[key].Count > 0)
                {
                    entries.AddRange(_sortedLists[key]);
                }
            }

            return entries;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<Match> GetEnumerator()
        {
            List<Match> entries = new List<Match>();

            List<Int32> keyList = new List<Int32>(_sortedLists.Keys);
            keyList.Sort();

            foreach (Int32 key in keyList)
            {
                if (_sortedLists[key].Count > 0)
                {
                    // fetch the match
                    var match = _sortedLists[key].First();

                    // We don't want to show Search ProvIDers, which are not enabled or not shown
                    if (match.SearchProvider.IsEnabled && !match.SearchProvider.IsHidden)
                    {
                        entries.AddRange(_sortedLists[key]);
                    }
                }
            }

            return entries.GetEnumerator();
        }

        /// <summary>
        /// Returns the number of queried nodes in this SortedMatch.
        /// </summary>
        public Int32 Count
        {
            get { return InternalCount; }
        }

        /// <returns>A debug string containing the size of the SortedMatch.</returns>
        public override String ToString()
        {
            return InternalCount + " (adds: " + _addCalls + ")";
        }

        /// <returns>The number of queried nodes in the item.</returns>
        public Int32 InternalCount
        {
            get { return _sortedLists.Sum(sortedList => sortedList.Value.Count); }
        }

        /// <summary>
        /// Counts the number of calls, we add something too Match Entry.
        /// </summary>
        public Int32 AddCalls
        {
            get { return _addCalls; }
        }

        /// <summary>
        /// Helper method to insert an entry into the sorted queue.
        /// </summary>
        /// <param name="item">The item to en-queue.</param>
        public void Add(Match item)
        {             
            // count add call
            _addCalls++;
            // Each Add marks the set dirty and counts as one add call. The branches below
            // decrement the count again when nothing new was actually kept.
            IsDirty = true;

            // 1. fetch the linked sorted list for the item's priority
            LinkedList<Match> currentList;
            int key = item._priority;
            if (!_sortedLists.TryGetValue(key, out currentList))
            {
                currentList = new LinkedList<Match>();
                _sortedLists[key] = currentList;
            }

            // fail safe if still no list has been created
            if (currentList == null)
            {
                throw new NullReferenceException("List not found for item priority: " + item._priority);
            }

            // 2. find the actual position in the list for the item
            // if the list is empty, just add the item
            if (currentList.Count == 0)
            {
                // The first item of a new priority is inserted directly, then meets the size
                // limit check below.
                currentList.AddFirst(item);
            }
            else
            {
                LinkedListNode<Match> current = currentList.First;
                bool itemReplaced = false;

                // run through the entire list until the end is reached
                while (current != null)
                {
                    bool sameId = current.Value.UnorderedId.CompareTo(item.UnorderedId) == 0;
                    int comparisionValue = current.Value.OrderedId.CompareTo(item.OrderedId);

                    bool currentIsBigger = comparisionValue < 0;
                    bool currentIsSmaller = comparisionValue > 0;

                    // A match with the same UnorderedId already sits earlier in order, so the new
                    // item is a duplicate and is dropped.
                    bool equalNotIdentical = sameId && currentIsBigger;
                    if (equalNotIdentical)
                    {
                        // a new, more specific candidate was added to the list. 
                        // thus, there exists a duplicate in the empty range. 
                        // We decrement the add calls to prevent a new result list creation and finish
                        _addCalls--;
                        break;
                    }

                    // Once the item has been inserted, any later entry with the same UnorderedId
                    // is removed, so each id appears only once per list.
                    if (itemReplaced)
                    {
                        if (sameId)
                        {
                            currentList.Remove(current);
                            _addCalls--;
                        }

                        current = current.Next;
                    }
                    else
                    {
                        if (currentIsBigger)
                        {
                            if (current == currentList.Last)
                            {
                                // item is smaller than anything else in the list, add it at the end
                                // and leave the loop
                                currentList.AddAfter(current, item);
                                break;
                            }

                            // take the next one
                            current = current.Next;
                        }
                        else if (currentIsSmaller)
                        {
                            // place the item before the current one
                            currentList.AddBefore(current, item);
                            itemReplaced = true;
                        }
                        else /* current == item */
                        {
                            // identical. just free added item and return
                            _addCalls--;
                            break;
                        }
                    }
                }
            }

            // Make sure that no more then the configured number of entries
            // are added to this set, knowing that this set can hold
            // a maximum number of _maximumEntries. If more entries are
            // added, remove the least likely entry and remove it from this set
            int entryCount = InternalCount;
            // When the limit is exceeded, only one entry is removed per Add, taken from the end of
            // the longest list.
            if (entryCount > _maxEntries)
            {
                // find the longest queue
                LinkedList<Match> longestList = new LinkedList<Match>();
                foreach (KeyValuePair<int, LinkedList<Match>> sortedList in _sortedLists)
                {
                    if (sortedList.Value.Count > longestList.Count)
                    {
                        longestList = sortedList.Value;
                    }
                }

                longestList.RemoveLast();
            }
        }
    }
}
