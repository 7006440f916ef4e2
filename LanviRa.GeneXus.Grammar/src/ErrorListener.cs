/*
 * Turns ANTLR syntax errors into error diagnostics added to a shared output message collection.
 * When the recognizer is a parser, the message is rebuilt from the token types it expected at the
 * failure point. The position is tied to the source part when one was given, otherwise it is a
 * plain text position.
 */
using System.Collections.Generic;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using LanviRa.Utils;

namespace LanviRa.GeneXus.Grammar
{
	public class ErrorListener : BaseErrorListener, IAntlrErrorListener<IToken>
	{
		private readonly OutputMessages m_output;
		private readonly KBObjectPart m_sourcePart;

		public ErrorListener(KBObjectPart sourcePart, OutputMessages output) 
		{
			m_output = output;
			m_sourcePart = sourcePart;
		}

		public override void SyntaxError(IRecognizer recognizer, IToken offendingSymbol, int line, int charPositionInLine, string msg, RecognitionException e)
		{
			string errorMsg = msg;

			Parser p = recognizer as Parser;
			if (p != null)
			{
				IntervalSet expectedTokens = p.GetExpectedTokens();
				if (expectedTokens != null)
				{
					IVocabulary vocabulary = recognizer.Vocabulary;
					List<string> resultItems = new List<string>();
					foreach (Interval interval in expectedTokens.GetIntervals())
					{
						// Interval bounds are inclusive, so an interval 3..5 adds three display
						// names.
						for (int i = interval.a; i <= interval.b; i++)
						{
							resultItems.Add(vocabulary.GetDisplayName(i));
						}											
					}
					errorMsg = $"Syntax error: Expecting {string.Join(" or ", resultItems)}; found {offendingSymbol.Text}.";
				}
			}

			TextPosition textPosition;

			// ANTLR columns start at zero, so one is added: column 0 is reported as 1.
			if (m_sourcePart == null)
				textPosition = new TextPosition(line, charPositionInLine + 1);
			else 
				textPosition = new SourcePosition(m_sourcePart, line, charPositionInLine + 1);

			m_output.Add(SELDAZOOutput.GetError(errorMsg, textPosition));
		}
	}
}
