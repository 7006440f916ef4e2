/*
 * Resolves variable names used in condition expressions into typed variables. A leading '&' is
 * stripped and the base provider's variable is fetched. The first matching rule then wins: one of
 * two generic-search prefixes sets a fixed type, a matching global context variable copies its
 * definition in, and a "_Collection" suffix marks a collection.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.ExpressionValidation;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class ConditionsHelper
	{
		private class ToolsCodeDocument : BaseCodeDocument
		{
			public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
				private static readonly string[] GenericSearchFieldVariableNamePrefixes;

				public override Variable GetVariable(string variableName)
				{
					if (variableName[0] == '&')
					{
						variableName = variableName.Substring(1);
					}
					Variable variable = base.GetVariable(variableName);
					string[] genericSearchFieldVariableNamePrefixes = GenericSearchFieldVariableNamePrefixes;
					for (int i = 0; i < genericSearchFieldVariableNamePrefixes.Length; i++)
					{
						string b = genericSearchFieldVariableNamePrefixes[i];
						// The prefix match ignores case, so "genericfilterName" counts as
						// "GenericFilter" and gets the fixed type.
						if (variableName.StartsWith(b, StringComparison.InvariantCultureIgnoreCase))
						{
							variable.Type = (eDBType)13;
							return variable;
						}
					}
					foreach (IContextVariable current in GlobalSettings.ContextVariables)
					{
						if (!variableName.Equals(current.VariableName, StringComparison.InvariantCultureIgnoreCase))
						{
							continue;
						}
						VariableDefinitionHelper.ContextVariableDefinition(current).ToVariable(variable);
						return variable;
					}
					// This suffix check is case-sensitive, so "Items_collection" stays a
					// non-collection.
					if (!variableName.EndsWith("_Collection"))
					{
						return variable;
					}
					variable.IsCollection = true;
					return variable;
				}

				static VariablesProvider()
				{
					GenericSearchFieldVariableNamePrefixes = new string[2] { "LanviRaGenericSearchField", "GenericFilter" };
				}
			}
		}
	}
}
