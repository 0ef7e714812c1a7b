/*
 * Matches a search query against the display name of a node or link and keeps the result as a list
 * of Text runs, each flagged as highlighted or plain. SplitCamelCasedQueryToLowerCasedSubqueries
 * breaks the query into lowercase pieces. TryMatch creates a Match and lets GetMatches fill it; a
 * null result means some piece was not found in order. OrderedId and UnorderedId then give string
 * keys for sorting and for telling entries apart, and both are built on first read and then
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    public class Match : List<Text>
    {
        /// <summary>
        /// A subquery starting with this marker must match at the start of a word: at index 0, at
        /// an uppercase letter of the display name, or right after whitespace.
        /// </summary>
        private const string SUBQUERY_START = "^";
        private readonly ObjectWithDisplayNameAndUrlAndClientType _nodeOrLink;
        public readonly string _lowerName;
        public readonly int _priority;
        public readonly int _secondaryPriority;
        private string _orderedId;
        private string _unorderedId;

        /// <summary>
        /// Stays WithinSegment unless GetMatches finds a subquery at index 0 of the name.
        /// </summary>
        private SubPriority _subprioritized = SubPriority.WithinSegment;
        /// <summary>
        /// An uppercase letter or a whitespace character closes the current piece, and an uppercase
        /// letter opens a new piece prefixed with the marker. Example: "fooBar baz" gives "foo",
        /// "^bar", "baz". Whitespace is appended and then removed by Trim, so no piece is ever
        /// empty.
        /// </summary>
        public static string[] SplitCamelCasedQueryToLowerCasedSubqueries(string query)
        {
            var subqueries = new List<string>();
            var subquery = "";
            foreach (var ch in query)
            {
                var isUpper = char.IsUpper(ch);
                if (isUpper || char.IsWhiteSpace(ch))
                {
                    if (subquery.Length > 0)
                    {
                        subqueries.Add(subquery);
                    }
                    subquery = isUpper ? SUBQUERY_START : "";
                }
                subquery += char.ToLower(ch);
                subquery = subquery.Trim();
            }
            if (subquery.Length > 0)
            {
                subqueries.Add(subquery);
            }
            return subqueries.ToArray();
        }
        internal static bool GetMatches(string displayName, string lowerName, string[] subqueries, Match inlines, CancellationToken? ct = null)
        {

            // Marks how much of the display name is already consumed; each subquery is searched
            // from here, so the pieces must appear in query order without overlapping.
            var sliceStart = 0;
            try
            {

                // An empty subquery array counts as no match.
                var ok = subqueries.Length > 0;
                for (var i = 0; i < subqueries.Length; i++)
                {
                    if (ct?.IsCancellationRequested == true)
                    {
                        return false;
                    }
                    var subquery = subqueries[i];
                    string subqueryWithoutStart;
                    bool useStartOfWord;
                    if (subquery.StartsWith(SUBQUERY_START))
                    {
                        subqueryWithoutStart = subquery.Substring(SUBQUERY_START.Length);
                        useStartOfWord = true;
                    }
                    else
                    {
                        subqueryWithoutStart = subquery;
                        useStartOfWord = false;
                    }
                    // Repeats only to retry a start-of-word subquery after a hit inside a word;
                    // every other path breaks after the first hit.
                    while (true)
                    {
                        var idx = lowerName.IndexOf(subqueryWithoutStart, sliceStart, StringComparison.InvariantCultureIgnoreCase);
                        if (idx < 0)
                        {
                            ok = false;
                            break;
                        }
                        var idxIsAtStart = idx == 0;
                        if (idxIsAtStart)
                        {
                            var isFirstSubquery = i == 0;
                            inlines.Subprioritized = isFirstSubquery ? SubPriority.FirstSegmentStart : SubPriority.AnySegmentStart;
                        }
                        // Example: "Record Order" with "^ord". The hit at 3 lies inside "Record",
                        // so "Record" is added as plain text and the search resumes at 6. There "
                        // " stays plain, "Ord" is highlighted, and "er" is appended at the end.
                        if (useStartOfWord)
                        {
                            // Start of path-segment in camelCase
                            var idxIsCapitalizedAndStartsCamelcase = idxIsAtStart || char.IsUpper(displayName[idx]);
                            var prevIsSpace = idx > 0 && char.IsWhiteSpace(lowerName[idx - 1]);
                            if (!idxIsCapitalizedAndStartsCamelcase && !prevIsSpace)
                            {
                                var end = idx + subqueryWithoutStart.Length;
                                inlines.Add(new Text(displayName.Substring(sliceStart, end - sliceStart), false));
                                sliceStart = end;
                                continue;
                            }
                        }

                        inlines.Add(new Text(displayName.Substring(sliceStart, idx - sliceStart), false));
                        // Clamps the highlight so it never runs past the end of the display name.
                        var takeNofChars = Math.Min(displayName.Length - idx, subqueryWithoutStart.Length);
                        var highlighted = new Text(displayName.Substring(idx, takeNofChars), true);
                        inlines.Add(highlighted);

                        sliceStart = idx + subqueryWithoutStart.Length;
                        break; // Display only the first match 

                    }
                    // On a missing piece the remaining subqueries are skipped, but the trailing
                    // text is still appended before false is returned.
                    if (!ok)
                    {
                        break;
                    }
                }
                // Whatever follows the last highlight is added as one plain run; nothing is added
                // when the name was consumed to its end.
                if (sliceStart <= displayName.Length - 1)
                {
                    inlines.Add(new Text(displayName.Substring(sliceStart), false));
                }
                return ok;
            }
            catch (Exception e)
            {
                // Errors are logged and reported as no match.
                Log.LogException(e, "GetMatches failed while matching DisplayName:" + displayName);
            }
            return false;
        }
        
        internal static Match TryMatch(int sortPriority, int secondaryPriority, ObjectWithDisplayNameAndUrlAndClientType node, string[] subqueries)
        {
            // A null display name is matched as an empty string.
            var displayName = node.DisplayName ?? "";
            var lowerDisplayName = displayName.ToLowerInvariant();
            var inlines = new Match(node, lowerDisplayName, sortPriority, secondaryPriority);
            var matchesSubqueries = GetMatches(displayName, lowerDisplayName, subqueries, inlines);
            if (!matchesSubqueries)
            {
                return null;
            }
            return inlines;
        }
        /// <summary>
        /// Builds the path from the root down, for example "A &gt; B". For a Node the node itself
        /// is left out, so only its ancestors appear. For a Link the path starts at the link's
        /// Node, so that Node's name ends the path. The trailing separator is cut off.
        /// </summary>
        public static string PathFromRoot(ObjectWithDisplayNameAndUrlAndClientType naviObject)
        {
            bool pathFromRootContainsNode = naviObject is Link;
            Node node = naviObject is Link ? ((Link) naviObject).Node : (Node) naviObject;
            var path = "";
            for (var p = pathFromRootContainsNode ? node : node.Parent; p != null; p = p.Parent)
            {
                path = p.DisplayName + " > " + path;
            }
            if (path.Length > " > ".Length)
            {
                path = path.Substring(0, path.Length - " > ".Length);
            }
            return path;
        }
        public Match(ObjectWithDisplayNameAndUrlAndClientType node, string lowerName, int priority, int secondaryPriority)
        {
            _nodeOrLink = node;
            _lowerName = lowerName;
            _priority = priority;
            _secondaryPriority = secondaryPriority;
        }

        public ObjectWithDisplayNameAndUrlAndClientType NavigationNodeOrLink
        {
            get { return _nodeOrLink; }
        }

        public override string ToString()
        {
            return _priority + ": " + _nodeOrLink?.ToString();
        }

        public SearchProvider SearchProvider { get; set; }

        /// <summary>
        /// The priority is zero-padded to four digits so that string order follows numeric order up
        /// to 9999. With sorting on, the padded subpriority, the lowercase name and the path
        /// follow, separated by tabs. Example: priority 12 and FirstSegmentStart for "sales" under
        /// "A" give "00120000", then "sales", then "A". SearchProvider must be set before the first
        /// read, and changes to Subprioritized after that read are not reflected.
        /// </summary>
        public string OrderedId
        {
            get
            {
                if (_orderedId == null)
                {
                    // Sort length of the name last only within a path segment
                    var priority = _priority.ToString().PadLeft(4, '0');
                    if (SearchProvider.SortingEnabled)
                    {
                        var subpriority = ((int)_subprioritized).ToString().PadLeft(4, '0');
                        _orderedId = priority + subpriority + '\t' + _lowerName + '\t' + PathFromRoot(_nodeOrLink);
                    }
                    else
                    {
                        // With sorting off, every match of the same priority gets the same key.
                        _orderedId = priority;
                    }
                }
                return _orderedId;
            }
        }

        /// <summary>
        /// Leaves the priority out, so one entry found under different priorities yields the same
        /// key.
        /// </summary>
        public string UnorderedId
        {
            get
            {
                if (_unorderedId == null)
                {
                    _unorderedId = _lowerName + '\t' + PathFromRoot(_nodeOrLink);
                }
                return _unorderedId;
            }
        }

        public SubPriority Subprioritized
        {
            get { return _subprioritized; }
            set { _subprioritized = value; }
        }

        /// <summary>
        /// Declaration order gives the values 0, 1 and 2, which OrderedId pads into its key, so
        /// FirstSegmentStart sorts first.
        /// </summary>
        public enum SubPriority
        {
            FirstSegmentStart,
            AnySegmentStart,
            WithinSegment
        }

    }
}
