/*
 * Resolves variables for expression validation by taking the variable from the base provider and
 * adjusting it by name. A name made of "&" plus one of the generic search or filter prefixes gets
 * type code 13. A name equal to a global context variable takes that variable's definition. Any
 * other name ending in "_Collection" is marked as a collection. The first match wins, and the same
 * variable object is returned on every path.
 */
using System;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Utils.ExpressionValidation;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers.SDT;
using LanviRa.Resources;
using LanviRa.Resources.BaseComponents;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class ConditionsHelper
    {
        private class ToolsCodeDocument : BaseCodeDocument
        {

            public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
            {
                public override Genexus.Common.Variable GetVariable(string variableName)
                {
                    Genexus.Common.Variable variableResult = base.GetVariable(variableName);
                    string[] variablePrefixes = GenericSearchFieldVariableNamePrefixes;
                    for (int i = 0; i < variablePrefixes.Length; i++)
                    {
                        string variablePrefix = variablePrefixes[i];
                        // The prefix match ignores case and needs the leading "&", so
                        // "&genericfilterDate" matches but "GenericFilterDate" does not.
                        if (variableName.StartsWith("&" + variablePrefix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            variableResult.Type = (Genexus.Common.eDBType)13;
                            return variableResult;
                        }
                    }
              
                    // Context variable names are compared with the whole requested name, ignoring
                    // case and adding no "&". A match therefore needs VariableName to have the
                    // same form, including any "&".
                    foreach (IContextVariable variable in GlobalSettings.ContextVariables)
                    {
                        if (variableName.Equals(variable.VariableName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            VariableDefinition variableDefinition = VariableDefinitionHelper.ContextVariableDefinition(variable);
                            variableDefinition.ToVariable(variableResult);
                            return variableResult;
                        }
                    }
                    // This is reached only when no prefix or context variable matched. The suffix
                    // test is case-sensitive and keeps the base type, so "&Items_Collection" only
                    // gains IsCollection.
                    if (variableName.EndsWith("_Collection"))
                    {
                        variableResult.IsCollection = true;
                    }
                    return variableResult;
                }

                private static readonly string[] GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };

            }
        }
    }
}
