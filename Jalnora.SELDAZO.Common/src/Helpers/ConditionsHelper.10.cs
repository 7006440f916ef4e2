/*
 * Resolves variable types for expression validation in a code document cached per model.
 * CachedToolsCodeDocument builds each model's ToolsCodeDocument around a new Procedure, and its
 * static constructor stores a new instance in Instance. The nested VariablesProvider takes the
 * base variable and adjusts it by name: generic search-field prefixes make it character, context
 * variables take their configured definition, and names ending in _Collection become collections.
 */
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using System;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils.ExpressionValidation;
using GarmeLin.WorkWithDevices.Framework.Model.Events;
using GarmeLin.WorkWithDevices.Framework.Conditions;
using General = Artech.Architecture.Common.General;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Preview;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static partial class ConditionsHelper
	{
		public class CachedToolsCodeDocument : CacheByModel<ToolsCodeDocument>
		{
			public override string CacheKey => "LanviRaCodeDocument";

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
				public override Jalnora.Genexus.Common.Variable GetVariable(string name)
				{
					string varName;
					// A leading ampersand is optional: "&Foo" is looked up as "Foo", and "Foo" is
					// matched as "&Foo". A lone "&" fails the length check and is used unchanged.
					if (name.Length > 1 && name[0] == '&')
					{
						varName = name;
						name = name.Substring(1);
					}
					else
					{
						varName = "&" + name;
					}

					Jalnora.Genexus.Common.Variable knownVar = base.GetVariable(name);

					// Prefixes are checked first, so a prefixed name that is also a context
					// variable still ends up character.
					string[] knownVariablePrefixes = GenericSearchFieldVariableNamePrefixes;
					for (int i = 0; i < knownVariablePrefixes.Length; i++)
					{
						if (name.StartsWith(knownVariablePrefixes[i], StringComparison.InvariantCultureIgnoreCase))
						{
							knownVar.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
							return knownVar;
						}
					}

					foreach(Jalnora.SELDAZO.Common.Entities.IContextVariable conVar in Jalnora.SELDAZO.Common.Entities.GlobalSettings.ContextVariables)
					{
						if (Strings.EqualsIgnoreCase(varName, conVar.VariableName))
						{
							VariableDefinitionHelper.ContextVariableDefinition(conVar).ToVariable(knownVar);
							return knownVar;
						}
					}

					// This is reached only when no prefix or context variable matched, and the
					// suffix test is case-sensitive.
					if (name.EndsWith("_Collection"))
					{
						knownVar.IsCollection = true;
					}

					return knownVar;
				}

				private static string[] GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };
			}
		}
	}
}
