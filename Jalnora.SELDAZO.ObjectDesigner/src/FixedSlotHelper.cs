using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Strings;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    /// <summary>
    /// A fixed slot is a named region of generated source. It opens with a line "//+
    /// LanviRa.&lt;name&gt;.Fixed" and closes with a line starting "//-".
    /// </summary>
    public static class FixedSlotHelper
    {
        private static string SlotBegin = "//+ LanviRa";
        private static string SlotEnd = "//-";

        /// <summary>
        /// The regex runs in single-line mode with a lazy ".*?", so the match reaches the nearest
        /// "//-" after the header. The '.' before Fixed matches any character.
        /// </summary>
        public static string RemoveSlot(string slotName, string source)
        {
            return Regex.Replace(source, string.Format(@"({0}\.{2}.Fixed\s.*?{1})", Regex.Escape(SlotBegin), Regex.Escape(SlotEnd), Regex.Escape(slotName)), string.Empty, RegexOptions.Singleline);
        }

        public static bool HasSlot(string slotName, string source)
        {
            foreach (string line in Indentation.SplitLines(source))
            {
                // Leading whitespace is ignored, so an indented slot header still counts.
                if (line.Trim().StartsWith(SlotBegin + "." + slotName + ".Fixed"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same lazy match as RemoveSlot. If no slot exists, the source comes back
        /// unchanged.
        /// </summary>
        public static string ReplaceSlot(string slotName, string source, string slotCode)
        {
            return Regex.Replace(source, string.Format(@"({0}\.{2}.Fixed\s.*?{1})", Regex.Escape(SlotBegin), Regex.Escape(SlotEnd), Regex.Escape(slotName)), AddOpenAndCloseSlotToCode(slotName, slotCode), RegexOptions.Singleline);
        }

        public static string AddSlotAtStart(string slotName, string source, string slotCode)
        {
            StringBuilder sb = new StringBuilder();
            AddOpenAndCloseSlotToCode(sb, slotName, slotCode);
            sb.Append(source);
            return sb.ToString();
        }

        private static string AddOpenAndCloseSlotToCode(string slotName, string slotCode)
        {
            StringBuilder sb = new StringBuilder();
            AddOpenAndCloseSlotToCode(sb, slotName, slotCode);
            return sb.ToString();
        }

        /// <summary>
        /// The slot code is appended as it is. It must end with a newline, or the end marker lands
        /// on its last line.
        /// </summary>
        private static void AddOpenAndCloseSlotToCode(StringBuilder sb, string slotName, string slotCode)
        {
            sb.AppendLine(SlotBegin + "." + slotName + ".Fixed");
            sb.Append(slotCode);
            sb.AppendLine(SlotEnd);
        }

        /// <summary>
        /// Gathers the lines between the header and the next line starting "//-", without the
        /// markers themselves. If the end marker is missing, everything up to the end of the source
        /// is collected. Line endings come out as Environment.NewLine.
        /// </summary>
        public static string GetSlotContent(string slotName, string source)
        {
            string[] lines = Indentation.SplitLines(source);
            bool inSlot = false;
            StringBuilder sb = new StringBuilder();
            foreach (string line in lines)
            {
                if (line.Trim().StartsWith(SlotBegin + "." + slotName + ".Fixed"))
                    inSlot = true;
                else if (line.Trim().StartsWith(SlotEnd))
                    inSlot = false;
                else if (inSlot)
                    sb.AppendLine(line);
            }
            return sb.ToString();
        }
    }
}
