/*
 * Builds the text of a block-structured procedural program statement by statement, appending each
 * one to the inherited Source buffer after Tabs() supplies the current indentation and ending it
 * with NewLine(). Block openers (If, DoWhile, ForEach, ForIn, Sub, New, DoCase) write their
 * keyword and then Indent. Closers Outdent first and then write. Middle clauses (Else, Case,
 * Otherwise, WhenNone, WhenDuplicate) Outdent, write and Indent again, so they line up with their
 * opener. Callers must therefore pair every opener with its closer in order, or every later line
 * is indented wrongly. Overloads that take definition objects reduce to their names and forward to
 * the string-based forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LanviRa.Utils
{
	public class Source: SourceBase
	{
		/// <summary>
		/// Shared zero-length argument list for the Call overloads that take no parameters; callpgm
		/// writes "()" for it, just as it does for null.
		/// </summary>
		private static string[] EmptyParameters = new string[]{};
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Command(string command)
		{
			// A null comment makes Command write the bare statement with no trailing comment.
			Command(command, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Command(string command, string comment)
		{
			Tabs();
			Source.Append(command);
			// The comment goes on the same line after " //"; null and empty comments are both
			// skipped.
			if (!String.IsNullOrEmpty(comment))
			{				
				Source.Append(" //");
				Source.Append(comment);
			}
			
			NewLine();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignStringConstant(VariableDefinition var, string Constant)
		{
			Tabs();
			Source.Append(var.Name);
			Source.Append(" = \"");

			// Splitting on each character of Environment.NewLine means a "\r\n" pair yields an
			// empty piece between the two characters, which the next step drops along with any
			// real blank lines.
			string[] lines = Constant.Split( Environment.NewLine.ToCharArray() );
			// Remove empty strings; an embedded double quote closes the literal, appends '"' and
			// reopens it, as DelimitText does.
			lines = lines.Where(x => !String.IsNullOrEmpty(x)).Select(x => x.Replace("\"", "\" + '\"' + \"")).ToArray();

			// The first piece completes the opening `name = "` line, and each later piece closes
			// the previous literal and starts a `name += "` line; e.g. "a\r\nb" for X yields X =
			// "a" and then X += "b". An empty or all-newline constant leaves just X = "".
			if (lines.Length > 0)
			{
				Source.Append(lines[0]);
				int index = 1;
				while (index < lines.Length)
				{
					Source.Append("\"");
					NewLine();
					Source.Append(var.Name);
					Source.Append(" += \"");
					Source.Append(lines[index]);
					index++;
				}
			}

			// Closes whichever literal is still open, including the empty one when there were no
			// pieces.
			Source.Append("\"");
            NewLine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignVariable(VariableDefinition var, string expression)
		{
			AssignVariable(var.Name, expression);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignVariable(string variable, string expression)
		{
			Tabs();
			Source.Append(variable);
			Source.Append(" = ");
            Source.Append(expression); // Did not use AppendParenthesis as could be a sentence with the operator '='
			NewLine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignStringWithNewlinesToVariable(VariableDefinition var, string expression)
		{
			this.AssignStringWithNewlinesToVariable(var.Name, expression);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignStringWithNewlinesToVariable(string variable, string expression)
		{
			// The first line is an assignment and every later line appends to it, so a multi-line
			// expression becomes one assignment followed by += lines. If GetStatementLines yields
			// nothing, no statement is written at all.
			string getOrAssignSymbol = " = ";

			foreach(string line in GetStatementLines(expression).Select(x => Tools.DelimitText(x)))
			{
				Tabs();
				Source.Append(variable);
                Source.Append(getOrAssignSymbol); // Did not use AppendParenthesis as could be a sentence with the operator '='
				getOrAssignSymbol = " += ";
				Source.Append(line);

				NewLine();
			}
		    
		}


		/// <summary>
		/// Lazily yields the non-empty lines of a statement, making sure that when they are joined
		/// again adjacent lines stay separated by whitespace. A line is returned unchanged if it
		/// ends in whitespace or the next line starts with it; otherwise a space is appended. For
		/// example, "a\nb" gives "a " and "b ", and "a \n b" gives "a " and " b ".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<string> GetStatementLines(string statement)
		{
			string[] lines = statement.Split( Environment.NewLine.ToCharArray() );
			// Remove empty strings
			lines = lines.Where(x => !String.IsNullOrEmpty(x)).ToArray();
			// Index of the last line; it guards the look-ahead at lines[n + 1], so the last line
			// is only checked for trailing whitespace.
			int maxLines = lines.Length - 1;

			for (int n = 0; n < lines.Length; n++)
			{
				// Indexing the first and last characters is valid here only because empty lines
				// were removed above.
				if (Char.IsWhiteSpace(lines[n][lines[n].Length - 1]))
				{
                    yield return lines[n];
                }
			    else if (n < maxLines && Char.IsWhiteSpace(lines[n + 1][0]))
			    {
                    yield return lines[n];
			    }
			    else
			    {
					yield return lines[n] + " ";
			    }
			}
		}

		/// <summary>
		/// Writes a single `ControlName.property = expression` statement.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignControlProperty(string ControlName, string property, string expression)
		{
			Tabs();
			Source.Append(ControlName);
			Source.Append(".");
			Source.Append(property);
			Source.Append(" = ");
            Source.Append(expression); // Did not use AppendParenthesis as could be a sentence with the operator '='
			
			NewLine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignVariableProperty(VariableDefinition var, string property, string expression)
		{
			AssignVariableProperty(var.Name, property, expression);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignVariableProperty(string variable, string property, string expression)
		{
			Tabs();
			Source.Append(variable);
			Source.Append(".");
			Source.Append(property);
			Source.Append(" = ");
			Source.Append(expression); // Did not use AppendParenthesis as could be a sentence with the operator '='
			
			NewLine();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VariableMethod(VariableDefinition var, string method)
		{
			VariableMethod(var.Name, method);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void VariableMethod(string variable, string method)
		{
			Tabs();
			Source.Append(variable);
			Source.Append(".");
			Source.Append(method);
			
			NewLine();
		}
		
		
		/// <summary>
		/// Commit and Rollback each emit a single keyword statement through Command.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Commit() => Command("commit");

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Rollback() => Command("rollback");
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Comment(string comment)
		{
			// Writes a whole-line comment at the current indentation, unlike Command's trailing
			// comment.
			Tabs();
			Source.Append("// ");
			Source.Append(comment);
			NewLine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoWhile(string condition)
		{
			Command("do while " + condition);
			Indent();
		}
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndDo()
		{
			Outdent();
			Command("enddo");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void If(string condition)
		{
			Command("if " + condition);
			Indent();
		}
		
		/// <summary>
		/// Outdents so "else" lines up with its "if", then indents again for the else branch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Else()
		{
			Outdent();
			Command("else");
			Indent();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Endif()
		{
			Outdent();
			Command("endif");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoSub(string subname) => Command("do \"" + subname + "\"");
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Sub(string subroutine)
		{
			// This NewLine comes on top of the one that ended the previous statement, so the "sub"
			// header does not follow the previous line directly.
			NewLine();
			Command("sub \"" + subroutine + "\"");
			Indent();		
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DoCase()
		{
			Command("do case");
			Indent();
			Indent();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Case(string condition)
		{
			Outdent();
			Command("case " + condition);
			Indent();
		}
		
		/// <summary>
		/// Same as Case(string), with the comment written after the condition by Command.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Case(string condition, string comment)
		{
			Outdent();
			Command("case " + condition, comment);
			Indent();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Otherwise()
		{
			Outdent();
			Command("otherwise");
			Indent();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndCase()
		{
			Outdent();
			Outdent();
			Command("endcase");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Exit() => Command("exit");
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Return() => Command("return");
		
		
		/// <summary>
		/// Every Call overload ends in Call(string, string[]). The List overload calls ToArray on
		/// its argument, so a null list throws before anything is written.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Call(ObjectDefinition od) => Call(od.QualifiedName, EmptyParameters);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Call(ObjectDefinition od, string[] parameters) => Call(od.QualifiedName, parameters);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Call(Artech.Architecture.Common.Objects.QualifiedName qName) => Call(qName, EmptyParameters);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Call(Artech.Architecture.Common.Objects.QualifiedName qName, string[] parameters) => Call(qName.ToString(), parameters);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Call(string programName) => Call(programName, EmptyParameters);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Call(string programName, List<string> parameters) => Call(programName, parameters.ToArray());


		/// <summary>
		/// Emits a standalone call statement, e.g. ("P", ["&amp;a", "&amp;b"]) writes P(&amp;a,
		/// &amp;b).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Call(string programName, string[] parameters) 
		{
			Tabs();
			
            callpgm(programName, parameters);
			
			NewLine();
		}
		

		/// <summary>
		/// Empty argument list used by the Method overloads that take no parameters.
		/// </summary>
		public static readonly string[] EmptyParameterList = new string[]{};
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Method(FieldDefinition target, ObjectDefinition od) => Method(target, od.QualifiedName.ToString());
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Method(FieldDefinition target, string programName) => Method(target.Name, programName, EmptyParameterList);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Method(FieldDefinition target, string programName, string[] parameters) => Method(target.Name, programName, parameters);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Method(FieldDefinition target, ObjectDefinition od, string[] parameters) => Method(target, od.QualifiedName, parameters);
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Method(FieldDefinition target, Artech.Architecture.Common.Objects.QualifiedName qName, string[] parameters) => Method(target.Name, qName.ToString(), parameters);
	
		/// <summary>
		/// Emits an assignment of a call result, e.g. target "&amp;r" with "P" and ["&amp;a"]
		/// writes &amp;r = P(&amp;a).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Method(string target, string programName, string[] parameters) 
		{
			Tabs();
			Source.Append(target);
			Source.Append(" = ");
            callpgm(programName, parameters);
			
			NewLine();
		}

        /// <summary>
        /// Writes only the call expression, with no indentation or line end, so Call and Method can
        /// place it inside their own statements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void callpgm(string programName, string[] parameters)
		{
			Source.Append(programName);
			Source.Append("(");
			if (parameters != null && parameters.Length > 0)
			{
				Source.Append(String.Join(", ", parameters));
			}
			Source.Append(")");
		}



		/// <summary>
		/// Closes the block opened by Sub, returning to the indentation in force before it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndSub()
		{
			Outdent();
			Command("endsub");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ForEach()
		{
			Command("for each");
			Indent();
		}
	
		/// <summary>
		/// The level text is appended after "for each" as given.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ForEach(string trnLevel)
		{
			Command("for each " + trnLevel);
			Indent();
		}
		

		/// <summary>
		/// Outdents so "when none" lines up with its "for each", then indents the when-none body.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WhenNone()
		{
			Outdent();
			Command("when none");
			Indent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndForEach(string comment)
		{
			Outdent();
			Command("endfor", comment);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndForEach()
		{
			Outdent();
			Command("endfor");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ForIn(VariableDefinition item, string collection) => ForIn(item.Name, collection);
		
		/// <summary>
		/// Produces a line such as "for item in collection" and indents its body until EndForIn.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ForIn(string item, string collection)
		{
			Command(string.Format("for {0} in {1}", item, collection));
			Indent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndForIn()
		{
			Outdent();
			Command("endfor");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void New()
		{
			Command("new");
			Indent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void New(string comment)
		{
			// The comment is built into the command text rather than passed as Command's comment,
			// so even an empty comment produces "new // ".
			Command("new // " + comment);
			Indent();
		}
		
		/// <summary>
		/// Outdents to the level of "new", writes the clause and indents its body until EndNew.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WhenDuplicate()
		{
			Outdent();
			Command("when duplicate");
		    Indent();

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EndNew()
		{
			Outdent();
			Command("endnew");
		}

	    /// <summary>
	    /// With parameters it writes msg( format( 'text', p1, p2), status); without them it writes
	    /// msg('text', status). The message is wrapped in single quotes exactly as given.
	    /// </summary>
	    [MethodImpl(MethodImplOptions.NoInlining)]
		public void StatusMessage(string msg, string[] parameters)
		{
			Tabs();
			Source.Append("msg(");
			if (parameters != null && parameters.Length > 0)
			{
				Source.Append(" format( '");
				Source.Append(msg);
				Source.Append("'");
				foreach(string parameter in parameters)
				{
					Source.Append(", ");
					Source.Append(parameter);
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
            
        /// <summary>
        /// Emits an SQL statement whose text is taken from the named variable, written between "[!"
        /// and "!]".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void SQLStatement(VariableDefinition var)
		{
			Tabs();
			Source.Append("SQL [!");
			Source.Append(var.Name);
			Source.Append("!]");
			NewLine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Java(string javaStatement)
		{
			UserCode("Java", javaStatement);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CSharp(string csharpStatement)
		{
			UserCode("CSharp", csharpStatement);
		}

		/// <summary>
		/// Writes the language keyword followed by the embedded code on one indented line; Java and
		/// CSharp differ only in the keyword.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
			Warning = 0,
			Error = 1,
		}
        

    }
}
