/*
 * Builds the advanced-filters panel that sits in a grid: a stack of rows, each with a combo to
 * pick one of the node's child filter variables, the input for that pick and a delete action, plus
 * an add action below. The node declares its fixed controls, variables and events through
 * attributes, and declares the per-row ones through the dynamic generators. It renders both an
 * HTML layout and an abstract layout, and emits event code as text. All generated code works on a
 * counter of enabled rows, one numeric combo variable per row and a scratch option variable.
 * ShowEnabledFilters rebuilds the combos and the visibility from these, and is called after every
 * add, delete, combo click and load. Saved grid state is applied in two steps: the before-load
 * code resets the counter, then the after-load code re-adds a row for each filter that holds a
 * saved value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Fixed members shared by every row: the group, the tables, the header pieces for the
    // collapsible layout, the empty-state text, the add action, the counter and scratch variables,
    // and the add, toggle, show and saved-filter routines. In each name pattern, {InternalName} is
    // replaced by the node's own name, so two such nodes on one form do not clash. Per-row members
    // come from GetDynamicControls, GetDynamicVariables and GetDynamicMethods instead.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Html, "{InternalName}_GroupInnerTable", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Html, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Html, "'E_{InternalName}_AddSavedFilter'", true)]
    [ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Html, "{InternalName}_ContainerGroup", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Html, "{InternalName}_ContainerTable", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Html, "{InternalName}_HeaderSection", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Html, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("AddAction", ControlType_Enum.Image, ControlVisibilityType_Enum.Html, "{InternalName}_AddAction", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Html, "{InternalName}_HeaderTextblock", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Html, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Html, "{InternalName}_EnabledFilters", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Html, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Html, "'E_{InternalName}_AddFilter'", true)]
    internal class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator,
                                     IDynamicMethodsGenerator, IMethodsGenerator,
                                     IDynamicControlsGenerator, IDynamicVariablesGenerator,
                                     IVariablesGenerator, IWebFormGenerator
    {
        #region properties

        // Caption of the non-collapsible group. GetDefaultValue answers for this name with the
        // settings title. The collapsible layout reads its header text from the settings rather
        // than from this value.
        [NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolver((string)null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text shown while no row is enabled. When it is null or empty, neither layout emits the
        // empty-state text block, and the visibility code never references it.
        [NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolver((string)null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        #endregion

        #region Get Default Values

        // Supplies designer defaults from the web panel settings for Title and EmptyStateText
        // only. Returns true only when a non-null value was found. Any other property name, or a
        // setting left null, reports no default and leaves value null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if ("Title" == propertyName)
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
            }
            else if ("EmptyStateText" == propertyName)
            {
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
            }
            return value != null;
        }

        #endregion

        #region Validations

        // Rejects the node unless the form uses the smooth UX and the enclosing grid is not an SDT
        // grid. Each failure adds one critical message positioned on this node and stops the
        // remaining checks. Both checks rely on the node sitting under a WebFormNode root and
        // inside a BaseGridNode.
        protected override bool InternalValidateData(OutputMessages output)
        {
            WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
            if (!webFormNode.HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Critical, new FormDesignerPosition(this)));
                return false;
            }
            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Critical, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #endregion

        #region Dynamic Variables

        // Declares one combo variable per row, FilterOption_1 to FilterOption_N, where N is the
        // number of child nodes. GetVariables produces the matching variable definitions under the
        // same ids, so the two loops must stay in step.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            var variables = new Collection<VariableDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Html, GetVariableNamePatternForFilterOption(i), true));
            }

            return variables;
        }

        // Yields nothing when there are no children. Otherwise it yields the numeric counter of
        // enabled rows, the numeric scratch SelectedOption, and one numeric combo box per row. A
        // combo value of 0 means no filter is chosen in that row; a value of k means the k-th
        // child filter variable.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                var variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "EnabledFilters");

                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "SelectedOption");

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    variable = new Variable(varPart);
                    variable.Type = eDBType.NUMERIC;
                    // The combo control type is what the generated Clear and AddItem calls on
                    // these row variables work against.
                    variable.SetPropertyValue("ControlType", (int)ControlType_Enum.ComboBox);
                    yield return new FormVariable(variable, this.GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        #endregion

        #region Dynamic Methods

        // Adds two events per row: a user event for the row's delete action and the Click event of
        // the row's combo variable. For N = 2 this yields DeleteRow_1, FilterOption1_Click,
        // DeleteRow_2 and FilterOption2_Click, in that order.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            var methodsDef = new Collection<MethodDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methodsDef.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Html, GetEventNamePatternForDeleteEvent(i), true));
                methodsDef.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Html, GetEventNamePatternForClickEvent(i), true));
            }

            return methodsDef;
        }

        // Resolves the per-row ids declared by GetDynamicMethods by scanning rows 1 to N. The
        // delete event needs the row number, while every combo click emits the same body. Any
        // other id, including the statically declared ones, falls through to the base
        // implementation.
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

        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region Grid Interaction

        // Appends the code that turns the row inputs into the filter values the grid reads. First
        // each filter's own variable is reset: boolean ones to False, all others with SetEmpty.
        // Then, for each row, a Do Case on that row's combo copies the row's copy of the chosen
        // filter into the filter's own variable. With filters A and B and two rows, where row 1
        // picks 2 and row 2 picks 1, B takes row 1's value and A takes row 2's. A filter that no
        // row picks stays reset.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] variables = GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode var in variables)
            {
                if (var.BasedOn != null && var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Format("&{0} = False", var.GetEffectiveVariableName()));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetEffectiveVariableName()));
                }
            }

            VariableNode filterVar;
            // One Do Case per row, in row order. A later row would overwrite an earlier one only
            // if both picked the same filter, and the combo rebuild does not offer a filter
            // already picked above.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < variables.Length; j++)
                {
                    filterVar = variables[j];
                    // Case values are 1-based positions in the child list, matching the AddItem
                    // values in the combo rebuild. Reordering the children therefore changes which
                    // filter an existing combo value selects.
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine(string.Format("&{0} = &{1}", filterVar.GetEffectiveVariableName(), filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i))));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Runs before saved grid state is applied. It sets the enabled-row count to 0 and calls
        // ShowEnabledFilters, so every row is hidden and the combos are rebuilt. Emits nothing
        // when there are no children.
        internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
        {
            if (GetOptionalFilterCount() > 0)
            {
                sb.AppendLine();
                sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("EnabledFilters")));
                sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

                var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

                // With collapsible filters, any start state other than Open hides the inner table
                // and applies the closed header classes. In the OpenIfFiltersApplied case, the
                // saved-filter routine reopens the section once a saved filter is restored.
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    if (settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                    {
                        sb.AppendLine(string.Format("{0}.Visible = False", GetControlNameFromId("GroupInnerTable")));
                        sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetClosedHeaderSectionClass()));
                        sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetClosedHeaderTextblockClass()));
                    }
                }
            }
        }

        // Runs after saved grid state is applied. For each filter variable whose own variable is
        // not empty, taken in child order, it sets the scratch option to the filter's 1-based
        // position and calls the saved-filter routine, which appends a row for it. With filters A,
        // B and C where only A and C hold values, rows 1 and 2 end up picking 1 and 3. The loop
        // has no child-count guard, so with no children only a blank line is appended.
        internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] variables = GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < variables.Length; i++)
            {
                VariableNode var = variables[i];
                sb.AppendLine(string.Format("If not &{0}.IsEmpty()", var.GetEffectiveVariableName()));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("AddSavedAdvancedFilter")));
                sb.AppendLine("EndIf");
            }
        }
        #endregion

        #region Generate Event and Subroutine

        // Body of ShowEnabledFilters, the routine every other event calls to bring the panel in
        // line with the counter and the combo values. Order matters: the combos are rebuilt first,
        // so the visibility steps read their final values. Returns null when there are no
        // children.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (GetOptionalFilterCount() > 0)
            {
                VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
                StringBuilder sb = new StringBuilder();
                AppendFilterOptionVariableInitialization(sb, optionalFilters);

                AppendFilterRowVisibilityInitialization(sb);
                AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

                return sb.ToString();
            }
            return null;
        }

        // Rebuilds each row's combo in ascending row order. The current value is parked in the
        // scratch variable, the list is cleared and refilled with the empty item 0 and one item
        // per filter, and the value is put back. For rows after the first, an item is added only
        // when no earlier row holds it, and the parked value is restored only when no earlier row
        // holds it; otherwise the row falls back to 0. Because earlier rows are finished first,
        // later rows always test against final values.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            string[] conditionArray;
            int hasFiltersToIndex, j;

            var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                // Parked here because the list is cleared and refilled below.
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId("SelectedOption"), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))));
                sb.AppendLine(string.Format("&{0}.Clear()", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))));
                sb.AppendLine(string.Format("&{0}.AddItem(0, \"{1}\")", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboEmptyItemText));

                for (j = 0; j < optionalFilters.Length; j++)
                {
                    // With three filters, at row 3 item 2 is wrapped in a test that the combos of
                    // rows 1 and 2 both differ from 2, so a filter already picked above is not
                    // offered again.
                    if (i != 1)
                    {
                        conditionArray = new string[i - 1];
                        for (hasFiltersToIndex = 1; hasFiltersToIndex < i; hasFiltersToIndex++)
                        {
                            conditionArray[hasFiltersToIndex - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(hasFiltersToIndex)), j + 1);
                        }
                        // The conditions are joined with and, so the item is added only when every
                        // earlier row holds a different value.
                        sb.AppendLine(string.Format("If {0}", string.Join(" and ", conditionArray)));
                    }

                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1, optionalFilters[j].Description));

                    if (i != 1)
                        sb.AppendLine("EndIf");
                }

                // Row 1 has no earlier rows to clash with, so its parked value is restored
                // unconditionally.
                if (i == 1)
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId("SelectedOption")));
                }
                else
                {
                    // If row 1 picked 2 and row 2 also held 2 before the rebuild, row 2 is reset
                    // to 0 because its value is taken; its combo no longer offers item 2 either.
                    conditionArray = new string[i - 1];
                    for (hasFiltersToIndex = 1; hasFiltersToIndex < i; hasFiltersToIndex++)
                    {
                        conditionArray[hasFiltersToIndex - 1] = string.Format("&{0} <> &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(hasFiltersToIndex)), GetVariableNameFromId("SelectedOption"));
                    }
                    sb.AppendLine(string.Format("If {0}", string.Join(" and ", conditionArray)));
                    sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId("SelectedOption")));
                    sb.AppendLine("Else");
                    sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))));
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one case for each possible counter value from 0 to N. In case k, the empty-state
        // text is visible only for k = 0, row j is visible exactly when j <= k, and the add action
        // is visible unless k = N. For N = 3 and a counter of 2, rows 1 and 2 show, row 3 is
        // hidden and the add action stays visible. bool.ToString yields True or False, which is
        // written straight into the generated code.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            int i;
            sb.AppendLine("Do Case");
            for (i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));

                // Must agree with both form generators, which create the text block only under the
                // same condition.
                if (this.HasEmptyStateText())
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
                }

                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
                }
                sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, first hides that row's copy of every filter variable, then shows the
        // single copy the row's combo points at and reloads its items if it is dynamic. A row
        // whose combo is 0 matches no case and so shows no input. With filters A and B and row 2
        // picking 2, only B's row-2 copy becomes visible.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            int i, j;
            for (i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode filterVar in optionalFilters)
                {
                    sb.AppendLine(string.Format("&{0}.Visible = False", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i))));
                }

                sb.AppendLine("Do Case");
                for (j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode filterVar = optionalFilters[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    AppendRefreshFilterDynamicContent(filterVar, i, sb);
                    sb.AppendLine(string.Format("&{0}.Visible = True", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i))));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits the item reload for one filter's copy in one row. It does so only when the filter
        // carries a ControlInfoNode of the dynamic combo or dynamic list type; any other filter
        // gets nothing. The layouts declare these copies as plain combo or list boxes, so their
        // items come only from this code. The current value is parked in the filter's own variable
        // around the reload and written back at the end.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
            if (ci == null)
                return;
            if (ci.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox && ci.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
                return;

            string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            // The filter's own variable is used as the parking place. AppendGridRefreshCode resets
            // it and recomputes it from the rows.
            sb.AppendLine(string.Format("&{0} = &{1}", var.GetEffectiveVariableName(), filterVariableName));
            sb.AppendLine(string.Format("&{0}.Clear()", filterVariableName));
            if (ci.EmptyItem)
            {
                // The empty item's key is nullvalue of the row copy itself, and its caption comes
                // from the control info.
                sb.AppendLine(string.Format("&{0}.AddItem(nullvalue(&{0}), \"{1}\")", filterVariableName, ci.EmptyItemText));
            }

            Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = ci.DataSourceFrom;
            // Attribute source: a For Each loop that adds one item per record, taking the value
            // from the item-values attribute and the caption from the descriptions attribute. With
            // SortDescriptions set, the loop is ordered by the description attribute.
            if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute itemValues = ci.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute itemDescriptions = ci.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");
                if (ci.SortDescriptions)
                {
                    sb.AppendLine(string.Format("order {0}", itemDescriptions.Name));
                }
                if (ci.Conditions != null && ci.Conditions.Data != null)
                {
                    // Conditions are split on semicolons and trimmed, and blank entries are
                    // dropped. For example, "A > 1; ;B = 2" yields where A > 1 and where B = 2.
                    foreach (string condition in ci.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine(string.Format("where {0}", condition));
                    }
                }
                // Non-string descriptions are converted with ToString, so AddItem always receives
                // a text caption.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescriptions.Type))
                {
                    sb.AppendLine(string.Format("&{0}.AddItem({1},{2})", filterVariableName, itemValues.Name, itemDescriptions.Name));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0}.AddItem({1},{2}.ToString())", filterVariableName, itemValues.Name, itemDescriptions.Name));
                }
                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
            {
                // Data provider source: iterates over the provider's output through the variable
                // the control info names DataProviderSdtItem. The description field is looked up
                // among the root items of the output SDT by case-insensitive name, only to decide
                // whether its value needs ToString.
                DataProvider dp = (DataProvider)ci.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                string sdtItemVariableName = ci.GetVariableNameFromId("DataProviderSdtItem");

                SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
                SDTItem structureItem = (SDTItem)outputSdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());

                // The parameter text is passed through as typed, after trimming. Without it, the
                // provider is called with empty parentheses.
                if (ci.Parameters != null && ci.Parameters.Data != null)
                {
                    sb.AppendLine(string.Format("For &{0} in {1}({2})", sdtItemVariableName, dp.Name, ci.Parameters.Data.Trim()));
                }
                else
                {
                    sb.AppendLine(string.Format("For &{0} in {1}()", sdtItemVariableName, dp.Name));
                }

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(structureItem.Type))
                {
                    sb.AppendLine(string.Format("&{0}.AddItem(&{1}.{2},&{1}.{3})", filterVariableName, sdtItemVariableName, ci.DataProviderItemValues, ci.DataProviderItemDescriptions));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0}.AddItem(&{1}.{2},&{1}.{3}.ToString())", filterVariableName, sdtItemVariableName, ci.DataProviderItemValues, ci.DataProviderItemDescriptions));
                }
                sb.AppendLine("EndFor");
            }

            // Writes the parked value back to the row copy after its list has been rebuilt.
            sb.AppendLine(string.Format("&{0} = &{1}", filterVariableName, var.GetEffectiveVariableName()));
        }

        // Body of the add event. A Do Case on the counter covers each k from 0 to N - 1: it raises
        // the counter to k + 1, sets the new row's combo to 0 and resets that row's copy of every
        // filter. ShowEnabledFilters then applies visibility. For N = 2 and a counter of 1, the
        // counter becomes 2 and row 2 starts blank. Returns null when there are no children.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (GetOptionalFilterCount() > 0)
            {
                int filterCount = GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");

                for (int i = 0; i < filterCount; i++)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                    foreach (VariableNode var in GetChildrenByType<VariableNode>())
                    {
                        if (var.BasedOn != null && var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                        {
                            sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                        else
                        {
                            sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                    }
                }
                // The last case clamps any counter at or above N back to N. The add action is
                // already hidden at k = N, so this case covers only out-of-range counters.
                sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine("EndCase");
                sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
                return sb.ToString();
            }
            return null;
        }

        // Body of the saved-filter routine, which the after-load code calls with the scratch
        // option set. It works like the add event, except that the new row's combo takes the
        // scratch option. After the row's copies are reset, a nested Do Case copies the chosen
        // filter's own variable, which holds the restored value, into its copy for that row.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int filterCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // With collapsible filters in the OpenIfFiltersApplied start state, the section is
            // opened first, so restoring any saved filter leaves it open.
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                if (settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenIfFiltersApplied)
                {
                    sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                    sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetOpenHeaderSectionClass()));
                    sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetOpenHeaderTextblockClass()));
                }
            }

            // Unlike the add event, this routine has no child-count check. With no children, the
            // case list holds only the clamp case.
            sb.AppendLine("Do Case");
            int j;
            for (int i = 0; i < filterCount; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                {
                    if (var.BasedOn != null && var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                    {
                        sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }

                sb.AppendLine("Do Case");
                // j counts the 1-based positions used for combo items, over VariableNode children
                // in the same order.
                j = 1;
                foreach (VariableNode filterVar in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), j));
                    sb.AppendLine(string.Format("&{0} = &{1}", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i + 1)), filterVar.GetEffectiveVariableName()));
                    j++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine("EndCase");

            sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
            return sb.ToString();
        }

        // Body of the delete event for one row. The counter drops by one, every later row moves up
        // one place (its combo and each filter's copy), and the last row is cleared.
        // ShowEnabledFilters then reapplies combos and visibility, and the parent grid appends its
        // refresh call after the filter change. With N = 3 and row 1 deleted, row 1 takes row 2's
        // values, row 2 takes row 3's, and row 3 is cleared. Deleting row 3 skips the shift and
        // only clears it.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

            int filterCount = GetOptionalFilterCount();
            // Ascending order is required: row i is overwritten from row i + 1 before row i + 1 is
            // itself overwritten, so no value is lost.
            for (int i = row; i < filterCount; i++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }

            // The vacated last row is cleared under the same rules as a newly added row: combo to
            // 0, boolean copies to False, all other copies emptied.
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))));
            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn != null && var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
                }
            }
            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

            (this.GetParent<BaseGridNode>()).AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        // Body shared by every row's combo Click event. Rerunning ShowEnabledFilters drops the new
        // pick from the later rows' combos and shows the matching input. It emits no grid refresh.
        private string GenerateFilterOptionClickEvent()
        {
            var sb = string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
            return sb;
        }

        // Body of the header's toggle event, emitted only with collapsible filters. If the inner
        // table is visible, it hides the table and applies the closed classes; otherwise it shows
        // the table and applies the open classes. Returns null when the setting is off.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {

            if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
            {
                var sb = new StringBuilder();
                sb.AppendLine(string.Concat("If ", GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetClosedHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetClosedHeaderTextblockClass()));
                sb.AppendLine("Else");
                sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetOpenHeaderSectionClass()));
                sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetOpenHeaderTextblockClass()));
                sb.AppendLine("EndIf");

                return sb.ToString();
            }
            return null;
        }
        #endregion

        #region WebForm Helpers

        // HTML layout: a group captioned with Title around the inner table. The table holds the
        // optional empty-state row, one row per child and the add row. Every row is laid out up
        // front, and the generated code only toggles visibility. With no children it returns an
        // empty string, and GetVariables then declares no variables either.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() == 0)
            {
                return string.Empty;
            }

            var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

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

            // Rows are numbered from 1, matching the ids that the visibility and delete code refer
            // to.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendHTMLFormForFilterRow(sb, i, settings);
            }
            AppendHTMLFormForAddButtonRow(sb, settings);
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        // Lays out row i as a nested table named after the row: the delete action, then the row's
        // combo, then one cell for the row's copy of each filter. Every filter gets a cell in
        // every row, so N filters give N times N inputs, of which visibility leaves at most one
        // per row.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            // A configured image becomes the delete action, with its alternate text and tooltip;
            // otherwise a captioned button is used. Either way it raises this row's delete event.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(
                    GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
                    settings.RemoveFilterActionClass,
                    settings.RemoveFilterActionImage.EntityKey.ToString(),
                    GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)),
                    settings.RemoveFilterActionTooltip,
                    imageProps));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.Variable(
               GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
               settings.AdvancedFilterComboClass,
               null,
               new Dictionary<string, object>()));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                // Each copy takes the filter's own attributes-section properties plus the
                // abstract-specific ones, with its label hidden and dynamic control types made
                // static.
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(
                    var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)),
                    null,
                    null,
                    varProps));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // The add row follows the same image-or-button rule as the delete action and raises the
        // Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(
                    GetControlNameFromId("AddAction"),
                    settings.AddFilterActionClass,
                    settings.AddFilterActionImage.EntityKey.ToString(),
                    GetEventNameFromId("Add"),
                    settings.AddFilterActionTooltip,
                    imageProps));
            }
            else
            {
                sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add")));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        #endregion

        #region Abstract Form Helpers
        // Declares, for each row, the nested row table and the delete action. Their internal ids
        // match those named by the layouts and the visibility code. For row 2 these are
        // AdvancedFilterRow_2, named {InternalName}_AdvancedFilterRow2, and DeleteAction_2, named
        // {InternalName}_DeleteAction2.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            var controls = new Collection<ControlDefAttribute>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Table, ControlVisibilityType_Enum.Html, GetControlNamePatternForFilterRow(i), true));
                controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Image, ControlVisibilityType_Enum.Html, GetControlNamePatternForDeleteAction(i), true));
            }

            return controls;
        }

        // Abstract layout. With collapsible filters, it places a header section above the filter
        // content, and the header's text block raises the toggle event. Both start with the open
        // classes, and the before-load code closes them when the start state requires it.
        // Otherwise the content sits in a group captioned with Title. Returns an empty string when
        // there are no children.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() == 0)
            {
                return string.Empty;
            }

            var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder sb = new StringBuilder();

            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                var eventParams = new Dictionary<string, object>();
                eventParams["Event"] = GetEventNameFromId("ToggleSection");
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, eventParams));

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                AppendAdvancedFiltersContent(settings, sb);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));

                AppendAdvancedFiltersContent(settings, sb);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
            }

            return sb.ToString();
        }

        // Content shared by both abstract layouts, in the same order as the HTML layout: the
        // optional empty-state row, one row per child, then the add row.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));
            if (HasEmptyStateText())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                this.AppendAbstractFormForFilterRow(sb, i, settings);
            }

            this.AppendAbstractFormForAddButtonRow(sb, settings);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
        }

        // Abstract counterpart of AppendHTMLFormForFilterRow. The image action carries its event
        // under the eventGX key, along with alt and title, whereas the button receives the event
        // name directly. The combo and every filter copy have their labels hidden.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                imageProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                imageProps["alt"] = settings.RemoveFilterActionAlternateText;
                imageProps["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(
                    GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
                    settings.RemoveFilterActionClass,
                    settings.RemoveFilterActionImage.EntityKey.ToString(),
                    imageProps));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> comboProperties = new Dictionary<string, object>();
            comboProperties["labelPosition"] = "None";
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(
               GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
               settings.AdvancedFilterComboClass,
               String.Empty,
               null,
               comboProperties));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            Dictionary<string, object> variableProperties;
            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                variableProperties = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(variableProperties);
                variableProperties["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(variableProperties);
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(
                    var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)),
                    null,
                    String.Empty,
                    null,
                    variableProperties));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
        }
        // Downgrades a dynamic combo or list box to its static type and strips its data-source
        // properties; AppendRefreshFilterDynamicContent loads the items of these copies in the
        // generated code. Dictionaries without a ControlType key, or with a non-dynamic type, pass
        // through unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool dynamic = false;
                if ((int)varProps["ControlType"] == (int)ControlType_Enum.DynamicComboBox)
                {
                    dynamic = true;
                    varProps["ControlType"] = (int)ControlType_Enum.ComboBox;
                }
                if ((int)varProps["ControlType"] == (int)ControlType_Enum.DynamicListBox)
                {
                    dynamic = true;
                    varProps["ControlType"] = (int)ControlType_Enum.ListBox;
                }
                if (dynamic)
                {
                    var toDelete = new[]{
                     "DataSourceFrom",
                    "DataProvider"
                    ,"DataProviderParameters"
                    ,"ControlItemValues"
                    ,"ControlItemDescription"
                    ,"DPItemValuesFieldSpecifier"
                    ,"DPItemDescriptionFieldSpecifier"
                    ,"ControlWhere"
                    ,"ControlRestrictedBy"
                    ,"FilterOperator"
                    ,"ControlSortDescription"};
                    // The keys are copied with ToArray first, because removing from a Dictionary
                    // while enumerating its keys throws.
                    foreach (var k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(k);
                    }
                }
            }

        }

        // Abstract add row. The image form passes alt, title and the Add event under eventGX; the
        // button form passes the event directly.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> varProps = new Dictionary<string, object>();
                varProps["alt"] = settings.AddFilterActionAlternateText;
                varProps["title"] = settings.AddFilterActionTooltip;
                varProps["eventGX"] = GetEventNameFromId("Add");
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(
                    GetControlNameFromId("AddAction"),
                    settings.AddFilterActionClass,
                    settings.AddFilterActionImage.EntityKey.ToString(),
                    varProps));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add")));
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
        }

        #endregion

        #region Constants

        // Theme classes for the collapsible header. The before-load code and the toggle event
        // apply the closed pair. The toggle event, the saved-filter routine and the initial
        // abstract layout apply the open pair.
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

        // Null and empty both count as no text, and this one test decides both the layout row and
        // its visibility code.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(EmptyStateText);
        }

        // Ids and name patterns for the per-row members. Internal ids are what the generators look
        // members up by; patterns are what the form sees after {InternalName} is replaced. Double
        // braces escape string.Format, so row 2 gives the pattern
        // {InternalName}_AdvancedFilterRow2.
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

        // Row combo ids, used by GetDynamicVariables, GetVariables and all generated code. Row 1
        // gives FilterOption_1, with the pattern {InternalName}_FilterOption1.
        private string GetVariableInternalIdForFilterOption(int i)
        {
            return string.Format("FilterOption_{0}", i);
        }
        private string GetVariableNamePatternForFilterOption(int i)
        {
            return string.Format("{{InternalName}}_FilterOption{0}", i);
        }

        // Click event on the row's combo variable itself. Row 3 gives
        // &{InternalName}_FilterOption3.Click, which names the same variable as the FilterOption
        // pattern.
        private string GetEventInternalIdForClickEvent(int i)
        {
            return string.Format("FilterOption{0}_Click", i);
        }
        private string GetEventNamePatternForClickEvent(int i)
        {
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        // User event of the row's delete action. Row 1 gives 'E_{InternalName}_DeleteRow1', the
        // quoted form also used by the statically declared events.
        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }
        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // Number of filter rows. Every child node counts, so a node with three children has three
        // rows, and each row can pick any of the VariableNode children.
        internal int GetOptionalFilterCount()
        {
            return (this.Children.Count);
        }

        public override int GetHelpPageId()
        {
            return 20593;
        }

        #endregion
    }
}
