/*
 * Generates the advanced filter block of a web panel, and the event code behind it, for a node
 * whose children are the optional filter variables. With N children there are N rows. Each row has
 * a delete action, an option variable that picks which filter the row shows, and one copy of every
 * filter variable. EnabledFilters holds how many rows are shown. SelectedOption carries a chosen
 * option between generated subroutines. The Add, delete-row, saved-filter and option-click code
 * all ends by calling ShowEnabledFilters, which rebuilds every row's choices and visibility from
 * EnabledFilters and the FilterOption values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Designer node whose fixed variables, controls and methods are declared by these attributes,
    // while the per-row ones come from the IDynamic* generators below. Every loop that builds rows
    // runs from 1 to GetOptionalFilterCount(), so the row count always equals the child count.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.HiddenOnClient, "{InternalName}_EnabledFilters", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.HiddenOnClient, "{InternalName}_SelectedOption", true)]
    [ControlDef("HeaderSection", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.VisibleOnClient, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.VisibleOnClient, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.VisibleOnClient, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("AddAction", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.VisibleOnClient, "{InternalName}_AddAction", true)]
    [ControlDef("ContainerTable", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.VisibleOnClient, "{InternalName}_ContainerTable", true)]
    [ControlDef("Group", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.VisibleOnClient, "{InternalName}_ContainerGroup", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.DataBlock, ControlVisibilityType_Enum.VisibleOnClient, "{InternalName}_GroupInnerTable", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Implementable, MethodVisibilityType_Enum.VisibleOnClient, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Internal, MethodVisibilityType_Enum.VisibleOnClient, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("Add", MethodType_Enum.Implementable, MethodVisibilityType_Enum.VisibleOnClient, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Internal, MethodVisibilityType_Enum.VisibleOnClient, "'E_{InternalName}_AddSavedFilter'", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        // Caption of the group in the classic and non-collapsible layouts; GetDefaultValue fills
        // it from the designer settings when it is unset.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolverAttribute(null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text shown when no row is enabled; an empty or null value drops the empty-state
        // textblock from the form and from the visibility code entirely.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolverAttribute(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        #region INodeGetDefaultValue

        // Supplies defaults from WebPanelDesignerSettings for the two properties above; returns
        // true only when a non-null default was found, so any other property name, or a null
        // setting, reports no default.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Title")
            {
                value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
            }
            if (propertyName == "EmptyStateText")
            {
                value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
            }

            return value != null;
        }

        #endregion

        #region SmoothUX Validations

        // Emits a warning and fails validation when the root web form lacks SmoothUX, or when the
        // parent grid is an SDT grid; the SmoothUX check runs first, so only its warning appears
        // when both apply.
        protected override bool InternalValidateData(OutputMessages output)
        {
            var parentWebFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            if(!parentWebFormNode.HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            // GetParent<BaseGridNode>() is dereferenced directly, so this node is expected to sit
            // under a grid node.
            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        #endregion

        #region IDynamicVariablesGenerator

        // Declares one hidden FilterOption_i variable per row; its type is supplied by
        // GetVariables under the same internal id.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            var dynamicVariablesCollection = new System.Collections.ObjectModel.Collection<VariableDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicVariablesCollection.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.HiddenOnClient, GetVariableNamePatternForFilterOption(i), true));
            }

            return dynamicVariablesCollection;
        }

        // Yields the integer variables for EnabledFilters, SelectedOption and each row's option,
        // and yields nothing when there are no children. Each row option variable gets an
        // Attribute control type so the generated AddItem calls can fill its list.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable;

            if (Children.Count <= 0)
                yield break;

            variable = new Variable(varPart);
            variable.Type = Genexus.Common.eDBType.INTEGER;
            yield return new FormVariable(variable, "EnabledFilters");

            variable = new Variable(varPart);
            variable.Type = Genexus.Common.eDBType.INTEGER;
            yield return new FormVariable(variable, "SelectedOption");

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variable = new Variable(varPart);
                variable.Type = Genexus.Common.eDBType.INTEGER;
                variable.SetPropertyValue("ControlType", (int)LanviRaControlType_Enum.Attribute);
                yield return new FormVariable(variable, this.GetVariableInternalIdForFilterOption(i));
            }
        }
        #endregion

        #region IDynamicMethodsGenerator 

        // Declares two client events per row: the delete action's event and the option variable's
        // Click event. For row 2 these are DeleteRow_2 and FilterOption2_Click.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> dynamicMethodsCollection = new System.Collections.ObjectModel.Collection<MethodDefAttribute>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                dynamicMethodsCollection.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Implementable, MethodVisibilityType_Enum.VisibleOnClient, this.GetEventNamePatternForDeleteEvent(i), true));
                dynamicMethodsCollection.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), MethodType_Enum.Implementable, MethodVisibilityType_Enum.VisibleOnClient, this.GetEventNamePatternForClickEvent(i), true));
            }

            return dynamicMethodsCollection;
        }

        // Routes dynamic method ids to their generators by scanning every row index. A delete id
        // yields code for its own row; any click id yields the same ShowEnabledFilters call. Ids
        // that are not dynamic fall through to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodToGenerate;

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                {
                    methodToGenerate = GenerateDeleteFilterRowEvent(i);
                    return methodToGenerate;
                }

                if (method.InternalId == GetEventInternalIdForClickEvent(i))
                {
                    methodToGenerate = GenerateFilterOptionClickEvent();
                    return methodToGenerate;
                }
            }

            return base.GetMethod(method);
        }

        // Dynamic methods take no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters of these methods are not kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Emits the code that copies the active filter values into the base filter variables
        // before the grid refreshes. First every base variable is reset: False for Boolean
        // filters, SetEmpty otherwise. Then each row's Case copies its row value into the base
        // variable of the filter it selected. Example: with row 1 set to option 2, the second
        // child's base variable receives that child's row-1 value.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

            foreach (VariableNode variable in optionalFilters)
            {
                //If filter is a checkbox, we must set it's state to false. If it is not, set it to empty
                if (variable.BasedOn != null && variable.BasedOn.GeteDBType(FormDesignerPart.Model) == Genexus.Common.eDBType.BOOLEAN)
                    sb.AppendLine($"&{variable.GetEffectiveVariableName()} = False");
                else
                    sb.AppendLine($"&{variable.GetEffectiveVariableName()}.SetEmpty()");
            }

            // A row whose option is 0 matches no Case, so its values are ignored.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode variable = optionalFilters[j];
                    sb.AppendLine($"Case &{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
                    sb.AppendLine($"&{variable.GetEffectiveVariableName()} = &{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i))}");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Startup code run before the filter values are applied. It sets EnabledFilters to 0 and
        // calls ShowEnabledFilters, so only the empty state and the Add action show. It collapses
        // the section when collapsible filters start in any state other than Expanded, then zeroes
        // every row option. Nothing is emitted when there are no children.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (Children.Count <= 0)
                return;

            sb.AppendLine();
            sb.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} = 0");
            sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");

            //Should the filter section start collapsed
            var webPanelSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            // The Default start state also collapses here; GenerateAddSavedFilterSubroutine
            // reopens the section for that state once a saved value creates a row.
            if (webPanelSettings.GenerateCollapsibleAdvancedFilters && webPanelSettings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine($"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = 0");
            }
        }

        // Startup code run after the filter values are applied. For each base filter variable that
        // is not empty, in child order, it sets SelectedOption to that filter's 1-based position
        // and calls AddSavedAdvancedFilter, which opens a row for it. Example: if only the third
        // child has a value, one row is added with option 3.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode variable = optionalFilters[i];
                sb.AppendLine($"If not &{variable.GetEffectiveVariableName()}.IsEmpty()");
                sb.AppendLine($"&{this.GetVariableNameFromId("SelectedOption")} = {i + 1}");
                sb.AppendLine($"Do {this.GetEventNameFromId("AddSavedAdvancedFilter")}");
                sb.AppendLine("EndIf");
            }
        }

        // Body of ShowEnabledFilters. The three parts must run in this order: fix each row's
        // option and list, then show or hide rows, then show the selected filter variable per row.
        // The last part reads the options the first part may have reset to 0.
        [BaseDesignerNodeMethodImplementerAttribute("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.Children.Count <= 0)
                return null;

            var optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            StringBuilder sb = new StringBuilder();
            AppendFilterOptionVariableInitialization(sb, optionalFilters);
            AppendFilterRowVisibilityInitialization(sb);
            AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
            return sb.ToString();
        }

        // For each row, rebuilds the option list, offering item 0 with the settings empty-item
        // text plus each filter that no earlier row uses. It then restores the row's previous
        // choice only if no earlier row holds it, and otherwise sets it to 0. Example with 3
        // filters where row 1 holds 2: row 2 offers 0, 1 and 3, and a row 2 value of 2 is reset to
        // 0.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            string selectedOption = this.GetVariableNameFromId("SelectedOption");

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                string filterOption = this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
                // The current value is parked in SelectedOption because Clear and AddItem rebuild
                // the list before the value is written back.
                sb.AppendLine($"&{selectedOption} = &{filterOption}");
                sb.AppendLine($"&{filterOption}.Clear()");
                sb.AppendLine($"&{filterOption}.AddItem(0, \"{settings.AdvancedFilterComboEmptyItemText}\")");

                for (int k = 0; k < optionalFilters.Length; k++)
                {
                    // Row 1 has no earlier rows, so its items and its value are emitted without
                    // conditions.
                    if (i != 1)
                    {
                        string[] usedOptions = new string[i - 1];
                        for (int j = 1; j < i; j++)
                            usedOptions[j - 1] = $"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(j))} <> {k + 1}";
                        sb.AppendLine($"If {string.Join(" and ", usedOptions)}");
                    }
                    sb.AppendLine($"&{filterOption}.AddItem({k + 1}, \"{optionalFilters[k].Description}\")");
                    if (i != 1)
                        sb.AppendLine("EndIf");
                }

                if (i != 1)
                {
                    string[] enabledFilters = new string[i - 1];
                    for (int j = 1; j < i; j++)
                        enabledFilters[j - 1] = $"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(j))} <> &{selectedOption}";
                    sb.AppendLine($"If {string.Join(" and ", enabledFilters)}");
                }
                sb.AppendLine($"&{filterOption} = &{selectedOption}");
                if (i != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine($"&{filterOption} = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case per possible EnabledFilters value, 0 through N. Rows 1..i become visible
        // and the rest hidden. The empty-state text shows only at 0, and Add hides once all N rows
        // are in use. Example with N=3 and EnabledFilters=1: row 1 is visible, rows 2 and 3 are
        // hidden, and Add is visible.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine($"Case &{this.GetVariableNameFromId("EnabledFilters")} = {i}");
                if (HasEmptyStateText())
                    sb.AppendLine($"{this.GetControlNameFromId("EmptyStateTextblock")}.Visible = {(i == 0 ? "True" : "False")}");

                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine($"{this.GetControlNameFromId(GetControlInternalIdForFilterRow(j))}.Visible = {(j <= i ? "True" : "False")}");
                }

                sb.AppendLine($"{this.GetControlNameFromId("AddAction")}.Visible = {(GetOptionalFilterCount() == i ? "False" : "True")}");
            }
            sb.AppendLine("EndCase");
        }

        // For each row, hides that row's copy of every filter variable, then shows only the copy
        // whose position matches the row option. Option 0 matches no Case, so an empty row shows
        // no filter input. The matching copy's list is reloaded first when its control type needs
        // it.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode variable in optionalFilters)
                {
                    sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i))}.Visible = False");
                }

                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode variable = optionalFilters[j];
                    sb.AppendLine($"Case &{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
                    AppendRefreshFilterDynamicContent(variable, i, sb);
                    sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i))}.Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Reloads the items of a row's filter copy when that filter's control is
        // Attribute_Responsive or Variable_Responsive; any other control type, or no
        // ControlInfoNode, emits nothing. The row value is parked in the base variable, the list
        // is cleared, refilled and then given its value back. The list is filled from attribute
        // values or from a data provider's output items.
        private void AppendRefreshFilterDynamicContent(VariableNode variable, int row, StringBuilder sb)
        {
            ControlInfoNode optionalFilterContent = variable.GetChildByType<ControlInfoNode>();
            if (optionalFilterContent == null)
                return;

            if (optionalFilterContent.ControlType != LanviRaControlType_Enum.Attribute_Responsive && optionalFilterContent.ControlType != LanviRaControlType_Enum.Variable_Responsive)
                return;

            string rowVariableName = variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(row));
            string SDTItemFrom;

            sb.AppendLine($"&{variable.GetEffectiveVariableName()} = &{rowVariableName}");
            // The control should be cleaned before being filled
            sb.AppendLine($"&{rowVariableName}.Clear()");
            // The empty item uses nullvalue of the row variable as its key, so choosing it behaves
            // as no filter value.
            if (optionalFilterContent.EmptyItem)
                sb.AppendLine($"&{rowVariableName}.AddItem(nullvalue(&{rowVariableName}), \"{optionalFilterContent.EmptyItemText}\")");

            ATT.DataSourceFrom_Enum dataSourceFrom = optionalFilterContent.DataSourceFrom;
            // For attributes, emits a For Each over the value and description attributes,
            // optionally ordered by the description. Each non-blank, semicolon-separated condition
            // becomes a where clause; for example "A > 1; ; B = 2" yields two where lines.
            if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute atValue = optionalFilterContent.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute atDesc = optionalFilterContent.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                sb.AppendLine($"For Each");
                if (optionalFilterContent.SortDescriptions)
                    sb.AppendLine($"order {atDesc.Name}");
                if (optionalFilterContent.Conditions != null && optionalFilterContent.Conditions.Data != null)
                {
                    foreach (string condition in optionalFilterContent.Conditions.Data.Split(new char[] { ';' }).Select(x => x.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                        sb.AppendLine($"where {condition}");
                }
                // Descriptions that are not string typed are passed through ToString() so AddItem
                // gets text.
                if (Helpers.IsStringDataType(atDesc.Type))
                    sb.AppendLine($"&{rowVariableName}.AddItem({atValue.Name},{atDesc.Name})");
                else
                    sb.AppendLine($"&{rowVariableName}.AddItem({atValue.Name},{atDesc.Name}.ToString())");
                sb.AppendLine($"EndFor");
            }
            else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                // The data provider's OutputSDT is read to find the root item whose name matches
                // the description field, ignoring case. Its type then decides whether ToString()
                // is needed.
                DataProvider dp = (DataProvider)optionalFilterContent.DataProvider.GetKBObject(FormDesignerPart.Model);
                SDTItemFrom = optionalFilterContent.GetVariableNameFromId("DataProviderSdtItem");

                Jalnora.Genexus.Common.Objects.SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                SDTItem sdtItem = outputSdt.SDTStructure.Root.Items.FirstOrDefault
                    (i => i.Name.ToLower() == optionalFilterContent.DataProviderItemDescriptions.ToLower()) as SDTItem;

                // User parameters, when present, are passed trimmed to the data provider call;
                // otherwise it is called with no arguments.
                if (optionalFilterContent.Parameters != null && optionalFilterContent.Parameters.Data != null)
                    sb.AppendLine($"For &{SDTItemFrom} in {dp.Name}({optionalFilterContent.Parameters.Data.Trim()})");
                else
                    sb.AppendLine($"For &{SDTItemFrom} in {dp.Name}()");

                if (Helpers.IsStringDataType(sdtItem.Type))
                    sb.AppendLine($"&{rowVariableName}.AddItem(&{SDTItemFrom}.{optionalFilterContent.DataProviderItemValues},&{SDTItemFrom}.{optionalFilterContent.DataProviderItemDescriptions})");
                else
                    sb.AppendLine($"&{rowVariableName}.AddItem(&{SDTItemFrom}.{optionalFilterContent.DataProviderItemValues},&{SDTItemFrom}.{optionalFilterContent.DataProviderItemDescriptions}.ToString())");
                sb.AppendLine($"EndFor");
            }

            sb.AppendLine($"&{rowVariableName} = &{variable.GetEffectiveVariableName()}");
        }

        // Body of the Add event. One Case per current count i (0..N-1) raises EnabledFilters to
        // i+1 and clears the newly exposed row i+1: option 0, each filter copy set to False or
        // SetEmpty. A final Case clamps any count of N or more back to N. Returns null when there
        // are no children.
        [BaseDesignerNodeMethodImplementerAttribute("Add")]
        public string GenerateAddFilterEvent()
        {
            StringBuilder sb;

            if (Children.Count > 0)
            {
                int filterCount = GetOptionalFilterCount();
                string enabledFilters = this.GetVariableNameFromId("EnabledFilters");
                sb = new StringBuilder();

                sb.AppendLine("Do Case");

                for (int i = 0; i < filterCount; i++)
                {
                    sb.AppendLine($"Case &{enabledFilters} = {i}");
                    sb.AppendLine($"&{enabledFilters} = {i + 1}");
                    sb.AppendLine($"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = 0");

                    foreach (VariableNode variable in GetChildrenByType<VariableNode>())
                    {
                        //If filter is a checkbox, we must set it's state to false. If it is not, set it to empty
                        if (variable.BasedOn.GeteDBType(FormDesignerPart.Model) == Genexus.Common.eDBType.BOOLEAN)
                            sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
                        else
                            sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
                    }
                }

                // Do Case takes the first matching Case, so this clamp only applies when no exact
                // count below N matched.
                sb.AppendLine($"Case &{enabledFilters} >= {filterCount}");
                sb.AppendLine($"&{enabledFilters} = {filterCount}");
                sb.AppendLine("EndCase");
                sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");
            }
            else
                return null;

            return sb.ToString();
        }

        // Body of AddSavedAdvancedFilter, called from the after-initialization code with
        // SelectedOption already set. Like Add, it opens the next row, but it sets that row's
        // option to SelectedOption and copies the selected filter's base value into the row's
        // copy. Example: EnabledFilters 0 and SelectedOption 2 give one row showing the second
        // filter with its saved value.
        [BaseDesignerNodeMethodImplementerAttribute("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            var webPanelSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int filterCount = GetOptionalFilterCount();
            string enabledFilters = this.GetVariableNameFromId("EnabledFilters");
            string selectedOption = this.GetVariableNameFromId("SelectedOption");
            StringBuilder sb;
            int index;

            sb = new StringBuilder();

            // With the Default start state the section was collapsed at startup, and it is
            // expanded here once a saved filter creates a row.
            if (webPanelSettings.GenerateCollapsibleAdvancedFilters && webPanelSettings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Default)
            {
                sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
                sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetOpenHeaderSectionClass()}");
                sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetOpenHeaderTextblockClass()}");
            }

            sb.AppendLine("Do Case");

            for (int i = 0; i < filterCount; i++)
            {
                sb.AppendLine($"Case &{enabledFilters} = {i}");
                sb.AppendLine($"&{enabledFilters} = {i + 1}");
                sb.AppendLine($"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = &{selectedOption}");

                foreach (VariableNode variable in GetChildrenByType<VariableNode>())
                {
                    //If filter is a checkbox, we must set it's state to false. If it is not, set it to empty
                    if (variable.BasedOn.GeteDBType(FormDesignerPart.Model) == Genexus.Common.eDBType.BOOLEAN)
                        sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
                    else
                        sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
                }

                sb.AppendLine("Do Case");

                // index follows GetChildrenByType order, the same order that produced
                // SelectedOption in AppendAfterFilterValueChangeInitializationCode.
                index = 1;

                foreach (VariableNode variable in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine($"Case &{selectedOption} = {index}");
                    sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))} = &{variable.GetEffectiveVariableName()}");

                    index++;
                }

                sb.AppendLine("EndCase");
            }

            sb.AppendLine($"Case &{enabledFilters} >= {filterCount}");
            sb.AppendLine($"&{enabledFilters} = {filterCount}");
            sb.AppendLine("EndCase");
            sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");

            return sb.ToString();
        }

        // Delete event for one row. It lowers EnabledFilters and shifts every later row up one
        // slot, both option and values. It then clears row N and refreshes the display and the
        // grid. Example with N=3 deleting row 1: row 1 takes row 2, row 2 takes row 3, and row 3
        // is reset.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} -= 1");

            int filterCount = GetOptionalFilterCount();
            for (int i = row; i < filterCount; i++)
            {
                sb.AppendLine($"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))}");
                foreach (VariableNode variable in GetChildrenByType<VariableNode>())
                    sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i))} = &{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))}");
            }

            // Row N is always the slot vacated by the shift, whichever row was deleted.
            sb.AppendLine($"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))} = 0");
            foreach (VariableNode variable in GetChildrenByType<VariableNode>())
            {
                //If filter is a checkbox, we must set it's state to false. If it is not, set it to empty
                if (variable.BasedOn.GeteDBType(FormDesignerPart.Model) == Genexus.Common.eDBType.BOOLEAN)
                    sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(filterCount))} = False");
                else
                    sb.AppendLine($"&{variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(filterCount))}.SetEmpty()");
            }

            sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");

            // The grid is refreshed only after the rows are redrawn, and the parent grid decides
            // the refresh code.
            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        // Changing a row's option only needs the rows redrawn, so every row's Click event shares
        // this body.
        private string GenerateFilterOptionClickEvent()
        {
            return $"Do {this.GetEventNameFromId("ShowEnabledFilters")}";
        }

        // Body of ToggleSection: flips GroupInnerTable visibility and swaps the header classes
        // between open and closed. Returns null when collapsible filters are off.
        [BaseDesignerNodeMethodImplementerAttribute("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            var webPanelSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            if (webPanelSettings.GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"If {this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
                sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = False");
                sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetClosedHeaderSectionClass()}");
                sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetClosedHeaderTextblockClass()}");
                sb.AppendLine("Else");
                sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
                sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetOpenHeaderSectionClass()}");
                sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetOpenHeaderTextblockClass()}");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }

            return null;
        }

        #endregion

        #region IWebFormGenerator

        // Builds the classic web form: a titled group around an inner table. The table holds the
        // optional empty-state row, one row per filter slot and the Add row. An empty string is
        // returned when there are no children. All rows are emitted here; ShowEnabledFilters
        // decides at run time which ones are visible.
        public string GetWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings advFiltersSettings;
            StringBuilder sb;

            if (Children.Count <= 0)
                return string.Empty;

            advFiltersSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb = new StringBuilder();
            sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), advFiltersSettings.AdvancedFilterGroupClass, Title));
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), advFiltersSettings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendHTMLFormForFilterRow(sb, i, advFiltersSettings);
            }

            AppendHTMLFormForAddButtonRow(sb, advFiltersSettings);

            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        // One filter slot. Each slot is a nested table holding the delete action, the slot's
        // option variable and a copy of every filter variable. All copies are always present, and
        // the generated visibility code shows only the selected one.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            // An image delete action is used when a remove image is configured, with alt text and
            // tooltip. Otherwise it is a captioned button. Both raise the row's delete event.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> deleteImageProperties = new Dictionary<string, object>();
                deleteImageProperties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, deleteImageProperties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> comboProps = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, comboProps));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode variable in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = variable.GetPropertiesForAttributesSectionVariable();
                variable.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                // Labels are suppressed, and responsive list settings are stripped so the row list
                // is filled only by the generated code.
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Maps Attribute_Responsive to Attribute and Variable_Responsive to Variable, then drops
        // the data-source keys. Those lists are loaded by AppendRefreshFilterDynamicContent for
        // the same two control types. Other control types, or a missing ControlType key, leave the
        // dictionary unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool removeInference = false;
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.Attribute_Responsive)
                {
                    removeInference = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.Attribute;
                }

                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.Variable_Responsive)
                {
                    removeInference = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.Variable;
                }

                if (removeInference)
                {
                    var toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    // The matching keys are copied with ToArray before removing, since the
                    // dictionary cannot change while its Keys are being enumerated.
                    foreach (var key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                        varProps.Remove(key);
                }
            }
        }

        // Emits the Add row as an image when an add image is configured, and otherwise as a
        // captioned button; both raise the Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> addImageProperties;
                addImageProperties = new Dictionary<string, object>();
                addImageProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, addImageProperties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // These four theme class names are the open and closed header styles used by the layout,
        // ToggleSection and the startup and saved-filter code.
        private string GetClosedHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorClose";
        }

        private string GetClosedHeaderSectionClass()
        {
            return "Section_LineSeparatorClose";
        }

        private string GetOpenHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorOpen";
        }

        private string GetOpenHeaderSectionClass()
        {
            return "Section_LineSeparatorOpen";
        }

        // Decides both whether the empty-state textblock is rendered and whether the visibility
        // code touches it.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(this.EmptyStateText);
        }

        #endregion

        #region IDynamicControlsGenerator

        // Declares per-row controls: the row table and its delete action, which the forms and
        // visibility code name through the same id helpers.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> dynamicControlsCollection = new System.Collections.ObjectModel.Collection<ControlDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicControlsCollection.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.VisibleOnClient, GetControlNamePatternForFilterRow(i), true));
                dynamicControlsCollection.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.VisibleOnClient, GetControlNamePatternForDeleteAction(i), true));
            }

            return dynamicControlsCollection;
        }

        #endregion

        #region IAbstractWebFormGenerator

        // Builds the responsive layout, returning an empty string when there are no children. With
        // collapsible filters the content sits under a header section whose textblock shows the
        // settings title and raises ToggleSection. Otherwise it sits in a titled group. Both start
        // with the open header classes; collapsing happens in the generated startup code.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings advFiltersSettings;
            StringBuilder sb;
            Dictionary<string, object> props;

            if (Children.Count <= 0)
                return string.Empty;

            advFiltersSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb = new StringBuilder();

            if (advFiltersSettings.GenerateCollapsibleAdvancedFilters)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                props = new Dictionary<string, object>();
                props["Event"] = this.GetEventNameFromId("ToggleSection");
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), advFiltersSettings.AdvancedFiltersTitle, props));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                AppendAdvancedFiltersContent(advFiltersSettings, sb);
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), advFiltersSettings.AdvancedFilterGroupClass, Title));
                AppendAdvancedFiltersContent(advFiltersSettings, sb);
                sb.Append(WebLayoutHelper.EndGroup());
            }

            return sb.ToString();
        }

        // Responsive counterpart of the classic table body: empty-state row, one slot per child,
        // then the Add row, all inside GroupInnerTable. ToggleSection and the startup code hide
        // and show that table.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            AppendAbstractFormForAddButtonRow(sb, settings);

            sb.Append(WebLayoutHelper.EndTable());
        }

        // Responsive version of a filter slot. The image action carries its event, alt text and
        // tooltip in the property dictionary instead of in separate arguments.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> deleteImageProperties = new Dictionary<string, object>();
                deleteImageProperties["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
                deleteImageProperties["alt"] = settings.RemoveFilterActionAlternateText;
                deleteImageProperties["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), deleteImageProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> comboProps = new Dictionary<string, object>();
            // The option variable is shown without a label, like the filter copies.
            comboProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, comboProps));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode variable in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = variable.GetPropertiesForAttributesSectionVariable();
                variable.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Responsive Add row; the image form passes alt, title and event through properties.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> addImageProperties;
                addImageProperties = new Dictionary<string, object>();
                addImageProperties["alt"] = settings.AddFilterActionAlternateText;
                addImageProperties["title"] = settings.AddFilterActionTooltip;
                addImageProperties["eventGX"] = this.GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), addImageProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }


        #endregion

        #region Internal Names Helpers

        // Each id helper pairs an internal id with a name pattern whose {InternalName} placeholder
        // is filled with the node's name. Doubled braces in the interpolated string emit single
        // braces. Example for row 2: id AdvancedFilterRow_2, pattern
        // {InternalName}_AdvancedFilterRow2.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return $"AdvancedFilterRow_{i}";
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return $"{{InternalName}}_AdvancedFilterRow{i}";
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            return $"DeleteAction_{i}";
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return $"{{InternalName}}_DeleteAction{i}";
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            return $"FilterOption_{i}";
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return $"{{InternalName}}_FilterOption{i}";
        }

        private string GetEventInternalIdForClickEvent(int i)
        {
            return $"FilterOption{i}_Click";
        }

        // The click pattern names the option variable's Click event; for row 2 it is
        // &{InternalName}_FilterOption2.Click.
        private string GetEventNamePatternForClickEvent(int i)
        {
            return $"&{{InternalName}}_FilterOption{i}.Click";
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return $"DeleteRow_{i}";
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return $"'E_{{InternalName}}_DeleteRow{i}'";
        }


        #endregion

        #region Public methods

        // Counts every child, so the number of row slots equals the child count, and the same
        // count drives all loops here.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
