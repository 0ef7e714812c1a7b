/*
 * Describes a tag bound to a screen field: program, screen number, tag id, script id, a customer
 * flag, a lifetime and a data element. It also decides which of two entries with the same tag id
 * takes precedence. HasPrioTo ranks customer tags first, then a set screen number over an empty
 * one, then an exact screen over one with a '*' wildcard, and finally the longer screen string.
 * ScreenFields gathers the entries of one program and screen, and RemoveDuplicateTags drops every
 * entry that loses to another. In DEBUG builds a static TestClass instance checks these rules
 * before the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.model.runtime
{
    public class SapGuiTagData 
    {
        public enum LifetimeT
        {
            /// <summary>
            /// Transaction is an alias of Default and shares its value 0; Screen is 1.
            /// </summary>
            Default, Transaction = Default, Screen
        }
        public string ProgramName { get; set; }
        public string ScreenNumber { get; set; }
        public string TagId { get; set; }
        public Boolean CustomerTag { get; set; }
        public LifetimeT Lifetime { get; set; }
        public string DataElement { get; set; }
        public string ScriptId { get; set; }

        public SapGuiTagData() : base()
        {
            this.Lifetime = LifetimeT.Default;
        }

        /// <summary>
        /// Copies all seven properties through the longest constructor.
        /// </summary>
        protected SapGuiTagData(SapGuiTagData o) 
            : this(o.ProgramName, o.ScreenNumber, o.TagId, o.ScriptId, o.CustomerTag, o.Lifetime, o.DataElement)
        {
        }

        /// <summary>
        /// Leaves DataElement null; the seven-argument overload sets it from fieldType.
        /// </summary>
        public SapGuiTagData(string program, string screen, string tagId, string scriptId, Boolean customerTag,
            LifetimeT lifetime) : base()
        {
            ProgramName = program;
            ScreenNumber = screen;
            TagId = tagId;
            ScriptId = scriptId;
            CustomerTag = customerTag;
            Lifetime = lifetime;
        }

        public SapGuiTagData(string program, string screen, string tagId, string scriptId, Boolean customerTag,
            LifetimeT lifetime, string fieldType) : this(program, screen, tagId, scriptId, customerTag, lifetime)
        {
            DataElement = fieldType;
        }

        public override string ToString()
        {
            string result = "";
            result += "tag='" + TagId;
            result += "', progr=" + ProgramName;
            result += ", screen=" + ScreenNumber;
            result += ", lifet=" + Lifetime;
            result += ", dataElement=" + DataElement;
            result += ", ID=" + ScriptId;

            return result;
        }

        /// <summary>
        /// Entries with different tag ids never rank against each other. Ties return false in both
        /// directions, as for two customer tags on the same screen, so a caller can see that
        /// neither side wins.
        /// </summary>
        private bool HasPrioTo(SapGuiTagData other)
        {
            if (TagId != other.TagId)
            {
                return false;
            }

            // The customer flag outranks every screen rule, so a customer tag with an empty screen
            // still beats a non-customer tag on screen "100".
            if (CustomerTag && !other.CustomerTag)
            {
                return true;
            }

            if (!CustomerTag && other.CustomerTag)
            {
                return false;
            }

            // From here on, both entries share the customer flag.
            if (string.IsNullOrEmpty(ScreenNumber) && string.IsNullOrEmpty(other.ScreenNumber))
            {
                return false; // Could also be equal
            }

            // A set screen number beats an empty one, regardless of any wildcard it contains.
            if (!string.IsNullOrEmpty(ScreenNumber) && string.IsNullOrEmpty(other.ScreenNumber))
            {
                return true;
            }

            if (string.IsNullOrEmpty(ScreenNumber) && !string.IsNullOrEmpty(other.ScreenNumber))
            {
                return false;
            }

            // Both screens are non-empty at this point. Example: "*" or "100*" loses to "100".
            bool hasWild = ScreenNumber.IndexOf('*') >= 0;
            bool otherHasWild = other.ScreenNumber.IndexOf('*') >= 0;
            if (hasWild && !otherHasWild)
            {
                return false;
            }

            if (!hasWild && otherHasWild)
            {
                return true;
            }

            // With the same wildcard status, the longer string wins, so "100*" beats "10*". Two
            // strings of equal length, such as "100" and "200", tie.
            int length = ScreenNumber != null ? ScreenNumber.Length : 0;
            int otherLength = other.ScreenNumber != null ? other.ScreenNumber.Length : 0;
            return length > otherLength;
        }
        #region Resolve Priority at Host (for DEBUG purposes only...)

        /// <summary>
        /// Hidden from COM.
        /// </summary>
        [ComVisible(false)]
        public class ScreenFields : List<SapGuiTagData>
        {
            private readonly string _program;
            private readonly int _screenNo;

            public ScreenFields(string program, int screenNo)
            {
                _program = program;
                _screenNo = screenNo;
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
            /// Compares each pair i &lt; j with the same tag id and only marks the losers; removal
            /// waits until the scan ends so the indices stay valid. Example with one tag id: A is a
            /// customer tag on an empty screen, B a non-customer tag on "100", C a customer tag on
            /// "100". B loses to A, A loses to C, and B loses to C, so only C is kept. The
            /// dictionary keeps an entry that is marked twice from being handled twice.
            /// </summary>
            public void RemoveDuplicateTags()
            {
                var toBeRemoved = new Dictionary<SapGuiTagData, bool>();
                for (int i = 0; i < Count; i++)
                {
                    SapGuiTagData journalTagData = this[i];
                    for (int j = i + 1; j < Count; j++)
                    {
                        SapGuiTagData programTagData = this[j];
                        if (journalTagData.TagId == programTagData.TagId)
                        {
                            if (journalTagData.HasPrioTo(programTagData))
                            {
                                toBeRemoved[programTagData] = true;
                            }
                            else if (programTagData.HasPrioTo(journalTagData))
                            {
                                toBeRemoved[journalTagData] = true;
                                // Entries after j are not compared with the entry at i; they are
                                // still compared with each other when the outer loop reaches them.
                                break; // No need to continue, since this tag is removed anyway
                            }
                            else
                            {
                                // Tied entries both stay in the list.
                                Log.Warn("Duplicate tags leading to unspecified behaviour: ",
                                    journalTagData, ", ", programTagData);
                            }
                        }
                    }
                }

                // Remove the existing tags
                foreach (var tagToRemove in toBeRemoved)
                {
                    // Logs the dictionary pair, key and flag together.
                    Log.Debug("Removing duplicate tag:", tagToRemove);
                    Remove(tagToRemove.Key);
                }
            }
        }


        /// <summary>
        /// Building this instance in a static initializer runs the checks once, before the type is
        /// first used.
        /// </summary>
        private static TestClass _tester = new TestClass();

        /// <summary>
        /// A class to resolve the levels of priority at the host level 
        /// </summary>
        class TestClass
        {
            public TestClass()
            {
                using (new Footprint())
                {
                    DoTest();
                }
            }

            /// <summary>
            /// A pseudo program name used only by these checks.
            /// </summary>
            private const string PrioTestProgram = "NWBC:PrioTestPseudoProgram";
            private const int PrioTestScreen = 100;
            private const string Lid = "lid:wnd[0]/usr/subSA_0100_1:SAPLEXAMPLE_ENTRY_SCREEN:0200/subSA_200_2:SAPLEXAMPLE_ENTRY_SCREEN:1200/lblT_ACCOUNT";
            private const string Sid = "sid:lblT_ACCOUNT";

            /// <summary>
            /// With [Conditional("DEBUG")], calls to DoTest are dropped unless DEBUG is defined
            /// where they are compiled, so in other builds the constructor only opens and closes a
            /// Footprint.
            /// </summary>
            [Conditional("DEBUG")]
            static void DoTest()
            {
                // The winner of each pair is its second entry, except for PrioCustomerTag_2, where
                // it is the first. The asserts below check every pair in both directions.
                var tagData = new[]
                {
					// -- Screen equal: Customer tag is prioritized
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "PrioCustomerTag_1", Lid, false, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "PrioCustomerTag_1", Lid, true, LifetimeT.Transaction),

					// -- Screen equal: Customer tag is prioritized
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "PrioCustomerTag_2", Lid, true, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "PrioCustomerTag_2", Lid, false, LifetimeT.Transaction),

					// -- Non-Customer tag with empty screen: Customer tag is prioritized
                    new SapGuiTagData(PrioTestProgram, "", "PrioCustomerTag_3", Lid, false, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "PrioCustomerTag_3", Lid, true, LifetimeT.Transaction),

					// -- Customer tag with empty screen: Customer tag is prioritized
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "PrioCustomerTag_4", Lid, false, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, "", "PrioCustomerTag_4", Lid, true, LifetimeT.Transaction),

					// -- Non-Customer tag with wildcard: Customer tag is prioritized
                    new SapGuiTagData(PrioTestProgram, "10*", "PrioCustomerTag_5", Sid, false, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "PrioCustomerTag_5", Lid, true, LifetimeT.Transaction),
                };


                Trace.Assert(tagData[1].HasPrioTo(tagData[0]));
                Trace.Assert(!tagData[0].HasPrioTo(tagData[1]));

                Trace.Assert(tagData[2].HasPrioTo(tagData[3]));
                Trace.Assert(!tagData[3].HasPrioTo(tagData[2]));

                Trace.Assert(tagData[5].HasPrioTo(tagData[4]));
                Trace.Assert(!tagData[4].HasPrioTo(tagData[5]));

                Trace.Assert(tagData[7].HasPrioTo(tagData[6]));
                Trace.Assert(!tagData[6].HasPrioTo(tagData[7]));

                Trace.Assert(tagData[9].HasPrioTo(tagData[8]));
                Trace.Assert(!tagData[8].HasPrioTo(tagData[9]));

                // One winner per tag id remains: five of the ten entries.
                var screenFields = new ScreenFields(PrioTestProgram, PrioTestScreen);
                foreach (var sapGuiTagData in tagData)
                {
                    screenFields.Add(sapGuiTagData);
                }
                screenFields.RemoveDuplicateTags();
                Trace.Assert(screenFields.Count == 5);
                Trace.Assert(screenFields.Contains(tagData[1]));
                Trace.Assert(screenFields.Contains(tagData[2]));
                Trace.Assert(screenFields.Contains(tagData[5]));
                Trace.Assert(screenFields.Contains(tagData[7]));
                Trace.Assert(screenFields.Contains(tagData[9]));

                // Indistinguishable screen level -> unspecified, warning (in release mode)
                var overlapSame1 = new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "Overlapping", Lid, true, LifetimeT.Transaction);
                var overlapSame2 = new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "Overlapping", Lid, true, LifetimeT.Transaction);
                // Identical rank, so neither entry wins; RemoveDuplicateTags would keep both and
                // log a warning.
                Trace.Assert(!overlapSame1.HasPrioTo(overlapSame2));
                Trace.Assert(!overlapSame2.HasPrioTo(overlapSame1));

                // Complex prioritization. Screen level more specific than another Tag.
                var moreSpecialData = new[]
                {
                    new SapGuiTagData(PrioTestProgram, "", "MoreSpecial_1", Lid, false, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "MoreSpecial_1", Lid, false, LifetimeT.Transaction),

                    new SapGuiTagData(PrioTestProgram, "", "MoreSpecial_2", Lid, true, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "MoreSpecial_2", Lid, true, LifetimeT.Transaction),

                    new SapGuiTagData(PrioTestProgram, "*", "MoreSpecial_3a", Lid, true, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "MoreSpecial_3a", Lid, true, LifetimeT.Transaction),

                    new SapGuiTagData(PrioTestProgram, "100*", "MoreSpecial_3b", Lid, true, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "MoreSpecial_3b", Lid, true, LifetimeT.Transaction),

                    new SapGuiTagData(PrioTestProgram, "10*", "MoreSpecial_3c", Lid, true, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, PrioTestScreen.ToString(), "MoreSpecial_3c", Lid, true, LifetimeT.Transaction),

                    new SapGuiTagData(PrioTestProgram, "10*", "MoreSpecial_4", Lid, true, LifetimeT.Transaction),
                    new SapGuiTagData(PrioTestProgram, "100*", "MoreSpecial_4", Lid, true, LifetimeT.Transaction),
                };
                // Each pair shares its customer flag, so only the screen rules decide. A set
                // screen beats an empty one, an exact screen beats any wildcard, and between "10*"
                // and "100*" the longer one wins.
                Trace.Assert(moreSpecialData[1].HasPrioTo(moreSpecialData[0]));
                Trace.Assert(!moreSpecialData[0].HasPrioTo(moreSpecialData[1]));

                Trace.Assert(moreSpecialData[3].HasPrioTo(moreSpecialData[2]));
                Trace.Assert(!moreSpecialData[2].HasPrioTo(moreSpecialData[3]));

                Trace.Assert(moreSpecialData[5].HasPrioTo(moreSpecialData[4]));
                Trace.Assert(!moreSpecialData[4].HasPrioTo(moreSpecialData[5]));

                Trace.Assert(moreSpecialData[7].HasPrioTo(moreSpecialData[6]));
                Trace.Assert(!moreSpecialData[6].HasPrioTo(moreSpecialData[7]));

                Trace.Assert(moreSpecialData[9].HasPrioTo(moreSpecialData[8]));
                Trace.Assert(!moreSpecialData[8].HasPrioTo(moreSpecialData[9]));

                Trace.Assert(moreSpecialData[11].HasPrioTo(moreSpecialData[10]));
                Trace.Assert(!moreSpecialData[10].HasPrioTo(moreSpecialData[11]));

                var moreSpecialScreenFields = new ScreenFields(PrioTestProgram, PrioTestScreen);
                foreach (var sapGuiTagData in moreSpecialData)
                {
                    moreSpecialScreenFields.Add(sapGuiTagData);
                }

                moreSpecialScreenFields.RemoveDuplicateTags();
                // Six of the twelve entries remain: the second entry of every pair.
                Trace.Assert(moreSpecialScreenFields.Count == 6);
                Trace.Assert(moreSpecialScreenFields.Contains(moreSpecialData[1]));
                Trace.Assert(moreSpecialScreenFields.Contains(moreSpecialData[3]));
                Trace.Assert(moreSpecialScreenFields.Contains(moreSpecialData[5]));
                Trace.Assert(moreSpecialScreenFields.Contains(moreSpecialData[7]));
                Trace.Assert(moreSpecialScreenFields.Contains(moreSpecialData[9]));
                Trace.Assert(moreSpecialScreenFields.Contains(moreSpecialData[11]));
            }
        }

        #endregion
    }
}
