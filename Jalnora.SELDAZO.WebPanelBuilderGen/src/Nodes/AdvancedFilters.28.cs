/*
 * Generates a designer node that lets the end user add, pick and remove rows of optional filters
 * at run time. Each child VariableNode is one optional filter. There is one row per child, and
 * each row has a FilterOption combo that selects which filter is shown, a delete action, and
 * per-row copies of every filter variable. The class writes generated code as text (Do Case
 * blocks, events and subroutines) plus web form markup in a classic layout and a responsive
 * layout. The per-row ids used in the emitted code come from the same id helpers that
 * GetDynamicVariables, GetDynamicMethods and GetDynamicControls declare, so those helpers must
 * stay in step. &EnabledFilters holds how many rows are visible, and every change ends by running
 * the ShowEnabledFilters subroutine.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Declares the fixed variables, controls and methods with name patterns built on the
    // {InternalName} placeholder. Per-row items are not listed here because their number depends
    // on the child count; the dynamic generator methods below add them.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
    [VariableDef(VAR_EnabledFilters, VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", true)]
    [VariableDef(VAR_SelectedOption, VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", true)]
    [ControlDef(ID_HeaderSection, ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", true)]
    [ControlDef(ID_EmptyStateTextblock, ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef(ID_HeaderTextblock, ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", true)]
    [ControlDef(ID_ContainerTable, ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", true)]
    [ControlDef(ID_Group, ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", true)]
    [ControlDef(ID_AddAction, ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", true)]
    [ControlDef(ID_GroupInnerTable, ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", true)]
    [MethodDef(EVT_Add, MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef(EVT_ToggleSection, MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef(EVT_AddSavedFilter, MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef(EVT_ShowEnabledFilters, MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        // Internal ids, looked up through GetVariableNameFromId. In the generated code,
        // EnabledFilters holds the number of visible rows, from 0 up to the child count.
        // SelectedOption is scratch storage: it holds a combo's value while the combo is rebuilt,
        // and it holds the 1-based filter index handed to AddSavedAdvancedFilter.
        private const string VAR_EnabledFilters = "EnabledFilters";
        private const string VAR_SelectedOption = "SelectedOption";
        // Control ids. GroupInnerTable is the part that is shown or hidden when the section
        // collapses. HeaderSection and HeaderTextblock get their open or closed theme classes
        // switched.
        private const string ID_HeaderSection = "HeaderSection";
        private const string ID_EmptyStateTextblock = "EmptyStateTextblock";
        private const string ID_HeaderTextblock = "HeaderTextblock";
        private const string ID_ContainerTable = "ContainerTable";
        private const string ID_Group = "Group";
        private const string ID_AddAction = "AddAction";
        private const string ID_GroupInnerTable = "GroupInnerTable";
        // Method ids. EVT_AddSavedFilter uses a different literal ("AddSavedAdvancedFilter"), and
        // the generated Do statements resolve that literal through GetEventNameFromId.
        private const string EVT_Add = "Add";
        private const string EVT_ToggleSection = "ToggleSection";
        private const string EVT_AddSavedFilter = "AddSavedAdvancedFilter";
        private const string EVT_ShowEnabledFilters = "ShowEnabledFilters";

        #region Properties
        // Used as the group caption in GetWebForm and in the non-collapsible abstract layout. The
        // collapsible header shows settings.AdvancedFiltersTitle instead of this property.
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // When this is null or empty, HasEmptyStateText is false. The empty-state textblock is
        // then not emitted, and ShowEnabledFilters writes no visibility line for it.
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }
        #endregion
        #region INodeSetDefaultValue implementation
        // Both known properties take their defaults from the web panel designer settings. The
        // method returns true only when the setting is non-null. Any other property name gives
        // null and false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.AdvancedFiltersTitle;
                        return value != null;
                    }
                case "EmptyStateText":
                    {
                        WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.AdvancedFiltersEmptyStateText;
                        return value != null;
                    }
            }

            value = null;
            return false;
        }
        #endregion

        #region BaseDesignerNode members
        // The node is valid only when the root form uses smooth UX and the enclosing grid is not
        // an SDT grid. Each failing case adds its own error positioned at this node and returns
        // false.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if ((FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                BaseGridNode parentGrid = GetParent<BaseGridNode>();
                if (parentGrid.GridType != BaseGridNode.GridType_Enum.SDTGrid)
                {
                    return true;
                }
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
            return false;
        }
        #endregion

        #region Dynamic Variables
        // Declares one FilterOption_i combo variable per row, numbered from 1. For example, three
        // children give FilterOption_1, FilterOption_2 and FilterOption_3, matching the variables
        // yielded by GetVariables.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(i), true));
            }

            return variables;
        }

        // Yields the actual integer variables lazily. The two fixed variables come first, then one
        // per row. Nothing is yielded when there are no children, so the fixed variables only
        // exist when there is at least one filter.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (GetOptionalFilterCount() <= 0)
            {
                yield break;
            }

            Variable variable = new Variable(varPart);
            variable.Type = eDBType.INTEGER;
            yield return new FormVariable(variable, VAR_EnabledFilters);

            variable = new Variable(varPart);
            variable.Type = eDBType.INTEGER;
            yield return new FormVariable(variable, VAR_SelectedOption);

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variable = new Variable(varPart);
                variable.Type = eDBType.INTEGER;
                // Only the per-row FilterOption variables get their ControlType property set. The
                // two fixed counters are left as they are created.
                variable.SetPropertyValue("ControlType", 0);
                yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
            }
        }
        #endregion

        #region Methods implementation
        // Adds two methods per row, a delete-row event and the combo's click event. For example,
        // three rows give six methods. The ids match the ones GetMethod checks.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Private, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(i), true));
                methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Private, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(i), true));
            }
            return methods;
        }

        // Checks each row's ids in turn. A delete event gets a body specific to its row. Every
        // click event gets the same body, whatever the row. Any id that is not per-row goes to the
        // base implementation.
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

        // No method of this node gets declared parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }
 
        // User-edited parameters are not kept for any method of this node.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion
        #region Grid events appended code
        // Writes a fragment that first resets every filter's own variable (booleans to False,
        // others with SetEmpty) and then, row by row, copies the row's value into the filter
        // chosen by that row's combo. For example, with &FilterOption2 = 1, the first filter's
        // variable receives row 2's copy. Because earlier rows' choices are left out of later
        // combos, each filter normally maps to at most one row.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalAttributes = GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode v in optionalAttributes)
            {
                if (v.BasedOn != null && v.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Concat("&", v.GetEffectiveVariableName(), " = False"));
                }
                else
                {
                    sb.AppendLine(string.Concat("&", v.GetEffectiveVariableName(), ".SetEmpty()"));
                }
            }

            // One Do Case per row. The Case values j+1 match the item values that
            // AppendFilterOptionVariableInitialization adds to the combos. A combo value of 0
            // matches no Case and copies nothing.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalAttributes.Length; j++)
                {
                    VariableNode v = optionalAttributes[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), (j + 1)));
                    sb.AppendLine(string.Concat("&", v.GetEffectiveVariableName(), " = &", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i))));
                }
                sb.AppendLine("EndCase");
            }
        }
        #endregion
        #region Other grids's events appended code
        // Resets the panel to zero visible rows and runs ShowEnabledFilters. It then zeroes every
        // row's combo. Returns at once when there are no children, because the variables it
        // references only exist when the count is positive.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (GetOptionalFilterCount() <= 0)
            {
                return;
            }

            sb.AppendLine();
            sb.AppendLine(string.Concat("&", GetVariableNameFromId(VAR_EnabledFilters), " = 0"));
            sb.AppendLine(string.Concat("Do ", GetEventNameFromId(EVT_ShowEnabledFilters)));
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // Collapses the section for any configured start state other than Opened. The class
            // names used here are the same closed pair that the toggle event applies.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Opened)
            {
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_GroupInnerTable), ".Visible = False"));
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_HeaderSection), ".Class = ThemeClass:", GetClosedHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_HeaderTextblock), ".Class = ThemeClass:", GetClosedHeaderTextblockClass()));
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(string.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), " = 0"));
            }
        }

        // Gives one row to each filter whose own variable already holds a value. For example, with
        // filters A, B and C where only B is non-empty, it emits SelectedOption = 2 followed by Do
        // AddSavedAdvancedFilter, which opens a row set to B.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] variables = GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < variables.Length; i++)
            {
                VariableNode v = variables[i];
                sb.AppendLine(string.Concat("If not &", v.GetEffectiveVariableName(), ".IsEmpty()"));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VAR_SelectedOption), (i + 1)));
                sb.AppendLine(string.Concat("Do ", GetEventNameFromId(EVT_AddSavedFilter)));
                sb.AppendLine("EndIf");
            }
        }
        #endregion
        #region Events implementation
        // Rebuilds the generated UI state in a fixed order. First the combo lists and their
        // values, then which rows are visible from &EnabledFilters, then which filter variable
        // each row shows. The last step reads the combo values the first step just restored.
        // Returns null when there are no children.
        [BaseDesignerNodeMethodImplementer(EVT_ShowEnabledFilters)]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (GetOptionalFilterCount() <= 0)
            {
                return null;
            }
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            StringBuilder sb = new StringBuilder();
            AppendFilterOptionVariableInitialization(sb, optionalFilters);
            AppendFilterRowVisibilityInitialization(sb);
            AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
            return sb.ToString();
        }


        // For each row, stashes the combo's value in SelectedOption, clears the combo, adds item 0
        // with the configured empty text, and then adds item j+1 for each filter. From row 2
        // onward, each item is guarded so that filters already chosen in earlier rows are left
        // out. Finally the stashed value is put back only if no earlier row holds it; otherwise
        // the combo is set to 0.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            string selectedOption = GetVariableNameFromId(VAR_SelectedOption);
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
                sb.AppendLine(string.Concat("&", selectedOption, " = &", filterOption));
                sb.AppendLine(string.Concat("&", filterOption, ".Clear()"));
                sb.AppendLine(string.Concat("&", filterOption, ".AddItem(0, \"", settings.AdvancedFilterComboEmptyItemText, "\")"));
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    if (i != 1)
                    {
                        // Builds one condition per earlier row. For example, for row 3 and filter
                        // 2 it emits "If &FilterOption1 <> 2 and &FilterOption2 <> 2". Row 1 has
                        // no earlier rows, so it gets no guard.
                        string[] filterOptions = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            filterOptions[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }
                        sb.AppendLine(string.Concat("If ", string.Join(" and ", filterOptions)));
                    }
                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOption, j + 1, optionalFilters[j].GetDescriptionValue()));
                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }
                // Example with two rows: if row 1 holds 2 and row 2 also held 2, item 2 is missing
                // from row 2's list and the Else branch sets row 2 back to 0.
                if (i == 1)
                {
                    sb.AppendLine(string.Concat("&", filterOption, " = &", selectedOption));
                }
                else
                {
                    string[] previousOptions = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        previousOptions[k - 1] = string.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), " <> &", selectedOption);
                    }
                    sb.AppendLine(string.Concat("If ", string.Join(" and ", previousOptions)));
                    sb.AppendLine(string.Concat("&", filterOption, " = &", selectedOption));
                    sb.AppendLine("Else");
                    sb.AppendLine(string.Concat("&", filterOption, " = 0"));
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each possible count from 0 to the child count. At a count of c, row i
        // is visible when i <= c, and the empty-state text is visible only at 0. The add action is
        // hidden once c equals the child count. For example, with 2 children and a count of 1: row
        // 1 is shown, row 2 is hidden and the add action is shown.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {   
            sb.AppendLine("Do Case");
            for (int visibleFilterRows = 0; visibleFilterRows <= GetOptionalFilterCount(); visibleFilterRows++)
            {   
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(VAR_EnabledFilters), visibleFilterRows));
                if (HasEmptyStateText())
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(ID_EmptyStateTextblock), (visibleFilterRows == 0).ToString()));
                }
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {   
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(i)), (i <= visibleFilterRows).ToString()));
                }
                sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(ID_AddAction), (!(GetOptionalFilterCount() == visibleFilterRows)).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, hides that row's copy of every filter variable and then shows only the one
        // selected by the row's combo. A combo value of 0 matches no Case, so the row shows only
        // its combo and delete action.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode optionalFilter in optionalFilters)
                {   
                    sb.AppendLine(string.Concat("&", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), ".Visible = False"));
                }
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), (j + 1)));
                    // Refreshes the item list before the variable is shown. This only has an
                    // effect for Check or Combo filters.
                    AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
                    sb.AppendLine(string.Concat("&", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), ".Visible = True"));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Regenerates the item list of one row's copy of a filter variable. It only acts when the
        // filter has control info of type Check or Combo. The current value is parked in the
        // filter's own variable while the list is cleared and refilled, and is copied back at the
        // end. The optional empty item uses nullvalue of the variable as its value.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode c = var.GetChildByType<ControlInfoNode>();
            if (c == null)
            {
                return;
            }
            if (c.ControlType != LanviRaControlType_Enum.Check && c.ControlType != LanviRaControlType_Enum.Combo)
            {
                return;
            }

            string filterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
            sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), " = &", filterVariable));
            sb.AppendLine(string.Concat("&", filterVariable, ".Clear()"));
            if (c.EmptyItem)
            {
                sb.AppendLine(string.Concat("&", filterVariable, ".AddItem(nullvalue(&", filterVariable, "), \"", c.EmptyItemText, "\")"));
            }

            // Items come from either attributes (a For Each with optional ordering and where
            // clauses) or a data provider (a For loop over its output). No items are added for any
            // other source.
            DataSourceFrom_Enum datasourceFrom = c.DataSourceFrom;
            if (datasourceFrom == DataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute valuesAttribute = c.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute descriptionsAttribute = c.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                sb.AppendLine("For Each");
                if (c.SortDescriptions)
                {
                    sb.AppendLine(string.Concat("order ", descriptionsAttribute.Name));
                }
                if (c.Conditions != null && c.Conditions.Data != null)
                {
                    // Conditions are separated by semicolons, trimmed, and blank pieces are
                    // dropped. For example, "A > 1; ;B = 2" produces two where lines.
                    IEnumerable<string> conditions = c.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
                    foreach (string condition in conditions)
                    {   
                        sb.AppendLine(string.Concat("where ", condition));
                    }
                }
                // Descriptions that are not string-typed are converted with ToString() so the
                // AddItem description is text. The data provider branch applies the same rule.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAttribute.Type))
                {
                    sb.AppendLine(string.Concat("&", filterVariable, ".AddItem(", valuesAttribute.Name, ",", descriptionsAttribute.Name, ")"));
                }
                else
                {
                    sb.AppendLine(string.Concat("&", filterVariable, ".AddItem(", valuesAttribute.Name, ",", descriptionsAttribute.Name, ".ToString())"));
                }
                sb.AppendLine("EndFor");
            }
            else if (datasourceFrom == DataSourceFrom_Enum.DataProvider)
            {
                // The description item is found among the output SDT's root items by comparing
                // names case-insensitively with the configured description field. Its type decides
                // whether ToString() is added below.
                DataProvider dp = (DataProvider)c.DataProvider.GetKBObject(FormDesignerPart.Model);
                string datasource = c.GetVariableNameFromId("DataProviderSdtItem");
                SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
                IEnumerable<IStructureItem> sdtItems = outputSdt.SDTStructure.Root.Items;
                SDTItem descriptionItem = (SDTItem)sdtItems.FirstOrDefault(i => i.Name.ToLower() == c.DataProviderItemDescriptions.ToLower());
                // Without parameter data the data provider is called with empty parentheses.
                // Otherwise the trimmed parameter text is placed between the parentheses as
                // written.
                if (c.Parameters == null || c.Parameters.Data == null)
                {
                    sb.AppendLine(string.Concat("For &", datasource, " in ", dp.Name, "()"));
                }
                else
                {
                    sb.AppendLine(string.Concat("For &", datasource, " in ", dp.Name, "(", c.Parameters.Data.Trim(), ")"));
                }
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
                {   
                    sb.AppendLine(string.Concat("&", filterVariable, ".AddItem(&", datasource, ".", c.DataProviderItemValues, ",&", datasource, ".", c.DataProviderItemDescriptions, ")"));
                }
                else
                {   
                    sb.AppendLine(string.Concat("&", filterVariable, ".AddItem(&", datasource, ".", c.DataProviderItemValues, ",&", datasource, ".", c.DataProviderItemDescriptions, ".ToString())"));
                }
                sb.AppendLine("EndFor");
            }
            // Restores the parked value into the rebuilt control, after the new items exist.
            sb.AppendLine(string.Concat("&", filterVariable, " = &", var.GetEffectiveVariableName()));
        }

        // The Do Case on &EnabledFilters opens the next row. From count j it moves to j+1, sets
        // that new row's combo to 0 and clears every filter copy in it. A count at or above the
        // child count is clamped to the child count. For example, with 3 children and a count of
        // 1, row 2 is opened and cleared. ShowEnabledFilters then redraws.
        [BaseDesignerNodeMethodImplementer(EVT_Add)]
        public string GenerateAddFilterEvent()
        {
            if (GetOptionalFilterCount() <= 0)
            {
                return null;
            }

            int optionalFiltersCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do Case");
            for (int j = 0; j < optionalFiltersCount; j++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(VAR_EnabledFilters), j));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VAR_EnabledFilters), (j + 1)));
                sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j + 1))));
                foreach (VariableNode id in GetChildrenByType<VariableNode>())
                {   
                    // Booleans are reset with False and every other type with SetEmpty(). The same
                    // rule is used in the add-saved and delete code.
                    if (id.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                    {   
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", id.GetVariableNameFromId(id.GetVariableInternalIdForOptionalFilter(j + 1))));
                    }
                    else
                    {   
                        sb.AppendLine(string.Format("&{0} = False", id.GetVariableNameFromId(id.GetVariableInternalIdForOptionalFilter(j + 1))));
                    }
                }
            }
            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId(VAR_EnabledFilters), optionalFiltersCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VAR_EnabledFilters), optionalFiltersCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId(EVT_ShowEnabledFilters)));
            return sb.ToString();
        }

        // Works like the add event, but the new row's combo takes &SelectedOption and the chosen
        // filter's current value is copied into the row. It reopens the section only when the
        // collapsible start state is exactly Closed. This method does not return early on zero
        // children.
        [BaseDesignerNodeMethodImplementer(EVT_AddSavedFilter)]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int count = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
            {
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_GroupInnerTable), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_HeaderSection), ".Class = ThemeClass:", GetOpenHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_HeaderTextblock), ".Class = ThemeClass:", GetOpenHeaderTextblockClass()));
            }
            sb.AppendLine("Do Case");
            for (int j = 0; j < count; j++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(VAR_EnabledFilters), j));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VAR_EnabledFilters), j + 1));
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j + 1)), GetVariableNameFromId(VAR_SelectedOption)));
                foreach (VariableNode v in GetChildrenByType<VariableNode>())
                {
                    if (v.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(j + 1))));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("&{0} = False", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(j + 1))));
                    }
                }
                // The option counter starts at 1 and follows the same child order as the combo
                // item values. This makes SelectedOption = n pick the n-th VariableNode.
                sb.AppendLine("Do Case");
                int option = 1;
                foreach (VariableNode v in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(VAR_SelectedOption), option));
                    sb.AppendLine(string.Concat("&", v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(j + 1)), " = &", v.GetEffectiveVariableName()));
                    option++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId(VAR_EnabledFilters), count));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VAR_EnabledFilters), count));
            sb.AppendLine("EndCase");
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId(EVT_ShowEnabledFilters)));
            return sb.ToString();
        }

        // Deleting row r decrements the count, shifts each later row up by one (both the combo and
        // every filter copy), and then clears the last row, which is numbered by the child count.
        // For example, with 3 rows, deleting row 1 sets FO1 = FO2 and FO2 = FO3, then FO3 = 0.
        // Deleting the last row skips the shift. ShowEnabledFilters and the parent grid's refresh
        // follow.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId(VAR_EnabledFilters)));
            int optionalFiltersCount = GetOptionalFilterCount();
            for (int i = row; i < optionalFiltersCount; i++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (VariableNode id in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", id.GetVariableNameFromId(id.GetVariableInternalIdForOptionalFilter(i)), id.GetVariableNameFromId(id.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFiltersCount))));
            foreach (VariableNode id in GetChildrenByType<VariableNode>())
            {
                if (id.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", id.GetVariableNameFromId(id.GetVariableInternalIdForOptionalFilter(optionalFiltersCount))));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0} = False", id.GetVariableNameFromId(id.GetVariableInternalIdForOptionalFilter(optionalFiltersCount))));
                }
            }
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId(EVT_ShowEnabledFilters)));
            BaseGridNode parentGrid = GetParent<BaseGridNode>();
            // The parent grid writes its own refresh call after the filter change, so the grid
            // reloads without the deleted row's filter.
            parentGrid.AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // Any combo click only reruns ShowEnabledFilters. That rebuilds the other combos' lists
        // and shows the newly chosen filter variable in the row.
        private string GenerateFilterOptionClickEvent()
        {   
                return string.Format("Do {0}", GetEventNameFromId(EVT_ShowEnabledFilters));
        }

        // Writes nothing unless collapsible advanced filters are enabled. The emitted code flips
        // the inner table's visibility and switches both header controls between the open and
        // closed theme classes.
        [BaseDesignerNodeMethodImplementer(EVT_ToggleSection)]
        public string GenerateToggleSectionEvent()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Concat("If ", GetControlNameFromId(ID_GroupInnerTable), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_GroupInnerTable), ".Visible = False"));
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_HeaderSection), ".Class = ThemeClass:", GetClosedHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_HeaderTextblock), ".Class = ThemeClass:", GetClosedHeaderTextblockClass()));
                sb.AppendLine("Else");
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_GroupInnerTable), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_HeaderSection), ".Class = ThemeClass:", GetOpenHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId(ID_HeaderTextblock), ".Class = ThemeClass:", GetOpenHeaderTextblockClass()));
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        #endregion

        #region WebForm generation
        // Classic web form: a titled group around an inner table with an optional empty-state row,
        // every filter row and the add row. All rows are always emitted; their visibility at run
        // time is set by ShowEnabledFilters. Returns an empty string when there are no children.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() <= 0)
            {
                return string.Empty;
            }
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            sb.Append(WebForm.BeginGroup(GetControlNameFromId(ID_Group), settings.AdvancedFilterGroupClass, Title));
            sb.Append(WebForm.BeginTable(GetControlNameFromId(ID_GroupInnerTable), null));
            if (HasEmptyStateText())
            {
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetControlNameFromId(ID_EmptyStateTextblock), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

        
        // Each row is a nested table named by the row's control id. It holds the delete action (an
        // image when one is configured, otherwise a button), the row's combo, and one cell per
        // filter for that row's copy. Label position is set to None and Check or Combo types are
        // made static.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {   
                Dictionary<string, object> extraProps = new Dictionary<string, object>();
                extraProps["alt"] = settings.RemoveFilterActionAlternateText;
                // The image is referenced by its entity key as text, and the alternate text is
                // passed in the extra properties.
                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, extraProps));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> comboProps = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, comboProps));
            sb.Append(WebForm.EndTableCell());
            foreach (VariableNode optionalAttribute in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = optionalAttribute.GetPropertiesForAttributesSectionVariable();
                optionalAttribute.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(optionalAttribute.GetVariableNameFromId(optionalAttribute.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Uses an image for the add action when one is configured, otherwise a button. Both are
        // wired to the add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> extraProps = new Dictionary<string, object>();
                extraProps["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId(ID_AddAction), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId(EVT_Add), settings.AddFilterActionTooltip, extraProps));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(ID_AddAction), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId(EVT_Add), null));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        #endregion

        #region Abstract Form Generator
        // Declares two controls per row, the row table and the delete action. The form generators
        // use the same ids. For example, row 2 gives AdvancedFilterRow_2 and DeleteAction_2.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> dynamicControls = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i), true));
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i), true));
            }
            return dynamicControls;
        }

        // Responsive layout. When collapsible, a container table holds a header section whose
        // textblock click runs ToggleSection, followed by a row with the content. The header
        // starts with the open classes and shows the settings title. Otherwise a titled group
        // wraps the same content. Returns an empty string when there are no children.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() <= 0)
            {
                return string.Empty;
            }
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(ID_ContainerTable), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(ID_HeaderSection), GetOpenHeaderSectionClass()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> headerTextblockProps = new Dictionary<string, object>();
                headerTextblockProps["Event"] = GetEventNameFromId(EVT_ToggleSection);
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(ID_HeaderTextblock), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, headerTextblockProps));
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
                sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId(ID_Group), settings.AdvancedFilterGroupClass, Title));
                AppendAdvancedFiltersContent(settings, sb);
                sb.Append(WebLayoutHelper.EndGroup());
            }
            return sb.ToString();
        }

        // The inner table carries the GroupInnerTable name, which the toggle and initialization
        // code show and hide. The row order is: empty state, filter rows, add row.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(ID_GroupInnerTable), null));
            if (HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(ID_EmptyStateTextblock), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

        // Same structure as the classic row. Here the image's event, alternate text and tooltip
        // travel in the eventGX, alt and title properties, and the combo also gets labelPosition
        // None.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> extraProps = new Dictionary<string, object>();
                extraProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                extraProps["alt"] = settings.RemoveFilterActionAlternateText;
                extraProps["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), extraProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> comboProps = new Dictionary<string, object>();
            comboProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, comboProps));
            sb.Append(WebLayoutHelper.EndTableCell());
            foreach (VariableNode optionalAttribute in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = optionalAttribute.GetPropertiesForAttributesSectionVariable();
                optionalAttribute.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(optionalAttribute.GetVariableNameFromId(optionalAttribute.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Turns Check into control type 0 and Combo into Radio. When either change is made, the
        // data-source properties are removed. At run time the item lists for these filters are
        // written by AppendRefreshFilterDynamicContent. Other control types are left untouched.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool changed = false;
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)Jalnora.SELDAZO.Common.LanviRaControlType_Enum.Check)
                {
                    changed = true;
                    varProps["ControlType"] = 0;
                }
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)Jalnora.SELDAZO.Common.LanviRaControlType_Enum.Combo)
                {
                    changed = true;
                    varProps["ControlType"] = (int)Jalnora.SELDAZO.Common.LanviRaControlType_Enum.Radio;
                }
                if (changed)
                {
                    string[] propsToDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription"
                    , "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier"
                    , "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"};

                    // The keys are copied with ToArray first, because removing entries from a
                    // Dictionary while enumerating its Keys throws.
                    foreach (string k in varProps.Keys.Where(k => propsToDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(k);
                    }
                }
            }
        }

        // Same choice of image or button as the classic add row. With an image, the event,
        // alternate text and tooltip are carried in the extra properties.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> extraProps = new Dictionary<string, object>();
                extraProps["alt"] = settings.AddFilterActionAlternateText;
                extraProps["title"] = settings.AddFilterActionTooltip;
                extraProps["eventGX"] = GetEventNameFromId(EVT_Add);
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(ID_AddAction), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), extraProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId(ID_AddAction), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId(EVT_Add), null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }
        #endregion
        #region Style getters
        // The open and closed class pairs are shared by the toggle event, the before-change
        // initialization and the add-saved subroutine, so these pairs must stay consistent.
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
        #endregion
        #region IDs getters
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        // Internal ids use an underscore before the row number, while name patterns do not. The
        // doubled braces in string.Format produce a literal {InternalName}. For example, i = 2
        // gives "AdvancedFilterRow_2" and "{InternalName}_AdvancedFilterRow2".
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

        // For example, row 2 gives "&{InternalName}_FilterOption2.Click", the click event of that
        // row's combo variable.
        private string GetEventNamePatternForClickEvent(int i)
        {
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        // For example, row 3 gives "'E_{InternalName}_DeleteRow3'", matching the quoted form of
        // the fixed method patterns.
        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }
        #endregion
        #region Iternal getters
        // Counts every child node, whatever its type, and this count sets the number of rows. The
        // option lists, on the other hand, come from the VariableNode children. Callers call this
        // again in each loop condition rather than caching the value.
        internal int GetOptionalFilterCount()
        {
            return Children.Count;
        }
        #endregion
        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
