/*
 * Resolves the type of a variable named in a condition expression by taking the base definition
 * and adjusting it by name. A leading '&' is removed first. Names that start with a generic search
 * field prefix become VARCHAR, names equal to a context variable take that context definition, and
 * names ending in "_Collection" are marked as collections. The static constructor fills the prefix
 * list before any lookup runs.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Collections;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.ExpressionValidation;
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static partial class ConditionsHelper
    {
		private partial class ToolsCodeDocument : LanviRa.Utils.ExpressionValidation.BaseCodeDocument
		{
			public partial class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
				static VariablesProvider()
				{
					GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };
				}

				public override Jalnora.Genexus.Common.Variable GetVariable(string variableName)
				{
					Jalnora.Genexus.Common.Variable newVariable;
					// The name must not be empty, because the first character is read directly;
					// without the '&' the prefix and context checks compare bare names.
					if (variableName[0] == '&')
					{
						variableName = variableName.Substring(1);
					}
					newVariable = base.GetVariable(variableName);
					// A prefix match returns at once, so "GenericFilterName" becomes VARCHAR and
					// the context and collection checks never apply to it.
					foreach (string prefix in GenericSearchFieldVariableNamePrefixes)
					{
						if (variableName.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
						{
							newVariable.Type = eDBType.VARCHAR;
							return newVariable;
						}
					}
					// The first context variable whose name matches, ignoring case, overwrites the
					// base definition.
					foreach (IContextVariable contextVariable in GlobalSettings.ContextVariables)
					{
						if (variableName.Equals(contextVariable.VariableName, StringComparison.InvariantCultureIgnoreCase))
						{
							VariableDefinitionHelper.ContextVariableDefinition(contextVariable).ToVariable(newVariable);
							return newVariable;
						}
					}
					// This suffix check is case-sensitive, unlike the prefix and context checks
					// above.
					if (variableName.EndsWith("_Collection"))
					{
						newVariable.IsCollection = true;
					}
					return newVariable;
				}
			}
		}
	}
}
