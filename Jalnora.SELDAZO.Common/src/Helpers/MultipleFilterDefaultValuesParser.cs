/*
 * Validates and splits a default-value list of comma-separated items, where each item is either a
 * double-quoted string, which may contain commas, or an unquoted run with no comma or quote.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common.Helpers
{
    class FilterCondition
    {
        private readonly string attributeName;
        private readonly string condition;

        public FilterCondition(string attributeName, string condition)
        {
            this.attributeName = attributeName;
            this.condition = condition;
        }

        public string AttribueName { get { return attributeName; } }
        public string Condition { get { return condition; } }
    }

    public static class MultipleFilterDefaultValuesParser
    {
        /// <summary>
        /// Leading spaces and spaces after commas are skipped. Quoted items keep their quotes, so
        /// a, "b,c" gives a and "b,c" with quotes.
        /// </summary>
        private static readonly Regex rexp = new Regex(
            @"^\s*(?<first>(""[^""]*"")|([^,""]+))\s*(,\s*(?<other>(""[^""]*"")|([^,""]+))\s*)*$");

        public static bool IsValid(string value)
        {
            // An empty or null value counts as valid.
            return string.IsNullOrEmpty(value) || rexp.IsMatch(value);
        }

        /// <summary>
        /// Lazily yields the first item, then each following item. A value that does not match,
        /// including an empty one, yields nothing.
        /// </summary>
        public static IEnumerable<string> GetDefaultValuesList(string value)
        {
            Match m = rexp.Match(value);

            if (m.Success)
            {
                yield return m.Groups["first"].Captures[0].Value;
                foreach (string otherValue in m.Groups["other"].Captures.Cast<Capture>().Select(c => c.Value))
                {
                    yield return otherValue;
                }
            }
        }
    }
}
