/*
 * Generates an advanced-filters block for a web panel: up to N filter rows, where N is the number
 * of child nodes. Each row has a delete action, an option combo held in a FilterOption_i variable,
 * and one input variable per child filter. The node declares its per-row variables, controls and
 * events, builds both the web form and the responsive layout, and emits event code as text. The
 * generated code shares three kinds of variables: EnabledFilters (how many rows are shown),
 * SelectedOption (a 1-based filter position or scratch value), and FilterOption_i (the filter
 * chosen in row i, 0 meaning none). The Add, saved-filter, delete and combo-click code all end
 * with Do ShowEnabledFilters, which rebuilds the combo items, row visibility and variable
 * visibility from those variables.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the fixed controls, events, subroutines and variables. Their name
    // patterns contain {InternalName}, so each instance gets its own names. Per-row items such as
    // FilterOption_i, AdvancedFilterRow_i, DeleteAction_i and the row events cannot be listed here
    // because their count depends on the children, so the Get*Dynamic* methods below add them.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ContainerGroup", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ContainerTable", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.NotVisible, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.NotVisible, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.NotVisible, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.NotVisible, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.NotVisible, "{InternalName}_AddAction", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.NotVisible, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.NotVisible, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.NotVisible, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.NotVisible, "{InternalName}_EnabledFilters", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        #region Properties

        // Heading of the group or collapsible header. It is stored in the property bag under
        // "Title". When no value is set, the default comes from GetDefaultValue, which reads the
        // panel's designer settings.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver]
        public string Title
        {
            get
            {
                return this.GetPropertyValue<string>("Title");
            }
            set
            {
                SetPropertyValue("Title", value);
            }
        }

        // Text shown when no filter row is enabled. A null or empty value makes HasEmptyStateText
        // false, so neither layout emits the empty-state textblock and ShowEnabledFilters writes
        // no visibility line for it.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver]
        public string EmptyStateText
        {
            get
            {
                return this.GetPropertyValue<string>("EmptyStateText");
            }
            set
            {
                SetPropertyValue("EmptyStateText", value);
            }
        }

        #endregion

        #region INodeGetDefaultValue Members

        // Supplies defaults for Title and EmptyStateText from the AdvancedFiltersTitle and
        // AdvancedFiltersEmptyStateText settings of the owning form designer part. Any other
        // property name leaves value null.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Title":
                    value = ((WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
                    break;
                case "EmptyStateText":
                    value = ((WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
                    break;
                default:
                    break;
            }
            // Returns false both for an unknown property name and when the setting itself is null,
            // so the caller only gets a default when one actually exists.
            return value != null;
        }

        #endregion

        // Validation stops at the first failed check and reports one error positioned on this
        // node. The smooth UX check on the root web form comes before the grid type check. Nothing
        // else is validated here.
        protected override bool InternalValidateData(OutputMessages output)
        {
            var parent = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
            if (!parent.HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // The enclosing BaseGridNode must not be an SDT grid. All the generated filter code
            // works through per-filter variables and the grid refresh code built by
            // AppendGridRefreshCode.
            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        #region GetDynamicVariables

        // Declares one hidden combo variable per row, numbered from 1. For example, with three
        // children this yields ids FilterOption_1 to FilterOption_3 with name patterns
        // "{InternalName}_FilterOption1" and so on. GetVariables and every generator below rely on
        // these ids.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variableDefs = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variableDefs.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.NotVisible, GetVariableNamePatternForFilterOption(i), true));
            }
            return variableDefs;
        }

        #endregion

        #region GetVariables

        // This is an iterator, so the variables are created only as the caller enumerates. With no
        // children it yields nothing. Otherwise it yields the integer EnabledFilters and
        // SelectedOption variables, then one integer FilterOption_i per row, with that row's
        // ControlType property set to 0.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Children.Count > 0)
            {
                Variable variable = new Variable(varPart);
                variable.Type = eDBType.INT;
                yield return new FormVariable(variable, "EnabledFilters");

                variable = new Variable(varPart);
                variable.Type = eDBType.INT;
                yield return new FormVariable(variable, "SelectedOption");

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    variable = new Variable(varPart);
                    variable.Type = eDBType.INT;
                    variable.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        #endregion

        #region GetDynamicMethods

        // Adds two events per row. One is the user event 'E_{InternalName}_DeleteRow{i}' for the
        // row's delete action. The other is the Click event of that row's FilterOption combo.
        // GetMethod resolves both ids back to generated code.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methodDefs = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methodDefs.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, GetEventNamePatternForDeleteEvent(i), true));
                methodDefs.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, GetEventNamePatternForClickEvent(i), true));
            }
            return methodDefs;
        }

        #endregion

        #region GetMethod

        // Scans the rows for an id that matches. A delete id needs its row number, because the
        // shifting code depends on which row is removed. Every combo click shares the same body.
        // An id that matches no row goes to the base implementation, which also covers the
        // attribute-declared methods.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                {
                    return GenerateDeleteFilterRowEvent(i);
                }
                else if (method.InternalId == GetEventInternalIdForClickEvent(i))
                {
                    return GenerateFilterOptionClickEvent();
                }
            }
            return base.GetMethod(method);
        }

        #endregion

        #region GetMethodParameters

        // Returns null for every method, so no generated event or subroutine declares parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        #endregion

        #region KeepUserParameters

        // Returns false for every method definition.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region DynamicCode

        #region Grid
        // Rebuilds each filter's effective variable from the rows before the grid refresh. First
        // every filter is reset: set to False when it is based on a Boolean type, otherwise
        // SetEmpty. Then, for each row, a Do Case copies the chosen filter's row variable into
        // that filter's effective variable. Example: with children A and B, if FilterOption_2 = 2
        // then &B receives B's row-2 variable. Resetting first leaves filters chosen in no row
        // empty.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] filters = GetChildrenByType<VariableNode>().ToArray();

            foreach (var f in filters)
            {
                // A filter with no BasedOn reference falls into the SetEmpty branch.
                if (f.BasedOn != null && f.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
                    sb.AppendLine($"&{f.GetEffectiveVariableName()} = False");
                else
                    sb.AppendLine($"&{f.GetEffectiveVariableName()}.SetEmpty()");
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");

                for (int j = 0; j < filters.Length; j++)
                {
                    var f = filters[j];
                    // Case values are 1-based positions among the VariableNode children. Value 0
                    // is the combo's empty item, so it matches no case and leaves that row
                    // ignored.
                    sb.AppendLine($"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
                    sb.AppendLine($"&{f.GetEffectiveVariableName()} = &{f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(i))}");
                }

                sb.AppendLine("EndCase");
            }
        }
        #endregion

        // Emits page-start code only when there are children. It resets EnabledFilters to 0 and
        // runs ShowEnabledFilters. It can collapse the group. Last, it zeroes every row combo. The
        // After method is then expected to re-add rows for filters that already hold values.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (Children.Count > 0)
            {
                sb.AppendLine();

                sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = 0");

                sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");

                var settings = (WebPanelDesignerSettings)((FormDesignerPart)base.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                // Collapsible groups start closed for every start state other than Open, including
                // OpenWhenFiltered. For that state, AddSavedAdvancedFilter reopens the group when
                // a saved value restores a row.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                {
                    //The group starts closed
                    sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = False");
                    sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetClosedHeaderSectionClass()}");
                    sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetClosedHeaderTextblockClass()}");
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = 0");
                }
            }
        }

        // For each VariableNode child, in order, it emits a test on whether the filter's effective
        // variable is non-empty. If so, SelectedOption is set to the child's 1-based position and
        // AddSavedAdvancedFilter runs, which appends a row. Example: with filters A, B and C,
        // where only B and C hold values, row 1 gets option 2 and row 2 gets option 3. With no
        // children, only a blank line is emitted.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();

            var filters = GetChildrenByType<VariableNode>().ToArray();

            for (int i = 0; i < filters.Length; i++)
            {
                var f = filters[i];
                sb.AppendLine($"If not &{f.GetEffectiveVariableName()}.IsEmpty()");
                sb.AppendLine($"&{GetVariableNameFromId("SelectedOption")} = {i + 1}");
                sb.AppendLine($"Do {GetEventNameFromId("AddSavedAdvancedFilter")}");
                sb.AppendLine($"EndIf");
            }
        }
        #endregion

        #region Event Generation

        #region ShowEnabledFilters

        // Builds the subroutine that every other event calls to redraw the block. The order
        // matters. Combo items and values are fixed first, so conflicting choices are zeroed. Row
        // visibility then follows EnabledFilters. Finally, each row shows only the variable of its
        // chosen filter. With no children it returns null.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (Children.Count > 0)
            {
                VariableNode[] optionalFilters;
                StringBuilder sb;
                optionalFilters = GetChildrenByType<VariableNode>().ToArray();
                sb = new StringBuilder();
                AppendFilterOptionVariableInitialization(sb, optionalFilters);
                AppendFilterRowVisibilityInitialization(sb);
                AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
                return (sb.ToString());
            }
            else
            {
                return (null);
            }
        }

        #endregion

        #region FilterOption[i] variables

        // For each row j, the combo's current value is copied into SelectedOption, the combo is
        // cleared and refilled, and then the value is restored. Item 0 is always the empty item.
        // Filter i is offered as value i+1 only if no earlier row already holds i+1. Example: if
        // FilterOption_1 = 2, row 2 offers only items 1 and 3, and a row-2 value of 2 is reset to
        // 0.
        void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            var settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            string selectedOption = GetVariableNameFromId("SelectedOption");

            for (int j = 1; j <= GetOptionalFilterCount(); j++)
            {
                string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(j));

                // This overwrites SelectedOption. AddSavedAdvancedFilter finishes using
                // SelectedOption before it calls ShowEnabledFilters, so this reuse does not
                // disturb it.
                sb.AppendLine("&" + selectedOption + " = &" + filterOption);
                sb.AppendLine("&" + filterOption + ".Clear()");

                //The empty value is the default one
                sb.AppendLine("&" + filterOption + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                //Each combo only offers the options that are not selected in the previous rows
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    // Row 1 has no earlier rows, so its items and its restored value carry no
                    // condition.
                    if (j != 1)
                    {
                        var conditions = new string[j - 1];

                        for (int k = 1; k < j; k++)
                            conditions[k - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> {i + 1}";

                        sb.AppendLine("If " + string.Join(" and ", conditions));
                    }

                    sb.AppendLine($"&{filterOption}.AddItem({i + 1}, \"{optionalFilters[i].Description}\")");

                    if (j != 1)
                        sb.AppendLine("EndIf");
                }

                // The saved value is kept only if it differs from every earlier row's value.
                // Otherwise the row falls back to 0, which matches no case in
                // AppendFilterVariableVisibilityInitialization, so all its filter variables stay
                // hidden.
                if (j != 1)
                {
                    var conditions = new string[j - 1];

                    for (int k = 1; k < j; k++)
                        conditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + selectedOption;

                    sb.AppendLine("If " + string.Join(" and ", conditions));
                }

                sb.AppendLine("&" + filterOption + " = &" + selectedOption);

                if (j != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOption + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        #endregion

        #region AdvancedFilterRow[i] controls

        // Emits one case for each possible EnabledFilters value from 0 to N. The case for value i
        // shows rows 1 to i and hides the rest. The empty-state text is shown only for 0, and the
        // add action is hidden only when i equals N. Example: with N = 3 and EnabledFilters = 2,
        // rows 1 and 2 are visible, row 3 is hidden, and add stays visible. Any value outside 0 to
        // N matches no case, so visibility is left unchanged.
        void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");

            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");

                if (HasEmptyStateText())
                {
                    sb.AppendLine($"{GetControlNameFromId("EmptyStateTextblock")}.Visible = {(i == 0).ToString()}");
                }

                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    // bool.ToString yields "True" or "False", which is written directly into the
                    // generated assignment.
                    sb.AppendLine($"{GetControlNameFromId(GetControlInternalIdForFilterRow(j))}.Visible = {(j <= i).ToString()}");
                }

                sb.AppendLine($"{GetControlNameFromId("AddAction")}.Visible = {(GetOptionalFilterCount() != i).ToString()}");
            }

            sb.AppendLine("EndCase");
        }

        #endregion

        #region AdvancedFiltersAttribute[i] variables
        // For each row, it first hides every filter's variable in that row. A Do Case on the row
        // combo then refreshes and shows only the variable of the chosen filter. A combo value of
        // 0 matches no case, so the row shows just its delete action and combo.
        void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                //First hide every optional filter of the row
                foreach (var f in optionalFilters)
                {
                    sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
                }

                sb.AppendLine("Do Case");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    var f = optionalFilters[j];
                    sb.AppendLine($"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
                    AppendRefreshFilterDynamicContent(f, i, sb);
                    sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }

                sb.AppendLine("EndCase");
            }
        }

        // Rebuilds the item list of one filter's row variable, but only when the filter has a
        // ControlInfoNode whose type is DynamicComboBox or DynamicListBox. Otherwise it emits
        // nothing. The row's current value is parked in the filter's effective variable during
        // Clear and AddItem, and copied back at the end, so the user's selection survives the
        // refresh.
        void AppendRefreshFilterDynamicContent(VariableNode variable, int row, StringBuilder sb)
        {
            ControlInfoNode controlInfo = variable.GetChildByType<ControlInfoNode>();

            if (controlInfo == null)
                return;

            if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicListBox)
                return;

            var model = base.FormDesignerPart.Model;
            string optionalFilter = variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(row));

            sb.AppendLine("&" + variable.GetEffectiveVariableName() + " = &" + optionalFilter);
            sb.AppendLine("&" + optionalFilter + ".Clear()");

            // The optional empty item uses nullvalue of the row variable as its value and the
            // configured EmptyItemText as its caption.
            if (controlInfo.EmptyItem)
            {
                sb.AppendLine("&" + optionalFilter + ".AddItem(nullvalue(&" + optionalFilter + "), \"" + controlInfo.EmptyItemText + "\")");
            }

            DataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;

            // Attribute source: a For Each loop adds one item per record, pairing the values
            // attribute with the descriptions attribute. It is ordered by the descriptions
            // attribute when SortDescriptions is set.
            if (dataSourceFrom == DataSourceFrom_Enum.Attributes)
            {
                var valuesAttribute = controlInfo.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                var descriptionsAttribute = controlInfo.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");

                if (controlInfo.SortDescriptions)
                    sb.AppendLine("order " + descriptionsAttribute.Name);

                if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
                {
                    // Conditions are split on ';', trimmed, and empty pieces are dropped. Each
                    // remaining piece becomes its own where line, so "A > 1; ; B = 2" yields two
                    // where clauses.
                    foreach (var condition in controlInfo.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                        sb.AppendLine("where " + condition);
                }

                // A description that is not a string type is wrapped in ToString(), so AddItem
                // always receives text for its caption.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAttribute.Type))
                    sb.AppendLine("&" + optionalFilter + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ")");
                else
                    sb.AppendLine("&" + optionalFilter + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ".ToString())");

                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == DataSourceFrom_Enum.DataProvider)
            {
                var dataProvider = (DataProvider)controlInfo.DataProvider.GetKBObject(model);
                string sdtItemVariable = controlInfo.GetVariableNameFromId("DataProviderSdtItem");
                var outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                // The description field is found by a case-insensitive name match among the root
                // items of the data provider's output SDT.
                var descriptionItem = (SDTItem)outputSdt.SDTStructure.Root.Items.FirstOrDefault(item => item.Name.ToLower() == controlInfo.DataProviderItemDescriptions.ToLower());

                // Parameters are written as trimmed text inside the call parentheses. Without
                // them, the data provider is called with an empty argument list.
                if (controlInfo.Parameters != null && controlInfo.Parameters.Data != null)
                    sb.AppendLine("For &" + sdtItemVariable + " in " + dataProvider.Name + "(" + controlInfo.Parameters.Data.Trim() + ")");
                else
                    sb.AppendLine("For &" + sdtItemVariable + " in " + dataProvider.Name + "()");

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
                    sb.AppendLine("&" + optionalFilter + ".AddItem(&" + sdtItemVariable + "." + controlInfo.DataProviderItemValues + ",&" + sdtItemVariable + "." + controlInfo.DataProviderItemDescriptions + ")");
                else
                    sb.AppendLine("&" + optionalFilter + ".AddItem(&" + sdtItemVariable + "." + controlInfo.DataProviderItemValues + ",&" + sdtItemVariable + "." + controlInfo.DataProviderItemDescriptions + ".ToString())");

                sb.AppendLine("EndFor");
            }

            sb.AppendLine("&" + optionalFilter + " = &" + variable.GetEffectiveVariableName());
        }
        #endregion

        #region Generate events 

        // Builds the Add event. Each case for EnabledFilters from 0 to N-1 increments the count,
        // sets the newly shown row's combo to 0, and clears all of that row's filter variables
        // (False for Boolean-based filters, SetEmpty otherwise). Example: with N = 2 and
        // EnabledFilters = 1, the count becomes 2 and FilterOption_2 becomes 0. With no children
        // it returns null.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (Children.Count > 0)
            {
                int filterCount = GetOptionalFilterCount();
                StringBuilder sb;
                sb = new StringBuilder();
                int i;

                sb.AppendLine("Do Case");

                for (i = 0; i < filterCount; i++)
                {
                    sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
                    sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {i + 1}");
                    sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = 0");

                    var filters = GetChildrenByType<VariableNode>();

                    foreach (var f in filters)
                    {
                        if (f.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
                            sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
                        else
                            sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
                    }
                }

                // A final catch-all case clamps EnabledFilters to N, so a value at or above the
                // row count never exceeds it.
                sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} >= {filterCount}");
                sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {filterCount}");
                sb.AppendLine("EndCase");

                sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

                return sb.ToString();
            }
            return null;
        }

        // Works like the Add event, but the new row is filled from SelectedOption and from the
        // matching filter's effective variable instead of being left empty. It is used by the
        // page-start code to restore filters that already hold values. This generator does not
        // check for children: with none, it emits only the clamp case and the ShowEnabledFilters
        // call.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            var settings = (WebPanelDesignerSettings)((FormDesignerPart)base.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            int filterCount = GetOptionalFilterCount();

            StringBuilder sb;
            sb = new StringBuilder();

            // Only the OpenWhenFiltered start state reopens the group here, undoing the closed
            // state set by the page-start code.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenWhenFiltered)
            {
                //A saved filter opens the group
                sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = True");
                sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetOpenHeaderSectionClass()}");
                sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetOpenHeaderTextblockClass()}");
            }

            sb.AppendLine("Do Case");

            for (int i = 0; i < filterCount; i++)
            {
                sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
                sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {i + 1}");
                sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = &{GetVariableNameFromId("SelectedOption")}");

                var variables = GetChildrenByType<VariableNode>();

                foreach (var f in variables)
                {
                    if (f.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
                    {
                        sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
                    }
                    else
                    {
                        sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
                    }
                }

                sb.AppendLine("Do Case");

                // The option counter follows VariableNode child order starting at 1. It matches
                // the positions used for combo items and by
                // AppendAfterFilterValueChangeInitializationCode.
                int option = 1;
                foreach (var f in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine($"Case &{GetVariableNameFromId("SelectedOption")} = {option}");
                    sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + f.GetEffectiveVariableName());
                    option++;
                }

                sb.AppendLine("EndCase");
            }

            sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} >= {filterCount}");
            sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {filterCount}");
            sb.AppendLine("EndCase");

            sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");
            return sb.ToString();
        }

        // Removes one row by shifting the rows below it up one place and then clearing the last
        // row. Example: with N = 3 and row 1 deleted, row 1 takes row 2, row 2 takes row 3, row 3
        // is cleared, and EnabledFilters goes from 3 to 2. Deleting row N skips the shift and only
        // clears the last row.
        string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb;
            sb = new StringBuilder();

            sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} -= 1");

            int filterCount = GetOptionalFilterCount();

            //The following rows move one position up
            for (int j = row; j < filterCount; j++)
            {
                sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(j))} = &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(j + 1))}");

                foreach (var f in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(j)) + " = &" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(j + 1)));
                }
            }

            // After the shift, the last row duplicates row N-1, so its combo is zeroed and its
            // variables are reset.
            sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))} = 0");

            var variables = GetChildrenByType<VariableNode>();

            foreach (var f in variables)
            {
                if (f.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.Boolean)
                    sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(filterCount)) + " = False");
                else
                    sb.AppendLine("&" + f.GetVariableNameFromId(f.GetVariableInternalIdForOptionalFilter(filterCount)) + ".SetEmpty()");
            }

            sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");

            // The parent grid appends its own after-filter-change call, so a removed filter is
            // followed by a grid refresh. The other events here emit no such call.
            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return (sb.ToString());
        }

        #region ClickEvent

        // A combo change only redraws the block, so the other rows' combos exclude the new choice
        // and the row shows the chosen filter's variable.
        string GenerateFilterOptionClickEvent()
        {
            return $"Do {GetEventNameFromId("ShowEnabledFilters")}";
        }

        #endregion

        #region ToggleSection

        // Emitted only when collapsible filters are enabled; otherwise it returns null. It toggles
        // GroupInnerTable visibility and swaps the header section and textblock classes between
        // the Open and Closed pairs.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if (((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).GenerateCollapsibleAdvancedFilters)
            {
                var sb = new StringBuilder();

                sb.AppendLine($"If {GetControlNameFromId("GroupInnerTable")}.Visible = True");

                sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = False");

                sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetClosedHeaderSectionClass()}");

                sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetClosedHeaderTextblockClass()}");

                sb.AppendLine("Else");

                sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = True");

                sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetOpenHeaderSectionClass()}");

                sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetOpenHeaderTextblockClass()}");

                sb.AppendLine("EndIf");

                return sb.ToString();
            }

            return null;
        }
        #endregion
        #endregion

        #region IWebFormGenerator Members

        // Builds the web form: a titled group, an inner table, an optional empty-state row, one
        // row for each possible filter, and the add row. Every row is always emitted; only the
        // ShowEnabledFilters code hides rows at runtime. With no children it returns an empty
        // string, not null.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (Children.Count > 0)
            {
                var settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb;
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

                return (sb.ToString());
            }
            else
            {
                return (string.Empty);
            }
        }

        // Each row is a nested table named after its AdvancedFilterRow_i control, holding the
        // delete action, the combo, and one cell per filter variable. An image is used for the
        // delete action when one is configured, otherwise a button. Both are wired to this row's
        // delete event.
        void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());

            sb.Append(WebForm.BeginTableCell());

            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));

            sb.Append(WebForm.BeginTableRow());

            sb.Append(WebForm.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                var imageProperties = new Dictionary<string, object>();

                imageProperties["alt"] = settings.RemoveFilterActionAlternateText;

                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProperties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());

            var comboProperties = new Dictionary<string, object>();

            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, comboProperties));

            sb.Append(WebForm.EndTableCell());

            var variables = GetChildrenByType<VariableNode>();

            foreach (var v in variables)
            {
                // Each cell takes the filter's own attributes-section properties plus its
                // abstract-specific properties, with the label hidden. The control type rewrite
                // then applies to the row variable.
                var gxAttProp = v.GetPropertiesForAttributesSectionVariable();

                v.AppendAbstractSpecificProperties(gxAttProp);

                gxAttProp["labelPosition"] = "None";

                TransformDynamicControlInfoToStatic(gxAttProp);

                sb.Append(WebForm.BeginTableCell());

                sb.Append(WebForm.Variable(v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)), null, (ControlInfo)null, gxAttProp));

                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());

            sb.Append(WebForm.EndTable());

            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.EndTableRow());
        }

        // The add action is an image when AddFilterActionImage is set, otherwise a button. Both
        // trigger the Add event.
        void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                var gxAttProp = new Dictionary<string, object>();
                gxAttProp["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, gxAttProp));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), (Dictionary<string, object>)null));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        #endregion

        #region IDynamicControlsGenerator Members

        // Declares two controls per row, AdvancedFilterRow_i and DeleteAction_i. Both layouts and
        // the row visibility code look these ids up by name.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controlDefs = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controlDefs.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.NotVisible, GetControlNamePatternForFilterRow(i), true));
                controlDefs.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.NotVisible, GetControlNamePatternForDeleteAction(i), true));
            }
            return controlDefs;
        }

        #endregion

        #region IAbstractWebFormGenerator implementation

        // Builds the responsive layout. When collapsible filters are enabled, it wraps the content
        // in a container table with a header section. The header textblock's Event property is set
        // to ToggleSection, and it starts with the Open classes; the closed look is applied at
        // runtime. Otherwise the content sits in a titled group, as in GetWebForm. With no
        // children it returns an empty string.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (Children.Count > 0)
            {
                var settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                StringBuilder sb;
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
            else
                return string.Empty;
        }

        // Shared body of both abstract layouts: an optional empty-state row, one row for each
        // possible filter, and the add row, all inside the GroupInnerTable control that the toggle
        // and start-state code show or hide.
        void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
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

        // Responsive counterpart of AppendHTMLFormForFilterRow. Here an image delete action
        // carries its event, alternate text and tooltip in the "eventGX", "alt" and "title"
        // properties. The combo also gets labelPosition None.
        void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());

            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));

            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                var imageProperties = new Dictionary<string, object>();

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

            var comboProperties = new Dictionary<string, object>();

            comboProperties["labelPosition"] = "None";

            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (ControlInfo)null, comboProperties));

            sb.Append(WebLayoutHelper.EndTableCell());

            var variables = GetChildrenByType<VariableNode>();

            foreach (var v in variables)
            {
                var gxAttProp = v.GetPropertiesForAttributesSectionVariable();

                v.AppendAbstractSpecificProperties(gxAttProp);

                gxAttProp["labelPosition"] = "None";

                TransformDynamicControlInfoToStatic(gxAttProp);

                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.Variable(v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, (ControlInfo)null, gxAttProp));

                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Acts only when a ControlType key exists. A value of 4 is rewritten to 0 and a value of 7
        // to 6; other values are left as they are. The 7 check runs after the 4 rewrite, so a
        // rewritten 0 is never changed again. When either rewrite happens, the listed data-source
        // keys are removed. Keys that are absent are simply skipped.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool shouldDelete = false;
                if((int)varProps["ControlType"] == 4)
                {
                    shouldDelete = true;
                    varProps["ControlType"] = 0;
                }

                if ((int)varProps["ControlType"] == 7)
                {
                    shouldDelete = true;
                    varProps["ControlType"] = 6;
                }

                if(shouldDelete)
                {
                    var toDelete = new[] { 
                            "DataSourceFrom", 
                            "DataProvider",
                            "DataProviderParameters",
                            "ControlItemValues",
                            "ControlItemDescription",
                            "DPItemValuesFieldSpecifier",
                            "DPItemDescriptionFieldSpecifier",

                            "ControlWhere",
                            "ControlRestrictedBy",
                            "FilterOperator",
                            "ControlSortDescription"
                        };

                    // The matching keys are copied with ToArray before removal, because removing
                    // entries from a Dictionary while enumerating its Keys throws.
                    foreach (var k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                        varProps.Remove(k);
                }
            }
        }

        // Responsive add row. When an image is configured, the Add event, alternate text and
        // tooltip go in the property dictionary; otherwise a button wired to Add is used.
        void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {

            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                var gxAttProp = new Dictionary<string, object>();
                gxAttProp["alt"] = settings.AddFilterActionAlternateText;
                gxAttProp["title"] = settings.AddFilterActionTooltip;
                gxAttProp["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), gxAttProp));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), (Dictionary<string, object>)null));
            }

            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.EndTableRow());
        }

        #endregion

        #region Control/Variable/Event name generation

        // There are two pairs of theme classes. The Closed pair is applied by the toggle event and
        // the page-start collapse. The Open pair is applied by the toggle event, the saved-filter
        // reopen and the initial responsive layout.
        string GetClosedHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorClose";
        }

        string GetClosedHeaderSectionClass()
        {
            return "Section_LineSeparatorClose";
        }

        string GetOpenHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorOpen";
        }

        string GetOpenHeaderSectionClass()
        {
            return "Section_LineSeparatorOpen";
        }

        // A null or empty EmptyStateText disables the empty-state row in both layouts and its
        // visibility line in ShowEnabledFilters.
        bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        // Internal ids such as "AdvancedFilterRow_2" are the keys passed to GetControlNameFromId.
        // The matching name patterns carry the {InternalName} placeholder.
        string GetControlInternalIdForFilterRow(int i)
        {
            return string.Format("AdvancedFilterRow_{0}", i);
        }

        string GetControlNamePatternForFilterRow(int i)
        {
            // The doubled braces survive string.Format as a literal {InternalName}, so row 2
            // yields "{InternalName}_AdvancedFilterRow2".
            return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
        }

        string GetControlInternalIdForDeleteAction(int i)
        {
            return string.Format("DeleteAction_{0}", i);
        }

        string GetControlNamePatternForDeleteAction(int i)
        {
            return string.Format("{{InternalName}}_DeleteAction{0}", i);
        }

        string GetVariableInternalIdForFilterOption(int i)
        {
            return string.Format("FilterOption_{0}", i);
        }

        string GetVariableNamePatternForFilterOption(int i)
        {
            return string.Format("{{InternalName}}_FilterOption{0}", i);
        }

        string GetEventInternalIdForClickEvent(int i)
        {
            return string.Format("FilterOption{0}_Click", i);
        }

        string GetEventNamePatternForClickEvent(int i)
        {
            // The pattern names the Click event of the row's combo variable, for example
            // "&{InternalName}_FilterOption3.Click".
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        string GetEventNamePatternForDeleteEvent(int i)
        {
            // The pattern is a quoted user event name, for example
            // "'E_{InternalName}_DeleteRow1'", which the delete image or button in each layout
            // triggers.
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }
        #endregion

        // The row count equals Children.Count, counting every child. Filter options and per-row
        // variables are counted from the VariableNode children, so the two counts agree only when
        // every child is a VariableNode.
        internal int GetOptionalFilterCount()
        {
            return Children.Count;
        }
        #endregion

        #region Common
        public override int GetHelpPageId()
        {
            return 20593;
        }
        #endregion
    }
}
