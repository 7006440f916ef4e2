using System;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class ConditionsHelper
	{
		/// <summary>
		/// Helper class which extends the CacheInModelProperty in order to provide an easy way to store the ToolsCodeDocument inside the KBModel.
		/// </summary>
		public class CachedToolsCodeDocument : LanviRa.Utils.CacheInModelProperty<ToolsCodeDocument>
		{
			/// <summary>
			/// Shared instance of the CachedToolsCodeDocument.
			/// </summary>
			public static readonly CachedToolsCodeDocument Instance = new CachedToolsCodeDocument();

			/// <summary>
			/// Cache key used to store the CachedToolsCodeDocument object.
			/// </summary>
			public override string CacheKey
			{
				// One document is cached per model under this key.
				get { return "LanviRaCodeDocument"; }
			}

			/// <summary>
			/// Instantiate a new ToolsCodeDocument object.
			/// </summary>
			/// <param name="model">Model where the ToolsCodeDocument is created.</param>
			/// <returns>Instance of a ToolsCodeDocument.</returns>
			public override ToolsCodeDocument Create(Jalnora.Architecture.Common.Objects.KBModel model)
			{
				return new ToolsCodeDocument(new Jalnora.Genexus.Common.Objects.Procedure(model));
			}
		}

		/// <summary>
		/// Base code document used to validate expressions.
		/// </summary>
		public class ToolsCodeDocument : LanviRa.Utils.ExpressionValidation.BaseCodeDocument
		{
			#region Local classes.
			public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
				private static readonly string[] GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };

				#region methods.
				/// <summary>
				/// Gets a variable with the definition known in the code in this document, by its name.
				/// </summary>
				/// <param name="name">Variable's name.</param>
				/// <returns>The variable (if found in document); null otherwise.</returns>
				public override Jalnora.Genexus.Common.Variable GetVariable(string name)
				{
					Jalnora.Genexus.Common.Variable u = null;
					bool bfound;
					string itemNameWithPrefix;
					// An empty name throws here because the first character is read before any
					// length check. Names may arrive with or without "&", so both forms are built.
					if (name[0] == '&')
					{
						itemNameWithPrefix = name;
						//get the name without the prefix
						name = name.Substring(1);
					}
					else
					{
						//all of the global variables are registered with the prefix "&"
						//but the where clause conditions use the variables without prefix
						itemNameWithPrefix = "&" + name;
					}

					u = base.GetVariable(name, out bfound);
					// When the base lookup reports not found, its result is returned as is, with
					// no typing applied.
					if (!bfound)
					{
						return u;
					}

					//variables of the generic search fields
					foreach (string pref in GenericSearchFieldVariableNamePrefixes)
					{
						if (name.StartsWith(pref, StringComparison.InvariantCultureIgnoreCase))
						{
							u.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
							return u;
						}
					}

					//Look into the context variables
					foreach (Entities.IContextVariable icv in Entities.GlobalSettings.GetContextVariables(base.m_Model))
					{
						// Context variables are registered with "&", so the match uses the
						// prefixed form. The base lookup used the bare name. The comparison
						// ignores case.
						if (LanviRa.Utils.Helpers.Strings.EqualsIgnoreCase(itemNameWithPrefix, icv.VariableName))
						{
							VariableDefinitionHelper.ContextVariableDefinition(icv).ToVariable(u);
							return u;
						}
					}

					// This suffix test is case-sensitive, unlike the prefix test above.
					// "X_collection" is not marked as a collection.
					if (name.EndsWith("_Collection"))
					{
						u.IsCollection = true;
					}
					return u;
				}
				#endregion
			}
			#endregion
		}
	}
}
