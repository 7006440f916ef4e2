// Stand-in for the host IDE SDK: line helpers for source text.
namespace Artech.Common.Helpers.Strings
{
    public static class Indentation
    {
        /// <summary>The text with a tab per level put before each of its lines (line breaks kept as they are).</summary>
        public static string Indent(this string text, int levels)
        {
            string tabs = new string('\t', levels);
            return tabs + System.Text.RegularExpressions.Regex.Replace(text ?? string.Empty, "(\r\n|\n|\r)", "$1" + tabs);
        }

        public static string[] SplitLines(this string text) => (text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, System.StringSplitOptions.None);
    }
}
