/*
 * Describes a tag attached to a screen field of an SAP GUI program and resolves conflicts when
 * several tags share a TagId. HasPrioTo ranks two tags with the same name, first by the customer
 * flag and then by how specific their screen number is. ScreenFields.RemoveDuplicateTags uses it
 * pairwise to drop the lower-ranked entries from one screen's list. A nested debug test class
 * encodes the expected rankings as assertions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Defines the lifetime of a tag.
    ///  
    /// The following settings are available:
    /// <list type="bullet">
    /// <item>
    ///     <term>Transaction</term>
    ///     <description>The tag is set once per transaction and remains while navigating within the transaction.</description>
    /// </item>
    /// <item>
    ///     <term>Screen</term>
    ///     <description>The tag is set for every screen.</description>
    /// </item>
    /// </list>
    /// </summary>
    public class SapGuiTagData
    {
        /// <summary>
        /// Transaction and Default share the value 0, so a zero-initialized lifetime such as
        /// default(LifetimeT) means Transaction.
        /// </summary>
        public enum LifetimeT
        {
            Transaction = Default,
            Screen = 1,
            Default = 0 // Default! 
        }

        /// <summary>
        /// ScreenNumber may be empty or a mask containing '*'; HasPrioTo uses both cases for
        /// ranking.
        /// </summary>
        public string ProgramName { get; set; }

        public string ScreenNumber { get; set; }

        public string TagId { get; set; }

        /// <summary>
        /// Customer tags outrank non-customer tags of the same TagId in HasPrioTo, before the
        /// screen number is considered.
        /// </summary>
        public bool CustomerTag { get; set; }

        public LifetimeT Lifetime { get; set; }

        public string DataElement { get; set; }

        public string ScriptId { get; set; }

        /// <summary>
        /// This is the same value the property would start with anyway, since Transaction is 0.
        /// </summary>
        public SapGuiTagData()
        {
            Lifetime = LifetimeT.Transaction; // by default 
        }

        /// <summary>
        /// Copy constructor; it goes through the seven-argument constructor so that DataElement is
        /// copied along with the other properties.
        /// </summary>
        protected SapGuiTagData(SapGuiTagData o)
            : this(o.ProgramName, o.ScreenNumber, o.TagId, o.ScriptId, o.CustomerTag, o.Lifetime, o.DataElement)
        {
        }

        /// <summary>
        /// Leaves DataElement null; use the overload with fieldType to set it.
        /// </summary>
        public SapGuiTagData(string program, string screen, string tagId, string scriptId, bool customerTag, LifetimeT lifetime)
        {
            this.ProgramName = program;
            this.ScreenNumber = screen;
            this.TagId = tagId;
            this.ScriptId = scriptId;
            this.CustomerTag = customerTag;
            this.Lifetime = lifetime;
        }

        public SapGuiTagData(string program, string screen, string tagId, string scriptId, bool customerTag, LifetimeT lifetime, string fieldType)
            : this(program, screen, tagId, scriptId, customerTag, lifetime)
        {
            this.DataElement = fieldType;
        }

        public override string ToString()
        {
            string res = "";
            res += "tag='" + this.TagId;
            res += "', progr=" + this.ProgramName;
            res += ", screen=" + this.ScreenNumber;
            res += ", lifet=" + this.Lifetime;
            res += ", dataElement=" + this.DataElement;
            res += ", ID=" + this.ScriptId;
            return res;
        }

        /// <summary>
        /// Returns true only when both tags have the same TagId and this one strictly wins; false
        /// means either other wins or the two tie. The rules apply in order: a customer tag beats a
        /// non-customer tag, a non-empty ScreenNumber beats an empty one, a number without '*'
        /// beats a mask with '*', and otherwise the longer string wins.
        /// </summary>
        private bool HasPrioTo(SapGuiTagData other)
        {
            if (this.TagId != other.TagId)
            {
                return false;
            }
            else
            {
                if ((this.CustomerTag) && !(other.CustomerTag))
                    return true;
                else if (!(this.CustomerTag) && (other.CustomerTag))
                    return false;
                else
                {
                    // Both empty is a tie, so neither side gets priority in either direction.
                    if (string.IsNullOrEmpty(this.ScreenNumber) && string.IsNullOrEmpty(other.ScreenNumber))
                        return false;
                    else if (!string.IsNullOrEmpty(this.ScreenNumber) && (string.IsNullOrEmpty(other.ScreenNumber)))
                        return true; // this is more specific
                    else if (string.IsNullOrEmpty(this.ScreenNumber) && !(string.IsNullOrEmpty(other.ScreenNumber)))
                        return false; // other is more specific
                    else
                    {
                        // "1001" is more specific than "10*" -> shorter style mask has lower prio than longer.
                        bool masking1 = (this.ScreenNumber.IndexOf('*') >= 0);
                        // Example: "100" beats "10*" because only the latter masks; "100*" beats
                        // "10*" because both mask and 4 > 3 characters.
                        bool masking2 = (other.ScreenNumber.IndexOf('*') >= 0);
                        if (masking1 && !masking2)
                            return false;
                        else if (!masking1 && masking2)
                            return true;
                        else
                        {
                            // Equal lengths return false in both directions, e.g. "100" against
                            // "100", which RemoveDuplicateTags treats as an unresolved duplicate.
                            int len1 = (this.ScreenNumber == null) ? 0 : this.ScreenNumber.Length;
                            int len2 = (other.ScreenNumber == null) ? 0 : other.ScreenNumber.Length;
                            return len1 > len2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Created during SapGuiTagData's static initialization; its constructor does nothing
        /// beyond an empty Footprint block.
        /// </summary>
        private static TestClass _tester = new TestClass(); // for debug only

        /// <summary>
        /// A list of the tags for one program and screen; ComVisible(false) hides this List
        /// subclass from COM.
        /// </summary>
        [ComVisible(false)]
        public class ScreenFields : List<SapGuiTagData>
        {
            private readonly string _program;
            private readonly int _screenNo;

            public ScreenFields(string program, int screenNo)
            {
                this._program = program;
                this._screenNo = screenNo;
            }

            public int ScreenNo
            {
                get { return _screenNo; }
            }

            public string Program
            {
                get { return _program; }
            }

            /// <summary>
            /// Compares every pair of entries that share a TagId and marks the loser in a
            /// dictionary. The marked tags are removed only after the scan is done, so the indexed
            /// loops never see the list shrink. Ties are logged as a warning and both tags stay.
            /// </summary>
            public void RemoveDuplicateTags()
            {
                // Keyed by the tag objects. SapGuiTagData does not override Equals or GetHashCode,
                // so these keys and the later Remove match by reference, and a tag marked twice is
                // removed once.
                Dictionary<SapGuiTagData, bool> marked1st = new Dictionary<SapGuiTagData, bool>();
                // find tags with duplicated tags
                for (int i = 0; i < this.Count; i++)
                {
                    SapGuiTagData tag1st = this[i];
                    for (int k = i + 1; k < this.Count; k++)
                    {
                        SapGuiTagData tag2nd = this[k];
                        if (tag1st.TagId == tag2nd.TagId)
                        {
                            // remove once
                            if (tag1st.HasPrioTo(tag2nd))
                                marked1st[tag2nd] = true;
                            else
                            {
                                // Once tag1st has lost it is going away, so the inner loop stops;
                                // later entries still meet each other in their own outer
                                // iteration.
                                if (tag2nd.HasPrioTo(tag1st))
                                {
                                    marked1st[tag1st] = true;
                                    break;
                                }
                                else
                                    Log.Warn("Duplicate tags leading to unspecified behaviour: ", tag1st, ", ", tag2nd);
                            }
                        }
                    }
                }
                
                // Delete flagged tags, that is actually remove duplicates in screen fields.
                foreach (KeyValuePair<SapGuiTagData, bool> pair in marked1st)
                {
                    // The logged pair includes the tag's ToString text.
                    Log.Debug("Removing duplicate tag:", pair);
                    // NOTE: If we implement a service that reads all screen meta-data, then this deletion would render this service useless. 
                    this.Remove(pair.Key);
                }
            }
        }

        /// <summary>
        /// A simple test class for ISapScriptingTags, not intended for release code.
        /// </summary>
        private class TestClass
        {
            /// <summary>
            /// Pseudo program and screen number used only to build the test tags and ScreenFields
            /// lists.
            /// </summary>
            private const string PrioTestProgram = "NWBC:PrioTestPseudoProgram";
            private const int PrioTestScreen = 100;

            /// <summary>
            /// Two script ids, one long and one short; they differ within test 5 but cannot affect
            /// the ranking, which ignores ScriptId.
            /// </summary>
            private const string Lid = "lid:wnd[0]/usr/subSA_0100_1:SAPLEXAMPLE_ENTRY_SCREEN:0200/subSA_200_2:SAPLEXAMPLE_ENTRY_SCREEN:1200/lblT_ACCOUNT";
            private const string Sid = "sid:lblT_ACCOUNT";

            public TestClass()
            {
                using (new Footprint())
                {
                }
            }

            /// <summary>
            /// Conditional("DEBUG") removes calls to this method from builds without DEBUG defined.
            /// It asserts HasPrioTo in both directions for each pair, then checks that
            /// RemoveDuplicateTags keeps exactly the expected winner of each pair.
            /// </summary>
            [Conditional("DEBUG")]
            private static void DoTest()
            {
                // Each pair shares one TagId. Tests 1 and 2 check the customer flag in either
                // order, and test 4 shows the customer flag outranking a more specific screen
                // number. In tests 3 and 5 both rules favor the same tag.
                SapGuiTagData[] tags = new SapGuiTagData[]
                {
                    // order tests
                    new SapGuiTagData(PrioTestProgram, "100", "PrioCustomerTag_1", Lid, false, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, "100", "PrioCustomerTag_1", Lid, true, LifetimeT.Transaction),
                    //
                    new SapGuiTagData(PrioTestProgram, "100", "PrioCustomerTag_2", Lid, true, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, "100", "PrioCustomerTag_2", Lid, false, LifetimeT.Transaction),
                    //
                    new SapGuiTagData(PrioTestProgram, "", "PrioCustomerTag_3", Lid, false, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, "100", "PrioCustomerTag_3", Lid, true, LifetimeT.Transaction),
                    //
                    new SapGuiTagData(PrioTestProgram, "100", "PrioCustomerTag_4", Lid, false, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, "", "PrioCustomerTag_4", Lid, true, LifetimeT.Transaction),
                    //
                    new SapGuiTagData(PrioTestProgram, "10*", "PrioCustomerTag_5", Sid, false, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, "100", "PrioCustomerTag_5", Lid, true, LifetimeT.Transaction),
                };
                // test 1
                Trace.Assert(tags[1].HasPrioTo(tags[0]));
                Trace.Assert(!tags[0].HasPrioTo(tags[1]));
                // test 2
                Trace.Assert(tags[2].HasPrioTo(tags[3]));
                Trace.Assert(!tags[3].HasPrioTo(tags[2]));
                // test 3
                Trace.Assert(tags[5].HasPrioTo(tags[4]));
                Trace.Assert(!tags[4].HasPrioTo(tags[5]));
                // test 4
                Trace.Assert(tags[7].HasPrioTo(tags[6]));
                Trace.Assert(!tags[6].HasPrioTo(tags[7]));
                // test 5
                Trace.Assert(tags[9].HasPrioTo(tags[8]));
                Trace.Assert(!tags[8].HasPrioTo(tags[9]));

                // test others...
                ScreenFields fields = new ScreenFields(PrioTestProgram, PrioTestScreen);
                foreach (SapGuiTagData tag in tags)
                {
                    fields.Add(tag);
                }
                fields.RemoveDuplicateTags();
                // Each of the five pairs loses one tag, leaving 10 - 5 = 5 entries.
                Trace.Assert(fields.Count == 5);
                Trace.Assert(fields.Contains(tags[1]));
                Trace.Assert(fields.Contains(tags[2]));
                Trace.Assert(fields.Contains(tags[5]));
                Trace.Assert(fields.Contains(tags[7]));
                Trace.Assert(fields.Contains(tags[9]));

                {
                    // two overlapping equal nodes (no node is less specific)
                    SapGuiTagData tagA = new SapGuiTagData(PrioTestProgram, "100", "Overlapping", Lid, true, LifetimeT.Transaction);
                    SapGuiTagData tagB = new SapGuiTagData(PrioTestProgram, "100", "Overlapping", Lid, true, LifetimeT.Transaction);
                    Trace.Assert(!tagA.HasPrioTo(tagB));
                    Trace.Assert(!tagB.HasPrioTo(tagA));

                    // more tests
                    SapGuiTagData[] tags2 = new SapGuiTagData[]
                    {
                        new SapGuiTagData(PrioTestProgram, "", "MoreSpecial_1", Lid, false, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "100", "MoreSpecial_1", Lid, false, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "", "MoreSpecial_2", Lid, true, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "100", "MoreSpecial_2", Lid, true, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "*", "MoreSpecial_3a", Lid, true, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "100", "MoreSpecial_3a", Lid, true, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "100*", "MoreSpecial_3b", Lid, true, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "100", "MoreSpecial_3b", Lid, true, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "10*", "MoreSpecial_3c", Lid, true, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "100", "MoreSpecial_3c", Lid, true, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "10*", "MoreSpecial_4", Lid, true, LifetimeT.Transaction),
                        new SapGuiTagData(PrioTestProgram, "100*", "MoreSpecial_4", Lid, true, LifetimeT.Transaction),
                    };
                    // Both tags in every pair share the same customer flag, so only screen
                    // specificity decides. An empty screen loses to "100"; "*", "100*" and "10*"
                    // each lose to "100"; and "10*" loses to "100*" by length.
                    Trace.Assert(tags2[1].HasPrioTo(tags2[0]));
                    Trace.Assert(!tags2[0].HasPrioTo(tags2[1]));
                    Trace.Assert(tags2[3].HasPrioTo(tags2[2]));
                    Trace.Assert(!tags2[2].HasPrioTo(tags2[3]));
                    Trace.Assert(tags2[5].HasPrioTo(tags2[4]));
                    Trace.Assert(!tags2[4].HasPrioTo(tags2[5]));
                    Trace.Assert(tags2[7].HasPrioTo(tags2[6]));
                    Trace.Assert(!tags2[6].HasPrioTo(tags2[7]));
                    Trace.Assert(tags2[9].HasPrioTo(tags2[8]));
                    Trace.Assert(!tags2[8].HasPrioTo(tags2[9]));
                    Trace.Assert(tags2[11].HasPrioTo(tags2[10]));
                    Trace.Assert(!tags2[10].HasPrioTo(tags2[11]));

                    {
                        ScreenFields fields2 = new ScreenFields(PrioTestProgram, PrioTestScreen);
                        foreach (SapGuiTagData tag in tags2)
                        {
                            fields2.Add(tag);
                        }
                        fields2.RemoveDuplicateTags();
                        // Twelve tags in six pairs, with one removed per pair, leaves 6.
                        Trace.Assert(fields2.Count == 6);
                        Trace.Assert(fields2.Contains(tags2[1]));
                        Trace.Assert(fields2.Contains(tags2[3]));
                        Trace.Assert(fields2.Contains(tags2[5]));
                        Trace.Assert(fields2.Contains(tags2[7]));
                        Trace.Assert(fields2.Contains(tags2[9]));
                        Trace.Assert(fields2.Contains(tags2[11]));
                    }
                }
            }
        }
    }
}
