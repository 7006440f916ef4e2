/*
 * Refines variable definitions so that expressions are validated against the real types of the
 * variables the toolkit generator recognizes. GetVariable starts from the base definition and
 * applies the first rule that matches. Generic search field names get a fixed type. Context
 * variables copy their configured definition. Names ending in "_Collection" become collections.
 * Any other name keeps the base definition unchanged.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.Expressions;
using LanviRa.Utils.ExpressionValidation;
using System;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class ConditionsHelper
    {
            // Clase que provee las definiciones de las variables que identifica el generador de toolkits cuando procesa los
            // objetos del model de Genexus, para que la validación de expresiones sea en base a los tipos reales de las mismas
            private class ToolsCodeDocument : BaseCodeDocument
            {
                public class VariablesProvider : global::LanviRa.Utils.ExpressionValidation.VariablesProvider
                {
                    /// <summary>
                    /// The rules are checked in a fixed order and the first match returns, so a
                    /// context variable whose name ends in "_Collection" takes the context
                    /// definition and is not flagged as a collection.
                    /// </summary>
                    public override Variable GetVariable(string variableName)
                    {
                        Variable v = (Variable)base.GetVariable(variableName);

                        foreach (string prefix in GenericSearchFieldVariableNamePrefixes)
                        {
                            // A leading "&" is added to each prefix and case is ignored, so
                            // "&genericfilterName" matches "GenericFilter" but "GenericFilterName"
                            // without the ampersand does not.
                            if (variableName.StartsWith("&" + prefix, StringComparison.InvariantCultureIgnoreCase))
                            {
                                v.Type = (eDBType)13;

                                return v;
                            }
                        }

                        foreach (var item in GlobalSettings.ContextVariables)
                        {
                            if (string.Equals(variableName, item.VariableName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Context variable names are compared to the whole name, ignoring
                                // case.
                                VariableDefinitionHelper.ContextVariableDefinition(item).ToVariable(v);
                                return v;
                            }
                        }

                        // Unlike the earlier checks, this suffix test is case-sensitive.
                        if (variableName.EndsWith("_Collection"))
                        {
                            v.IsCollection = true;
                            return v;
                        }

                        return v;
                    }

                    /// <summary>
                    /// Fills the two prefixes before the first GetVariable call reads them.
                    /// </summary>
                    static VariablesProvider()
                    {
                        GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField", "GenericFilter" };
                    }
                }
            }
    }
}
