/*
 * Splits source text into an ordered list of fragments: Event…EndEvent blocks, Sub…EndSub blocks,
 * and runs of other lines between them. Private static regex helpers recognise the start and end
 * lines of each block. GetParsedEventLines walks the lines once and uses those helpers to build
 * the list. HasEvent strips comments first and then reuses the event-start pattern to look for one
 * event name.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using System.Text.RegularExpressions;
using System;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;


namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	public abstract class CodeFragment
	{

	/// <summary>
	/// Raw lines of this fragment, stored as the array passed in; subclasses read it directly.
	/// </summary>
	protected string[] _code;

		//Metodo internal para que en el futuro se pueda hacerse public si fuera necesario.
		internal CodeFragment(string[] code)
		{
			_code = code;
		}

		private static bool IsSubroutineStart(object line, out string eventName, out string commentPart)
		{
			Match matchSub = Regex.Match(line as string, @"^\s*[Ss][uU][bB](?:(\s*(?<name>'\S+'))|(?:\s+(?<name>\S+)))(?<comment>(\s*\u002f\u002f.*)|(\s*\u002f\*.*\*\u002f\s*))?\s*$");
			if (matchSub.Success)
			{
				// A quoted name keeps its quotes here; GetUnQuottedSubroutineName strips them.
				eventName = matchSub.Groups["name"].Value;
				if (matchSub.Groups["comment"].Success)
				{
					commentPart = matchSub.Groups["comment"].Value;
				}
				else
				{
					commentPart = string.Empty;
				}
				return true;
			}
			else
			{
				eventName = string.Empty;
				commentPart = string.Empty;
				return false;
			}
		}

		private static bool IsSubroutineEnd(object line, out string commentPart)
		{
				// Any line that begins with EndSub matches. Everything after the keyword,
				// including text that is not a comment, is returned as commentPart.
				Match ms = Regex.Match(line as string, @"^\s*[Ee][nN][dD][Ss][uU][bB](.*)$");
				if (ms.Success)
				{
					if (ms.Groups.Count > 1)
					{
						commentPart = ms.Groups[1].Value;
					}
					else
					{
						commentPart = string.Empty;
					}
					return true;
				}
				else
				{
					commentPart = string.Empty;
					return false;
				}
		}

		/// <summary>
		/// Works like IsSubroutineStart, but an unquoted name may be followed by a parameter list.
		/// For example, "Event Refresh(a, b) // x" yields name "Refresh", parameters "a, b" and
		/// hasParentheses true. On a miss, parameters is null rather than empty.
		/// </summary>
		private static bool IsEventStart(object line, out string eventName, out string commentPart, out string parameters, out bool hasParentheses)
		{
			Match matchEvt = Regex.Match(line as string, @"^\s*[Ee][vV][eE][nN][tT](?:(\s*(?<name>'\S+'))|(?:\s+(?<name>[a-zA-z0-9.&_-]+)(\s*(?<parentheses>\((?<parameter>[A-Za-z0-9,&_\s-]*)\)))?))(?<comment>(\s*\u002f\u002f.*)|(\s*\u002f\*.*\*\u002f\s*))?\s*$");

			if (matchEvt.Success)
			{
				eventName = matchEvt.Groups["name"].Value;
				parameters = matchEvt.Groups["parameter"].Value;
				if (matchEvt.Groups["comment"].Success)
				{
					commentPart = matchEvt.Groups["comment"].Value;
				}
				else
				{
					commentPart = string.Empty;
				}
				// The group captures the brackets themselves, so an empty "()" still sets
				// hasParentheses to true.
				hasParentheses = !string.IsNullOrEmpty(matchEvt.Groups["parentheses"].Value);
				return true;
			}
			else
			{
				eventName = string.Empty;
				parameters = null;
				commentPart = string.Empty;
				hasParentheses = false;
				return false;
			}
		}

		private static bool IsEventEnd(object line, out string commentPart)
		{
			Match me = Regex.Match(line as string, @"^\s*[Ee][nN][dD][Ee][vV][eE][nN][tT](.*)$");
				if (me.Success)
				{
					if (me.Groups.Count > 1)
					{
						commentPart = me.Groups[1].Value;
					}
					else
					{
						commentPart = string.Empty;
					}
					return true;
				}
				else
				{
					commentPart = string.Empty;
					return false;
				}
		}

		/// <summary>
		/// Text between blocks builds up in methodData. It is flushed as a BlankLinesAndCommentCode
		/// just before the next block starts and once more at the end, so source order is kept.
		/// Event starts are tested before Sub starts.
		/// </summary>
		public static BaseCollection<CodeFragment> GetParsedEventLines(string source)
		{
			BaseCollection<CodeFragment> res = new BaseCollection<CodeFragment> ();

			string[] lines = Artech.Common.Helpers.Strings.Indentation.SplitLines(source);
			string eventName = string.Empty;
			string commentPart = string.Empty;
			string parameters = null;
			bool hasParentheses = false;

			int i = 0;
			int nLines = lines.Length;
			List<string> methodData = new List<string>();

			while (i < nLines)
			{
				if (IsEventStart(lines[i], out eventName, out commentPart, out parameters, out hasParentheses))
				{
					// Add comments as uncatched code
					if (methodData.Count > 0)
					{
						res.Add(new BlankLinesAndCommentCode(methodData.ToArray()));
						methodData = new List<string>();
					}

					i++;
					List<string> eventData = new List<string>();
					string lastLinePart = string.Empty;
					// If no end line follows, the block takes the rest of the source and
					// lastLinePart stays empty.
					while (i < nLines && !IsEventEnd(lines[i], out lastLinePart))
					{
						eventData.Add(lines[i]);
						i++;
					}
					res.Add(new MethodCode(eventName, eventData.ToArray(), MethodType_Enum.Event, null, null, commentPart, lastLinePart, parameters, hasParentheses));
					// Steps past the end line so it is not read again as ordinary code.
					i++;
					continue;
				}

				if (IsSubroutineStart(lines[i], out eventName, out commentPart))
				{
					// Add comments as uncatched code
					if (methodData.Count > 0)
					{
						res.Add(new BlankLinesAndCommentCode(methodData.ToArray()));
						methodData = new List<string>();
					}

					i++;
					List<string> eventData = new List<string>();
					string lastLinePart = string.Empty;
					while (i < nLines && !IsSubroutineEnd(lines[i], out lastLinePart))
					{
						eventData.Add(lines[i]);
						i++;
					}
					res.Add(new MethodCode(eventName, eventData.ToArray(), MethodType_Enum.Subroutine, null, null, commentPart, lastLinePart, null, false));
					i++;
					continue;
				}
				else
				{
					methodData.Add(lines[i]);
				}

				i++;
			}

			if (methodData.Count > 0)
			{
				res.Add(new BlankLinesAndCommentCode(methodData.ToArray()));
			}

			return res;
		}

		public static string RemoveCommentedLines(string sourceCode)
		{
			//Remove the commented code
			string c_cPlusPlusComment  = @"//(.*?)\r?\n";
			string c_cStyleComment = @"/\*(.*?)\*/";
			string c_verbatimString = @"@(""[^""]*"")+";
			string c_quotedString = @"""((\\[^\n]|[^""\n])*)""";

			return Regex.Replace(sourceCode,
				c_cStyleComment + "|" + c_cPlusPlusComment + "|" + c_quotedString + "|" + c_verbatimString,
				me =>
				{
					// A // match includes its line break, so replacing it with one newline keeps
					// the line count.
					if (me.Value.StartsWith("//"))
						return Environment.NewLine;

					if (me.Value.StartsWith("/*"))
						return "";

					// Keep the literal strings
					return me.Value;
				},
				RegexOptions.Singleline
			);
		}

		public static string GetUnQuottedSubroutineName(string quotedSubrutineName)
		{
			// Removes every single and double quote anywhere in the name, so "'Load'" becomes
			// "Load".
			return Regex.Replace(quotedSubrutineName, "[\\x27\\x22]", "");
		}

		public static bool HasEvent(string source, string eventName)
		{
			// Comments are stripped first, so a commented-out Event line does not count.
			string[] lines = Artech.Common.Helpers.Strings.Indentation.SplitLines(CodeFragment.RemoveCommentedLines(source));
			int i = 0;
			for (; i < lines.Length; ++i)
			{
				string unused;
				string unusedParameters;
				string lineEventName;
				bool hasParentheses;
				if (IsEventStart(lines[i], out lineEventName, out unused, out unusedParameters, out hasParentheses))
				{
					// The comparison is case-insensitive with invariant culture. Quoted names keep
					// their quotes, so "'X'" does not match "X".
					if (string.Compare(eventName, lineEventName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						return true;
					}
					else
					{
						continue;
					}
				}
			}
			return false;

		}
	}
}
