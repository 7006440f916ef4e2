/*
 * Keeps a set of distinct words, case-insensitive by default, and joins it back into a
 * space-separated string. The string constructors pull each run of word characters out of the
 * input with a regex and add them one by one, so punctuation and spaces both act as separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanviRa.Utils.Helpers
{
    public class UniqueWordList
    {
        static readonly Regex m_wordRegex = new Regex("\\s*(\\w+)\\s*");
        readonly HashSet<string> m_wordList;
        readonly bool m_caseSensitive;

        public UniqueWordList(bool caseSensitive)
        {
            m_caseSensitive = caseSensitive;
            // In the case-insensitive set "Foo" and "foo" count as one word, and the spelling
            // added first is the one kept.
            m_wordList = m_caseSensitive? new HashSet<string>():new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        }

        public UniqueWordList(string wordList, bool caseSensitive) : this(caseSensitive)
        {
            for (Match match = m_wordRegex.Match(wordList ?? ""); match.Success; match = match.NextMatch())
            {
                AddWord(match.Groups[1].Value);
            }
        }

        public UniqueWordList() : this(false) { }

        public UniqueWordList(string wordList) : this(wordList, false) { }

        /// <summary>
        /// Null, empty and whitespace-only words are skipped.
        /// </summary>
        public void AddWord(string word)
        {
            if (!string.IsNullOrWhiteSpace(word) && !m_wordList.Contains(word))
            {
                m_wordList.Add(word);
            }
        }

        public bool IsEmpty => m_wordList.Count == 0;

        /// <summary>
        /// Returns null for an empty list, whereas ToString gives an empty string.
        /// </summary>
        public string Value => (m_wordList.Count == 0) ? null : ToString();

        public override string ToString()
        {
            return string.Join(" ", m_wordList.ToArray());
        }

        public IEnumerable<string> Contents => m_wordList;

        /// <summary>
        /// Parses the list case-insensitively, so adding "Btn" to "btn big" leaves the result
        /// unchanged.
        /// </summary>
        public static string AddUniqueWord(string stringWordList, string word)
        {
            UniqueWordList listWords = new UniqueWordList(stringWordList);
            listWords.AddWord(word);
            return listWords.ToString();
        }
    }
}
