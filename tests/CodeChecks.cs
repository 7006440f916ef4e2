// What a reader of generated code checks first: each variable it uses is declared, each subroutine it calls is defined.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Tests
{
    internal static class CodeChecks
    {
        // The language's standard variables, which no object declares.
        static readonly HashSet<string> Standard = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Pgmname", "Pgmdesc", "Today", "Time" };

        // The code without its comments and the text of its double-quoted strings.
        static string Code(string source) => Regex.Replace(Regex.Replace(source ?? "", "\"[^\"\n]*\"", "\"\""), "//[^\n]*", "");

        /// <summary>The variables that the code (events, rules, conditions) uses and that are neither declared nor standard.</summary>
        public static string[] Undeclared(IEnumerable<string> declared, params string[] code)
        {
            var names = new HashSet<string>(declared, StringComparer.OrdinalIgnoreCase);
            return code.SelectMany(c => Regex.Matches(Regex.Replace(Code(c), "'[^'\n]*'", "''"), @"&(\w+)").Cast<Match>())
                .Select(m => m.Groups[1].Value).Where(n => !names.Contains(n) && !Standard.Contains(n))
                .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>The subroutines that the events call (Do 'name') and do not define (Sub 'name').</summary>
        public static string[] Undefined(string events)
        {
            string code = Code(events);
            var defined = new HashSet<string>(Regex.Matches(code, @"^\s*Sub\s+'([^']+)'", RegexOptions.Multiline | RegexOptions.IgnoreCase)
                .Cast<Match>().Select(m => m.Groups[1].Value.Trim()), StringComparer.OrdinalIgnoreCase);
            return Regex.Matches(code, @"\bDo\s+'([^']+)'", RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Groups[1].Value.Trim())
                .Where(n => !defined.Contains(n)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }
}
