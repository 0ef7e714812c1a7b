/*
 * Matches a navigation node's or link's display name against a typed query and stores the outcome
 * as runs of plain and highlighted Text. SplitCamelCasedQueryToLowerCasedSubqueries turns the
 * query into ordered subqueries. TryMatch lowercases the display name and calls GetMatches, which
 * fills the Match with runs and sets Subprioritized. OrderedId and UnorderedId then build string
 * keys from the priority, subpriority, lowercased name and the ancestor path from PathFromRoot;
 * each key is computed once and cached.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime.search
{
    public class Match : List<Text>
    {
        /// <summary>
        /// Declaration order matters because OrderedId embeds the numeric values 0, 1 and 2, so
        /// FirstSegmentStart sorts ahead of the others.
        /// </summary>
        public enum SubPriority
        {
			FirstSegmentStart,
            AnySegmentStart,
            WithinSegment
        }

        /// <summary>
        /// Prefix for a subquery that began with an uppercase letter. Such a part counts only at
        /// the start of the name, on an uppercase letter, or right after whitespace.
        /// </summary>
        const string SUBQUERY_START = "^";

        readonly ObjectWithDisplayNameAndUrlAndClientType _nodeOrLink;
        public readonly string _lowerName;
        public readonly int _priority;
        public readonly int _secondaryPriority;

        SubPriority _subprioritized = SubPriority.WithinSegment;

        public Match(ObjectWithDisplayNameAndUrlAndClientType node, string lowerName, int priority, int secondaryPriority )
        {
            _nodeOrLink = node;
            _lowerName = lowerName;
            _priority = priority;
            _secondaryPriority = secondaryPriority;
        }

        public ObjectWithDisplayNameAndUrlAndClientType NavigationNodeOrLink { get { return _nodeOrLink; } }

        public override string ToString()
        {
            return _priority + ": " + _nodeOrLink;
        }

        public SearchProvider SearchProvider { get; set; }

        private string _orderedId;
        private string _unorderedId;

        /// <summary>
        /// An ordered ID, allowing a collection to sort by priorty and subpriority
        /// </summary>
        public string OrderedId
        {
            get
            {
                if (_orderedId == null)
                {
                    // Example: priority 5 with AnySegmentStart gives "00050001", then a tab, the
                    // name, a tab and the path. The key is cached on first read, so setting
                    // Subprioritized afterwards does not change it.
                    var paddedPriority = _priority.ToString().PadLeft(4, '0');
                    var paddedSubPriority = ((int)_subprioritized).ToString().PadLeft(4, '0');
                    _orderedId = paddedPriority + paddedSubPriority + "\t" + _lowerName + "\t" + PathFromRoot( _nodeOrLink );
                }
                return _orderedId;
            }
        }

        public string UnorderedId
        {
            get
            {
                if (_unorderedId == null)
                {
                    // Leaves out both priorities, so the same name at the same path gives the same
                    // key whatever its rank.
                    _unorderedId = _lowerName + "\t" + PathFromRoot( _nodeOrLink );
                }
                return _unorderedId;
            }
        }

        public SubPriority Subprioritized
        {
            get { return _subprioritized; }
            set { _subprioritized = value;  }
        }

        public static string[] SplitCamelCasedQueryToLowerCasedSubqueries(string query)
        {
            // Trace for "openSales Order": "open" ends at the S, which starts "^sales"; the space
            // ends that part and trims to nothing; the O starts "^order". The result is {"open",
            // "^sales", "^order"}.
            var subqueries = new List<string>();
            var sq = "";
            foreach (char c in query)
            {
                bool uc = char.IsUpper(c);
                bool break_now = uc || char.IsWhiteSpace(c);
                if (break_now)
                {
                    if (sq.Length > 0)
                    {
                        subqueries.Add(sq);
                    }
                    sq = uc ? SUBQUERY_START : "";
                }
                sq = sq + char.ToLower(c);
                // Trimming drops the whitespace character just appended, so a space never ends up
                // inside a subquery.
                sq = sq.Trim();
            }
            if (sq.Length > 0)
            {
                subqueries.Add(sq);
            }
            return subqueries.ToArray();
        }


        /// <summary>
        /// The subqueries must match in order, and each search starts where the previous match
        /// ended. Returns false for an empty query, a part that is not found, cancellation or an
        /// exception; in those cases inlines may already hold partial runs.
        /// </summary>
        internal static bool GetMatches(string displayName, string lowerName, string[] subqueries, Match inlines, CancellationToken? ct=default(CancellationToken?))
        {
			int lastIndex = 0;
            try
            {
                bool ok = subqueries.Length > 0;
                for (int si = 0; si < subqueries.Length; si++)
                {
                    if ((ct.HasValue ? ct.GetValueOrDefault().IsCancellationRequested : false))
                    {
                        return false;
                    }
                    string subquery = subqueries[si];
                    string queryPart;
                    bool startsWithPart;
                    if (subquery.StartsWith(SUBQUERY_START))
                    {
                        queryPart = subquery.Substring(SUBQUERY_START.Length);
                        startsWithPart = true;
                    }
                    else
                    {
                        queryPart = subquery;
                        startsWithPart = false;
                    }
                    int ix;
                    do
                    {
                        ix = lowerName.IndexOf(queryPart, lastIndex, StringComparison.InvariantCultureIgnoreCase);
                        if (ix < 0)
                        {
                            ok = false;
                            break;
                        }

                        bool isStart = ix == 0;
                        if (isStart)
                        {
                            var endWithFirstQueryPart = si == 0; // if and only if the first query segment matches from the label start.
                            inlines.Subprioritized = endWithFirstQueryPart
                                ? SubPriority.FirstSegmentStart
                                : SubPriority.AnySegmentStart;
                        }
                        if (startsWithPart)
                        {
                            bool atStart = ix == 0;
                            bool isUppercase = char.IsUpper(displayName[ix]);
                            bool atWordStart = ix > 0 && char.IsWhiteSpace(lowerName[ix - 1]);
                            // Example: "Vendor Order" with "^or" first hits index 4 inside
                            // "Vendor" and rejects it. "Vendor" is added as plain text and the
                            // search resumes at 6, where it finds the uppercase "Or" at 7. The
                            // runs become "Vendor", " ", a highlighted "Or", and then "der" from
                            // the tail step.
                            if (!atStart && !isUppercase && !atWordStart)
                            {
                                // skip this, look further
                                int jx = ix + queryPart.Length;
                                inlines.Add(new Text(displayName.Substring(lastIndex, jx - lastIndex), false));
                                lastIndex = jx;
                                continue;
                            }
                        }
                        inlines.Add(new Text(displayName.Substring(lastIndex, ix - lastIndex), false));
                        // Keeps the highlighted run from reaching past the end of the display
                        // name.
                        var nchars = Math.Min( displayName.Length-ix, queryPart.Length );

                        var text= new Text(displayName.Substring(ix, nchars), true);
                        inlines.Add(text);  // substring - don't concatenate query with the text, that's just wrong
                        lastIndex = ix + queryPart.Length;
                        break;
                    } while (ix >= 0);
                    if (!ok) break;
                }
				// Adds the unmatched tail as plain text; this step also runs after a part has
				// failed to match.
				if (lastIndex <= displayName.Length - 1) //Match longer sub string at end
				{
					inlines.Add(new Text(displayName.Substring(lastIndex), false));
				}
                return ok;
            }
            catch (Exception e)
            {
                com.sap.nw.nwbc.util.trace.Log.LogException(e, "GetMatches failed while matching DisplayName:" + displayName);
            }
            return false;
        }

        internal static Match TryMatch(int sortPriority, int secondaryPriority, ObjectWithDisplayNameAndUrlAndClientType node, string[] subqueries)
        {
            // A null display name is matched as an empty string, which no subquery can match, so
            // TryMatch returns null.
            string displayName = node.DisplayName != null ? node.DisplayName : "";
            string lower = displayName.ToLowerInvariant();

            Match match = new Match(node, lower, sortPriority, secondaryPriority);
            bool ok = GetMatches(displayName, lower, subqueries, match);

            if (!ok) return null;
            return match;
        }

        public static string PathFromRoot(ObjectWithDisplayNameAndUrlAndClientType naviObject)
        {
            var isLink = naviObject is Link;
            // Anything other than a Link or a Node throws InvalidCastException at this cast.
            var node = naviObject is Link ? ((Link)naviObject).Node : (Node)naviObject;
            string path = "";
            // A link's path starts with its own node, while a node's path starts with its parent
            // and so leaves the node itself out. For example, node C under B under root A gives "A
            // > B", and a root node gives "".
            for (var p = isLink ? node : node.Parent; p != null; p = p.Parent)
            {
                path = p.DisplayName + " > " + path;
            }
            if (path.Length > " > ".Length)
            {
                path = path.Substring(0, path.Length - " > ".Length);
            }
            return path;
        }

    }
}
