/*
 * Builds typed variables for condition expressions. The base provider makes each variable first. A
 * name starting with "&" plus a generic search prefix, compared without case, gets a fixed
 * eDBType. A name matching a configured context variable takes that definition. The first rule
 * that matches returns, so the order sets precedence.
 */
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using LanviRa.Utils.ExpressionValidation;
using System;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class ConditionsHelper
	{
		private class ToolsCodeDocument : BaseCodeDocument
		{
			public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
				private static readonly string[] GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };

				public override Variable GetVariable(string variableName)
				{
					var result = base.GetVariable(variableName);

					foreach (var prefix in GenericSearchFieldVariableNamePrefixes)
					{
						if (variableName.StartsWith("&" + prefix, StringComparison.InvariantCultureIgnoreCase))
						{
							result.Type = (eDBType)13;
							return result;
						}
					}

					foreach (IContextVariable conditionalVariable in Entities.GlobalSettings.ContextVariables)
					{
						if (variableName.Equals(conditionalVariable.VariableName, StringComparison.InvariantCultureIgnoreCase))
						{
							VariableDefinitionHelper.ContextVariableDefinition(conditionalVariable).ToVariable(result);
							return result;
						}
					}

					// This suffix check is case-sensitive, unlike the checks above, and is reached
					// only when no prefix or context variable matched.
					if (variableName.EndsWith("_Collection"))
					{
						result.IsCollection = true;
					}

					return result;
				}
			}
		}
	}
}
