/*
 * Resolves variables for the expression code document used in condition handling, normalizing
 * names and assigning types. A name loses its leading ampersand and is fetched from the base
 * provider. It is then typed by the first rule that matches: generic search prefixes force
 * character type, a matching context variable copies its configured definition, and otherwise a
 * _Collection suffix marks it as a collection.
 */
using System;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.BL.Management;
using Artech.Architecture.Common.Services;
using Artech.Architecture.BL.Storage;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Helpers.TransactionStructure;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Entities;
using LanviRa.Utils.ExpressionValidation;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static partial class ConditionsHelper
    {
        private class ToolsCodeDocument : BaseCodeDocument
        {
            public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
            {
                static VariablesProvider()
                {
                    // Set once before the type is first used; GetVariable reads this shared list
                    // on every call.
                    GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };
                }

                public override Variable GetVariable(string variableName)
                {
                    // The name must be non-empty because the first character is indexed; for
                    // example "&GenericFilterX" becomes "GenericFilterX" before lookup.
                    if (variableName[0] == '&')
                    {
                        variableName = variableName.Substring(1);
                    }

                    Variable variable = base.GetVariable(variableName);
                    string[] prefixes = GenericSearchFieldVariableNamePrefixes;

                    for (int i = 0; i < prefixes.Length; i++)
                    {
                        string prefix = prefixes[i];
                        // The prefix test ignores case, so "genericfilterX" is also forced to
                        // character and returned, skipping the context-variable and collection
                        // checks.
                        if (variableName.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            variable.Type = eDBType.CHARACTER;
                            return variable;
                        }
                    }

                    // Context variable names are compared ignoring case; the first match copies
                    // its definition onto the variable and returns it.
                    foreach (IContextVariable cv in GlobalSettings.ContextVariables)
                    {
                        if (variableName.Equals(cv.VariableName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            VariableDefinitionHelper.ContextVariableDefinition(cv).ToVariable(variable);
                            return variable;
                        }
                    }
                    // Unlike the checks above, this suffix test is case-sensitive:
                    // "Items_Collection" is flagged but "Items_collection" is not.
                    if (variableName.EndsWith("_Collection"))
                        variable.IsCollection = true;
                    return variable;
                }
            }
        }
    }
}
