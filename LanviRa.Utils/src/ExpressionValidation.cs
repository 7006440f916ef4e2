/*
 * Checks expression text (assignments, single conditions and condition lists) with a
 * ParserManager, and copies the parser output into a message collection when validation fails.
 * Parsing runs against either a KBObject or a code document. VariablesProvider and
 * BaseCodeDocument let an expression see one object's variables part: they answer name lookups
 * without regard to case and serve no other provider. The List<string> path turns each error into
 * a "code: text" line, with a position when one is known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Architecture.Language.Parser;
using Artech.Common.Diagnostics;
using Artech.Common.Language.Parser;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Providers;
using LanviRa.Utils.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace LanviRa.Utils
{
	public static class ExpressionValidation
	{
		public class VariablesProvider : IVariablesProvider, ICodeDocumentInfoProvider
		{
			public readonly KBObject KBObject;
			protected readonly VariablesPart m_variablesPart;

			public IEnumerable<Variable> Variables => m_variablesPart.Variables;

			public Variable GetVariable(string name, out bool isUndefined)
			{
				Variable v = Variables.FirstOrDefault(x => x.Name.EqualsIgnoreCase(name));
				isUndefined = (v == null);
				// An unknown name gets a new Variable for the same part and sets isUndefined to
				// true, so callers never receive null.
				if (isUndefined)
					v = new Variable(name, m_variablesPart);
				return v;
			}

			public virtual Variable GetVariable(string name)
			{
				bool b;
				return GetVariable(name, out b);
			}

			/// <summary>
			/// The id is not used; each call returns a new Variable for the part.
			/// </summary>
			public virtual Variable GetVariable(int id)
			{
				return new Variable(m_variablesPart);
			}

			/// <summary>
			/// Wraps the object that KBObjectUtils.New makes for this model with the Procedure
			/// class.
			/// </summary>
			public VariablesProvider(KBModel model) : this(KBObjectUtils.New(model, ObjClass.Procedure)) { }

			public VariablesProvider(KBObject kbobject)
			{
				this.KBObject = kbobject;
				m_variablesPart = kbobject.Parts.Get<VariablesPart>();
			}
		}
		public class BaseCodeDocument : ICodeDocument
		{
			readonly VariablesProvider m_variablesProvider;

			public KBModel Model => m_variablesProvider.KBObject.Model;

			public Guid ObjectType => m_variablesProvider.KBObject.Type;

			public Guid PartType { get; }

			/// <summary>
			/// Reading ParserInfo always throws, so callers must not need it.
			/// </summary>
			public ParserInfo ParserInfo => throw new NotSupportedException();

			public KBObject KBObject => m_variablesProvider.KBObject;

			public BaseCodeDocument(VariablesProvider variablesProvider)
			{
				PartType = typeof(SourcePart).GUID;
				this.m_variablesProvider = variablesProvider;
			}

			public T GetInfoProvider<T>() where T : class, ICodeDocumentInfoProvider
			{
				// Only a request for IVariablesProvider is served; any other provider type gets
				// null.
				if (typeof(T) == typeof(IVariablesProvider))
					return (m_variablesProvider as T);
				else
					return null;
			}
		}

		public static bool ValidAssignment(string assignment, KBObject kbObject, List<string> messages)
		{
			// Uses Context.Model, not the object's model.
			return IsValid(Context.Model, ParserType.ObjectAssignment, assignment, kbObject, messages);
		}

		public static bool ValidCondition(KBModel model, string condition, KBObject kbObject, OutputMessages messages)
		{
			return IsValid(model, ParserType.Condition, condition, kbObject, messages);
		}

		public static bool ValidCondition(KBModel model, string condition, ICodeDocument codeDocument, OutputMessages messages)
		{
			return IsValid(model, ParserType.Condition, condition, codeDocument, messages);
		}

		public static bool ValidConditions(KBModel model, string condition, KBObject kbObject, OutputMessages messages)
		{
			return IsValid(model, ParserType.ConditionList, condition, kbObject, messages);
		}

		public static bool ValidConditions(KBModel model, string condition, ICodeDocument codeDocument, OutputMessages messages)
		{
			return IsValid(model, ParserType.ConditionList, condition, codeDocument, messages);
		}

		public static bool IsValid(KBModel model, ParserType expressionType, string expression, ICodeDocument codeDocument, OutputMessages messages)
		{
			ParserManager pm = new ParserManager();
			// Output is copied only on failure, so messages from a successful parse are dropped.
			if (!pm.Validate(new ParserInfo(model, expressionType) { CodeDocument = codeDocument }, expression))
			{
				messages.AddRange(pm.Output);
				return false;
			}
			return true;
		}

		public static bool IsValid(KBModel model, ParserType expressionType, string expression, KBObject kbObject, OutputMessages messages)
		{
			ParserManager pm = new ParserManager();
			// The model argument is not used here; the ParserInfo is built from the object.
			if (!pm.Validate(new ParserInfo(kbObject, expressionType), expression))
			{
				messages.AddRange(pm.Output);
				return false;
			}
			return true;
		}

		private static bool IsValid(KBModel model, ParserType expressionType, string expression, KBObject kbObject, List<string> messages)
		{
			OutputMessages outputMessages = new OutputMessages();
			bool result = IsValid(model, expressionType, expression, kbObject, outputMessages);
			foreach (BaseMessage output in outputMessages)
			{
				if (output is OutputError)
				{
					OutputError outputError = (OutputError)output;
					string outputMessage = outputError.ErrorCode + ": " + output.Text;
					if (outputError.Position is SourceCodePosition)
					{
						SourceCodePosition position = (SourceCodePosition)outputError.Position;
						outputMessage += string.Format(" at line {0}, position {1}", position.Line, position.Char);
					}
					messages.Add(outputMessage);
				}
				else
				{
					// Non-error messages keep only their text.
					messages.Add(output.Text);
				}
			}
			return result;
		}
	}
}
