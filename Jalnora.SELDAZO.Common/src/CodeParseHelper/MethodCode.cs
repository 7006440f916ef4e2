using System;
using System.Text;
using Artech.Common.Helpers.Strings;

namespace Jalnora.SELDAZO.Common.CodeParseHelper
{
	/// <summary>
	/// A parsed Event or Sub block: its name, kind, body lines and the comments that followed its
	/// opening and closing lines.
	/// </summary>
	public class MethodCode : CodeFragment
	{
		readonly MethodType_Enum _type;
		readonly MethodVisibilityType_Enum? _visibilityType;
		readonly bool _hasParentheses;

		public MethodCode(string name, string[] code, MethodType_Enum type, MethodVisibilityType_Enum? visibilityType, IMethodNode node, string startComment, string endComment, string parameters, bool hasParentheses)
			: base(code)
		{
			Name = name;
			_type = type;
			_visibilityType = visibilityType;
			Node = node;
			StartComment = startComment;
			EndComment = endComment;
			Parameters = parameters;
			_hasParentheses = hasParentheses;
		}

		/// <summary>
		/// Reading joins the stored lines with the platform line break; writing splits the text
		/// back into lines.
		/// </summary>
		public string Source
		{
			get { return String.Join(Environment.NewLine, _code); }
			set { _code = Indentation.SplitLines(value); }
		}

		public string Name { get; set; }

		public MethodType_Enum Type => _type;

		public MethodVisibilityType_Enum? VisibilityType => _visibilityType;

		public IMethodNode Node { get; }

		public string Parameters { get; set; }

		public bool HasParentheses => _hasParentheses;

		public string StartComment { get; set; }

		public string EndComment { get; set; }

		/// <summary>
		/// Writes the block back: header, an optional marker line for Editor, Internal and Native
		/// methods, the body, then EndSub or EndEvent with the end comment.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			if (_type == MethodType_Enum.Subroutine)
				sb.AppendFormat("Sub {0}{1}", Name, StartComment);
			else if (!string.IsNullOrEmpty(Parameters))
				sb.AppendFormat("Event {0}({2}) {1}", Name, StartComment, Parameters);
			else if (_hasParentheses)
				sb.AppendFormat("Event {0}() {1}", Name, StartComment);
			else
				sb.AppendFormat("Event {0} {1}", Name, StartComment);

			if (_visibilityType == MethodVisibilityType_Enum.Editor)
				sb.Append("\r\n\t// ---- LanviRa - Do Not Change, Editor Method ----");
			else if (_visibilityType == MethodVisibilityType_Enum.Internal)
				sb.Append("\r\n\t// ---- LanviRa - Do Not Change, Internal Method ----");
			else if (_visibilityType == MethodVisibilityType_Enum.Native)
				sb.Append("\r\n\t// ---- LanviRa - Do Not Change, Native Method ----");

			string source = Source;
			if (!source.StartsWith("\r\n"))
				sb.AppendLine();

			sb.Append(source);

			if (!string.IsNullOrEmpty(source) && !source.EndsWith("\r\n"))
				sb.AppendLine();

			if (_type == MethodType_Enum.Subroutine)
				sb.Append(string.Concat("EndSub", EndComment));
			else
				sb.Append(string.Concat("EndEvent", EndComment));
			return sb.ToString();
		}
	}
}
