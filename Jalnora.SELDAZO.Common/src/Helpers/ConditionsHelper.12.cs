/*
 * Resolves variable names used in condition expressions, starting from the base provider's
 * variable and changing its type or collection flag by name pattern. The static constructor sets
 * the generic search prefixes that GetVariable checks. GetVariable strips a leading '&' and
 * fetches the base variable. A matching prefix then forces VARCHAR, a matching context variable
 * copies its definition, and a "_Collection" suffix marks a collection.
 */
using System;
using System.Runtime.CompilerServices;
using LanviRa.Utils.ExpressionValidation;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static partial class ConditionsHelper
	{
		partial class ToolsCodeDocument : BaseCodeDocument
		{

			#region VariablesProvider
			public partial class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
				static VariablesProvider()
				{
					// Any variable name starting with one of these prefixes, in any letter case,
					// is typed as VARCHAR by GetVariable.
					GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };
				}

				[MethodImpl(MethodImplOptions.NoInlining)]
				public override Variable GetVariable(string variableName)
				{
					Variable variable;
					// Stripping the '&' lets "&GenericFilterX" and "GenericFilterX" resolve alike,
					// both for the base lookup and for the name checks below.
					if (variableName[0] == '&')
					{
						variableName = variableName.Substring(1);
					}
					variable = base.GetVariable(variableName);

					// The checks run in order and the first two return at once, so a prefixed or
					// context variable never gets the collection flag.
					var startWithSearchSpecialVariables = (string[])GenericSearchFieldVariableNamePrefixes;
					for (int i = 0; i < startWithSearchSpecialVariables.Length; i++)
					{
						string name = startWithSearchSpecialVariables[i];
						if (variableName.StartsWith(name, StringComparison.InvariantCultureIgnoreCase))
						{
							variable.Type = eDBType.VARCHAR;
							return variable;
						}
					}

					foreach (IContextVariable contextVariable in GlobalSettings.ContextVariables)
					{
						if (variableName.Equals(contextVariable.VariableName, StringComparison.InvariantCultureIgnoreCase))
						{
							VariableDefinitionHelper.ContextVariableDefinition(contextVariable).ToVariable(variable);
							return variable;
						}
					}

					// This suffix check is case-sensitive, unlike the comparisons above.
					if (variableName.EndsWith("_Collection"))
					{
						variable.IsCollection = true;
					}
					return variable;
				}
			}
			#endregion
		}
	}
}
