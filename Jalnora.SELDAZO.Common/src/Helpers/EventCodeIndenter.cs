// Re-indents generated event source (for its callers here, in 002 and in 009, which starts from a base level), one tab
// per open block (Event, Sub, If/Else, For, Do while, Do case/Case/Otherwise, New), leaving comments and blank lines as
// they are.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class EventCodeIndenter
	{
		static readonly string[] Openers = { "event ", "sub ", "if ", "for ", "do while" };
		static readonly string[] Closers = { "endevent", "endsub", "endif", "endfor", "enddo", "endnew" };

		public static string IndentEventCode(this string source, int baseLevel = 0)
		{
			if (source == null)
				return null;

			var result = new StringBuilder();
			var blocks = new Stack<string>();
			int level = baseLevel;
			foreach (string rawLine in Artech.Common.Helpers.Strings.Indentation.SplitLines(source))
			{
				string line = rawLine.Trim();
				string lower = line.ToLowerInvariant();
				int current = level;

				if (line.Length == 0 || lower.StartsWith("//"))
				{
					result.AppendLine(line.Length == 0 ? string.Empty : new string('\t', level) + line);
					continue;
				}

				if (lower.StartsWith("endcase"))
				{
					// Closes the open Case branch and the Do case itself.
					if (blocks.Count > 0 && blocks.Peek() == "case") { blocks.Pop(); level--; }
					if (blocks.Count > 0) { blocks.Pop(); level--; }
					current = level;
				}
				else if (Closers.Any(c => lower.StartsWith(c)))
				{
					if (blocks.Count > 0) { blocks.Pop(); level--; }
					current = level;
				}
				else if (lower == "else" || lower.StartsWith("else ") || lower.StartsWith("elseif"))
				{
					current = Math.Max(level - 1, 0);
				}
				else if (lower.StartsWith("case ") || lower == "otherwise")
				{
					if (blocks.Count > 0 && blocks.Peek() == "case") { blocks.Pop(); level--; }
					current = level;
					blocks.Push("case");
					level++;
				}
				else if (lower.StartsWith("do case"))
				{
					blocks.Push("docase");
					level++;
				}
				else if (Openers.Any(o => lower.StartsWith(o)) || lower == "new")
				{
					blocks.Push("block");
					level++;
				}

				result.AppendLine(new string('\t', Math.Max(current, 0)) + line);
			}
			return result.ToString();
		}
	}
}
