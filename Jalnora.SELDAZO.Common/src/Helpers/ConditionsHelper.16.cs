/*
 * Resolves variable names found in condition expressions into typed variable definitions for
 * expression validation. A nested provider strips a leading '&' and fetches the base definition.
 * It then applies the first matching rule: a generic-search prefix forces a fixed type, a global
 * context variable copies its definition, and a "_Collection" suffix sets the collection flag.
 * Otherwise the base definition is returned unchanged.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Attributes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Layout;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Expressions;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using ToolsHelper = LanviRa.Utils;
using ToolsExpressionVsalidation = LanviRa.Utils.ExpressionValidation;
using ToolsDataModel = LanviRa.Utils.DataModel;
namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class ConditionsHelper
	{
		class ToolsCodeDocument: ToolsExpressionVsalidation.BaseCodeDocument
		{
			public class VariablesProvider : ToolsExpressionVsalidation.VariablesProvider
			{
				static VariablesProvider()
				{
					// This list is set once in the static constructor, so it is filled before any
					// lookup. Names are matched as case-insensitive prefixes, so
					// "genericfilterName" counts.
					GenericSearchFieldVariableNamePrefixes = new string[]
					{
						"LanviRaGenericSearchField",
						"GenericFilter"
					};
				}
				/// <summary>
				/// Function to check valid variable.
				/// </summary>
				/// <param name="variableName">Variable name.</param>
				/// <returns>True if variable name valid.</returns>
				[MethodImpl(MethodImplOptions.NoInlining)]
				public override Jalnora.Genexus.Common.Variable GetVariable(string variableName)
				{
					// Dropping the '&' lets "&Total" and "Total" resolve the same way in the base
					// lookup and in every name check below.
					if (variableName[0] == '&')
					{
						variableName = variableName.Substring(1);
					}
					Jalnora.Genexus.Common.Variable variable = base.GetVariable(variableName);
					// Prefixes are tested before context variables, so a context variable whose
					// name starts with a prefix gets the fixed type rather than its own
					// definition.
					foreach (string prefix in GenericSearchFieldVariableNamePrefixes)
					{
						if (variableName.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
						{
							variable.Type = (eDBType)13;
							return variable;
						}
					}
					// The whole name must match, ignoring case. The context definition is written
					// onto the variable that the base lookup returned.
					foreach (IContextVariable current in GlobalSettings.ContextVariables)
					{
						if (variableName.Equals(current.VariableName, StringComparison.InvariantCultureIgnoreCase))
						{
							VariableDefinitionHelper.ContextVariableDefinition(current).ToVariable(variable);
							return variable;
						}
					}
					// This test is ordinal and case-sensitive, unlike the earlier checks, so
					// "Items_collection" is not marked.
					if (variableName.EndsWith("_Collection"))
					{
						variable.IsCollection = true;
					}
					return variable;
				}
			}
		}
	}
}
