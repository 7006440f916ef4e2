/*
 * Generates the advanced-filters section of a web panel: the page layout in two forms (a classic
 * web form and a responsive abstract layout), the per-row variables, controls and events it needs,
 * and the source text of the events and subroutines that run it at runtime. There is one filter
 * row per child node. Each row has a combo variable FilterOption_i holding the 1-based index of
 * the chosen child filter, where 0 means none. It also holds one variable per child for that row's
 * value. EnabledFilters counts the visible rows, and the Add, AddSavedAdvancedFilter, click and
 * DeleteRow bodies all end by running ShowEnabledFilters, which rebuilds the combos and the
 * visibility from that count. The internal Append* methods write code fragments that are meant to
 * be spliced into other generated events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.AttributeDefinitions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts.SDT;
using LanviRa.Utils.UI;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Helpers.WebForms;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The controls, events and variables declared here exist once per node. Their name patterns
    // embed {InternalName}. Everything that repeats per filter row is added instead by
    // GetDynamicVariables, GetDynamicMethods and GetDynamicControls, using the id and pattern
    // helpers at the end of the class.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("Group", ControlType_Enum.HTML, ControlVisibilityType_Enum.Default, "{InternalName}_ContainerGroup", true)]
    [ControlDef("ContainerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Default, "{InternalName}_ContainerTable", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.HTML, ControlVisibilityType_Enum.Default, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.HTML, ControlVisibilityType_Enum.Default, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("HeaderSection", ControlType_Enum.HTML, ControlVisibilityType_Enum.Default, "{InternalName}_HeaderSection", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Default, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("AddAction", ControlType_Enum.HTML, ControlVisibilityType_Enum.Default, "{InternalName}_AddAction", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'E_{InternalName}_ToggleSection'", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Default, "{InternalName}_EnabledFilters", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Default, "{InternalName}_SelectedOption", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {

        // Group caption in both layouts and header text in the collapsible layout. When no value
        // is stored, GetDefaultValue supplies the AdvancedFiltersTitle setting.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // When this is null or empty, HasEmptyStateText is false. The empty-state textblock is
        // then left out of both layouts, and the visibility code skips it too, so the layout and
        // the generated code never refer to a control that does not exist.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        // Returns true only when a non-null value was found. An unknown property name, or a
        // setting that is itself null, yields value = null and false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
                    break;
                case "EmptyStateText":
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
                    break;
                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        // Stops at the first failed check, so at most one error is added per call. The node needs
        // a Smooth UX root form, and its parent grid must not be an SDT grid.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        #region IDynamicVariablesGenerator Members

        // Declares one combo variable per filter row. For example, 3 children give FilterOption_1,
        // FilterOption_2 and FilterOption_3, with name patterns {InternalName}_FilterOption1 to
        // {InternalName}_FilterOption3.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Default, GetVariableNamePatternForFilterOption(i), true));
            }

            return variables;
        }

        #endregion

        #region IVariablesGenerator Members

        // Yields nothing when there are no children, so no stray variables are created. Otherwise
        // it yields EnabledFilters and SelectedOption, both numeric, then one numeric combo per
        // row. The ids given to FormVariable match the ids declared in the attributes and in
        // GetDynamicVariables.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Children.Count <= 0)
            {
                yield break;
            }

            {
                Variable filterEnabledIndicator = new Variable(varPart);
                filterEnabledIndicator.Type = eDBType.NUMERIC;
                yield return new FormVariable(filterEnabledIndicator, "EnabledFilters");
            }

            {
                Variable selectedOptionVariable = new Variable(varPart);
                selectedOptionVariable.Type = eDBType.NUMERIC;
                yield return new FormVariable(selectedOptionVariable, "SelectedOption");
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                var filterOptionVariable = new Variable(varPart);
                filterOptionVariable.Type = eDBType.NUMERIC;
                // The option variable is shown as a combo box. Its items are not fixed here; the
                // generated ShowEnabledFilters code clears and refills them on every call.
                filterOptionVariable.SetPropertyValue("ControlType", (int)LanviRaControlType_Enum.ComboBox);
                yield return new FormVariable(filterOptionVariable, GetVariableInternalIdForFilterOption(i));
            }
        }

        #endregion

        #region IDynamicMethodsGenerator Members

        // Two events per row: the delete action's event and the option combo's Click event. With 3
        // children this returns 6 definitions.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Default, GetEventNamePatternForDeleteEvent(i), true));
                methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Default, GetEventNamePatternForClickEvent(i), true));
            }

            return methods;
        }

        #endregion

        #region IMethodsGenerator Members

        // Maps each per-row event id back to its generator. Every DeleteRow_i id gets a body that
        // shifts the rows below row i. Every FilterOption_i Click id gets the same one-line body.
        // Ids that match no row fall through to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                {
                    return GenerateDeleteFilterRowEvent(i);
                }

                if (method.InternalId == GetEventInternalIdForClickEvent(i))
                {
                    return GenerateFilterOptionClickEvent();
                }
            }

            return base.GetMethod(method);
        }

        // None of the generated events or subroutines takes parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #endregion

        #region Transformation Event Generation

        // Produces code that copies the filter rows into the child variables the grid filters on.
        // First every child's effective variable is reset: boolean ones are set to False and all
        // others are emptied. Then, for each row, a Do Case on that row's combo copies the row
        // value of the chosen child. Example with children A and B and row 1 set to 2: &B =
        // &B_row1. If two rows pick the same child, the later row's assignment wins because rows
        // are emitted in order.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] gridVariables = base.GetChildrenByType<VariableNode>().ToArray();
            foreach (var gridAttribute in gridVariables)
            {
                // A child with no BasedOn is treated as non-boolean and gets SetEmpty().
                if (gridAttribute.BasedOn == null || gridAttribute.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                {
                    sb.AppendLine("&" + gridAttribute.GetEffectiveVariableName() + ".SetEmpty()");
                }
                else
                {
                    sb.AppendLine("&" + gridAttribute.GetEffectiveVariableName() + " = False");
                }
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < gridVariables.Length; j++)
                {
                    var gridAttribute = gridVariables[j];
                    // Case values are j + 1 because combo value 0 is the empty item added in
                    // AppendFilterOptionVariableInitialization, so the index of child j is shifted
                    // by one.
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine("&" + gridAttribute.GetEffectiveVariableName() + " = &" + gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i)));
                }

                sb.AppendLine("EndCase");
            }
        }

        // Emits nothing when there are no children. Otherwise it sets EnabledFilters to 0 and runs
        // ShowEnabledFilters, which hides every row. It collapses the section when collapsible
        // filters are on and the start state is anything but Open. Last, it zeroes every option
        // combo.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (Children.Count <= 0)
            {
                return;
            }

            sb.AppendLine();
            sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
            sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // This uses the same closed classes as ToggleSection, so the first toggle reopens the
            // section correctly.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
            {
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
            }
        }

        // Rebuilds rows from filter values that are already set. For each child whose effective
        // variable is not empty, it sets SelectedOption to the child's 1-based index and calls
        // AddSavedAdvancedFilter, which fills the next free row. Example: children A, B and C with
        // B and C set give row 1 = option 2 and row 2 = option 3. This method does not check for
        // children; with none it writes only a blank line.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] childrenOfType = base.GetChildrenByType<VariableNode>().ToArray();

            for (int i = 0; i < childrenOfType.Length; i++)
            {
                var gridAttribute = childrenOfType[i];
                sb.AppendLine("If not &" + gridAttribute.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Returns null when there are no children. The three parts must run in this order. First
        // the combos are rebuilt and their selections settled. Next, the row visibility is set
        // from EnabledFilters. Last, each row shows the variable of its settled selection.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            VariableNode[] optionalFilters;
            StringBuilder sb;

            if (Children.Count <= 0)
            {
                return null;
            }

            optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            sb = new StringBuilder();

            AppendFilterOptionVariableInitialization(sb, optionalFilters);
            AppendFilterRowVisibilityInitialization(sb);
            AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

            return sb.ToString();
        }

        // For each row i, the generated code saves the row's current value, clears the combo and
        // adds item 0 with the configured empty text. It then adds each child filter that no
        // earlier row has chosen. Example with 3 children, row 3: AddItem(2, ...) is wrapped in
        // "If &FO1 <> 2 and &FO2 <> 2". Finally the saved value is written back, or 0 if an
        // earlier row now holds it. So each option appears in at most one row.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                string filterOptionName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

                // The row's value is copied into SelectedOption before the item list is rebuilt,
                // so it can be written back once the list is refilled.
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOptionName);
                sb.AppendLine("&" + filterOptionName + ".Clear()");
                sb.AppendLine("&" + filterOptionName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // Row 1 has no earlier rows, so its items are added without any condition.
                    if (i != 1)
                    {
                        string[] previousValuesFilter = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            previousValuesFilter[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }

                        sb.AppendLine("If " + string.Join(" and ", previousValuesFilter));
                    }

                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, j + 1, optionalFilters[j].GetDescriptionValue()));

                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // Guard for keeping the saved selection: it must differ from every earlier row's
                // value. If it matches one, the Else branch resets this row to 0.
                if (i != 1)
                {
                    string[] previousSelectedFilter = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        previousSelectedFilter[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
                    }

                    sb.AppendLine("If " + string.Join(" and ", previousSelectedFilter));
                }

                sb.AppendLine("&" + filterOptionName + " = &" + GetVariableNameFromId("SelectedOption"));

                if (i != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOptionName + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each possible EnabledFilters value from 0 to n, which is n + 1 cases.
        // In case k, rows 1..k are visible and the rest hidden. The add action is hidden only when
        // k equals n, and the empty-state text is visible only when k is 0. Example with n = 3 and
        // k = 2: rows 1 and 2 are True, row 3 is False and AddAction is True. bool.ToString()
        // yields the literals True and False.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int enabledFilters = 0; enabledFilters <= GetOptionalFilterCount(); enabledFilters++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), enabledFilters));
                if (HasEmptyStateText())
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (enabledFilters == 0).ToString()));
                }

                for (int row = 1; row <= GetOptionalFilterCount(); row++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(row)), (row <= enabledFilters).ToString()));
                }

                sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != enabledFilters).ToString()));
            }

            sb.AppendLine("EndCase");
        }

        // For each row, every child's row variable is hidden first. A Do Case on the row's combo
        // then shows only the chosen child's variable, refreshing its dynamic items first. A combo
        // value of 0 matches no Case, so an unset row shows no value input.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                foreach (var filter in optionalFilters)
                {
                    sb.AppendLine("&" + filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = False");
                }

                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    var filterOption = optionalFilters[i];
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row)), i + 1));
                    AppendRefreshFilterDynamicContent(filterOption, row, sb);
                    sb.AppendLine("&" + filterOption.GetVariableNameFromId(filterOption.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = True");
                }

                sb.AppendLine("EndCase");
            }
        }

        // Emits code only for children whose ControlInfoNode is a DynamicComboBox or
        // MultipleSelectionComboBox; all others return at once. The code keeps the row variable's
        // value in the child's effective variable, clears the list, adds the optional empty item
        // and reloads the items. It then copies the kept value back, so a refresh does not lose
        // the user's choice.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode choicesList = var.GetChildByType<ControlInfoNode>();

            if (choicesList == null)
            {
                return;
            }

            if (choicesList.ControlType != LanviRaControlType_Enum.DynamicComboBox && choicesList.ControlType != LanviRaControlType_Enum.MultipleSelectionComboBox)
            {
                return;
            }

            string rowVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            // The child's effective variable serves as the holding place for the row value while
            // the list is rebuilt. It is reassigned from the row variable again at the end.
            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + rowVariableName);
            sb.AppendLine("&" + rowVariableName + ".Clear()");
            if (choicesList.EmptyItem)
            {
                // The empty item's value is nullvalue() of the row variable, so it matches that
                // variable's type.
                sb.AppendLine("&" + rowVariableName + ".AddItem(nullvalue(&" + rowVariableName + "), \"" + choicesList.EmptyItemText + "\")");
            }

            ControlDataSourceFrom_Enum dataSource = choicesList.DataSourceFrom;

            if (dataSource == ControlDataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute valueAttribute = choicesList.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = choicesList.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                // A For Each over the table of the value and description attributes. It is ordered
                // by the description when SortDescriptions is set and restricted by one where line
                // per condition. Conditions are split on ';', trimmed, and empty parts dropped.
                // Example: "A > 1; ; B = 2" gives the two lines "where A > 1" and "where B = 2".
                sb.AppendLine("For Each");
                if (choicesList.SortDescriptions)
                {
                    sb.AppendLine("order " + descriptionAttribute.Name);
                }

                if (choicesList.Conditions != null && choicesList.Conditions.Data != null)
                {
                    foreach (string where in choicesList.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine("where " + where);
                    }
                }

                // A description that is not a string gets .ToString(), so AddItem always receives
                // text for the item's description.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttribute.Type))
                {
                    sb.AppendLine("&" + rowVariableName + ".AddItem(" + valueAttribute.Name + "," + descriptionAttribute.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + rowVariableName + ".AddItem(" + valueAttribute.Name + "," + descriptionAttribute.Name + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }
            else if (dataSource == ControlDataSourceFrom_Enum.DataProvider)
            {
                DataProvider dataProvider = var.GetValuesDataProvider().GetKBObject(this.Model) as DataProvider;
                string dataProviderItem = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                string itemDescription = var.GetDataProviderItemDescription();
                string itemValue = var.GetDataProviderItemValue();

                Jalnora.Genexus.Common.Objects.SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                SDTItem descriptionItem = (SDTItem)outputSDT.SDTStructure.Root.GetItem(itemDescription);

                sb.AppendLine(string.Format("For &{0} in {1}({2})", dataProviderItem, dataProvider.QualifiedName, var.GetDataProviderParameters()));
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
                {
                    sb.AppendLine("&" + rowVariableName + ".AddItem(&" + dataProviderItem + "." + itemValue + ",&" + dataProviderItem + "." + itemDescription + ")");
                }
                else
                {
                    sb.AppendLine("&" + rowVariableName + ".AddItem(&" + dataProviderItem + "." + itemValue + ",&" + dataProviderItem + "." + itemDescription + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }

            sb.AppendLine("&" + rowVariableName + " = &" + var.GetEffectiveVariableName());
        }

        // Returns null when there are no children. Each Case for a current count i from 0 to n-1
        // raises EnabledFilters to i + 1. It resets the newly shown row's combo to 0 and empties
        // every child's row variable, setting boolean ones to False. Example with n = 2 and
        // EnabledFilters = 0: the count becomes 1 and row 1 is cleared. The final Case clamps a
        // count of n or more to n, so a full panel adds nothing.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            int optionalFilterCount;
            StringBuilder sb;

            if (Children.Count <= 0)
            {
                return null;
            }

            optionalFilterCount = GetOptionalFilterCount();
            sb = new StringBuilder();

            sb.AppendLine("Do Case");
            for (int i = 0; i < optionalFilterCount; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (var gridAttribute in GetChildrenByType<VariableNode>())
                {
                    if (gridAttribute.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                    {
                        sb.AppendLine(string.Format("&{0} = False", gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i + 1))));
                        continue;
                    }

                    sb.AppendLine(string.Format("&{0}.SetEmpty()", gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }

            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");

            // Re-runs ShowEnabledFilters so the new row becomes visible and its combo is filled.
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Like the Add event, but the new row's combo takes the value of SelectedOption. The
        // chosen child's current effective value is then copied into that row's variable. All of
        // the row's child variables are cleared first, and only the selected one is refilled.
        // Example: SelectedOption = 2 and EnabledFilters = 1 make row 2 = option 2 and &B_row2 =
        // &B.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int optionalFilterCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // The section is expanded only when the start state is OpenIfFiltersApplied. Restoring
            // a saved filter means a filter is applied, which reverses the collapse written by
            // AppendBeforeFilterValueChangeInitializationCode.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenIfFiltersApplied)
            {
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int i = 0; i < optionalFilterCount; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

                foreach (var gridAttribute in GetChildrenByType<VariableNode>())
                {
                    if (gridAttribute.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i + 1))));
                        continue;
                    }

                    sb.AppendLine(string.Format("&{0} = False", gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i + 1))));
                }

                sb.AppendLine("Do Case");
                // Counts from 1 in GetChildrenByType order, the same order that gives children
                // their option indexes elsewhere, so SelectedOption k maps to the k-th child.
                int currentOption = 1;
                foreach (var gridAttribute in base.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), currentOption));
                    sb.AppendLine("&" + gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + gridAttribute.GetEffectiveVariableName());
                    currentOption++;
                }

                sb.AppendLine("EndCase");
            }

            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");

            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // For DeleteRow_row, the code lowers EnabledFilters and shifts each later row up by one,
        // moving both the combo value and every child's row variable. It then clears the last row,
        // reruns ShowEnabledFilters and appends the parent grid's code for after a filter change.
        // Example with n = 3 and row 1: row 1 takes row 2, row 2 takes row 3, and row 3 is
        // cleared. Deleting row n skips the loop and only clears row n.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb;
            int optionalFilterCount;

            sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

            optionalFilterCount = GetOptionalFilterCount();

            for (int i = row; i < optionalFilterCount; i++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (var gridAttribute in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i)), gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }

            // After the shift, the last row is a duplicate of the one above it, or the deleted row
            // itself. Zeroing its combo and clearing its values leaves it empty for the next Add.
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));

            foreach (var gridAttribute in GetChildrenByType<VariableNode>())
            {
                if (gridAttribute.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Format("&{0} = False", gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
                    continue;
                }

                sb.AppendLine(string.Format("&{0}.SetEmpty()", gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
            }

            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        // Picking an option only needs ShowEnabledFilters. It removes the new choice from the
        // other rows' combos and shows the matching value variable for this row.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + GetEventNameFromId("ShowEnabledFilters");
        }

        // Returns null when collapsible filters are off, so no toggle event body is produced.
        // Otherwise the code flips GroupInnerTable's visibility and swaps the header section and
        // textblock between the open and closed class pairs.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region IWebFormGenerator Members

        // Returns an empty string when there are no children. The classic layout is a titled group
        // around GroupInnerTable. That table holds the optional empty-state row, one row per
        // filter and the add-action row. This layout has no collapsible header, whatever the
        // settings say.
        public string GetWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings;
            StringBuilder sb;

            if (Children.Count <= 0)
            {
                return string.Empty;
            }

            settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb = new StringBuilder();

            sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
            sb.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendHTMLFormForFilterRow(sb, i, settings);
            }

            AppendHTMLFormForAddButtonRow(sb, settings);
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        // Each filter row is a nested table named after the row control. It holds the delete
        // action (an image when one is configured, otherwise a button), the option combo and one
        // cell per child with that child's row variable. All of the children's cells are rendered;
        // the generated visibility code shows one of them.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());

            sb.Append(WebForm.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                var buttonProperties = new Dictionary<string, object>();
                buttonProperties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, buttonProperties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());
            var filterVariableProperties = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, filterVariableProperties));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode gridAttribute in base.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = gridAttribute.GetPropertiesForAttributesSectionVariable();
                gridAttribute.AppendAbstractSpecificProperties(varProps, "None", null);
                // Dynamic combos and multiple-selection combos become static controls without
                // data-source properties in the layout. For dynamic combos, the generated
                // ShowEnabledFilters code loads the items instead.
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i)), null, (ControlInfo)null, varProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // The add action is an image bound to the Add event when an image is configured; otherwise
        // it is a button.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                var buttonProperties = new Dictionary<string, object>();
                buttonProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, buttonProperties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }
        #endregion

        #region IAbstractWebFormGenerator Members

        // Two controls per row: the row's table and its delete action. Their ids match the ones
        // used by the layouts and by the visibility code.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            {
                ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Default, GetControlNamePatternForFilterRow(i), true));
                    controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Default, GetControlNamePatternForDeleteAction(i), true));
                }

                return controls;
            }
        }

        // Returns an empty string when there are no children. In collapsible mode, a container
        // table holds a header section whose title textblock raises ToggleSection when clicked,
        // with the filter content below it. Otherwise the content sits in a titled group. The
        // header always starts with the open classes; the initialization code closes it when the
        // start state requires that.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings;
            StringBuilder sb;

            if (Children.Count <= 0)
            {
                return string.Empty;
            }

            settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            sb = new StringBuilder();

            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                var headerProperties = new Dictionary<string, object>();
                headerProperties["Event"] = GetEventNameFromId("ToggleSection");
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, headerProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                AppendAdvancedFiltersContent(settings, sb);
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                AppendAdvancedFiltersContent(settings, sb);
                sb.Append(WebLayoutHelper.EndGroup());
            }

            return sb.ToString();
        }

        // GroupInnerTable wraps all of the content, so it is the single control that ToggleSection
        // and the collapse code show and hide.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

        // Same structure as the classic row. Here the image's event, alt text and tooltip are
        // passed as the properties eventGX, alt and title. The combo and the child variables are
        // laid out with labelPosition None.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                var buttonProperties = new Dictionary<string, object>();
                buttonProperties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                buttonProperties["alt"] = settings.RemoveFilterActionAlternateText;
                buttonProperties["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), buttonProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.BeginTableCell());
            var filterVariableProperties = new Dictionary<string, object>();
            filterVariableProperties["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, String.Empty, (ControlInfo)null, filterVariableProperties));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode gridAttribute in base.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = gridAttribute.GetPropertiesForAttributesSectionVariable();
                gridAttribute.AppendAbstractSpecificProperties(varProps, "None", null);
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(gridAttribute.GetVariableNameFromId(gridAttribute.GetVariableInternalIdForOptionalFilter(i)), null, String.Empty, (ControlInfo)null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Applies only when ControlType is present and stored as an int. A DynamicComboBox becomes
        // a ComboBox and a MultipleSelectionComboBox becomes a Checkbox; the listed data-source
        // keys are then removed. Example: {ControlType: DynamicComboBox, DataProvider: X} becomes
        // {ControlType: ComboBox}. Other control types are left untouched.
        private void TransformDynamicControlInfoToStatic(IDictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool shouldTransform = false;
                if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == (int)LanviRaControlType_Enum.DynamicComboBox)
                {
                    shouldTransform = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
                }

                if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == (int)LanviRaControlType_Enum.MultipleSelectionComboBox)
                {
                    shouldTransform = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.Checkbox;
                }


                if (shouldTransform)
                {
                    string[] toDelete =
                        new[]{"DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription",
                        "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"};
                    // The matching keys are copied with ToArray before removal, because a
                    // dictionary cannot be changed while its keys are being enumerated.
                    foreach (var key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                var buttonProperties = new Dictionary<string, object>();
                buttonProperties["alt"] = settings.AddFilterActionAlternateText;
                buttonProperties["title"] = settings.AddFilterActionTooltip;
                buttonProperties["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), buttonProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }


        #endregion

        #region Auxiliar Methods

        // Closed and open class names for the header section and textblock. ToggleSection, the
        // initial collapse and AddSavedAdvancedFilter switch between them, and the abstract layout
        // starts with the open pair.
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

        // Shared by both layouts and by the visibility code, so the textblock is referred to only
        // when it was rendered.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        // Per-row ids are what the Get*NameFromId lookups resolve. The name patterns use {{ and }}
        // to keep literal braces through string.Format, so row 2 gives
        // "{InternalName}_AdvancedFilterRow2".
        private string GetControlInternalIdForFilterRow(int i)
        {
            return string.Format("AdvancedFilterRow_{0}", i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            return string.Format("DeleteAction_{0}", i);
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return string.Format("{{InternalName}}_DeleteAction{0}", i);
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            return string.Format("FilterOption_{0}", i);
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return string.Format("{{InternalName}}_FilterOption{0}", i);
        }

        private string GetEventInternalIdForClickEvent(int i)
        {
            return string.Format("FilterOption{0}_Click", i);
        }

        // Names the Click event of the row's combo variable itself. Row 3 gives
        // "&{InternalName}_FilterOption3.Click".
        private string GetEventNamePatternForClickEvent(int i)
        {
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        // A quoted user event name. Row 1 gives "'E_{InternalName}_DeleteRow1'".
        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // The row count is the child count. With N child filters the panel gets N rows, so every
        // filter can be in use at the same time.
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
