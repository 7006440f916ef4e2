/*
 * Provides the statement emitters shared by generated sources: subroutines, case blocks, if/else,
 * for-in loops, calls, assignments, commit and rollback, and message building. All of them write
 * through TextPart's Tabs, Command, NewLine and indent level. Openers indent after writing and
 * closers outdent before writing, so a body sits one level deeper than its keywords. The message
 * helpers emit a fixed sequence that creates StandardVariables.Message, sets its type and
 * description, and adds it to StandardVariables.Messages.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.Helpers;

namespace LanviRa.Utils.ObjectParts
{
	public abstract class SourceBase : TextPart
	{
		public SourceBase()
		{
		}

		public SourceBase(string initialContent) : base(initialContent)
		{
		}

		
		public void DoSub(string subname)
		{
			// Always quotes the name, matching Sub's default of delimit=true.
			Command("do \"" + subname + "\"");
		}

		public void Sub(string subroutine)
		{
			Sub(subroutine, true);
		}

		public void Sub(string subroutine, bool delimit)
		{
			// A blank line is written before each sub header. Passing delimit=false writes the
			// name unquoted.
			NewLine();
			Tabs();
			Source.Append("sub ");
			if (delimit)
				Source.Append('"');
			Source.Append(subroutine);
			if (delimit)
				Source.Append('"');
			NewLine();
			Indent();
		}
		public void DoCase()
		{
			// Indents twice so each Case can step back one level for its own line and indent again
			// for its body. Starting at indent 0, "do case" is at 0, each "case" at 1 and bodies
			// at 2. EndCase outdents twice and writes "endcase" at 0.
			Command("do case");
			Indent();
			Indent();
		}

		public void Case(string condition)
		{
			Outdent();
			Command("case " + condition);
			Indent();
		}

		public void Case(string condition, string comment)
		{
			Outdent();
			Command("case " + condition, comment);
			Indent();
		}


		public void Otherwise()
		{
			// The same one-level step back as Case.
			Outdent();
			Command("otherwise");
			Indent();
		}

		public void EndCase()
		{
			Outdent();
			Outdent();
			Command("endcase");
		}

		public void Exit()
		{
			Command("exit");
		}

		public void Return()
		{
			Command("return");
		}

		public void Call(string programName)
		{
			// The cast selects the string[] overload, and a null array emits "name()".
			Call(programName, (string[])null);
		}

		public void Call(string programName, List<string> parameters)
		{
			// parameters must not be null, because ToArray is called on it.
			Call(programName, parameters.ToArray());
		}

		public void Call(string programName, string[] parameters)
		{
			Tabs();
			Source.Append(programName);
			Source.Append("(");
			if (parameters != null)
			{
				// Each parameter is preceded by a space, and every one after the first also by a
				// comma, so ["a","b"] gives "prog( a, b)".
				for (int i = 0; i < parameters.Length; i++)
				{
					if (i > 0)
						Source.Append(",");
					Source.Append(" ");
					Source.Append(parameters[i]);
				}
			}
			Source.Append(")");
			NewLine();
		}

		public void EndSub()
		{
			Outdent();
			Command("endsub");
		}

		public void AssignVariable(VariableDefinition var, string expression)
		{
			AssignVariable(var.Name, expression);
		}

		public void AssignVariable(string variable, string expression)
		{
			Tabs();
			Source.Append(variable);
			Source.Append(" = ");
			Source.Append(expression);
			NewLine();
		}
		public void AssignVariableProperty(VariableDefinition var, string property, string expression)
		{
			AssignVariableProperty(var.Name, property, expression);
		}
		public void AssignVariableProperty(string variable, string property, string expression)
		{
			Tabs();
			Source.Append(variable);
			Source.Append(".");
			Source.Append(property);
			Source.Append(" = ");
			Source.Append(expression);
			NewLine();
		}
		public void VariableMethod(VariableDefinition var, string method,string comment = null)
		{
			VariableMethod(var.Name, method,comment);
		}
		public void VariableMethod(string variable, string method,string comment=null)
		{
			Tabs();
			Source.Append(variable);
			Source.Append(".");
			Source.Append(method);
			// A non-null comment is appended on the same line after " //".
			if (comment != null)
			{
				Source.Append(" //");
				Source.Append(comment);
			}
				
			NewLine();
		}


		public void Commit()
		{
			Command("commit");
		}

		public void Rollback()
		{
			Command("rollback");
		}

		public void ForIn(VariableDefinition item, string collection)
		{
			ForIn(item.Name, collection);
		}

		public void ForIn(string item, string collection)
		{

			Command(string.Format("for {0} in {1}", item, collection));
			Indent();
		}

		public void EndForIn()
		{

			Outdent();
			Command("endfor");
		}
		
		#region if

		public void If(string condition)
		{
			Command("if " + condition);
			Indent();
		}
		public void Else()
		{
			Else(null);
		}

		public void Else(string comment)
		{
			Outdent();
			Command("else", comment);
			Indent();
		}

		public void Endif()
		{
			Outdent();
			Command("endif");
		}
		#endregion

		public void RaiseGlobalEvent(KBModel model, string EventName)
		{
			// Emits "Name.EventName()", where Name is the qualified name GlobalEventsHelper
			// returns for this model.
			Command(string.Format("{0}.{1}()", GlobalEventsHelper.GetGlobalEventsQualifiedName(model), EventName));
		}

		#region Messages
		enum MessageType
		{
			Warning, Error, Info
		}

		public void ErrorMessage(string msg)
		{
			// Error texts get the "ERROR: " prefix before reaching NewMessage.
			NewMessage(MessageType.Error, "ERROR: " + msg);
		}
		public void ErrorMessage(string msg, string parameters)
		{
			NewMessage(MessageType.Error, "ERROR: " + msg, parameters);
		}
		public void ErrorMessage(string msg, string[] parameters)
		{
			NewMessage(MessageType.Error, "ERROR: " + msg, parameters);
		}

		public void Message(string msg)
		{
			NewMessage(MessageType.Info, msg);
		}
		public void Message(string msg, string parameters)
		{
			NewMessage(MessageType.Info, msg, parameters);
		}
		public void Message(string msg, string[] parameters)
		{
			NewMessage(MessageType.Info, msg, parameters);
		}

		private void NewMessage(MessageType mt, string msg)
		{
			// Every message is built in this order: create a fresh Message, set Type, set
			// Description, then add it to Messages, so Add receives the filled variable.
			AssignVariable(StandardVariables.Message, "new()");
			SetMessageType(mt);
			// The text goes through DelimitText instead of being wrapped in single quotes here.
			AssignVariableProperty(StandardVariables.Message, "Description", msg.DelimitText());
			AddMessage();

		}

		private void NewMessage(MessageType mt, string msg, string parameters)
		{
			AssignVariable(StandardVariables.Message, "new()");
			SetMessageType(mt);
			// parameters is a single comma-separated argument string placed after the quoted text,
			// for example "Format('Saved %1', &Id)".
			AssignVariableProperty(StandardVariables.Message, "Description", "Format('" + msg + "', " + parameters + ")");
			AddMessage();

		}

		private void NewMessage(MessageType mt, string msg, string[] parameters = null)
		{
			AssignVariable(StandardVariables.Message, "new()");
			SetMessageType(mt);
			Tabs();
			Source.Append(StandardVariables.Message.Name);
			Source.Append(".Description = ");
			// With parameters this writes "Description =  format( 'text', p1)"; a null or empty
			// array writes the text in single quotes. A two-argument call binds to the first
			// overload, so this path runs only when an array is passed.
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
			NewLine();
			AddMessage();
		}

		private void SetMessageType(MessageType mt)
		{
			// Every MessageType value has a case; the default branch writes nothing.
			switch (mt)
			{
				case MessageType.Error:
					AssignVariableProperty(StandardVariables.Message, "Type", "MessageTypes.Error");
					break;
				case MessageType.Info:
					AssignVariableProperty(StandardVariables.Message, "Type", "MessageTypes.Info");
					break;
				case MessageType.Warning:
					AssignVariableProperty(StandardVariables.Message, "Type", "MessageTypes.Warning");
					break;
				default:
					break;
			}
		}

		private void AddMessage()
		{
			// Writes "Messages.Add(Message)" using the standard variables' names.
			Tabs();
			Source.Append(StandardVariables.Messages.Name);
			Source.Append(".Add(");
			Source.Append(StandardVariables.Message.Name);
			Source.Append(")");
			NewLine();
		}
		#endregion



	}
}
