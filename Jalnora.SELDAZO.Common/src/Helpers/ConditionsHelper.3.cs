/*
 * Caches one code document per model and resolves variable names used in conditions.
 * CachedToolsCodeDocument builds a ToolsCodeDocument over a new Procedure for the model and stores
 * it under a fixed cache key. Its VariablesProvider looks a name up through the base provider and,
 * when the base sets isSpec, adjusts the result by name prefix, context variable or "_Collection"
 * suffix.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.ExpressionValidation;
using LanviRa.Utils.Helpers;
using System.Runtime.CompilerServices;


namespace Jalnora.SELDAZO.Common.Helpers
{  
	public static class ConditionsHelper
	{
		

		public class CachedToolsCodeDocument : CacheInModelProperty<ToolsCodeDocument>
		{
			public override string CacheKey
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{ return "LanviRaCodeDocument"; }
			}
		
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override ToolsCodeDocument Create(KBModel model)
			{
				return new ToolsCodeDocument(new Procedure(model));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			static CachedToolsCodeDocument()
			{
				Instance = new CachedToolsCodeDocument();
			}
		}
		
		public partial class ToolsCodeDocument : BaseCodeDocument
		{ 
			public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
				/// <summary>
				/// Type given to spec variables whose names start with a generic search prefix.
				/// </summary>
				private const eDBType GenericSearchFieldType = (eDBType)13;
				
				[MethodImpl(MethodImplOptions.NoInlining)]
				static VariablesProvider()
				{
					GenericSearchFieldVariableNamePrefixes = new string[] {"LanviRaGenericSearchField", "GenericFilter"};
				}

				[MethodImpl(MethodImplOptions.NoInlining)]
				public override Variable GetVariable(string name)
				{
					string ampersandName;
					
					// Names may come with or without the leading ampersand: the base lookup gets
					// the bare name, and the context check uses the ampersand form.
					if (name[0] == '&')
					{
						ampersandName = name;
						name = name.Substring(1);
					}
					else
					{
						ampersandName = "&" + name;
					}
					
					var variable = base.GetVariable(name, out var isSpec);
					
					// Variables the base does not mark as spec are returned unchanged.
					if (!isSpec)
						return variable;
					
					var variablePrefixes = GenericSearchFieldVariableNamePrefixes;
					for (int i = 0; i < variablePrefixes.Length; i++)
					{
						var prefix = variablePrefixes[i];
						// The match ignores case, so "genericfilterX" matches "GenericFilter"; a
						// match returns at once and skips the context and suffix checks.
						if (!name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
							continue;
						
						variable.Type = GenericSearchFieldType;
						return variable;
					}
					
					// Context variable names are compared with the ampersand form, ignoring case;
					// the first match copies its definition onto the variable.
					foreach (var cVar in GlobalSettings.GetContextVariables(m_Model))
					{
						if (!Strings.EqualsIgnoreCase(ampersandName, cVar.VariableName))
							continue;
						
						VariableDefinitionHelper.ContextVariableDefinition(cVar).ToVariable(variable);
						return variable;
					}
					
					// This check is case-sensitive: "Items_Collection" becomes a collection, but
					// "Items_collection" does not.
					if (name.EndsWith("_Collection"))
					{
						variable.IsCollection = true;
					}
					
					return variable;
				}
			}
		}
	}
}
