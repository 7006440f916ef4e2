/*
 * Extends SourceBase with more emitters that append lines of generated procedure code to the
 * shared StringBuilder at the current indent level. Block openers such as DoWhile, ForEach and New
 * write their keyword and then call Indent. Their closers call Outdent before writing, so callers
 * must pair them in order for the indentation to come out right. The Call and Method overloads
 * reduce object definitions and qualified names to a name string before writing. The
 * string-assignment helpers split multi-line text into one statement per line.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.ObjectParts
{
	public class Source : SourceBase
	{
		public Source() : base()
		{
		}

		public void AssignStringConstant(VariableDefinition var, string Constant)
		{
			Tabs();
			Source.Append(var.Name);
			Source.Append(" = \"");
			// Splitting on each character of Environment.NewLine leaves empty entries between \r
			// and \n. The filter below removes them along with blank lines.
			string[] lines = Constant.Split(System.Environment.NewLine.ToCharArray());
			// Each double quote becomes " + '"' + ", closing the literal, concatenating a quote
			// character and reopening. So say "hi" is emitted as say " + '"' + "hi" + '"' + ".
			lines = lines.Where(x => !string.IsNullOrEmpty(x)).Select(x => x.Replace("\"", "\" + '\"' + \"")).ToArray();
			// With no lines, only the closing quote follows; for several, each later line
			// becomes a "+=" statement, so "a\nb" gives Var = "a" then Var += "b".
			if (lines.Length > 0)
			{
				Source.Append(lines[0]);
				for (int i = 1; i < lines.Length; i++)
				{
					Source.Append("\"");
					NewLine();
					Source.Append(var.Name);
					Source.Append(" += \"");
					Source.Append(lines[i]);
				}
			}
			Source.Append("\"");
			NewLine();

		}

		public void AssignStringWithNewlinesToVariable(VariableDefinition var, string expression)
		{
			AssignStringWithNewlinesToVariable(var.Name, expression);
		}

		public void AssignStringWithNewlinesToVariable(string variable, string expression)
		{
			string assignment = " = ";
			// The first line assigns with " = " and every later line appends with " += ", each
			// indented. Text with no non-blank lines emits nothing.
			foreach (var lineFragment in GetStatementLines(expression).Select(x => x.DelimitText()))
			{
				Tabs();
				Source.Append(variable);
				Source.Append(assignment);
				assignment = " += ";
				Source.Append(lineFragment);
				NewLine();
			}
		}

		/// <summary>
		/// Splits on newline characters, drops empty lines, and keeps exactly one space at each
		/// join. "a\nb" gives "a " and "b ", while "a\n b" gives "a" and " b ", because the next
		/// line already starts with whitespace.
		/// </summary>
		public IEnumerable<string> GetStatementLines(string statement)
		{
			var result = statement.Split(System.Environment.NewLine.ToCharArray()).Where(x => !string.IsNullOrEmpty(x)).ToArray();
			var last = result.Length - 1;
			for (int i = 0; i < result.Length; i++)
			{
				// Filtered lines are never empty, so indexing the last character is valid.
				if (char.IsWhiteSpace(result[i][result[i].Length - 1]))
				{
					//Ends with a space so we don't need to add one at the end... nor at the begining of the next one
					yield return result[i];
				}
				else if (i < last && char.IsWhiteSpace(result[i + 1][0]))
				{
					//The next line starts with a space, continue adding content to the current line.
					yield return result[i];
					continue;
				}
				else
				{
					//We need to add one
					yield return result[i] + " ";
				}
			}
			yield break;
		}
		public void AssignControlProperty(string ControlName, string property, string expression)
		{
			Tabs();
			Source.Append(ControlName);
			Source.Append(".");
			Source.Append(property);
			Source.Append(" = ");
			Source.Append(expression);
			NewLine();
		}

		public void DoWhile(string condition)
		{
			Command("do while " + condition);
			Indent();
		}

		public void EndDo()
		{
			Outdent();
			Command("enddo");
		}

		#region methods

		public void Call(ObjectDefinition od)
		{
			// EmptyParameterList makes the base Call write "name()".
			Call(od.QualifiedName, EmptyParameterList);
		}

		public void Call(ObjectDefinition od, string[] parameters)
		{
			Call(od.QualifiedName, parameters);
		}

		public void Call(QualifiedName qName)
		{
			Call(qName, EmptyParameterList);
		}

		public void Call(QualifiedName qName, string[] parameters)
		{
			// The base writer formats parameters as "name( a, b)", with a space before each
			// argument.
			base.Call(qName.ToString(), parameters);
		}

		public void Method(FieldDefinition target, ObjectDefinition od)
		{
			Method(target, od.QualifiedName.ToString());
		}

		public void Method(FieldDefinition target, string programName)
		{
			Method(target, programName, EmptyParameterList);
		}

		public void Method(FieldDefinition target, string programName, string[] parameters)
		{
			Method(target.Name, programName, parameters);
		}

		public void Method(FieldDefinition target, ObjectDefinition od, string[] parameters)
		{
			Method(target, od.QualifiedName, parameters);
		}

		public void Method(FieldDefinition target, QualifiedName qName, string[] parameters)
		{
			Method(target.Name, qName.ToString(), parameters);
		}

		/// <summary>
		/// Writes "target = prog(a, b)" on one indented line. Unlike Call, Callpgm joins parameters
		/// with ", " and adds no leading space.
		/// </summary>
		public void Method(string target, string programName, string[] parameters)
		{
			Tabs();
			Source.Append(target);
			Source.Append(" = ");
			Callpgm(programName, parameters);
			NewLine();
		}

		private static readonly string[] EmptyParameterList = new string[] { };


		private void Callpgm(string programName, string[] parameters)
		{
			Source.Append(programName);
			Source.Append("(");
			// Null or empty parameters produce "prog()".
			if (parameters != null && parameters.Length > 0)
			{
				Source.Append(string.Join(", ", parameters));
			}
			Source.Append(")");

		}

		#endregion



		public void ForEach()
		{
			Command("for each");
			Indent();
		}

		public void ForEach(string trnLevel)
		{
			Command("for each " + trnLevel);
			Indent();
		}

		public void Where(string condition)
		{
			Where(condition, null);
		}

		public void Where(string condition, string when)
		{
			// A null when omits the clause; otherwise "where A when B" is written.
			Command("where " + condition + (when != null ? " when " + when : string.Empty));
		}

		public void WhenNone()
		{
			// A clause inside an open for each. It steps back to the keyword's level, writes its
			// line, then indents again for its body. WhenDuplicate does the same inside new.
			Outdent();
			Command("when none");
			Indent();
		}

		public void EndForEach(string comment)
		{
			Outdent();
			Command("endfor", comment);
		}

		public void EndForEach()
		{
			Outdent();
			Command("endfor");
		}

		public void New()
		{
			Command("new");
			Indent();
		}

		public void New(string comment)
		{
			Command("new // "+comment);
			Indent();
		}

		public void WhenDuplicate()
		{
			Outdent();
			Command("when duplicate");
			Indent();
		}

		public void EndNew()
		{
			Outdent();
			Command("endnew");
		}

		public void StatusMessage(string msg, string parameter)
		{
			// Wraps the single parameter in an array for the overload below.
			StatusMessage(msg, new string[] { parameter });
		}

		/// <summary>
		/// With parameters it emits "msg( format( 'text', p1, p2), status)"; with none it emits
		/// "msg('text', status)". The text is placed inside single quotes as given.
		/// </summary>
		public void StatusMessage(string msg, string[] parameters = null)
		{
			Tabs();
			Source.Append("msg(");
			if (parameters != null && parameters.Length > 0)
			{
				Source.Append(" format( '");
				Source.Append(msg);
				Source.Append("'");
				foreach (string item in parameters)
				{
					Source.Append(", ");
					Source.Append(item);
				}
				Source.Append(")");
			}
			else
			{
				Source.Append("'");
				Source.Append(msg);
				Source.Append("'");
			}
			Source.Append(", status)");
			NewLine();
		}


		public void SQLStatement(VariableDefinition var)
		{
			Tabs();
			Source.Append("SQL [!");
			Source.Append(var.Name);
			Source.Append("!]");
			NewLine();
		}

		public void Java(string javaStatement)
		{
			UserCode("Java", javaStatement);
		}

		public void CSharp(string csharpStatement)
		{
			UserCode("CSharp", csharpStatement);
		}

		/// <summary>
		/// Writes the language keyword, a space and the code on one line, for example "CSharp x =
		/// 1;".
		/// </summary>
		private void UserCode(string languaje, string code)
		{
			Tabs();
			Source.Append(languaje);
			Source.Append(" ");
			Source.Append(code);
			NewLine();
		}

		private enum MessageType
		{
			Warning, Error
		}

	}
}
