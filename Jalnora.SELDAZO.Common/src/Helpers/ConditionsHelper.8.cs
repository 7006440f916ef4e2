/*
 * Supplies a per-model cached code document built around a new Procedure, and a variables provider
 * that resolves variable names for it. GetVariable accepts a name with or without a leading '&',
 * fetches the base variable, then applies the first matching override: a generic search-field
 * prefix forces a fixed type, a matching context variable copies its definition, and a
 * "_Collection" suffix marks a collection. When no override matches, the base variable is returned
 * unchanged.
 */
using System;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Diagnostics;
using LanviRa.Utils;
using LanviRa.Utils.EncryptionInfo;
using LanviRa.Utils.Metadata;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.ExpressionValidation;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static partial class ConditionsHelper
    {
        public class CachedToolsCodeDocument : CacheByModel<ToolsCodeDocument>
        {
            /// <summary>
            /// The static constructor assigns the shared instance when the type is first used.
            /// </summary>
            static CachedToolsCodeDocument()
            {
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
            /// Each model gets its own document, wrapping a new Procedure created for that model.
            /// </summary>
            public override ToolsCodeDocument Create(KBModel model)
            {
                return new ToolsCodeDocument(new Procedure(model));
            }
        }

        /// <summary>
        /// Code document to be used at validating and extracting variables.
        /// </summary>
        public partial class ToolsCodeDocument : BaseCodeDocument
		{
            public partial class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
			{
                static VariablesProvider()
                {
                    // GetVariable compares these prefixes against the name without '&', ignoring
                    // case.
                    GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };
                }

                public override Variable GetVariable(string name)
                {
                    string variableName;
                    // Expects a non-empty name; both "&Foo" and "Foo" end up as variableName
                    // "&Foo" and name "Foo".
                    if (name[0] == '&')
                    {
                        variableName = name;
                        name = name.Substring(1);
                    }
                    else
                    {
                        variableName = "&" + name;
                    }

                    // The base lookup always receives the name without '&'.
                    Variable var = base.GetVariable(name);

                    string[] searchFieldNamePrefixes = GenericSearchFieldVariableNamePrefixes;

                    for (int i = 0; i < searchFieldNamePrefixes.Length; i++)
					{
                        string searchFieldPrefix = searchFieldNamePrefixes[i];
                        // For example, "genericfilterCustomer" matches "GenericFilter" because
                        // case is ignored.
                        if (name.StartsWith(searchFieldPrefix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The fixed type is set without any further checks, so context
                            // variables and the collection suffix are not considered.
                            var.Type = (eDBType)13;
                            return var;
                        }
					}

                    foreach (IContextVariable var2 in GlobalSettings.ContextVariables)
                    {
                        // Context variables are matched on the '&' form, ignoring case; the first
                        // match writes its definition into var.
                        if (Strings.EqualsIgnoreCase(variableName, var2.VariableName))
                        {
                            VariableDefinitionHelper.ContextVariableDefinition(var2).ToVariable(var);
                            return var;
                        }
                    }

                    // This suffix check is case-sensitive and is reached only when no earlier rule
                    // returned.
                    if (name.EndsWith("_Collection"))
                    {
                        var.IsCollection = true;
                    }
                    return var;
                }
            }
        }
    }
}
