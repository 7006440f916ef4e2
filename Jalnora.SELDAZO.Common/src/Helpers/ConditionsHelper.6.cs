/*
 * Supplies a cached code document built over a new procedure, plus a variable provider that types
 * the variables named in condition expressions. The provider reduces each name to a bare form and
 * an ampersand form and asks the base provider for the bare name. It then adjusts the result by
 * rules checked in a fixed order: generic search prefixes first, then configured context
 * variables, then a collection suffix. The first rule that matches returns, so later rules never
 * see that variable.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.ExpressionValidation;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Definition;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using System;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers
{
    
    public static partial class ConditionsHelper
    {
        
        public class CachedToolsCodeDocument : CacheByModel<ToolsCodeDocument>
        {
            /// <summary>
            /// The static constructor assigns the shared Instance once, before the type is first
            /// used.
            /// </summary>
            static CachedToolsCodeDocument()
            {
                Instance = new CachedToolsCodeDocument();
            }

            public override string CacheKey => "LanviRaCodeDocument";

            public override ToolsCodeDocument Create(KBModel model)
            {
                // The document wraps a new Procedure bound to the given model, so its names
                // resolve against that model.
                return new ToolsCodeDocument(new Procedure(model));
            }
        }

        public partial class ToolsCodeDocument : BaseCodeDocument
        {
            public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
            {
                
                private static readonly string[] GenericSearchFieldVariableNamePrefixes = new[] { "LanviRaGenericSearchField", "GenericFilter" };
                
                public override Variable GetVariable(string name)
                {
                    // The bare name goes to the base lookup and the prefix and suffix tests, while
                    // the ampersand form is used for context variables; for example "&Foo" and
                    // "Foo" both give name "Foo" and variableName "&Foo".
                    string variableName;
                    if (name.StartsWith("&"))
                    {
                        variableName = name;
                        name = name.Substring(1);
                    }
                    else
                    {
                        variableName = "&" + name;
                    }
                    Variable variable = base.GetVariable(name);
                    string[] prefixes = GenericSearchFieldVariableNamePrefixes;
                    for (int i = 0; i < prefixes.Length; i++)
                    {
                        string prefix = prefixes[i];
                        // The prefix test ignores case, so "&genericfilterX" becomes BOOLEAN even
                        // if it also ends in "_Collection".
                        if (name.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            variable.Type = Genexus.Common.eDBType.BOOLEAN;
                            return variable;
                        }
                    }
                    foreach (IContextVariable var in Jalnora.SELDAZO.Common.Entities.GlobalSettings.ContextVariables)
                    {
                        // Context variables match on the ampersand form, ignoring case, and their
                        // definition is copied onto the variable.
                        if (Strings.EqualsIgnoreCase(variableName, var.VariableName))
                        {
                            var definition = VariableDefinitionHelper.ContextVariableDefinition(var);
                            definition.ToVariable(variable);
                            return variable;
                        }
                    }
                    // This suffix test is case-sensitive and only sets IsCollection, keeping
                    // whatever type the base lookup gave.
                    if (name.EndsWith("_Collection"))
                    {
                        variable.IsCollection = true;
                        return variable;
                    }
                    return variable;
                }
            }
        }
    }
}
