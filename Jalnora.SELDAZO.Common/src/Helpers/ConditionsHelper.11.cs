/*
 * Resolves variable names in expressions to typed variables. The name loses a leading ampersand,
 * the base provider builds the variable, and then the first matching rule adjusts it and returns
 * it. The rules are checked in order: search-field prefixes, then configured context variables,
 * then a collection suffix.
 */
using System;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.ExpressionValidation;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static partial class ConditionsHelper
	{
		private class ToolsCodeDocument : LanviRa.Utils.ExpressionValidation.BaseCodeDocument
		{
			public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
				private static readonly string[] GenericSearchFieldVariableNamePrefixes = { "LanviRaGenericSearchField", "GenericFilter" };

				public override Variable GetVariable(string variableName)
				{
					if (variableName.StartsWith("&"))
					{
						variableName = variableName.Substring(1);
					}

					Variable variable = base.GetVariable(variableName);

					// Prefixes are compared ignoring case, so "&genericfilterName" matches too,
					// and no later rule is checked.
					foreach (string prefix in GenericSearchFieldVariableNamePrefixes)
					{
						if (variableName.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
						{
							//If starts with one of these search fields variables, it is a character type
							variable.Type = Genexus.Common.eDBType.CHARACTER;
							return variable;
						}
					}

					// A context variable with the same name, ignoring case, copies its definition
					// onto the variable.
					foreach (IContextVariable contextVariable in GlobalSettings.ContextVariables)
					{
						if (variableName.Equals(contextVariable.VariableName, StringComparison.InvariantCultureIgnoreCase))
						{
							VariableDefinitionHelper.ContextVariableDefinition(contextVariable).ToVariable(variable);
							return variable;
						}
					}

					// Unlike the checks above, this suffix test is case-sensitive, so
					// "Items_Collection" becomes a collection and "Items_collection" stays scalar.
					if (variableName.EndsWith("_Collection"))
					{
						variable.IsCollection = true;
						return variable;
					}


					return variable;
				}
			}
		}
	}
}
