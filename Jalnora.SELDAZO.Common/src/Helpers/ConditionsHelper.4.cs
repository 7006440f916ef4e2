/*
 * Supplies expression validation with a variable provider that sits on a Procedure, plus one
 * cached code document per model. GetVariable strips or adds the leading ampersand and fetches the
 * base variable. It then adjusts that variable by the first rule that matches: a generic search or
 * filter prefix makes it VARCHAR, and a matching context variable from global settings copies that
 * definition. If neither matches, a _Collection suffix marks it as a collection.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.ExpressionValidation;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static partial class ConditionsHelper
    {
        public partial class ToolsCodeDocument : BaseCodeDocument
        {
            public class VariablesProvider : LanviRa.Utils.ExpressionValidation.VariablesProvider
            {
                /// <summary>
                /// Compared case-insensitively against the start of the name without its ampersand.
                /// </summary>
                private static string[] GenericSearchFieldVariableNamePrefixes;

                static VariablesProvider()
                {
                    GenericSearchFieldVariableNamePrefixes = new string[] { "LanviRaGenericSearchField","GenericFilter"  };
                }

                public override Variable GetVariable(string name)
                {
                    string fullName;

                    // An empty name makes name[0] throw IndexOutOfRangeException. "&Customer"
                    // gives fullName "&Customer" and name "Customer", and "Customer" gives the
                    // same pair.
                    if (name[0] == '&')
                    {
                        fullName = name;
                        name = name.Substring(1);
                    }
                    else
                    {
                        fullName = "&" + name;
                    }

                    // The base lookup always receives the name without the ampersand.
                    Variable variable = base.GetVariable(name);

                    // Generic search and filter variables are typed as text (VARCHAR, as they are
                    // declared), and this check comes before the context variable lookup.
                    foreach (var varPrefix in GenericSearchFieldVariableNamePrefixes)
                    {
                        if (name.StartsWith(varPrefix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            variable.Type = eDBType.VARCHAR;
                            return variable;
                        }
                    }

                    // Context variable names include the ampersand, so fullName is compared,
                    // ignoring case. The first match wins.
                    foreach (IContextVariable contextVar in GlobalSettings.GetContextVariables(m_Model))
                    {
                        if (Strings.EqualsIgnoreCase(fullName, contextVar.VariableName))
                        {
                            VariableDefinitionHelper.ContextVariableDefinition(contextVar).ToVariable(variable);
                            return variable;
                        }
                    }

                    // Checked only when neither rule above returned, and the check is
                    // case-sensitive: "Items_Collection" matches, "Items_collection" does not.
                    if (name.EndsWith("_Collection")) variable.IsCollection = true;

                    return variable;
                }

                public VariablesProvider(Procedure procedure):base(procedure) {}
            }
        }

        /// <summary>
        /// Caches a ToolsCodeDocument in the model under a fixed key.
        /// </summary>
        public class CachedToolsCodeDocument : CacheInModelProperty<ToolsCodeDocument>
        {
            public override string CacheKey
            {
                get { return "LanviRaCodeDocument"; }
            }

            /// <summary>
            /// Each created document sits on a new Procedure in that model.
            /// </summary>
            public override ToolsCodeDocument Create(KBModel model)
            {
                return new ToolsCodeDocument(new Procedure(model));
            }
            static CachedToolsCodeDocument() { Instance = new CachedToolsCodeDocument(); }
        }
    }
}
