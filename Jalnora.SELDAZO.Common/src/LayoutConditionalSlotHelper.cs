/*
 * Works on conditional slots in layout source text: blocks that open with a '//+ If.<name>' line
 * and close at the next '//-'. RemoveSlot deletes each named block, markers included, with one
 * regex. GetSlotContent scans line by line and collects only the lines between the markers.
 */
using Artech.Common.Helpers.Strings;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common
{
    public static class LayoutConditionalSlotHelper
    {
        static string SlotBegin = "//+ If";
        static string SlotEnd = "//-";
        
        /// <summary>
        /// The \s after the escaped name requires whitespace right after it. So removing slot Grid
        /// leaves a block opened by '//+ If.GridTitle' in place.
        /// </summary>
        public static string RemoveSlot(string slotName, string source)
        {
            // Singleline lets the lazy .*? run across lines, so each matching slot is removed
            // from its start up to its own next end marker.
            return Regex.Replace(source, string.Format("({0}\\.{2}\\s.*?{1})",
                                    Regex.Escape(LayoutConditionalSlotHelper.SlotBegin),
                                    Regex.Escape(LayoutConditionalSlotHelper.SlotEnd),
                                    Regex.Escape(slotName)),
                                    string.Empty,
                                    RegexOptions.Singleline);
        }

        public static string GetSlotContent(string slotName, string source)
        {
            string[] lines = source.SplitLines();

            bool startSlotContent = false;
            StringBuilder slotContent = new StringBuilder();

            foreach (string line in lines)
            {
                // Here the start test is a plain prefix check on the trimmed line, so slot Grid
                // also starts collecting at '//+ If.GridTitle'. Any '//-' line stops collecting.
                // Several blocks with the same name are joined in source order.
                if (line.Trim().StartsWith($"{SlotBegin}.{slotName}"))
                {
                    startSlotContent = true;
                    continue;
                }
                else if (line.Trim().StartsWith(SlotEnd))
                {
                    startSlotContent = false;
                    continue;
                }
                else if (startSlotContent)
                {
                    slotContent.AppendLine(line);
                }
            }

            return slotContent.ToString();
        }
    }
}
