/*
 * Declares six ways to place a slot into text held by a BasicParser. A slot is a block of source
 * framed by start and end marker lines. It can go at a line, at tokens, or before, after or just
 * inside an anchor block found by its start and end tokens.
 */
using LanviRa.Utils.Helpers;

namespace GarmeLin.SELDAZO.Common.Helpers.Slots
{
    public abstract class BaseSlotHelper
    {
        public abstract void putSlot(string[] startSlot, string[] endSlot, string source, int line, BasicParser parser);
        public abstract void putSlot(string[] startSlot, string[] endSlot, string source, string[] tokens, BasicParser parser);
        public abstract void putSlotAfter(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser);
        public abstract void putSlotBefore(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser);
        public abstract void putBeginSlotInside(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser);
        public abstract void putEndSlotInside(string[] startSlot, string[] endSlot, string source, string[] posTokensStart, string[] posTokensEnd, BasicParser parser);
    }
}
