/*
 * Wraps the source lines that lie outside any event or subroutine, cutting each run of
 * whitespace-only lines down to its first three before storing them in the base fragment; ToString
 * joins them back together with the platform newline.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Common.CodeParseHelper
{
	public class BlankLinesAndCommentCode : CodeFragment
	{
		internal BlankLinesAndCommentCode(string lines) : this(Artech.Common.Helpers.Strings.Indentation.SplitLines(lines)) { }

		internal BlankLinesAndCommentCode(string[] lines) : base(FilterBlankLines(lines)) { }

		private static string[] FilterBlankLines(string[] lines)
		{
			List<string> filteredLines = new List<string>();
			int emptyLineCount = 0;

			foreach (var code in lines)
			{
				if (code.Trim() == string.Empty)
				{
					emptyLineCount++;

					// The counter resets on every non-blank line, so five blank lines in a row
					// keep the first three and drop the last two.
					if (emptyLineCount <= 3)
						filteredLines.Add(code);
				}
				else
				{
					filteredLines.Add(code);
					emptyLineCount = 0;
				}
			}

			return filteredLines.ToArray();
		}

		static private BlankLinesAndCommentCode _twoLines;

		static public BlankLinesAndCommentCode GetThreeBlankLines()
		{
			if (_twoLines == null)
				_twoLines = new BlankLinesAndCommentCode("\r\n\r\n\r\n");

			return _twoLines;
		}

		public override string ToString() { return string.Join(Environment.NewLine, _code); }
	}
}
