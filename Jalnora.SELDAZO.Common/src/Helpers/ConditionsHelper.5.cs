/*
 * Supplies a code document through a cache base keyed in the model, creating it from a new
 * Procedure on that model, and resolves variable names for it. Lookup first normalizes the
 * ampersand prefix and fetches the base variable. It then adjusts that variable: generic search
 * prefixes force CHARACTER, a matching context variable copies its definition, and a _Collection
 * suffix marks it as a collection.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.ExpressionValidation;
using System;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static partial class ConditionsHelper
	{
		public class CachedToolsCodeDocument : CacheInModelProperty<ToolsCodeDocument>
		{
			public override string CacheKey { get { return "LanviRaCodeDocument"; } }

			public override ToolsCodeDocument Create(KBModel model)
			{
				return new ToolsCodeDocument(new Procedure(model));
			}
			static CachedToolsCodeDocument()
			{
				Instance = new CachedToolsCodeDocument();
			}
		}

		public partial class ToolsCodeDocument : BaseCodeDocument
		{
			public partial class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{

				public override Variable GetVariable(string name)
				{
					string variableName;
					Variable variable = null;

					// The base lookup uses the bare name, while context variables are compared in
					// the '&' form. For example, "&Code" and "Code" both look up "Code" and
					// compare as "&Code".
					if (name[0] == '&')
					{
						variableName = name;
						name = name.Substring(1);
					}
					else
					{
						variableName = "&" + name;
					}

					variable = (Variable)base.GetVariable(name);
					var prefixes = GenericSearchFieldVariableNamePrefixes;

					// Generic search field prefixes win over context variables and the collection
					// suffix; such variables are always typed as CHARACTER.
					foreach (var prefixe in prefixes)
					{
						if (name.StartsWith(prefixe, StringComparison.InvariantCultureIgnoreCase))
						{
							variable.Type = eDBType.CHARACTER;
							return variable;
						}
					}

					foreach (var contextVariable in Jalnora.SELDAZO.Common.Entities.GlobalSettings.GetContextVariables(m_Model))
					{
						if (Strings.EqualsIgnoreCase(variableName, contextVariable.VariableName))
						{
							VariableDefinitionHelper.ContextVariableDefinition(contextVariable).ToVariable(variable);
							return variable;
						}
					}

					// This suffix test is case-sensitive and runs only when neither a prefix nor a
					// context variable matched.
					if (name.EndsWith("_Collection"))
					{
						variable.IsCollection = true;
						return variable;
					}

					return variable;
				}

				static VariablesProvider()
				{
                 GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };
				}
			}
		}
	}
}
