/*
 * Supplies a per-model cached code document whose variables provider decides each variable's type
 * for expression validation. The cache builds the document once per model around a new procedure
 * object. Variable lookup strips or adds the leading ampersand and asks the base provider first.
 * It then applies three overrides in turn: generic search-field prefixes, configured context
 * variables, and the collection suffix.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static partial class ConditionsHelper
	{
		public class CachedToolsCodeDocument : CacheByModel<ToolsCodeDocument>
		{
			static CachedToolsCodeDocument()
			{
				// Registers the single cache instance when the class is first used.
				Instance = new CachedToolsCodeDocument();
			}

			public override string CacheKey
			{
				get
				{
					return "LanviRaCodeDocument";
				}
			}

			/// <summary>
			/// Builds the document around a new empty procedure in the given model.
			/// </summary>
			public override ToolsCodeDocument Create(KBModel model)
			{
				return new ToolsCodeDocument(new Jalnora.Genexus.Common.Objects.Procedure(model));
			}
		}

		public partial class ToolsCodeDocument : LanviRa.Utils.ExpressionValidation.BaseCodeDocument
		{
			public partial class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
				static VariablesProvider()
				{
					// Names starting with either prefix, in any case, are treated as free-text
					// filter fields.
					GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };
				}

				public override Variable GetVariable(string name)
				{
					string contextVariableName;
					// Keeps two forms of the name, for example "&CustomerId" gives name
					// "CustomerId" for the base lookup and "&CustomerId" for matching context
					// variables.
					if (name[0] == '&')
					{
						contextVariableName = name;
						name = name.Substring(1);
					}
					else
						contextVariableName = "&" + name;

					Variable var = base.GetVariable(name);

					foreach (string prefix in GenericSearchFieldVariableNamePrefixes)
					{
						// A prefix match forces VARCHAR and returns at once, so context
						// definitions and the collection suffix are not applied;
						// "genericfilterName" matches here.
						if (name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
						{
							var.Type = eDBType.VARCHAR;
							return var;
						}
					}

					var enumerator = GlobalSettings.ContextVariables.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							IContextVariable preContext = enumerator.Current;
							// The first context variable whose name matches case-insensitively
							// copies its definition onto the variable, which is returned without
							// the suffix check.
							if (LanviRa.Utils.Strings.EqualsIgnoreCase(contextVariableName, preContext.VariableName))
							{
								VariableDefinitionHelper.ContextVariableDefinition(preContext).ToVariable(var);
								return var;
							}
						}
					}
					finally
					{
						// Disposes the enumerator even when a match returns early or the
						// definition lookup throws.
						if (enumerator != null) enumerator.Dispose();
					}

					// This suffix check is case-sensitive, so "Items_collection" is not marked as
					// a collection.
					if (name.EndsWith("_Collection"))
						var.IsCollection = true;
					return var;
				}
			}
		}
	}
}
