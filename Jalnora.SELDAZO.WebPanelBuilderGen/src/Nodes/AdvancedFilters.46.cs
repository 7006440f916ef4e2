/*
 * Generates an advanced-filters block whose row count N equals the node's child count. Each row
 * has a delete action, an integer option combo choosing which child filter the row edits, and its
 * own copy of every child filter variable, with only the chosen copy shown. Per-row controls,
 * variables and events are declared from that count and named by index through the id and pattern
 * helpers at the end of the class. Two integers hold the shared runtime state: EnabledFilters
 * counts the visible rows, and SelectedOption is a scratch slot used while rebuilding combos and
 * restoring saved filters. The add, restore and delete code each calls ShowEnabledFilters, which
 * rebuilds combos, then row visibility, then variable visibility. AppendGridRefreshCode copies row
 * values back into each filter's own variable, and two layouts, a classic form and a responsive
 * one, render the same rows.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Fixed definitions for the group, header, container, inner table, add action and empty-state
    // controls, the two counter variables, and the add, add-saved, show and toggle events, each
    // with a name pattern built on {InternalName}. Per-row items come from the GetDynamic methods
    // instead, because their number depends on the children.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.PanelWithCollapse, "{InternalName}_ContainerGroup", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.PanelWithCollapse, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.PanelWithCollapse, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.PanelWithCollapse, "{InternalName}_ContainerTable", true)]
    [ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.PanelWithCollapse, "{InternalName}_AddAction", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.PanelWithCollapse, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.PanelWithCollapse, "{InternalName}_GroupInnerTable", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PanelWithCollapse, "'E_{InternalName}_AddSavedFilter'", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.PanelWithCollapse, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.PanelWithCollapse, "{InternalName}_EnabledFilters", true)]
    [MethodDef("Add", MethodType_Enum.Sub, MethodVisibilityType_Enum.PanelWithCollapse, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PanelWithCollapse, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Sub, MethodVisibilityType_Enum.PanelWithCollapse, "'E_{InternalName}_ToggleSection'", true)]

    public class AdvancedFilters : BaseDesignerNode,
            INodeGetDefaultValue,
            IAbstractWebFormGenerator,
            IDynamicMethodsGenerator,
            IMethodsGenerator,
            IDynamicControlsGenerator,
            IDynamicVariablesGenerator,
            IVariablesGenerator,
            IWebFormGenerator
    {
        // Caption of the filter group and of the collapsible header. GetDefaultValue maps this
        // property to the designer settings' AdvancedFiltersTitle.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Title"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Title", value); }
        }

        // Text shown while no row is enabled. When it is null or empty, HasEmptyStateText is
        // false, so the empty-state textblock is neither laid out nor toggled by the generated
        // code. GetDefaultValue maps it to AdvancedFiltersEmptyStateText.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("EmptyStateText"); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("EmptyStateText", value); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Both known properties are read from the web panel designer settings. Any other
            // property name yields null.
            switch (propertyName)
            {
                case "Title":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
                    break;
                case "EmptyStateText":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
                    break;
                default:
                    value = null;
                    break;
            }
            
            // A null setting counts as no default, so this returns true only when a non-null value
            // was found. For example, an unknown name such as Foo returns false with value null.
            return value != null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The checks run in order and stop at the first failure, so at most one error is added
            // per validation. The parent grid type is only examined once the root web form passes
            // the smooth UX check.
            if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            else if (base.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // A parent grid of SDT type is rejected with its own message and a position
                // pointing at this node.
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            // Declares one option variable per row, with rows numbered from 1 to the child count.
            // A node with 3 children declares FilterOption_1 to FilterOption_3, with name patterns
            // such as {InternalName}_FilterOption1.
            Collection<VariableDefAttribute> Variables = new Collection<VariableDefAttribute>();
            for(int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                // The internal id and the name pattern come from the same row index, so
                // GetVariableNameFromId on that id later resolves to this row's combo.
                Variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.PanelWithCollapse, GetVariableNamePatternForFilterOption(i), true));
            }
            return Variables;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // With no children no row exists, so no variables are produced. GetWebForm and
            // GetAbstractWebForm also emit nothing in that case.
            if (this.Children.Count <= 0)
            {
                yield break;
            }

            // EnabledFilters holds how many rows are currently shown. The add events clamp it at
            // the child count, and the delete event lowers it by one.
            Variable Var = new Variable(varPart);
            Var.Type = eDBType.INT;
            yield return new FormVariable(Var, "EnabledFilters");
            
            // SelectedOption is a scratch slot. The combo rebuild saves each row's choice in it,
            // and the saved-filter restore passes the 1-based filter index through it.
            Var = new Variable(varPart);
            Var.Type = eDBType.INT;
            yield return new FormVariable(Var, "SelectedOption");

            // Each row's option combo holds 0 for no choice, or j+1 for the j-th VariableNode
            // child in child order.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                Var = new Variable(varPart);
                Var.Type = eDBType.INT;
                Var.SetPropertyValue("ControlType", 0);
                yield return new FormVariable(Var, GetVariableInternalIdForFilterOption(i));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            // Each row gets two events: a delete routine and a click handler on its option
            // variable. GetMethod maps these ids back to code by scanning the same 1 to N range.
            Collection<MethodDefAttribute> Methods = new Collection<MethodDefAttribute>();
            for(int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                Methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Sub, MethodVisibilityType_Enum.PanelWithCollapse, GetEventNamePatternForDeleteEvent(i), true));
                Methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Sub, MethodVisibilityType_Enum.PanelWithCollapse, GetEventNamePatternForClickEvent(i), true));
            }
            return Methods;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            // Row ids are matched by rebuilding each candidate id for rows 1 to N. An id of
            // neither form for a current row falls through to the base implementation.
            for(int i = 1; i <= GetOptionalFilterCount();i++)
            {
                if(method.InternalId == GetEventInternalIdForDeleteEvent(i))
                {
                    // Only the delete code needs the row index, because it shifts the rows after
                    // it.
                    return GenerateDeleteFilterRowEvent(i);
                }
                else if(method.InternalId == GetEventInternalIdForClickEvent(i))
                {
                    // Every row's click produces the same code, which only re-runs
                    // ShowEnabledFilters, so the row index is not passed.
                    return GenerateFilterOptionClickEvent();
                }
            }
            return base.GetMethod(method);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No extra parameters are emitted for any method of this node.
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            // Filters are the VariableNode children in child order. Index j in this array
            // corresponds to combo value j+1 everywhere else in the generated code.
            VariableNode[] OptionalFilters = GetChildrenByType<VariableNode>().ToArray();

            // Every filter's own variable is reset first, Booleans to False and others through
            // SetEmpty(). As a result, a filter that no row selects ends up unset when the grid
            // refreshes.
            foreach (VariableNode CurrentFilter in OptionalFilters)
            {
                // A filter without BasedOn is treated as non-Boolean and is reset with SetEmpty().
                if (CurrentFilter.BasedOn != null && CurrentFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                {
                    sb.AppendLine(String.Concat("&", CurrentFilter.GetEffectiveVariableName(), " = False"));
                }
                else
                {
                    sb.AppendLine(String.Concat("&", CurrentFilter.GetEffectiveVariableName(), ".SetEmpty()"));
                }
            }

            // Each row then copies its value into the filter it selects. For row i, the case whose
            // value equals the row's option copies that filter's row-i variable. With filters A
            // and B and row 2 set to 1, the code assigns A from A's row-2 variable. A row left at
            // 0 matches no case and copies nothing.
            for(int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for(int j = 0; j < OptionalFilters.Length; j++)
                {
                    VariableNode CurrentFilter = OptionalFilters[j];
                    // The case value is the 1-based position of the filter, matching the numbering
                    // used when the combo items are added.
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), (j + 1)));
                    sb.AppendLine(String.Concat("&", CurrentFilter.GetEffectiveVariableName(), " = &", CurrentFilter.GetVariableNameFromId(CurrentFilter.GetVariableInternalIdForOptionalFilter(i))));
                }
                sb.AppendLine("EndCase");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            // Nothing is emitted without children, consistent with GetVariables declaring no
            // variables then.
            if (this.Children.Count > 0)
            {
                sb.AppendLine();
                // Starts with zero rows shown and runs ShowEnabledFilters, so the combos and row
                // visibility match that state before any saved filter is restored.
                sb.AppendLine(String.Concat("&", GetVariableNameFromId("EnabledFilters"), " = 0"));
                sb.AppendLine(String.Concat("Do ", GetEventNameFromId("ShowEnabledFilters")));

                var settings = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
                // Applies only to the collapsible layout. Any start state other than Opened begins
                // collapsed: the inner table is hidden and the header switches to the closed
                // classes. GenerateAddSavedFilterSubroutine reopens it for OpenedIfFilterApplied
                // once a value is restored.
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    if (settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Opened)
                    {
                        sb.AppendLine(String.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                        sb.AppendLine(String.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetClosedHeaderSectionClass()));
                        sb.AppendLine(String.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetClosedHeaderTextblockClass()));
                    }
                }

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    // Every option variable is set to 0, so each row starts with no filter chosen.
                    sb.AppendLine(String.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), " = 0"));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            // Runs after the filter values have been set. Each filter variable that is not empty
            // is restored as a row by setting SelectedOption to the filter's 1-based position and
            // calling AddSavedAdvancedFilter.
            sb.AppendLine();
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFormat = optionalFilters[i];
                sb.AppendLine(String.Concat("If not &", optionalFormat.GetEffectiveVariableName(), ".IsEmpty()"));
                // Example: with filters A, B and C where only C has a value, a single row opens
                // with option 3 and C's value. Rows are opened in child order, not in the order
                // the values were set.
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine(String.Concat("Do ", GetEventNameFromId("AddSavedAdvancedFilter")));
                sb.AppendLine("EndIf");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            // Returns null when the node has no children, as GenerateAddFilterEvent does.
            if (this.Children.Count <= 0)
            {
                return null;
            }

            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

            StringBuilder sb = new StringBuilder();

            // The order matters. The combos are rebuilt and their selections repaired first, so
            // the visibility steps that follow read the final option values.
            this.AppendFilterOptionVariableInitialization(sb, optionalFilters);
            this.AppendFilterRowVisibilityInitialization(sb);
            this.AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            // For each row i, the generated code saves the current choice in SelectedOption,
            // clears the combo, adds item 0 with the configured empty text, adds one item per
            // filter, and then restores the choice.
            WebPanelDesignerSettings settings = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                string optionVariableName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
                sb.AppendLine(String.Concat("&", GetVariableNameFromId("SelectedOption"), " = &", optionVariableName));
                sb.AppendLine(String.Concat("&", optionVariableName, ".Clear()"));
                sb.AppendLine(String.Concat("&", optionVariableName, ".AddItem(0, \"", settings.AdvancedFilterComboEmptyItemText, "\")"));

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // Row 1 always lists every filter. A row i above 1 lists filter j+1 only when
                    // no earlier row already holds that value, which needs an If with i-1
                    // conditions joined by and.
                    if (i == 1)
                    {
                        sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", optionVariableName, j + 1, optionalFilters[j].Description));
                    }
                    else
                    {
                        string[] optionNotUsedConditions = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            optionNotUsedConditions[k - 1] = String.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }
                        // Example for row 3 and filter 2: the If requires both row 1's and row 2's
                        // options to differ from 2 before item 2 is added.
                        sb.AppendLine("If " + string.Join(" and ", optionNotUsedConditions));
                        sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", optionVariableName, j + 1, optionalFilters[j].Description));
                        sb.AppendLine("EndIf");
                    }
                }

                // Row 1 keeps its saved choice unconditionally. A later row keeps its choice only
                // if no earlier row holds the same value, and otherwise falls back to 0.
                if (i == 1)
                {
                    sb.AppendLine(String.Concat("&", optionVariableName, " = &", GetVariableNameFromId("SelectedOption")));
                }
                else
                {
                    string[] selectedOptionNotUsedConditions = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        selectedOptionNotUsedConditions[k - 1] = String.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), " <> &", GetVariableNameFromId("SelectedOption"));
                    }
                    // Example: if row 1 is 2 and row 2 is also 2, row 2 is reset to 0, because
                    // item 2 was just left out of its combo.
                    sb.AppendLine("If " + string.Join(" and ", selectedOptionNotUsedConditions));
                    sb.AppendLine(String.Concat("&", optionVariableName, " = &", GetVariableNameFromId("SelectedOption")));
                    sb.AppendLine("Else");
                    sb.AppendLine(String.Concat("&", optionVariableName, " = 0"));
                    sb.AppendLine("EndIf");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            // Emits one case for each possible EnabledFilters value from 0 to N inclusive, and
            // each case sets every visibility explicitly. bool.ToString() yields the literals True
            // and False used in the generated code.
            sb.AppendLine("Do Case");
            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                if (HasEmptyStateText())
                {
                    // The empty-state text is shown only in the case where no row is enabled.
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
                }
                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    // Rows 1 to i are shown and the rest are hidden. With N = 3 and EnabledFilters
                    // = 2, rows 1 and 2 are shown and row 3 is hidden.
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
                }
                // The add action is hidden once all N rows are shown, and visible in every other
                // case, including 0.
                sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            // For every row, all filters' row-i variables are hidden first. A case on the row's
            // option then shows only the selected one. Option 0 matches no case, so the row shows
            // only its combo and delete action.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                VariableNode[] refFilters = optionalFilters;

                // Hide all variables
                foreach (VariableNode other in refFilters)
                {
                    sb.AppendLine("&" + other.GetVariableNameFromId(other.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
                }

                // Display the selected filter
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    // Case values follow child order, matching the combo items built earlier in
                    // this subroutine.
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    // The dynamic list content is rebuilt before the variable is made visible, and
                    // it is rebuilt again each time this subroutine runs.
                    AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            // Only filters whose control info is a dynamic combo box or dynamic list box need
            // their item list rebuilt per row. Filters without control info, or with another
            // control type, emit no code.
            ControlInfoNode currentControlInfo = var.GetChildByType<ControlInfoNode>();
            if (currentControlInfo == null)
            {
                return;
            }
            if (currentControlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && currentControlInfo.ControlType != LanviRaControlType_Enum.DynamicListBox)
            {
                return;
            }

            string optionalFilterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
            // The row value is parked in the filter's own variable before Clear() and written back
            // at the end, so the current selection survives the rebuild. The filter's own variable
            // holds that row value afterwards.
            sb.AppendLine(String.Concat("&", var.GetEffectiveVariableName(), " = &", optionalFilterVariableName));
            sb.AppendLine(String.Concat("&", optionalFilterVariableName, ".Clear()"));
            if (currentControlInfo.EmptyItem)
            {
                // The optional empty item uses the null value of the row variable's type as its
                // key, with the configured text as its description.
                sb.AppendLine(string.Concat("&", optionalFilterVariableName, ".AddItem(nullvalue(&", optionalFilterVariableName, "), \"", (string)currentControlInfo.EmptyItemText, "\")"));
            }

            KBModel model = FormDesignerPart.Model;
            ATT.DataSourceFrom_Enum dataSourceFrom = currentControlInfo.DataSourceFrom;
            // An attribute source becomes a For Each loop that adds the values attribute as the
            // key and the descriptions attribute as the text.
            if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute itemValuesAttribute = currentControlInfo.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute itemDescriptionsAttribute = currentControlInfo.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                sb.AppendLine("For Each");
                if (currentControlInfo.SortDescriptions)
                {
                    // When descriptions are to be sorted, the loop is ordered by the descriptions
                    // attribute.
                    sb.AppendLine(String.Concat("order ", itemDescriptionsAttribute.Name));
                }
                if (currentControlInfo.Conditions != null && currentControlInfo.Conditions.Data != null)
                {
                    // Conditions are split on semicolons, trimmed, and empty pieces dropped; each
                    // remaining piece becomes a where line. For example, "X > 1; ;Y = 2" yields
                    // two where lines.
                    foreach (string condition in from s in currentControlInfo.Conditions.Data.Split(';') select s.Trim() into s where !String.IsNullOrEmpty(s) select s)
                    {
                        sb.AppendLine(String.Concat("where ", condition));
                    }
                }
                // Descriptions whose type is not a string type are converted with ToString()
                // before being added.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescriptionsAttribute.Type))
                {
                    sb.AppendLine(String.Concat("&", optionalFilterVariableName, ".AddItem(", itemValuesAttribute.Name, ",", itemDescriptionsAttribute.Name, ")"));
                }
                else
                {
                    sb.AppendLine(String.Concat("&", optionalFilterVariableName, ".AddItem(", itemValuesAttribute.Name, ",", itemDescriptionsAttribute.Name, ".ToString())"));
                }
                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                // A data provider source iterates the provider's output with a For in loop, using
                // an item variable owned by the control info.
                Jalnora.Genexus.Common.Objects.DataProvider dataProviderObj = (Jalnora.Genexus.Common.Objects.DataProvider)currentControlInfo.DataProvider.GetKBObject(model);
                string sdtItemVariableName = currentControlInfo.GetVariableNameFromId("DataProviderSdtItem");
                Jalnora.Genexus.Common.Objects.SDT sdt = dataProviderObj.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                // The description member is looked up by name, case-insensitively, among the root
                // items of the output SDT. Its type decides whether ToString() is appended.
                SDTItem sdtHeadNode = (SDTItem)sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == ((string)currentControlInfo.DataProviderItemDescriptions).ToLower());

                if (currentControlInfo.Parameters != null && currentControlInfo.Parameters.Data != null)
                {
                    // The parameter text is passed verbatim after trimming. Without it, the
                    // provider is called with empty parentheses.
                    sb.AppendLine(String.Concat("For &", sdtItemVariableName, " in ", dataProviderObj.Name, "(", currentControlInfo.Parameters.Data.Trim(), ")"));
                }
                else
                {
                    sb.AppendLine(String.Concat("For &", sdtItemVariableName, " in ", dataProviderObj.Name, "()"));
                }

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtHeadNode.Type))
                {
                    sb.AppendLine(string.Concat("&", optionalFilterVariableName, ".AddItem(&", sdtItemVariableName, ".", (string)currentControlInfo.DataProviderItemValues, ",&", sdtItemVariableName, ".", (string)currentControlInfo.DataProviderItemDescriptions, ")"));
                }
                else
                {
                    sb.AppendLine(string.Concat("&", optionalFilterVariableName, ".AddItem(&", sdtItemVariableName, ".", (string)currentControlInfo.DataProviderItemValues, ",&", sdtItemVariableName, ".", (string)currentControlInfo.DataProviderItemDescriptions, ".ToString())"));
                }
                sb.AppendLine("EndFor");
            }

            sb.AppendLine(String.Concat("&", optionalFilterVariableName, " = &", var.GetEffectiveVariableName()));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.Children.Count <= 0)
            {
                return null;
            }

            // Generates the Add event as a case on EnabledFilters. For each count i below N, it
            // opens row i+1 with option 0 and all of that row's filter variables cleared.
            int OptionalFormatCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Do Case");
            for (int i = 0; i < OptionalFormatCount; i++)
            {
                // Example with N = 2: when 0 rows are shown the count becomes 1 and row 1 is
                // reset, and when 1 row is shown the count becomes 2 and row 2 is reset.
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (VariableNode required in this.GetChildrenByType<VariableNode>())
                {
                    string requiredVariableName = required.GetVariableNameFromId(required.GetVariableInternalIdForOptionalFilter(i + 1));
                    // Booleans are reset to False rather than with SetEmpty(), the same rule
                    // AppendGridRefreshCode uses. A filter without BasedOn takes the SetEmpty()
                    // branch.
                    if (required.BasedOn == null || required.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", requiredVariableName));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("&{0} = False", requiredVariableName));
                    }
                }
            }
            // Any count at or above N is clamped to N, so a repeated Add with every row shown
            // changes nothing.
            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), OptionalFormatCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), OptionalFormatCount));
            sb.AppendLine("EndCase");
            // The refresh runs after every branch, including the clamped one.
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings webPanelDesignerSettings = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
            int OptionalFormatCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // Only in the collapsible layout with the OpenedIfFilterApplied start state does
            // restoring a filter expand the section, undoing the closed state set during
            // initialization.
            if (webPanelDesignerSettings.GenerateCollapsibleAdvancedFilters && webPanelDesignerSettings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenedIfFilterApplied)
            {
                sb.AppendLine(String.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(String.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetOpenHeaderSectionClass()));
                sb.AppendLine(String.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetOpenHeaderTextblockClass()));
            }

            sb.AppendLine("Do Case");
            // Uses the same case on EnabledFilters as the Add event, but the newly opened row
            // takes its option from SelectedOption instead of 0.
            for (int i = 0; i < OptionalFormatCount; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

                // The row's copies of every filter are cleared first, so values left over from an
                // earlier use of the row do not remain.
                foreach (VariableNode required in this.GetChildrenByType<VariableNode>())
                {
                    string requiredVariableName = required.GetVariableNameFromId(required.GetVariableInternalIdForOptionalFilter(i + 1));
                    if (required.BasedOn == null || required.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", requiredVariableName));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("&{0} = False", requiredVariableName));
                    }
                }

                // A nested case then copies the selected filter's own variable into its row
                // variable. Option numbering starts at 1 and follows child order, so it agrees
                // with the index set by AppendAfterFilterValueChangeInitializationCode.
                sb.AppendLine("Do Case");
                int option = 1;
                foreach (VariableNode required in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
                    // Example: SelectedOption = 2 on the third row copies the second filter's
                    // value into that filter's row-3 variable.
                    sb.AppendLine(String.Concat("&", required.GetVariableNameFromId(required.GetVariableInternalIdForOptionalFilter(i + 1)), " = &", required.GetEffectiveVariableName()));
                    option++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), OptionalFormatCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), OptionalFormatCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();

            // Deleting row r shifts every later row up by one: for i from r to N-1, row i takes
            // row i+1's option and all its filter values. With N = 3 and r = 1, row 1 takes row 2
            // and row 2 takes row 3.
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

            int optionalFilterCount = GetOptionalFilterCount();
            for (int i = row; i < optionalFilterCount; i++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (VariableNode required in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", required.GetVariableNameFromId(required.GetVariableInternalIdForOptionalFilter(i)), required.GetVariableNameFromId(required.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }

            // The last row is then emptied: its option is set to 0 and its filters are cleared
            // with False or SetEmpty(), since its contents moved up. Deleting row N does no
            // shifting and only clears it.
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));
            foreach (VariableNode required in this.GetChildrenByType<VariableNode>())
            {
                string requiredVariableName = required.GetVariableNameFromId(required.GetVariableInternalIdForOptionalFilter(optionalFilterCount));
                if (required.BasedOn == null || required.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", requiredVariableName));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0} = False", requiredVariableName));
                }
            }

            // Visibility is refreshed first, and then the parent grid appends its own refresh call
            // for the changed filters.
            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            base.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GenerateFilterOptionClickEvent()
        {
            return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            // Without collapsible filters there is no toggle code and null is returned. Otherwise
            // the generated code flips the inner table's visibility and swaps the header section
            // and textblock between the open and closed class pairs.
            if (((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(String.Concat("If ", GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(String.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                sb.AppendLine(String.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetClosedHeaderSectionClass()));
                sb.AppendLine(String.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetClosedHeaderTextblockClass()));
                sb.AppendLine("Else");
                sb.AppendLine(String.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(String.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetOpenHeaderSectionClass()));
                sb.AppendLine(String.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetOpenHeaderTextblockClass()));
                sb.AppendLine("EndIf");

                return sb.ToString();
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Classic form layout: a group titled with Title holds the inner table, an optional
            // empty-state row, one row per filter row, and the add row. Nothing is emitted without
            // children, and this layout has no collapsible header.
            if (this.Children.Count > 0)
            {
                var settings = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
                StringBuilder sb = new StringBuilder();
                // The group and inner table names are the ones the generated event code shows and
                // hides.
                sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                sb.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));
                if (this.HasEmptyStateText())
                {
                    sb.Append(WebForm.BeginTableRow());
                    sb.Append(WebForm.BeginTableCell());
                    sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                    sb.Append(WebForm.EndTableCell());
                    sb.Append(WebForm.EndTableRow());
                }
                // Every row is laid out up front, and at runtime the row visibility case reveals
                // only the first EnabledFilters rows.
                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    AppendHTMLFormForFilterRow(sb, i, settings);
                }

                AppendHTMLFormForAddButtonRow(sb, settings);
                sb.Append(WebForm.EndTable());
                sb.Append(WebForm.EndGroup());
                return sb.ToString();
            }
            return string.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> properties, properties2;
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            // Each row is its own nested table named per row, so its visibility can be set as a
            // single control.
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            // A configured image replaces the delete button. Both the image and the button fire
            // the row's delete event.
            if (settings.RemoveFilterActionImage != null)
            {
                properties = new Dictionary<string, object>();
                properties["alt"] = settings.RemoveFilterActionAlternateText;
                // The image's alternate text travels in the properties dictionary, and its tooltip
                // is passed as an argument.
                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, properties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());

            properties = new Dictionary<string, object>();
            // The option combo gets an empty property set and the configured combo class.
            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, properties));
            sb.Append(WebForm.EndTableCell());

            // Each filter gets a cell in every row. Its properties come from the filter node, with
            // the label suppressed and the control type passed through
            // TransformDynamicControlInfoToStatic.
            foreach (VariableNode required in this.GetChildrenByType<VariableNode>())
            {
                properties2 = required.GetPropertiesForAttributesSectionVariable();
                required.AppendAbstractSpecificProperties(properties2);
                properties2["labelPosition"] = "None";
                // The control type is rewritten after the abstract-specific properties are merged,
                // so it applies to the final set of properties.
                TransformDynamicControlInfoToStatic(properties2);

                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(required.GetVariableNameFromId(required.GetVariableInternalIdForOptionalFilter(i)), null, null, properties2));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.EndTableRow());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            // The same image-or-button choice as the delete action, bound to the Add event.
            if (settings.AddFilterActionImage != null)
            {
                var properties = new Dictionary<string, object>();
                properties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, properties));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            // Two dynamic controls per row, the row table and its delete action, with ids such as
            // DeleteAction_2 and patterns such as {InternalName}_DeleteAction2.
            ICollection<ControlDefAttribute> Controls = new Collection<ControlDefAttribute>();
            for(int i = 1; i <= GetOptionalFilterCount();i++)
            {
                Controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PanelWithCollapse, GetControlNamePatternForFilterRow(i), true));
                Controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.PanelWithCollapse, GetControlNamePatternForDeleteAction(i), true));
            }
            return Controls;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Responsive layout. When collapsible, a container table holds a clickable header
            // textblock that fires ToggleSection, with the content below it; otherwise the content
            // sits in a titled group, as in GetWebForm. Nothing is emitted without children.
            if (this.Children.Count > 0)
            {
                var settings = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
                var sb = new System.Text.StringBuilder();
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    // The header starts with the open classes, and the initialization code
                    // switches it to the closed classes at runtime when the start state requires
                    // it.
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    // The Event property binds a click on the header textblock to ToggleSection.
                    properties["Event"] = GetEventNameFromId("ToggleSection");
                    sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, properties));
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
            return string.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            // The inner table is the element that the toggle and initialization code show and
            // hide.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));

            if (this.HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            AppendAbstractFormForAddButtonRow(sb, settings);

            sb.Append(WebLayoutHelper.EndTable());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // As in the classic layout, each row is its own table named per row.
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                var properties = new Dictionary<string, object>();
                // The image binds its event through the eventGX property and also carries alt and
                // title, whereas the button takes the event as an argument.
                properties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                properties["alt"] = settings.RemoveFilterActionAlternateText;
                properties["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), properties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.BeginTableCell());
            var optionProperties = new Dictionary<string, object>();
            // The combo's label is suppressed, and an empty string is passed where the classic
            // layout passes null.
            optionProperties["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, optionProperties));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode required in this.GetChildrenByType<VariableNode>())
            {
                // Prepares the properties the same way as the classic layout: filter properties,
                // abstract-specific additions, no label, and the control type rewrite.
                var variableInfo = required.GetPropertiesForAttributesSectionVariable();
                required.AppendAbstractSpecificProperties(variableInfo);
                variableInfo["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(variableInfo);

                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(required.GetVariableNameFromId(required.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, variableInfo));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.EndTableRow());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            // Acts only when a ControlType entry exists, and that entry must hold a boxed int for
            // the cast to succeed. ControlType 4 becomes 0 and 7 becomes 6, and only then are the
            // listed keys removed. Any other control type leaves the dictionary untouched.
            if (varProps.ContainsKey("ControlType"))
            {
                bool Changed = false;
                if ((int)varProps["ControlType"] == 4)
                {
                    Changed = true;
                    varProps["ControlType"] = 0;
                }
                // The second check reads the value after the first may have changed it. A value of
                // 4 becomes 0, so it never matches 7.
                if ((int)varProps["ControlType"] == 7)
                {
                    Changed = true;
                    varProps["ControlType"] = 6;
                }
                if(Changed)
                {
                    string[] keysToDelete = { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };

                    // Matching keys are copied with ToArray before removal, because removing
                    // entries from a Dictionary while enumerating its Keys throws.
                    foreach (var key in varProps.Keys.Where(k=> keysToDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Unlike the classic layout, the image here also gets its title from the tooltip
            // setting and binds Add through eventGX.
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["alt"] = settings.AddFilterActionAlternateText;
                properties["title"] = settings.AddFilterActionTooltip;
                properties["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), properties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // The closed and open class names are used in matching pairs for the header section and
        // textblock by the initialization, toggle, saved-filter and layout code.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetClosedHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorClose";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetClosedHeaderSectionClass()
        {
            return "Section_LineSeparatorClose";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetOpenHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorOpen";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetOpenHeaderSectionClass()
        {
            return "Section_LineSeparatorOpen";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool HasEmptyStateText()
        {
            // An empty string counts as no text, the same as null.
            return string.IsNullOrEmpty(EmptyStateText) == false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetControlInternalIdForFilterRow(int i)
        {
            // Internal ids put an underscore before the row number, while the name patterns append
            // it directly. For example, row 3 gives AdvancedFilterRow_3 and
            // {InternalName}_AdvancedFilterRow3.
            return string.Format("AdvancedFilterRow_{0}", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetControlNamePatternForFilterRow(int i)
        {
            // The doubled braces in the format string produce a single pair of literal braces
            // around InternalName.
            return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetControlInternalIdForDeleteAction(int i)
        {
            return string.Format("DeleteAction_{0}", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetControlNamePatternForDeleteAction(int i)
        {
            return string.Format("{{InternalName}}_DeleteAction{0}", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetVariableInternalIdForFilterOption(int i)
        {
            // Option ids follow the same numbering; GetVariableNameFromId on FilterOption_i is how
            // every generator reaches row i's combo.
            return string.Format("FilterOption_{0}", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetVariableNamePatternForFilterOption(int i)
        {
            return string.Format("{{InternalName}}_FilterOption{0}", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetEventInternalIdForClickEvent(int i)
        {
            // Click ids put the row number before _Click, as in FilterOption3_Click.
            return string.Format("FilterOption{0}_Click", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetEventNamePatternForClickEvent(int i)
        {
            // The pattern names the Click event of the row's option variable, as in
            // &{InternalName}_FilterOption3.Click, so the handler belongs to that row's combo.
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetEventNamePatternForDeleteEvent(int i)
        {
            // Delete events are quoted names, for example 'E_{InternalName}_DeleteRow2'.
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal int GetOptionalFilterCount()
        {
            // The row count is the total number of children, so N children give N rows and every
            // row loop in this class runs from 1 to this value.
            return Children.Count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
