/*
 * Generates an optional advanced-filters panel for a grid: each child variable node is one filter,
 * and the panel has as many rows as there are children. Each row holds a delete action, a combo
 * that picks which filter the row edits, and one input per filter, shown only when chosen. The
 * GetDynamic* methods declare per-row variables, events and controls, and GetMethod dispatches the
 * per-row events. The generated event code tracks shown rows in an EnabledFilters counter and the
 * chosen filter per row in FilterOption_n variables. After every change it reruns the
 * ShowEnabledFilters subroutine, which rebuilds the combos and the visibility, and the layout is
 * emitted either as a classic web form or as a responsive abstract form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The fixed items are declared by these attributes: seven controls, four methods and two
    // variables. Their generated names come from patterns in which {InternalName} is replaced by
    // the node's name. Items that repeat once per filter row are not listed here;
    // GetDynamicVariables, GetDynamicMethods and GetDynamicControls add them at run time, using
    // internal ids built by the private helpers at the end of the class.
    [ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", true)]
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", true)]
    [ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        // Title is the caption of the group box in both layouts, except the collapsible abstract
        // layout, whose header text reads the settings title directly. Its resolver default is
        // null, so GetDefaultValue supplies the value from the designer settings.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // When this text is null or empty, the empty-state textblock is left out of both layouts,
        // and the generated visibility code never refers to that control.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        // Supplies defaults from the web panel designer settings for the two text properties. It
        // returns true only when a non-null value was found. For example, if the settings hold no
        // empty-state text, it returns false with value null, and the property stays unset.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
            else if (propertyName == "EmptyStateText")
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
            else
                value = null;
            return value != null;
        }

        // The checks run in order and stop at the first failure, so at most one error is added. A
        // panel without smooth UX reports only that error, even if its grid is also an SDT grid.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The root element is cast with "as", so the check depends on the form root being a
            // WebFormNode.
            if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            // The node must sit inside a BaseGridNode. Its grid type decides whether advanced
            // filters are allowed.
            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        // Declares one row-option variable per filter row, numbered from 1. With three children
        // this yields the ids FilterOption_1 to FilterOption_3, named {InternalName}_FilterOption1
        // to {InternalName}_FilterOption3. GetVariables gives these ids their types.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(i), true));
            }
            return variables;
        }

        // Lazily yields the variable definitions. With no children it yields nothing at all, not
        // even the two counters. The ids "EnabledFilters" and "SelectedOption" match the
        // VariableDef attributes on the class. The per-row ids must match those from
        // GetDynamicVariables, because both are built by the same helper.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Children.Count <= 0)
                yield break;

            // EnabledFilters holds how many filter rows are currently shown, from 0 up to the
            // filter count.
            Jalnora.Genexus.Common.Variable enabledFilters = new Jalnora.Genexus.Common.Variable(varPart);
            enabledFilters.Type = eDBType.INT;
            yield return new FormVariable(enabledFilters, "EnabledFilters");

            // SelectedOption is a scratch integer. It carries a filter's 1-based position into
            // AddSavedAdvancedFilter and is also overwritten inside ShowEnabledFilters.
            Jalnora.Genexus.Common.Variable selectedOption = new Jalnora.Genexus.Common.Variable(varPart);
            selectedOption.Type = eDBType.INT;
            yield return new FormVariable(selectedOption, "SelectedOption");

            // Each row-option variable holds the 1-based position of the filter chosen in that
            // row, or 0 for none. Unlike the two counters, it has its ControlType property set
            // explicitly.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                Jalnora.Genexus.Common.Variable filterOption = new Jalnora.Genexus.Common.Variable(varPart);
                filterOption.Type = eDBType.INT;
                filterOption.SetPropertyValue("ControlType", 0);
                yield return new FormVariable(filterOption, GetVariableInternalIdForFilterOption(i));
            }
        }

        // Adds two events per filter row: a user event for that row's delete action and the Click
        // event of that row's option variable. N filters therefore give 2N dynamic methods, whose
        // bodies GetMethod produces.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(i), true));
                methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(i), true));
            }
            return methods;
        }

        // Scans the rows from 1 upward and returns the first match. A delete event gets a body
        // specific to its row, while every row's click event gets the same body. Any other method
        // id, including the fixed ones from the class attributes, goes to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                    return GenerateDeleteFilterRowEvent(i);
                if (method.InternalId == GetEventInternalIdForClickEvent(i))
                    return GenerateFilterOptionClickEvent();
            }
            return base.GetMethod(method);
        }

        // None of the generated methods takes parameters, the per-row events included.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Writes the filter-application part of grid refresh code. It first resets every filter's
        // main variable (Boolean-based ones to False, the others with SetEmpty). Then, for each
        // row, a Do Case copies that row's input into the main variable of whichever filter the
        // row's option selects. The reset has to come first so that filters chosen in no row stay
        // empty. For example, with filters A and B, row 1 set to 2 copies B's row-1 input into &B,
        // and &A stays empty.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode filter in optionalFilters)
            {
                // A filter with no BasedOn reference is treated as non-Boolean and cleared with
                // SetEmpty.
                if (filter.BasedOn != null && filter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                    sb.AppendLine("&" + filter.GetEffectiveVariableName() + " = False");
                else
                    sb.AppendLine("&" + filter.GetEffectiveVariableName() + ".SetEmpty()");
            }
            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    VariableNode filter = optionalFilters[i];
                    // Option values are positions i+1 in the VariableNode child order. This is the
                    // same numbering that ShowEnabledFilters uses when it fills the combos, so the
                    // Case value and the combo item value agree.
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row)), i + 1));
                    sb.AppendLine("&" + filter.GetEffectiveVariableName() + " = &" + filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(row)));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Writes initialization code that runs before filter values change. It does nothing when
        // there are no children. The order it emits is: zero EnabledFilters, call
        // ShowEnabledFilters, optionally collapse the section, then zero every row option. The
        // subroutine call therefore comes before the row options are set to 0 in the emitted text.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (Children.Count <= 0)
                return;

            sb.AppendLine();
            sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
            sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // The section starts collapsed in every start state except Expanded. With
            // ExpandedWithSavedFilters it starts closed here and is opened by
            // AddSavedAdvancedFilter once a saved filter is restored.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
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

        // Writes code that restores saved filters into rows. For each filter whose main variable
        // is not empty, it sets SelectedOption to the filter's 1-based position and calls
        // AddSavedAdvancedFilter, which fills the next free row. For example, with filters A, B
        // and C where only B and C have values, B lands in row 1 and C in row 2. With no children
        // it emits only a blank line.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode filter = optionalFilters[i];
                sb.AppendLine("If not &" + filter.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Returns null with no children, so the subroutine gets no body. Otherwise it emits three
        // phases in a fixed order. The combos are rebuilt first, because that can reset a row's
        // option to 0. The row and variable visibility code that follows reads those settled
        // option values.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (Children.Count <= 0)
                return null;

            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            StringBuilder sb = new StringBuilder();
            AppendFilterOptionVariableInitialization(sb, optionalFilters);
            AppendFilterRowVisibilityInitialization(sb);
            AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
            return sb.ToString();
        }

        // Emits, for each row, code that first saves the row's current option in SelectedOption,
        // then clears the combo and adds the empty item 0. Next it adds each filter as item i+1,
        // but only when no earlier row has already chosen it. Last, it restores the saved option
        // only if no earlier row holds the same value, and otherwise sets it to 0. Row 1 gets no
        // conditions, so it always lists every filter.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(row));
                // SelectedOption is used here as a temporary, so any value it held before
                // ShowEnabledFilters runs is lost afterwards.
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOption);
                sb.AppendLine("&" + filterOption + ".Clear()");
                sb.AppendLine(string.Concat(new string[] { "&", filterOption, ".AddItem(0, \"", settings.AdvancedFilterComboEmptyItemText, "\")" }));

                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    if (row != 1)
                    {
                        // Builds one inequality per earlier row and joins them with "and". For row
                        // 3 and filter position 2, the emitted condition reads "&option1 <> 2 and
                        // &option2 <> 2", so filter 2 appears in row 3's combo only if rows 1 and
                        // 2 did not take it.
                        string[] conditions = new string[row - 1];
                        for (int previous = 1; previous < row; previous++)
                        {
                            conditions[previous - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(previous)), i + 1);
                        }
                        sb.AppendLine("If " + string.Join(" and ", conditions));
                    }
                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOption, i + 1, optionalFilters[i].GetDescriptionValue()));
                    if (row != 1)
                        sb.AppendLine("EndIf");
                }

                // This guard stops two rows from keeping the same filter. For example, with 3
                // filters, row 1 set to 2 and row 2 also set to 2, row 2 loses item 2 from its
                // list and is reset to 0.
                if (row != 1)
                {
                    string[] conditions = new string[row - 1];
                    for (int previous = 1; previous < row; previous++)
                    {
                        conditions[previous - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(previous)) + " <> &" + GetVariableNameFromId("SelectedOption");
                    }
                    sb.AppendLine("If " + string.Join(" and ", conditions));
                }
                sb.AppendLine("&" + filterOption + " = &" + GetVariableNameFromId("SelectedOption"));
                if (row != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOption + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each EnabledFilters value from 0 to N. Rows 1 to enabled are shown
        // and the rest are hidden. The empty-state text is shown only at 0, and the add action is
        // hidden only when all N rows are in use. For example, with N = 3 and enabled = 2, rows 1
        // and 2 are True, row 3 is False, and AddAction is True. A counter outside 0..N matches no
        // Case and changes nothing. bool.ToString writes the literals True and False.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int enabled = 0; enabled <= GetOptionalFilterCount(); enabled++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), enabled));
                if (HasEmptyStateText())
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (enabled == 0).ToString()));
                }
                for (int row = 1; row <= GetOptionalFilterCount(); row++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(row)), (row <= enabled).ToString()));
                }
                sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != enabled).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, the emitted code first hides every filter's input in that row, then shows
        // only the input of the filter the row's option selects. An option of 0 matches no Case,
        // so that row shows just its combo and delete action. Dynamic combo or list inputs get
        // their item lists refilled before being shown.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int row = 1; row <= GetOptionalFilterCount(); row++)
            {
                foreach (VariableNode filter in optionalFilters)
                {
                    sb.AppendLine("&" + filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = False");
                }
                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    VariableNode filter = optionalFilters[i];
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row)), i + 1));
                    AppendRefreshFilterDynamicContent(filter, row, sb);
                    sb.AppendLine("&" + filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Applies only to filters whose ControlInfoNode is a DynamicComboBox or DynamicListBox;
        // other filters emit nothing. The emitted code parks the row's current value in the
        // filter's main variable, clears and refills the row input's items, then copies the value
        // back. Refilling the list therefore keeps the user's selection, but the filter's main
        // variable is overwritten as a side effect.
        private void AppendRefreshFilterDynamicContent(VariableNode variable, int row, StringBuilder sb)
        {
            ControlInfoNode controlInfo = variable.GetChildByType<ControlInfoNode>();
            if (controlInfo == null)
                return;
            if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicListBox)
                return;

            string rowVariable = variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(row));
            sb.AppendLine("&" + variable.GetEffectiveVariableName() + " = &" + rowVariable);
            sb.AppendLine("&" + rowVariable + ".Clear()");
            // The optional empty item takes the row variable's null value as its key and the
            // configured text as its caption.
            if (controlInfo.EmptyItem)
            {
                sb.AppendLine(string.Concat(new string[] { "&", rowVariable, ".AddItem(nullvalue(&", rowVariable, "), \"", controlInfo.EmptyItemText, "\")" }));
            }

            ControlDataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
            // For an attribute source, the emitted For Each is ordered by the description
            // attribute when SortDescriptions is set. It gets one where clause per non-blank,
            // semicolon-separated condition, so "A > 1; ; B = 2" gives two where lines.
            // Descriptions that are not strings are passed through ToString so AddItem receives
            // text.
            if (dataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute itemValue = controlInfo.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute itemDescription = controlInfo.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                sb.AppendLine("For Each");
                if (controlInfo.SortDescriptions)
                {
                    sb.AppendLine("order " + itemDescription.Name);
                }
                if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
                {
                    IEnumerable<string> conditions = controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
                    foreach (string condition in conditions)
                    {
                        sb.AppendLine("where " + condition);
                    }
                }
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescription.Type))
                    sb.AppendLine(string.Concat(new string[] { "&", rowVariable, ".AddItem(", itemValue.Name, ",", itemDescription.Name, ")" }));
                else
                    sb.AppendLine(string.Concat(new string[] { "&", rowVariable, ".AddItem(", itemValue.Name, ",", itemDescription.Name, ".ToString())" }));
                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                // For a data provider source, the emitted loop walks the provider's output through
                // the filter's ControlInfoDataProviderItem variable. The description field's type
                // is looked up in the output SDT's root structure, which decides whether ToString
                // is appended.
                DataProvider dataProvider = variable.GetValuesDataProvider().GetKBObject(Model) as DataProvider;
                string itemVariable = variable.GetVariableNameFromId("ControlInfoDataProviderItem");
                string itemDescription = variable.GetDataProviderItemDescription();
                string itemValue = variable.GetDataProviderItemValue();
                Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                SDTItem descriptionItem = (SDTItem)outputSdt.SDTStructure.Root.GetItem(itemDescription);
                sb.AppendLine(string.Format("For &{0} in {1}({2})", itemVariable, dataProvider.QualifiedName, variable.GetDataProviderParameters()));
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
                    sb.AppendLine(string.Concat(new string[] { "&", rowVariable, ".AddItem(&", itemVariable, ".", itemValue, ",&", itemVariable, ".", itemDescription, ")" }));
                else
                    sb.AppendLine(string.Concat(new string[] { "&", rowVariable, ".AddItem(&", itemVariable, ".", itemValue, ",&", itemVariable, ".", itemDescription, ".ToString())" }));
                sb.AppendLine("EndFor");
            }

            // Restores the selection saved before the refill. A value that is no longer in the new
            // item list is still assigned as is.
            sb.AppendLine("&" + rowVariable + " = &" + variable.GetEffectiveVariableName());
        }

        // Returns null with no children. For each counter value from 0 to N-1, the emitted Case
        // raises the counter by one, zeroes the new row's option and clears that row's filter
        // inputs, so a reused row starts blank. The final Case clamps any counter at or above N to
        // N. Do Case takes the first matching branch. For example, with N = 2 and the counter at
        // 1, it becomes 2 and row 2 is cleared. The code then reruns ShowEnabledFilters.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (Children.Count <= 0)
                return null;

            int filterCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do Case");
            for (int enabled = 0; enabled < filterCount; enabled++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), enabled));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), enabled + 1));
                sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(enabled + 1))));
                foreach (VariableNode filter in GetChildrenByType<VariableNode>())
                {
                    if (filter.BasedOn != null && filter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                        sb.AppendLine(string.Format("&{0} = False", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(enabled + 1))));
                    else
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(enabled + 1))));
                }
            }
            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            return sb.ToString();
        }

        // Works like the Add event, but the new row's option is set from SelectedOption, and that
        // filter's main variable is copied into its row input. The caller must set SelectedOption
        // first, as AppendAfterFilterValueChangeInitializationCode does. There is no children
        // check here: with zero filters only the clamp Case "counter >= 0" is emitted. When the
        // start state is ExpandedWithSavedFilters, the section is also opened.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int filterCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.ExpandedWithSavedFilters)
            {
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
            }
            sb.AppendLine("Do Case");
            for (int enabled = 0; enabled < filterCount; enabled++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), enabled));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), enabled + 1));
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(enabled + 1)), GetVariableNameFromId("SelectedOption")));
                foreach (VariableNode filter in GetChildrenByType<VariableNode>())
                {
                    if (filter.BasedOn != null && filter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                        sb.AppendLine(string.Format("&{0} = False", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(enabled + 1))));
                    else
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(enabled + 1))));
                }
                sb.AppendLine("Do Case");
                // The counter reproduces the i+1 positions used everywhere else, so SelectedOption
                // = 2 copies the second VariableNode child.
                int option = 1;
                foreach (VariableNode filter in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine("&" + filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(enabled + 1)) + " = &" + filter.GetEffectiveVariableName());
                    option++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            return sb.ToString();
        }

        // Deleting a row emits code that lowers the counter, then shifts every later row up by
        // one, moving its option and all filter inputs. The last row is then cleared, the
        // visibility is rebuilt, and a grid refresh is requested. The shift runs in ascending
        // order so each source row is read before it is overwritten. For example, with N = 3,
        // deleting row 1 copies row 2 into row 1 and row 3 into row 2, then clears row 3. Deleting
        // row N skips the shift loop.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));
            int filterCount = GetOptionalFilterCount();
            for (int current = row; current < filterCount; current++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(current)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(current + 1))));
                foreach (VariableNode filter in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(current)), filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(current + 1))));
                }
            }
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))));
            foreach (VariableNode filter in GetChildrenByType<VariableNode>())
            {
                if (filter.BasedOn != null && filter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                    sb.AppendLine(string.Format("&{0} = False", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(filterCount))));
                else
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(filterCount))));
            }
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            // The parent grid appends its refresh call after the rows are compacted, so the grid
            // reloads without the removed filter.
            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // Changing a row's combo only reruns ShowEnabledFilters. The other combos then drop the
        // new choice and the matching input appears. No grid refresh is emitted here.
        private string GenerateFilterOptionClickEvent()
        {
            return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
        }

        // Returns null when collapsible filters are disabled. Otherwise the emitted code flips the
        // inner table's visibility and swaps the header section and textblock between the open and
        // closed classes, keyed on whether the inner table is currently visible.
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
            return null;
        }

        // Returns an empty string when there are no children. The nesting is: a group, the inner
        // table, an optional empty-state row, N filter rows, then the add row. Each Begin call is
        // closed in reverse order. Every row is always present in the markup, and the generated
        // code only toggles its visibility.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (Children.Count <= 0)
                return string.Empty;

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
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

        // Builds one filter row as its own nested table named after the row. It contains the
        // delete action (an image when a remove image is configured, otherwise a button), the
        // option combo, and one cell for every filter's input in that row. Only one input is made
        // visible at run time.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                imageProperties["alt"] = settings.RemoveFilterActionAlternateText;
                // The configured image is referenced by its entity key as a string. The delete
                // event name is wired directly to the image.
                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProperties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> optionProperties = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, optionProperties));
            sb.Append(WebForm.EndTableCell());
            foreach (VariableNode filter in GetChildrenByType<VariableNode>())
            {
                // The filter's own form properties are reused for each row input, with label
                // position None. Dynamic control data is then stripped, because the generated
                // ShowEnabledFilters code fills those item lists instead.
                Dictionary<string, object> variableProperties = filter.GetPropertiesForAttributesSectionVariable();
                filter.AppendAbstractSpecificProperties(variableProperties, "None", null);
                TransformDynamicControlInfoToStatic(variableProperties);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i)), null, null, variableProperties));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // The add action is a button unless an add image is configured. Both forms raise the Add
        // event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage == null)
            {
                sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            else
            {
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                imageProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageProperties));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Declares two controls per row: the row's table and its delete action. Row 2 yields ids
        // AdvancedFilterRow_2 and DeleteAction_2, named {InternalName}_AdvancedFilterRow2 and
        // {InternalName}_DeleteAction2. These ids are the ones the visibility code and the form
        // builders look up.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i), true));
                controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i), true));
            }
            return controls;
        }

        // Returns an empty string with no children. When collapsible filters are enabled, it wraps
        // the content in a container table with a header row. The header's textblock raises
        // ToggleSection and starts with the open classes, and its text is the settings title
        // rather than the Title property. Otherwise the content sits in a plain group captioned
        // with Title, and no ContainerTable or HeaderSection controls are emitted.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (Children.Count <= 0)
                return string.Empty;

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> headerProperties = new Dictionary<string, object>();
                headerProperties["Event"] = GetEventNameFromId("ToggleSection");
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, headerProperties));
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

        // Emits the inner table that the collapse logic hides and shows. Inside it come the
        // optional empty-state row, the N filter rows and the add row, in the same order as the
        // classic web form.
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

        // Mirrors AppendHTMLFormForFilterRow for the responsive layout. The image variant passes
        // the event through the eventGX property and the tooltip as title, and the option combo is
        // given labelPosition None.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                imageProperties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                imageProperties["alt"] = settings.RemoveFilterActionAlternateText;
                imageProperties["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> optionProperties = new Dictionary<string, object>();
            optionProperties["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, optionProperties));
            sb.Append(WebLayoutHelper.EndTableCell());
            foreach (VariableNode filter in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> variableProperties = filter.GetPropertiesForAttributesSectionVariable();
                filter.AppendAbstractSpecificProperties(variableProperties, "None", null);
                TransformDynamicControlInfoToStatic(variableProperties);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, variableProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Changes only an int ControlType: 4 becomes 0 and 7 becomes 6. Any other value, or a
        // non-int value, is left alone. The checks run in sequence, so a value turned from 4 into
        // 0 does not match the second check. Only when a change happened are the data-source keys
        // removed. The keys are collected into an array first, because the dictionary cannot be
        // modified while it is being enumerated.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool changed = false;
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 4)
                {
                    changed = true;
                    varProps["ControlType"] = 0;
                }
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 7)
                {
                    changed = true;
                    varProps["ControlType"] = 6;
                }
                if (changed)
                {
                    string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // Mirrors AppendHTMLFormForAddButtonRow, but the image variant carries its event, alt text
        // and tooltip as properties.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage == null)
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            else
            {
                Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                imageProperties["alt"] = settings.AddFilterActionAlternateText;
                imageProperties["title"] = settings.AddFilterActionTooltip;
                imageProperties["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imageProperties));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // The closed classes are applied when the section starts collapsed and when ToggleSection
        // hides it. The open classes are used in the abstract form and when the section expands.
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

        // Controls whether the empty-state textblock is laid out and whether the generated
        // visibility code refers to it, so the two always agree.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        // The internal ids are the keys passed to the Get*NameFromId lookups. The name patterns
        // use doubled braces so string.Format emits a literal {InternalName} token. For example,
        // GetControlNamePatternForFilterRow(2) gives "{InternalName}_AdvancedFilterRow2". Each id
        // and its pattern must use the same row number.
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

        // The click event name refers to the Click event of the row's option variable, so its
        // number must match the FilterOption variable declared for the same row.
        private string GetEventInternalIdForClickEvent(int i)
        {
            return string.Format("FilterOption{0}_Click", i);
        }

        private string GetEventNamePatternForClickEvent(int i)
        {
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        // Row numbers in these ids let GetMethod map a delete event back to the row it shifts
        // from.
        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // The row count equals the number of children, counting every child, while the filter
        // lists come from GetChildrenByType<VariableNode>. N children give N rows, which is enough
        // for every filter to have its own row.
        internal int GetOptionalFilterCount()
        {
            return Children.Count;
        }

        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
