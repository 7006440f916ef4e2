// Stand-in for the host IDE SDK: English plurals of nouns.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Helpers.Language
{
    public static class Pluralizer
    {
        public static bool IsNounPlural(string noun) => !string.IsNullOrEmpty(noun) && noun.EndsWith("s", StringComparison.OrdinalIgnoreCase) && !noun.EndsWith("ss", StringComparison.OrdinalIgnoreCase);

        public static string ToPlural(string noun)
        {
            if (string.IsNullOrEmpty(noun))
                return noun;
            string lower = noun.ToLowerInvariant();
            if (lower.EndsWith("y") && noun.Length > 1 && "aeiou".IndexOf(lower[lower.Length - 2]) < 0)
                return noun.Substring(0, noun.Length - 1) + "ies";
            if (lower.EndsWith("s") || lower.EndsWith("x") || lower.EndsWith("z") || lower.EndsWith("ch") || lower.EndsWith("sh"))
                return noun + "es";
            return noun + "s";
        }

        /// <summary>The singular of a noun, undoing what ToPlural adds; a noun not plural is returned as is.</summary>
        public static string ToSingular(this string noun)
        {
            if (!IsNounPlural(noun))
                return noun;
            string lower = noun.ToLowerInvariant();
            if (lower.EndsWith("ies") && noun.Length > 3)
                return noun.Substring(0, noun.Length - 3) + "y";
            if (lower.EndsWith("ses") || lower.EndsWith("xes") || lower.EndsWith("zes") || lower.EndsWith("ches") || lower.EndsWith("shes"))
                return noun.Substring(0, noun.Length - 2);
            return noun.Substring(0, noun.Length - 1);
        }
    }
}
