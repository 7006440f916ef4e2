/*
 * Provides a code document built on a new Procedure for a model, stored under a constant cache
 * key, and a variable provider that resolves names against base variables. It then adjusts the
 * resolved variable by generic-search prefix, by matching context variable, or by a collection
 * suffix.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.ExpressionValidation;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static partial class ConditionsHelper
	{
		public partial class CachedToolsCodeDocument : CacheByModel<ToolsCodeDocument>
		{
			public override string CacheKey
			{
				get
				{
					return "LanviRaCodeDocument";
				}
			}

			public override ToolsCodeDocument Create(KBModel model)
			{
				return new ToolsCodeDocument(new Procedure(model));
			}

			public CachedToolsCodeDocument()
			{
				k9BAIOfJFwISa54bRehV(this);
			}

			static CachedToolsCodeDocument()
			{
				// A single shared instance is created once, when the class is first used.
				Instance = new CachedToolsCodeDocument();
			}
		}

		public partial class ToolsCodeDocument : BaseCodeDocument
		{
			public partial class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
				/// <summary>
				/// Checks run in a fixed order and the first match returns. Prefix matches win over
				/// context variables, which win over the suffix. For example,
				/// "&amp;GenericFilterName" becomes "GenericFilterName" and matches the
				/// "GenericFilter" prefix case-insensitively, so its type is overridden.
				/// </summary>
				public override Jalnora.Genexus.Common.Variable GetVariable(string name)
				{
					string variableName;
					// Both forms are kept. The '&'-prefixed form is compared with context variable
					// names, and the bare form is used for the base lookup and the prefix and
					// suffix tests.
					if (name[0] != '&')
					{
						variableName = "&" + name;
					}
					else
					{
						variableName = name;
						name = name.Substring(1);
					}
					Jalnora.Genexus.Common.Variable variable = base.GetVariable(name);
					foreach (string prefix in GenericSearchFieldVariableNamePrefixes)
					{
						if (name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
						{
							variable.Type = (eDBType)13;
							return variable;
						}
					}
					foreach (IContextVariable contextVariable in GlobalSettings.ContextVariables)
					{
						if (Strings.EqualsIgnoreCase(variableName, contextVariable.VariableName))
						{
							VariableDefinitionHelper.ContextVariableDefinition(contextVariable).ToVariable(variable);
							return variable;
						}
					}
					// Unlike the prefix test, this suffix test is case-sensitive.
					if (name.EndsWith("_Collection"))
					{
						variable.IsCollection = true;
					}
					return variable;
				}

				static VariablesProvider()
				{
					GenericSearchFieldVariableNamePrefixes = new string[]
					{
						"LanviRaGenericSearchField",
						"GenericFilter"
					};
				}
			}
		}
	}
}
