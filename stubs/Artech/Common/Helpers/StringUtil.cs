// Stand-in for the host IDE SDK: string helpers.
namespace Artech.Common.Helpers
{
    public static class StringUtil
    {
        /// <summary>The text without the given ending (the text itself when it does not end so).</summary>
        public static string RemoveSuffix(string text, string suffix)
        {
            if (text == null || string.IsNullOrEmpty(suffix) || !text.EndsWith(suffix, System.StringComparison.Ordinal))
                return text;
            return text.Substring(0, text.Length - suffix.Length);
        }

        public static string RemoveSuffix(string text, char suffix) => RemoveSuffix(text, suffix.ToString());

        [System.ThreadStatic]
        private static int s_indentLevel;

        /// <summary>Opens one more indentation level; gives the indentation (a tab per level) the lines of that level start with.</summary>
        public static string Indent()
        {
            s_indentLevel++;
            return new string('\t', s_indentLevel);
        }

        /// <summary>Closes the last indentation level opened by Indent; gives nothing to write.</summary>
        public static string UnIndent()
        {
            if (s_indentLevel > 0)
                s_indentLevel--;
            return string.Empty;
        }
    }
}
