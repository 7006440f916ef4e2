using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using LanviRa.Resources;
using LanviRa.Utils;
using Environment = System.Environment;
using LanviRa.Utils.Helpers;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class DataItemWithPillsHelper
    {
        private const string PillCollectionVariableName = "PillCollection";
        private const string PillVariableName = "Pill";
        private const string PillProviderFolder = "DomainPillProviders";

        public static bool HasPills(this IDataItemWithPills item)
        {
            // True when at least one conditional pill is configured or a provider is set; either
            // source alone is enough for the gated emitters to produce output.
            return item.ConditionalPills?.Pills.Any() == true || item.PillProvider != null;
        }

        /// <summary>
        /// Adds a hidden, read-only grid column bound to the pills column variable, which
        /// AppendLoadEventAfterAttributePillLoad fills with the collection serialized as JSON.
        /// </summary>
        public static void AppendAttributePillStandardGridAuxiliaryColumn(this IDataItemWithPills item, StringBuilder sb)
        {
            if (HasPills(item))
            {
                sb.Append(WebLayoutHelper.SimpleGridAttribute(
                    '&' + item.PillsColumnVariableName,
                    "K2BT_InvisibleColumn",
                    string.Empty,
                    null,
                    new Dictionary<string, object>
                    {
                        {"ColumnClass", "K2BT_InvisibleColumn"},
                        {"ColReadOnly", true}
                    }));
            }
        }

        /// <summary>
        /// The model argument is not used; the single Boolean variable yielded here has the same
        /// name as VariableIds.TransactionLoadPillVariableId, the condition of the rule written by
        /// AppendPillCollectionFromDataProviderRule.
        /// </summary>
        public static IEnumerable<VariableDefinition> GetAuxPillDefinitionVariablesForTransaction(KBModel model)
        {
            yield return new VariableDefinition("K2BT_LoadPills", eDBType.BOOLEAN);
        }

        /// <summary>
        /// Yields the pill and pill collection variables, plus the column variable only when the
        /// item sits in a standard grid: two or three definitions for an item with pills, none
        /// otherwise.
        /// </summary>
        public static IEnumerable<VariableDefinition> GetPillDefinitionVariables(this IDataItemWithPills item, KBModel model)
        {
            if (HasPills(item))
            {
                yield return new VariableDefinition(item.PillVariableId, "Pill, LanviRa.Controls.Pill");
                yield return new VariableDefinition(item.PillCollectionVariableId, "Pill, LanviRa.Controls.Pill")
                {
                    IsCollection = true
                };
                if (item.IsInStandardGridContext)
                    yield return new VariableDefinition(item.PillColumnVariableId, Domain.Get(model, new QualifiedName("LanviRa.Controls.Pill.ContentColumn")));
            }
        }

        /// <summary>
        /// The Do has to come first: the subroutine rebuilds the collection, and only then is it
        /// serialized into the column variable that the hidden grid column shows.
        /// </summary>
        public static void AppendLoadEventAfterAttributePillLoad(this IDataItemWithPills item, StringBuilder sb)
        {
            if (HasPills(item))
            {
                AppendPillLoadCollectionSubrutineInvokation(item, sb);
                sb.AppendLine(string.Format("&{0} = &{1}.ToJson()", item.PillsColumnVariableName, item.PillCollectionVariableName));
            }
        }

        /// <summary>
        /// No HasPills check here, so the emitted Do only resolves when the Sub from
        /// AppendDataItemWithPillsRelatedMethods, which does require HasPills, is emitted too.
        /// </summary>
        public static void AppendPillLoadCollectionSubrutineInvokation(this IDataItemWithPills item, StringBuilder sb)
        {
            sb.AppendLine(string.Format("Do {0}", item.LoadCollectionSubroutineName));
        }

        public static void AppendPillOusideGridInitialization(this IDataItemWithPills item, StringBuilder sb)
        {
            if (HasPills(item))
                AppendPillLoadCollectionSubrutineInvokation(item, sb);
        }

        /// <summary>
        /// Starts the collection empty, or from the provider's result when a provider is set, and
        /// then appends conditional pills on top, so both sources combine. Parameters are the
        /// trimmed text of PillProviderParameters; when that is null the call is written with empty
        /// parentheses.
        /// </summary>
        public static void AppendPillLoadCollectionSubrutineContents(this IDataItemWithPills item, StringBuilder sb, KBModel model)
        {
            if (item.PillProvider == null)
                sb.AppendLine(string.Format("&{0} = new()", item.PillCollectionVariableName));
            else
                sb.AppendLine(string.Format("&{0} = {1}({2})", item.PillCollectionVariableName, item.PillProvider.GetKBObject(model).QualifiedName, ((ParseableString)item.PillProviderParameters)?.Data.Trim()));
            // Example: a pill with condition &Qty = 0 and text Empty yields If &Qty = 0, a new
            // pill variable, its delimited text and class assignments, an Add to the collection,
            // then EndIf.
            foreach (var condpill in item.ConditionalPills?.Pills ?? Enumerable.Empty<ConditionalPill>())
            {
                sb.AppendLine(string.Format("If {0}", condpill.Condition));
                sb.AppendLine(string.Format("&{0} = new()", item.PillVariableName));
                sb.AppendLine(string.Format("&{0}.Text = {1}", item.PillVariableName, condpill.Text.DelimitText()));
                sb.AppendLine(string.Format("&{0}.Class = {1}", item.PillVariableName, new CssClasses(condpill.Class).GetValueForEventCodeAssignment()));
                sb.AppendLine(string.Format("&{0}.Add(&{1})", item.PillCollectionVariableName, item.PillVariableName));
                sb.AppendLine("EndIf");
            }
        }

        public static void AppendPillCollectionFromDataProviderRule(this IDataItemWithPills item, StringBuilder sb, KBModel model)
        {
            // Writes a declarative rule that loads the collection from the provider only while
            // &K2BT_LoadPills is true. It checks neither HasPills nor the provider, so
            // PillProvider must be set before calling.
            sb.AppendLine(string.Format("&{0} = {1}({2}) if &{3};", item.PillCollectionVariableName, item.PillProvider.GetKBObject(model).QualifiedName, ((ParseableString)item.PillProviderParameters)?.Data.Trim(), VariableIds.TransactionLoadPillVariableId));
        }

        public static void AppendPillUserControlWebFormIfNecessary(this IDataItemWithPills item, StringBuilder sb, KBModel model)
        {
            if (HasPills(item))
            {
                // ShowPillsOnly is passed as the bool's string form and Pills as a reference to
                // the collection variable, which the load subroutine fills.
                var parameters = new Dictionary<string, object>
                {
                    {"ShowPillsOnly", item.ShowPillsOnly.ToString()},
                    {"Pills", '&' + item.PillCollectionVariableName}
                };
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.UserControl(model, item.UserControlControlName, "SELDAZOPillViewer", parameters));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
        }

        /// <summary>
        /// Wraps the load logic in the Sub named by LoadCollectionSubroutineName, the target of
        /// every Do emitted by AppendPillLoadCollectionSubrutineInvokation.
        /// </summary>
        public static void AppendDataItemWithPillsRelatedMethods(this IDataItemWithPills item, StringBuilder sb, KBModel model)
        {
            if (HasPills(item))
            {
                sb.AppendLine(string.Format("Sub {0}", item.LoadCollectionSubroutineName));
                AppendPillLoadCollectionSubrutineContents(item, sb, model);
                sb.AppendLine("EndSub");
            }
        }

        /// <summary>
        /// Rebuilds the pill list in the domain's enum order, one entry per value: stored pills
        /// matched by EnumValueName keep their text and class, values without one get the enum
        /// description and an empty class, and stored pills for values no longer in the enum are
        /// dropped. A null input gives every entry the defaults.
        /// </summary>
        public static EnumValuesPills GetSynchdEnumValuesPillsValue(Domain d, EnumValuesPills enumValuesPills)
        {
            return new EnumValuesPills(ATT.GetEnumValues(d).Values
                .Select(v =>
                {
                    // When several stored pills share a name the first wins; a matched pill whose
                    // text is null still falls back to the description.
                    var pill = enumValuesPills?.Pills.FirstOrDefault(p => p.EnumValueName == v.Name);
                    return new EnumValuePill
                    {
                        EnumValueName = v.Name,
                        Text = pill?.Text ?? v.Description,
                        Class = pill?.Class ?? string.Empty
                    };
                }).ToList());
        }
        /// <summary>
        /// Returns true when the provider is already in step, was rewritten, or was removed; false
        /// only when a save inside the try fails, after the error is logged.
        /// </summary>
        public static bool CheckOrUpdateEnumeratedDomainPillProvider(Domain dom)
        {
            // When the domain lacks enum values or stored pills, any provider it references is
            // removed: the procedure is deleted only if nothing inherits from it, but the
            // reference is reset and the domain saved either way.
            if (!HasEnumValuesPills(dom))
            {
                if (AutogeneratedPillProviderProperty.Instance.GetValue(dom) == null)
                    return true;
                var autogeneratedPillProvider = AutogeneratedPillProviderProperty.Instance.GetValue(dom).GetKBObject(dom.Model);
                if (!autogeneratedPillProvider.GetReferencesTo().Any(r => r.ReferenceType == ReferenceType.Inherit))
                    autogeneratedPillProvider.Delete();
                AutogeneratedPillProviderProperty.Instance.Reset(dom);
                dom.Save();
                return true;
            }
            var rulesSource = GenerateDomainProviderRulesSource(dom);
            var proceduresource = GenerateDomainProviderProcedureSource(dom, EnumValuesPillsProperty.Instance.GetValue(dom));
            var provname = GetDomainPillProviderName(dom);
            // Lookup order: the procedure the domain already references, then a procedure with the
            // expected name in the domain's module, then a new one.
            var prov = AutogeneratedPillProviderProperty.Instance.GetValue(dom)?.GetKBObject(dom.Model) as Procedure ??
                       Procedure.Get(dom.Model, new QualifiedName(dom.Module, provname)) ??
                       new Procedure(dom.Model);
            // Sources are compared with all whitespace stripped, so reindentation alone does not
            // trigger a save; the procedure is left untouched only when both sources match and its
            // name is already the expected one.
            if (Regex.Replace(prov.ProcedurePart?.Source, @"\s", "") == Regex.Replace(proceduresource, @"\s", ""))
            {
                if (Regex.Replace(prov.Rules?.Source, @"\s", "") == Regex.Replace(rulesSource, @"\s", "")
                    && prov.Name == provname)
                    return true;
            }

            // The folder is saved whether it was found or just created.
            var pillProviderFolder = Folder.Get(dom.Model, new QualifiedName(dom.Module, PillProviderFolder)) ?? new Folder(dom.Model)
            {
                Module = dom.Module, Name = PillProviderFolder
            };
            pillProviderFolder.Save();
            prov.Module = dom.Module;
            prov.Parent = pillProviderFolder;
            prov.Name = provname;
            prov.ProcedurePart.Source = proceduresource;
            prov.Rules.Source = rulesSource;
            // Adds the domain-typed parameter variable and the &Pill and &PillCollection variables
            // that the generated source refers to.
            foreach (var v in GenerateDomainProviderProcedureVariables(dom))
                v.AddTo(prov.Variables);
            try
            {
                prov.Save();
                // The reference is stored only after prov.Save returns, so the domain is not
                // pointed at a procedure whose save failed.
                AutogeneratedPillProviderProperty.Instance.SetValue(dom, new KBObjectReference(prov));
                dom.Save();
                return true;
            }
            catch (Exception exc)
            {
                ErrorHandler.ExceptionToAllLogs(Messages.CouldNotSavePillProviderForDomain, exc, dom.Model);
                return false;
            }
        }

        private static string GenerateDomainProviderRulesSource(Domain dom)
        {
            var sb = new StringBuilder();
            AppendGeneratedByPreamble(dom, sb);
            // The input parameter is named after the domain, matching the first variable from
            // GenerateDomainProviderProcedureVariables, which is typed by the domain.
            sb.AppendLine($"parm(in: &{dom.Name}, out: &PillCollection);");
            return sb.ToString();
        }

        private static void AppendGeneratedByPreamble(Domain dom, StringBuilder sb)
        {
            sb.AppendLine("/* **************************************************************************************************************");
            sb.AppendLine("* Source code generated by LanviRa.");
            sb.AppendLine($"* To modify it, edit the Enum Values Pills property in the '{dom.Name}' domain.");
            sb.AppendLine("* Changes done to this object may be overwritten.");
            sb.AppendLine("***************************************************************************************************************** */");
        }

        public static string GetDomainPillProviderName(Domain dom)
        {
            // Example: a domain named Status gets Status_AutogeneratedPillProvider; after a rename
            // the name check in CheckOrUpdateEnumeratedDomainPillProvider applies the new name to
            // the procedure.
            return $"{dom.Name}_AutogeneratedPillProvider";
        }

        public static bool HasEnumValuesPills(Domain dom)
        {
            // Requires both a non-empty enum value list and at least one stored pill; a domain
            // with values but no pills counts as having none.
            return ATT.GetEnumValues(dom)?.Values?.Any() == true && (EnumValuesPillsProperty.Instance.GetValue(dom)?.Pills?.Any() == true);
        }

        private static IEnumerable<VariableDefinition> GenerateDomainProviderProcedureVariables(Domain dom)
        {
            yield return new VariableDefinition(dom.Name, dom) { IsCollection = false };
            yield return new VariableDefinition(PillVariableName, "Pill, LanviRa.Controls.Pill") { IsCollection = false };
            yield return new VariableDefinition(PillCollectionVariableName, "Pill, LanviRa.Controls.Pill") { IsCollection = true };
        }

        private static string GenerateDomainProviderProcedureSource(Domain dom, EnumValuesPills enumValues)
        {
            var v = GetSynchdEnumValuesPillsValue(dom, enumValues);
            var sb = new StringBuilder();
            AppendGeneratedByPreamble(dom, sb);
            sb.AppendLine("&PillCollection = new()");
            sb.AppendLine("Do Case");
            foreach (var pill in v.Pills)
            {
                // Example: domain Status, value Active, text On and class Green yield Case &Status
                // = Status.Active, a new &Pill, its delimited text, &Pill.Class = StyleClass:Green
                // and the Add; a blank class omits the Class line. Invariant formatting keeps the
                // text independent of the current culture.
                sb.AppendLine(FormattableString.Invariant($"Case &{dom.Name} = {dom.Name}.{pill.EnumValueName}"));
                sb.AppendLine("&Pill = new()");
                sb.AppendLine(FormattableString.Invariant($"&Pill.Text = {pill.Text.DelimitText()}"));
                if (!string.IsNullOrWhiteSpace(pill.Class))
                    sb.AppendLine(FormattableString.Invariant($"&Pill.Class = StyleClass:{pill.Class}"));
                sb.AppendLine("&PillCollection.Add(&Pill)");
            }

            sb.AppendLine("EndCase");
            // The whole text, preamble included, is reindented before it is returned and later
            // compared with the stored source.
            return EventCodeIndenter.IndentEventCode(sb.ToString());
        }

        /// <summary>
        /// Constant identifiers; TransactionLoadPillVariableId is the condition variable of the
        /// provider rule and equals the Boolean variable defined for transactions.
        /// </summary>
        public static class VariableIds
        {
            public const string PillColumnVariableId = "PillColumnVariableName";
            public const string PillVariableId = "PillVariableName";
            public const string PillCollectionVariableId = "PillCollectionVariableName";
            public const string TransactionLoadPillVariableId = "K2BT_LoadPills";
        }
    }
}
