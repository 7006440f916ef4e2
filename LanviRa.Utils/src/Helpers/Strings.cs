using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LanviRa.Utils.Helpers
{
    public static class Strings
    {
        static readonly Regex m_whiteSpaces = new Regex(@"\s+");

        public static string Repeat(this string str, int n)
        {
            if (n < 0)
            {
                // A negative count throws; zero returns before str is touched, so a null str with
                // n 0 does not fail.
                throw new IndexOutOfRangeException();
            }

            if (n == 0)
            {
                return string.Empty;
            }

            // e.g. "ab" with n 3 preallocates 6 chars and yields "ababab".
            var s = new StringBuilder(str.Length * n).Insert(0, str, n).ToString();
            return s;
        }

        /// <summary>
        /// Wraps text in double quotes and turns each embedded double quote into a closed literal,
        /// a '"' char literal and a reopened literal joined with +, e.g. a"b becomes "a" + '"' +
        /// "b"; null becomes "".
        /// </summary>
        public static string DelimitText(this string text)
        {
            if (text == null)
                return "\"\"";
            else
                return "\"" + string.Join("\" + '\"' + \"", text.Split('\"')) + "\"";
        }

        public static string DelimitLongLines(string longLine)
        {
            // Splitting on each NewLine character leaves an empty piece between CR and LF; such
            // pieces and blank lines quote to "" and are filtered out.
            string[] Smallstrings = longLine.Split(Environment.NewLine.ToCharArray());
            IEnumerable<string> smallstrings = Smallstrings.Select(x => DelimitText(x)).Where(y => y != "\"\"");
            // Surviving quoted lines are joined with " +" and a line break, forming one multi-line
            // concatenation.
            return string.Join(" +" + Environment.NewLine, smallstrings);
        }

        public static bool EqualsIgnoreCase(this string me, string other) =>
            string.Equals(me, other, StringComparison.InvariantCultureIgnoreCase);

        public static string RemoveUselessSpaces(this string value)
        {
            // Collapses each whitespace run, newlines and tabs included, to one space; leading and
            // trailing runs become a single space rather than being removed.
            return m_whiteSpaces.Replace(value, " ");
        }


        public static string RemoveWhitespace(this string input)
        {
            if (input == null)
            {
                return null;
            }
            return new string(input.ToCharArray().Where(c => !Char.IsWhiteSpace(c)).ToArray());
        }

        public static string DuplicateQuotes(string input)
        {
            if (input == null)
            {
                return null;
            }
            var str = new StringBuilder(input);
            // e.g. say "hi" becomes say ""hi"".
            return str.Replace("\"", "\"\"").ToString();
        }



        public static string SplitCamelCase(string input)
        {
            // Puts a space before each uppercase ASCII letter and trims, so "MyHTTPName" becomes
            // "My H T T P Name".
            return System.Text.RegularExpressions.Regex.Replace(input, @"([A-Z])", " $1", System.Text.RegularExpressions.RegexOptions.Compiled).Trim();
        }

        public static string ReplaceKeyword(string input, string keyword, string replacement)
        {
            if (input == null)
            {
                return null;
            }
            // keyword is a regex pattern rather than literal text, and replacement may use $
            // substitutions; matching ignores case.
            return System.Text.RegularExpressions.Regex.Replace(input, keyword, replacement, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        public static string RemoveComments(string input)
        {
            return RemoveByRegex(RemoveLineComments(input), @"\/\*.*?\*\/", RegexOptions.Singleline | RegexOptions.Multiline);
        }

        public static string RemoveByRegex(string input, string pattern, RegexOptions RegexOptions)
        {
            string newString = "";
            int current = 0;
            Regex rx = new Regex(pattern, RegexOptions);

            for (Match match = rx.Match(input); match.Success; match = match.NextMatch())
            {
                newString += input.Substring(current, match.Index - current);
                current = match.Index + match.Length;
            }
            newString += input.Substring(current, input.Length - current);

            return newString;
        }

        public static string RemoveLineComments(string source)
        {
            StringBuilder result = new StringBuilder();
            int cutIndex;

            // Splits on each newline character, so CRLF input yields an extra empty line per
            // break; every piece, the last included, is written back with a line break.
            foreach (string line in source.Split(Environment.NewLine.ToArray()))
            {
                cutIndex = line.Length;
                // State restarts at 0 on each line, so a quote left open does not carry into the
                // next line.
                int state = 0;
                bool stop = false;

                for (int i = 0; i < line.Length; i++)
                {
                    char current = line[i];
                    switch (state)
                    {
                        case 0: // no '/' found yet
                            if (current == '/')
                            {
                                state = 1;
                            }
                            else if (current == '"')
                            {
                                state = 2;
                            }
                            else if (current == '\'')
                            {
                                state = 3;
                            }
                            break;
                        case 1: // '/' found
                            if (current == '/') // ok, state is "//"
                            {
                                // cutIndex points at the first slash, so the kept text ends just
                                // before //, e.g. "x = 1; // note" keeps "x = 1; ".
                                cutIndex = i - 1;
                                stop = true;
                            }
                            else
                            {
                                state = 0;
                            }
                            break;
                        case 2: // in normal string
                            if (current == '"')
                            {
                                state = 0;
                            }
                            break;
                        case 3: // in escaped string
                            if (current == '\'')
                            {
                                state = 0;
                            }
                            break;
                    }

                    if (stop)
                    {
                        break;
                    }
                }

                result.AppendLine(line.Substring(0, cutIndex));
            }

            return result.ToString();
        }

        public static string ExtractByRegex(string input, string pattern, RegexOptions RegexOptions)
        {
            string newString = "";
            Regex rx = new Regex(pattern, RegexOptions);

            for (Match match = rx.Match(input); match.Success; match = match.NextMatch())
            {
                // Concatenates all matches with no separator; no match gives an empty string.
                newString += match.ToString();
            }

            return newString;
        }
        public static string RemoveDelimiters(this string str)
        {
            // Only the opening character is tested and the last character is dropped with it, so
            // "ab" yields ab and 'x yields an empty string.
            if (str != null && str.Length > 1 && (str[0] == '\'' || str[0] == '"'))
                return str.Substring(1, str.Length - 2);
            return str;
        }
        public static string Prepend(string currentValue, string value)
        {
            return Prepend(currentValue, value, " ");
        }
        public static string Prepend(string currentValue, string value, string separator)
        {
            // Blank means null, empty or whitespace-only; e.g. Prepend("b", "a") gives "a b", and
            // a blank side returns the other argument unchanged.
            if (string.IsNullOrWhiteSpace(currentValue))
            {
                return value;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return currentValue;
                }
                else
                {
                    return value + separator + currentValue;
                }
            }
        }
    }
}
