using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Strings;

namespace Jalnora.SELDAZO.Common.CodeParseHelper
{
	/// <summary>
	/// A piece of parsed event source: either an Event or Sub block, or a run of blank and comment
	/// lines between blocks.
	/// </summary>
	public abstract class CodeFragment
	{
		protected string[] _code;

		internal CodeFragment(string[] code)
		{
			_code = code;
		}

		static bool IsSubroutineStart(string line, out string eventName, out string commentPart)
		{
			// A quoted name may follow Sub directly, while an unquoted one needs whitespace first;
			// an optional trailing comment is captured separately.
			Match match = Regex.Match(line, @"^\s*[Ss][uU][bB](?:(\s*(?<name>'\S+'))|(?:\s+(?<name>\S+)))(?<comment>(\s*\u002f\u002f.*)|(\s*\u002f\*.*\*\u002f\s*))?\s*$");

			eventName = string.Empty;
			commentPart = string.Empty;
			if (match.Success)
			{
				eventName = match.Groups["name"].Value;
				commentPart = match.Groups["comment"].Value;

				return true;
			}
			else
				return false;
		}

		static bool IsSubroutineEnd(string line, out string commentPart)
		{
			// Everything after EndSub, including spaces, becomes the comment part.
			Match match = Regex.Match(line, @"^\s*[Ee][nN][dD][Ss][uU][bB](.*)$");

			commentPart = string.Empty;
			if (match.Success)
			{
				if (match.Groups.Count > 0)
					commentPart = match.Groups[1].Value;

				return true;
			}
			else
				return false;
		}


		/// <summary>
		/// Determines whether the specified line is an event start.
		/// </summary>
		/// <param name="line">The line.</param>
		/// <param name="eventName">Name of the event.</param>
		/// <param name="commentPart">The trailing comment.</param>
		/// <param name="parameters">The parameters.</param>
		/// <param name="hasParentheses">if set to <c>true</c> [has parentheses].</param>
		/// <returns>
		///   <c>true</c> if the specified line is event start; otherwise, <c>false</c>.
		/// </returns>
		static bool IsEventStart(string line, out string eventName, out string commentPart, out string parameters, out bool hasParentheses)
		{
			// Event names may carry dots, "&", "_" and "-", plus an optional parameter list in
			// parentheses; hasParentheses tells "E()" apart from "E".
			Match match = Regex.Match(line, @"^\s*[Ee][vV][eE][nN][tT](?:(\s*(?<name>'\S+'))|(?:\s+(?<name>[a-zA-z0-9.&_-]+)(\s*(?<parentheses>\((?<parameter>[A-Za-z0-9,&_\s-]*)\)))?))(?<comment>(\s*\u002f\u002f.*)|(\s*\u002f\*.*\*\u002f\s*))?\s*$");

			eventName = string.Empty;
			commentPart = string.Empty;
			hasParentheses = false;
			parameters = null;

			if (match.Success)
			{
				eventName = match.Groups["name"].Value;
				commentPart = match.Groups["comment"].Value;

				parameters = match.Groups["parameter"].Value;
				hasParentheses = !string.IsNullOrEmpty(match.Groups["parentheses"].Value);

				return true;
			}
			else
				return false;
		}
		
		static bool IsEventEnd(string line, out string commentPart)
		{
			Match match = Regex.Match(line, @"^\s*[Ee][nN][dD][Ee][vV][eE][nN][tT](.*)$");

			commentPart = string.Empty;
			if (match.Success)
			{
				if (match.Groups.Count > 0)
					commentPart = match.Groups[1].Value;

				return true;
			}
			else
				return false;
		}
		
		/// <summary>
		/// Parses the event lines.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <returns></returns>
		static public List<CodeFragment> GetParsedEventLines(string source)
		{
			// Splits source into alternating fragments; lines outside any Event or Sub are
			// gathered into blank-and-comment fragments, so no line is lost.
			List<CodeFragment> lines = new List<CodeFragment>();
			string[] tmpLines = Indentation.SplitLines(source);
			string tmpEvent = string.Empty;
			string tmpComment = string.Empty;
			string tmpParameters = null;
			bool hasParentheses = false;
			int i;

			int count = tmpLines.Length;
			List<string> tmpCommentLines = new List<string>();

			for (i = 0; i < count; i++)
			{
				// We will try to parse it as an event, if it is, we will try to capture all the lines until an "EndEvent" is not found
				if (IsEventStart(tmpLines[i], out tmpEvent, out tmpComment, out tmpParameters, out hasParentheses))
				{
					if (tmpCommentLines.Count > 0)
					{
						lines.Add(new BlankLinesAndCommentCode(tmpCommentLines.ToArray()));
						tmpCommentLines = new List<string>();
					}

					// Let's get the next line, which should be the first after the event start
					i++;
					List<string> tmpEventLines = new List<string>();
					string eventEndComment = string.Empty;

					// Once we find an endEvent, we will stop processing lines
					for (; i < count && !IsEventEnd(tmpLines[i], out eventEndComment); i++)
						tmpEventLines.Add(tmpLines[i]);

					lines.Add(new MethodCode(tmpEvent, tmpEventLines.ToArray(), MethodType_Enum.Event, null, null, tmpComment, eventEndComment, tmpParameters, hasParentheses));
				}
				else if (IsSubroutineStart(tmpLines[i], out tmpEvent, out tmpComment))
				{
					if (tmpCommentLines.Count > 0)
					{
						lines.Add(new BlankLinesAndCommentCode(tmpCommentLines.ToArray()));
						tmpCommentLines = new List<string>();
					}

					// Let's get the next line, which should be the first after the event start
					i++;
					List<string> tmpEventLines = new List<string>();
					string eventEndComment = string.Empty;

					// Once we find an endEvent, we will stop processing lines
					for (; i < count && !IsSubroutineEnd(tmpLines[i], out eventEndComment); i++)
						tmpEventLines.Add(tmpLines[i]);

					lines.Add(new MethodCode(tmpEvent, tmpEventLines.ToArray(), MethodType_Enum.Subroutine, null, null, tmpComment, eventEndComment, null, false));
				}
				else
					tmpCommentLines.Add(tmpLines[i]);
			}

			if (tmpCommentLines.Count > 0)
				lines.Add(new BlankLinesAndCommentCode(tmpCommentLines.ToArray()));

			return lines;
		}
		
		/// <summary>
		/// Removes the commented lines.
		/// </summary>
		/// <param name="sourceCode">The source code.</param>
		/// <returns></returns>
		static public string RemoveCommentedLines(string sourceCode)
		{
			// Comments and strings are matched in a single pass, so comment markers inside string
			// literals are kept as they are.
			string commentRegex = @"/\*(.*?)\*/";
			string slashCommentRegex = @"//(.*?)\r?\n";
			string stringRegex = @"""((\\[^\n]|[^""\n])*)""";
			string verbatimStringRegex = @"@(""[^""]*"")+";

			return Regex.Replace(sourceCode,
				 commentRegex + "|" + slashCommentRegex + "|" + stringRegex + "|" + verbatimStringRegex,
				 me =>
				 {
					 if (!me.Value.StartsWith("/*") && !me.Value.StartsWith("//"))
						 return me.Value;

					 // Keep the line break that will be inside the comment
					 if (me.Value.StartsWith("//"))
						 return Environment.NewLine;
					 return "";
				 }, RegexOptions.Singleline);
		}

		public static string GetUnQuottedSubroutineName(string quotedSubrutineName)
		{
			return System.Text.RegularExpressions.Regex.Replace(quotedSubrutineName, @"[\x27\x22]", "");
		}
		
		/// <summary>
		/// Check if the specified source contains the event, ignoring commented lines.
		/// </summary>
		/// <param name="source">The source (code).</param>
		/// <param name="eventName">Name of the event to find.</param>
		/// <returns>
		///   <c>true</c> if [contains the specified event name name]; otherwise, <c>false</c>.
		/// </returns>
		static public bool HasEvent(string source, string eventName)
		{
			// Comments are stripped first so that a commented-out Event line does not count; the
			// name match ignores case.
			foreach (string line in Indentation.SplitLines(RemoveCommentedLines(source)))
			{
				string tmpEvent;
				string commentPart;
				string parameters;
				bool hasParentheses;

				if (IsEventStart(line, out tmpEvent, out commentPart, out parameters, out hasParentheses))
				{
					if (string.Compare(eventName, tmpEvent, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
						return true;
				}
			}

			return false;
		}
	}
}
