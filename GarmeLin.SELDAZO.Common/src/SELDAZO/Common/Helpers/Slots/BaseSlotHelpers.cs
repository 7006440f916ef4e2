/*
 * Provides two singleton implementations of the slot placement operations. Each wraps the source
 * between the start marker lines and the end marker lines, joined with Environment.NewLine. Both
 * first ask the parser for an existing block between the markers, and if none is found they insert
 * the new block at a line or tokens worked out from an anchor block. When a block already exists,
 * FixedSlotHelper replaces it with the fresh one, while NoFixedSlotHelper leaves it as it is.
 */
using System;
using System.Linq;
using LanviRa.Utils.Helpers;

namespace GarmeLin.SELDAZO.Common.Helpers.Slots
{
    /// <summary>
    /// Rewrites the slot on every call, so calling again with new source overwrites what an earlier
    /// call wrote there.
    /// </summary>
    public class FixedSlotHelper : BaseSlotHelper
    {
        private static FixedSlotHelper _fixedSlot;

        private FixedSlotHelper()
        {
        }

        /// <summary>
        /// Creates one shared instance on the first call and returns it on later calls. The
        /// constructor is private, so this is the only way to get an instance.
        /// </summary>
        public static FixedSlotHelper getInstance()
        {
            if (_fixedSlot == null)
            {
                _fixedSlot = new FixedSlotHelper();
            }
            return _fixedSlot;
        }

        /// <summary>
        /// Inserts before the given line when the markers are absent. Example: startSlot {"//A"},
        /// endSlot {"//Z"} and source "x" give the three lines //A, x, //Z.
        /// </summary>
        public override void putSlot(string[] startSlot, string[] endSlot, string source, int line, BasicParser parser)
        {
            if (parser.GetBlock(startSlot, endSlot) == null)
                parser.InsertBefore(line, string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
            else
            {
                parser.ReplaceBlock(startSlot, endSlot,
                    string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
            }
        }

        /// <summary>
        /// Works like the line overload, but the insertion point is given by tokens that the parser
        /// locates.
        /// </summary>
        public override void putSlot(string[] startSlot, string[] endSlot, string source, string[] tokens, BasicParser parser)
        {
            if (parser.GetBlock(startSlot, endSlot) == null)
                parser.InsertBefore(tokens, string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
            else
            {
                parser.ReplaceBlock(startSlot, endSlot,
                    string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
            }
        }

        public override void putSlotAfter(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser)
        {
            string block = string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot);
            if (parser.GetBlock(startSlot, endSlot) == null)
            {
                int auxLastLine = 1;
                BasicParser.LineRange auxBlock = parser.InternalFindBlock(posTokensStart, posTokensEnd, 0, false);
                if (auxBlock != null)
                {
                    auxLastLine = auxBlock.Last + 1;
                }
                parser.InsertBefore(auxLastLine, block);
            }
            else
            {
                parser.ReplaceBlock(startSlot, endSlot, block);
            }
        }

        public override void putSlotBefore(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser)
        {
            string block = string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot);
            if (parser.GetBlock(startSlot, endSlot) == null)
            {
                int auxLastLine = parser.InternalFindBlock(posTokensStart, posTokensEnd, 0, false).First;
                parser.InsertBefore(auxLastLine, block);
            }
            else
            {
                parser.ReplaceBlock(startSlot, endSlot, block);
            }
        }

        public override void putBeginSlotInside(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser)
        {
            string block = string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot);
            if (parser.GetBlock(startSlot, endSlot) == null)
            {
                int auxLastLine = parser.InternalFindBlock(posTokensStart, posTokensEnd, 0, false).First + 1;
                parser.InsertBefore(auxLastLine, block);
            }
            else
            {
                parser.ReplaceBlock(startSlot, endSlot, block);
            }
        }

        public override void putEndSlotInside(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser)
        {
            string block = string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot);
            if (parser.GetBlock(startSlot, endSlot) == null)
            {
                int auxLastLine = parser.InternalFindBlock(posTokensStart, posTokensEnd, 0, false).Last;
                parser.InsertBefore(auxLastLine, block);
            }
            else
            {
                parser.ReplaceBlock(startSlot, endSlot, block);
            }
        }
    }

    /// <summary>
    /// Insert-only variant: each method writes the slot only while no block exists between the
    /// markers. Otherwise it does nothing, so the existing content stays as it is.
    /// </summary>
    public class NoFixedSlotHelper : BaseSlotHelper
    {
        private static NoFixedSlotHelper _noFixedSlot;

        private NoFixedSlotHelper()
        {
        }

        /// <summary>
        /// Lazily created shared instance, built the same way as in FixedSlotHelper.
        /// </summary>
        public static NoFixedSlotHelper getInstance()
        {
            if (_noFixedSlot == null)
            {
                _noFixedSlot = new NoFixedSlotHelper();
            }
            return _noFixedSlot;
        }

        public override void putSlot(string[] startSlot, string[] endSlot, string source, int line, BasicParser parser)
        {
            if (parser.GetBlock(startSlot, endSlot) == null)
                parser.InsertBefore(line, string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
        }

        public override void putSlot(string[] startSlot, string[] endSlot, string source, string[] tokens, BasicParser parser)
        {
            if (parser.GetBlock(startSlot, endSlot) == null)
                parser.InsertBefore(tokens, string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
        }

        public override void putSlotAfter(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser)
        {
            if (parser.GetBlock(startSlot, endSlot) == null)
            {
                int auxLastLine = parser.InternalFindBlock(posTokensStart, posTokensEnd, 0, false).Last + 1;
                parser.InsertBefore(auxLastLine, string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
            }
        }

        /// <summary>
        /// The placement offsets match FixedSlotHelper: First here, First + 1 and Last for the
        /// inside variants, and Last + 1 for after.
        /// </summary>
        public override void putSlotBefore(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser)
        {
            if (parser.GetBlock(startSlot, endSlot) == null)
            {
                int auxLastLine = parser.InternalFindBlock(posTokensStart, posTokensEnd, 0, false).First;
                parser.InsertBefore(auxLastLine, string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
            }
        }

        public override void putBeginSlotInside(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser)
        {
            if (parser.GetBlock(startSlot, endSlot) == null)
            {
                int auxLastLine = parser.InternalFindBlock(posTokensStart, posTokensEnd, 0, false).First + 1;
                parser.InsertBefore(auxLastLine, string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
            }
        }

        public override void putEndSlotInside(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser)
        {
            if (parser.GetBlock(startSlot, endSlot) == null)
            {
                int auxLastLine = parser.InternalFindBlock(posTokensStart, posTokensEnd, 0, false).Last;
                parser.InsertBefore(auxLastLine, string.Join(Environment.NewLine, startSlot) + Environment.NewLine + source + Environment.NewLine + string.Join(Environment.NewLine, endSlot));
            }
        }
    }
}
