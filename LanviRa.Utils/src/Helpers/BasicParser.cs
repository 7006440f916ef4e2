using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanviRa.Utils.Helpers
{
    /// <summary>
    /// Line-based editor for GeneXus source (events, rules). A block runs from the line holding
    /// the start markers to the first line, at or after it, holding the end markers after them;
    /// both marker lines belong to the block. A marker array is a sequence of tokens that must
    /// follow each other on one line, separated only by blanks ({"Event", "Start"} matches
    /// "Event Start"); it may stand anywhere on the line, comments included. Lines are numbered
    /// from 0.
    /// </summary>
    public class BasicParser
    {
        /// <summary>
        /// First and last line (0-based, inclusive) of a block.
        /// </summary>
        public class LineRange
        {
            public int First;
            public int Last;

            public LineRange(int first, int last)
            {
                First = first;
                Last = last;
            }
        }

        private readonly List<string> lines;
        private readonly string newLine;

        public BasicParser(string source)
        {
            source = source ?? string.Empty;
            // The source's own line break is kept, so an unchanged source comes back unchanged.
            newLine = source.Contains("\r\n") ? "\r\n" : source.Contains("\n") ? "\n" : Environment.NewLine;
            lines = new List<string>(SplitLines(source));
        }

        /// <summary>
        /// The current source.
        /// </summary>
        public string Text
        {
            get { return string.Join(newLine, lines); }
        }

        /// <summary>
        /// Number of lines; InsertBefore(Length, ...) appends at the end.
        /// </summary>
        public int Length
        {
            get { return lines.Count; }
        }

        /// <summary>
        /// Finds the first block whose start line is at or after fromLine. Null when no line holds
        /// the start markers; a BasicParserException when the start is found but no end follows.
        /// </summary>
        public LineRange InternalFindBlock(string[] startTokens, string[] endTokens, int fromLine, bool ignoreCase)
        {
            Regex start = MarkerRegex(startTokens, ignoreCase);
            Regex end = MarkerRegex(endTokens, ignoreCase);
            for (int first = Math.Max(fromLine, 0); first < lines.Count; first++)
            {
                Match startMatch = start.Match(lines[first]);
                if (!startMatch.Success)
                    continue;

                // The end may stand on the start line itself, after the start markers, as in
                // "parm(&A);".
                int column = startMatch.Index + startMatch.Length;
                for (int last = first; last < lines.Count; last++)
                {
                    if (end.Match(lines[last], last == first ? column : 0).Success)
                        return new LineRange(first, last);
                }
                throw new BasicParserException(string.Format("End marker '{0}' not found for the block starting with '{1}' at line {2}.",
                    string.Join(" ", endTokens), string.Join(" ", startTokens), first + 1));
            }
            return null;
        }

        /// <summary>
        /// Text of the first block (marker lines included), or null when there is none.
        /// </summary>
        public string GetBlock(string[] startTokens, string[] endTokens, int fromLine = 0, bool ignoreCase = false)
        {
            LineRange range = InternalFindBlock(startTokens, endTokens, fromLine, ignoreCase);
            return range == null ? null : JoinLines(range);
        }

        /// <summary>
        /// Takes every block out of the source and returns them in order, marker lines included.
        /// </summary>
        public string[] GetBlocks(string[] startTokens, string[] endTokens)
        {
            List<string> blocks = new List<string>();
            LineRange range;
            while ((range = InternalFindBlock(startTokens, endTokens, 0, false)) != null)
            {
                blocks.Add(JoinLines(range));
                RemoveLines(range);
            }
            return blocks.ToArray();
        }

        /// <summary>
        /// Deletes the first block; false when there is none.
        /// </summary>
        public bool DeleteBlock(string[] startTokens, string[] endTokens)
        {
            LineRange range = InternalFindBlock(startTokens, endTokens, 0, false);
            if (range == null)
                return false;
            RemoveLines(range);
            return true;
        }

        /// <summary>
        /// Deletes every block.
        /// </summary>
        public void DeleteBlocks(string[] startTokens, string[] endTokens)
        {
            while (DeleteBlock(startTokens, endTokens))
            {
            }
        }

        /// <summary>
        /// Replaces the lines of the first block with text.
        /// </summary>
        public void ReplaceBlock(string[] startTokens, string[] endTokens, string text)
        {
            LineRange range = InternalFindBlock(startTokens, endTokens, 0, false);
            if (range == null)
                throw new BasicParserException(string.Format("Block starting with '{0}' not found.", string.Join(" ", startTokens)));
            RemoveLines(range);
            lines.InsertRange(range.First, SplitLines(text));
        }

        /// <summary>
        /// Inserts the lines of text before line number line (0 puts them first, Length last).
        /// </summary>
        public void InsertBefore(int line, string text)
        {
            lines.InsertRange(line, SplitLines(text));
        }

        /// <summary>
        /// Inserts the lines of text before the first line holding the tokens.
        /// </summary>
        public void InsertBefore(string[] tokens, string text)
        {
            Regex marker = MarkerRegex(tokens, false);
            int line = lines.FindIndex(l => marker.IsMatch(l));
            if (line < 0)
                throw new BasicParserException(string.Format("Line with '{0}' not found.", string.Join(" ", tokens)));
            InsertBefore(line, text);
        }

        /// <summary>
        /// Deletes the first line holding the tokens, or every such line when allLines is set.
        /// </summary>
        public void DeleteLine(string[] tokens, bool ignoreCase, bool allLines)
        {
            Regex marker = MarkerRegex(tokens, ignoreCase);
            for (int i = 0; i < lines.Count; i++)
            {
                if (marker.IsMatch(lines[i]))
                {
                    lines.RemoveAt(i);
                    if (!allLines)
                        return;
                    i--;
                }
            }
        }

        /// <summary>
        /// Runs a regular expression replace over the whole source; ^ and $ match at every line.
        /// </summary>
        public void ReplaceRegex(string pattern, string replacement)
        {
            string text = Regex.Replace(Text, pattern, replacement, RegexOptions.Multiline);
            lines.Clear();
            lines.AddRange(SplitLines(text));
        }

        private static Regex MarkerRegex(string[] tokens, bool ignoreCase)
        {
            // Tokens follow each other separated by blanks; a blank inside a token matches any run
            // of blanks too.
            string pattern = string.Join(@"[ \t]+", tokens.Select(t => Regex.Escape(t.Trim()).Replace(@"\ ", @"[ \t]+")));
            return new Regex(pattern, ignoreCase ? RegexOptions.IgnoreCase | RegexOptions.CultureInvariant : RegexOptions.None);
        }

        private static string[] SplitLines(string text)
        {
            return Regex.Split(text ?? string.Empty, "\r\n|\r|\n");
        }

        private string JoinLines(LineRange range)
        {
            return string.Join(newLine, lines.GetRange(range.First, range.Last - range.First + 1));
        }

        private void RemoveLines(LineRange range)
        {
            lines.RemoveRange(range.First, range.Last - range.First + 1);
        }
    }
}
