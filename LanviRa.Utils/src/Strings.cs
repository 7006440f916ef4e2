/*
 * Provides static string helpers: case-insensitive comparison, whitespace collapsing and removal,
 * quote doubling, camel-case splitting, regex-based removal and extraction, quote stripping and
 * prepending. UniqueWordList keeps distinct, non-empty words in the order they were first added,
 * either parsed from a whitespace-separated string or added one at a time, and joins them with
 * single spaces. CssClasses wraps one UniqueWordList to build class values, either as a plain
 * string or as a concatenation expression for event code. RemoveComments runs RemoveByRegex twice,
 * stripping line comments before block comments.
 */
using Artech.Common.Language;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace LanviRa.Utils
{
	public static partial class Strings
	{
		/// <summary>
		/// Checks that two strings are equal ignoring the case. 
		/// </summary>
		/// <remarks>
		/// Null strings are considered to be equal to each other.
		/// </remarks>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static bool EqualsIgnoreCase(this string me, string other)
		{
			// Two nulls compare equal, and a null against a non-null string compares unequal;
			// letters are compared under the invariant culture.
			return string.Equals(me, other, StringComparison.InvariantCultureIgnoreCase);
		}


		/// <summary>
		/// One static instance is shared by every call; \s+ matches a whole run of spaces, tabs and
		/// line breaks.
		/// </summary>
		private static readonly Regex m_whiteSpaces = new Regex(@"\s+");
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string RemoveUselessSpaces(this string value)
		{
			// Each run becomes one space, and leading and trailing runs are kept as a single
			// space, so "  a\n\tb " becomes " a b ".
			return m_whiteSpaces.Replace(value, " "); // multiline -> single line
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string RemoveWhitespace(this string input)
		{
			if (input == null) { return null; }
			// Unlike RemoveUselessSpaces, every whitespace character is dropped, so "a b\tc"
			// becomes "abc".
			return new string(input.ToCharArray()
				.Where(c => !Char.IsWhiteSpace(c))
				.ToArray());
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string DuplicateQuotes(string input)
		{
			if (input == null) { return null; }

			// Each double quote is doubled, so a"b becomes a""b.
			return new StringBuilder(input).Replace("\"", "\"\"").ToString();
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string SplitCamelCase(string input)
		{
			// A space is inserted before each ASCII capital, and Trim removes the one added before
			// an initial capital: "SplitCamelCase" gives "Split Camel Case" and "ID" gives "I D".
			return Regex.Replace(input, "([A-Z])", " $1", RegexOptions.Compiled).Trim();
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string ReplaceKeyword(this string input, string keyword, string replacement)
		{
			if (input == null) { return null; }
			// The keyword is used as a regular expression pattern, not as literal text, and $
			// sequences in the replacement act as substitutions.
			return Regex.Replace(input, keyword, replacement, RegexOptions.IgnoreCase);
		}


		public class CssClasses
		{
			/// <summary>
			/// Holds the class names in insertion order with no duplicates.
			/// </summary>
			private UniqueWordList m_words;


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public CssClasses ()
			{
				m_words = new UniqueWordList();
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public CssClasses (string className): this()
			{
				// A null or empty name is ignored, which leaves the instance empty.
				this.AddClass(className);
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public void AddClass(string className)
			{
				m_words.AddUniqueWord(className);
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public string GetValueForWebFormProperty()
			{
				// Returns null when no class was added; otherwise returns the names joined by
				// single spaces.
				return m_words.Value;
			}


			/// <remarks>
			/// This value will be embedded in the event code between double quotes ("), and it's assumed that the StyleClass variable has been previously declared.
			/// </remarks>
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public string GetValueForEventCodeAssignment()
			{
				// Each name gets the prefix StyleClass:, and the names are joined by the literal
				// text + !" " +, so names a and b give StyleClass:a + !" " + StyleClass:b. An
				// empty list gives an empty string.
				return string.Join(" + !\" \" + ", m_words.Contents.Select(s => "StyleClass:" + s).ToArray());
			}
		}


		public partial class UniqueWordList
		{
			/// <summary>
			/// Group 1 takes a run of word characters, so characters such as '-' act as separators:
			/// "btn-primary" yields "btn" and "primary".
			/// </summary>
			private static readonly Regex m_wordRegex = new Regex(@"\s*(\w+)\s*");
			private readonly List<string> m_wordList;


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public UniqueWordList()
			{
				m_wordList = new List<string>();
			}

			public UniqueWordList(string wordList) : this()
			{
				// A null argument is treated as empty; "a b a" yields the list a, b.
				for (Match match = m_wordRegex.Match(wordList ?? ""); match.Success; match = match.NextMatch())
					AddUniqueWord(match.Groups[1].Value);
			}


			/// <remarks>
			/// Empty or null words are silently ignored.
			/// </remarks>
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public void AddUniqueWord(string word)
			{
				// List.Contains compares ordinally and case-sensitively, so "A" and "a" are both
				// kept.
				if (!string.IsNullOrEmpty(word) && !m_wordList.Contains(word))
				{
					m_wordList.Add(word);
				}
			}


			public bool IsEmpty
			{
				[MethodImplAttribute(MethodImplOptions.NoInlining)]
				get
				{
					return (m_wordList.Count == 0);
				}
			}


			/// <summary>
			/// Null if empty (Empty words are never added).
			/// </summary>
			public string Value
			{
				[MethodImplAttribute(MethodImplOptions.NoInlining)]
				get
				{
					// Returns null rather than the empty string that ToString would give, so
					// callers can tell that there are no words.
					if (m_wordList.Count == 0)
					{
						return null;
					}


					return this.ToString();
				}
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public override string ToString()
			{
				return string.Join(" ", m_wordList.ToArray());
			}


			public IEnumerable<string> Contents
			{
				[MethodImplAttribute(MethodImplOptions.NoInlining)]
				get
				{
					// Returns the list itself, so the sequence reflects words added later.
					return m_wordList;
				}
			}


			/// <remarks>
			/// Empty or null words are silently ignored.
			/// </remarks>
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public static string AddUniqueWord(string stringWordList, string word)
			{
				// The input is reparsed, so the result is normalised: ("a  b a", "c") gives "a b
				// c".
				var wordList = new UniqueWordList(stringWordList);
				wordList.AddUniqueWord(word);
				return wordList.ToString();
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public static string GetStringForWords(string word1, string word2)
			{
				// The shorter overloads pad with nulls, which AddUniqueWord ignores.
				return GetStringForWords(word1, word2, null, null, null, null, null, null);
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public static string GetStringForWords(string word1, string word2, string word3)
			{
				return GetStringForWords(word1, word2, word3, null, null, null, null, null);
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public static string GetStringForWords(string word1, string word2, string word3, string word4)
			{
				return GetStringForWords(word1, word2, word3, word4, null, null, null, null);
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public static string GetStringForWords(string word1, string word2, string word3, string word4, string word5)
			{
				return GetStringForWords(word1, word2, word3, word4, word5, null, null, null);
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public static string GetStringForWords(string word1, string word2, string word3, string word4, string word5, string word6)
			{
				return GetStringForWords(word1, word2, word3, word4, word5, word6, null, null);
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public static string GetStringForWords(string word1, string word2, string word3, string word4, string word5, string word6, string word7)
			{
				return GetStringForWords(word1, word2, word3, word4, word5, word6, word7, null);
			}


			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			public static string GetStringForWords(string word1, string word2, string word3, string word4, string word5, string word6, string word7, string word8)
			{
				var wordList = new UniqueWordList();
				wordList.AddUniqueWord(word1);
				wordList.AddUniqueWord(word2);
				wordList.AddUniqueWord(word3);
				wordList.AddUniqueWord(word4);
				wordList.AddUniqueWord(word5);
				wordList.AddUniqueWord(word6);
				wordList.AddUniqueWord(word7);
				wordList.AddUniqueWord(word8);

				// Gives an empty string when every argument is null or empty.
				return wordList.ToString();
			}
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string RemoveComments(string input)
		{
			// Line comments are removed first. Multiline lets $ match before each newline, and the
			// lazy .*? stops there, so each newline itself is kept. Block comments are removed
			// second, and Singleline lets them span lines.
			return RemoveByRegex(RemoveByRegex(input, @"\/\/.*?$", RegexOptions.Multiline | RegexOptions.Singleline), @"\/\*.*?\*\/", RegexOptions.Multiline | RegexOptions.Singleline);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string RemoveByRegex(string input, string pattern, RegexOptions RegexOptions)
		{
			string result = "";
			// Marks where the next unmatched segment starts.
			int searchBegin = 0;
			Match match;

			// joins the string, excluding the matches
			match = new Regex(pattern, RegexOptions).Match(input);

			while (match.Success)
			{
				// Appends the text between the end of the previous match and the start of this
				// one.
				result += input.Substring(searchBegin, match.Index - searchBegin);
				searchBegin = match.Index + match.Length;
				match = match.NextMatch();
			}

			// Appends the tail after the last match; with no match, the whole input is returned.
			result += input.Substring(searchBegin, input.Length - searchBegin);
			return result;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string ExtractByRegex(string input, string pattern, RegexOptions RegexOptions)
		{
			string result = "";
			Match match;

			match = new Regex(pattern, RegexOptions).Match(input);

			while (match.Success)
			{
				// Matches are concatenated with no separator.
				result += match.ToString();

				match = match.NextMatch();
			}

			return result;
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string RemoveDelimiters(string str)
		{
			// For a string of at least two characters that starts with a double or single quote,
			// the first and last characters are dropped, so 'abc' becomes abc; any other string is
			// returned unchanged.
			if (str == null || str.Length < 2 || str[0] != '"' && str[0] != '\'')
			{
				return str;
			}

			return str.Substring(1, str.Length - 2);
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string Prepend(string currentValue, string value)
		{
			return Prepend(currentValue, value, " ");
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string Prepend(string currentValue, string value, string separator)
		{
			// A blank current value returns value as it stands, so Prepend("  ", "x") gives "x".
			if (string.IsNullOrWhiteSpace(currentValue))
			{
				return value;
			}

			if (string.IsNullOrWhiteSpace(value))
			{
				return currentValue;
			}

			// Prepend("a", "b") gives "b a", and Prepend("a", "b", ", ") gives "b, a".
			return value + separator + currentValue;
		}
	}
}
