/*
 * Generates an advanced-filters panel for a web panel grid. It declares the controls, variables
 * and events the panel needs, and emits both the form markup and the event code text that drive it
 * at runtime. The row count N is the node's child count, and each VariableNode child is one
 * selectable filter. Row i owns an option combo FilterOption_i and one row variable per filter.
 * EnabledFilters holds how many rows are shown, and every generated event ends by running
 * ShowEnabledFilters, which refills the combos and sets visibility. Before-load code zeroes the
 * count, after-load code re-adds a row for each non-empty filter, and refresh code copies row
 * values back into each filter's own variable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties.ATT;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    // These attributes declare the fixed controls, variables and events. Each takes an internal
    // id, which GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId look up, and a
    // name pattern in which {InternalName} is replaced. Per-row items are added at run of the
    // Get*Dynamic* methods, because their number depends on the child count.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible=false)]
    [ControlDefAttribute("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Dynamic, "{InternalName}_GroupInnerTable", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Dynamic, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Dynamic, "'E_{InternalName}_AddSavedFilter'", true)]
    [ControlDefAttribute("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Dynamic, "{InternalName}_ContainerGroup", true)]
    [ControlDefAttribute("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Dynamic, "{InternalName}_ContainerTable", true)]
    [ControlDefAttribute("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Dynamic, "{InternalName}_HeaderSection", true)]
    [ControlDefAttribute("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Dynamic, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDefAttribute("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Dynamic, "{InternalName}_AddAction", true)]
    [ControlDefAttribute("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Dynamic, "{InternalName}_HeaderTextblock", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Dynamic, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Dynamic, "{InternalName}_EnabledFilters", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Dynamic, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Dynamic, "'E_{InternalName}_AddFilter'", true)]
    internal class AdvancedFilters :
        BaseDesignerNode,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        IDynamicMethodsGenerator,
        IMethodsGenerator,
        IDynamicControlsGenerator,
        IDynamicVariablesGenerator,
        IVariablesGenerator,
        IWebFormGenerator
    {
        // Supplies defaults for Title and EmptyStateText from the web panel designer settings; any
        // other property name yields null. The result is true only when a value was found, so a
        // null setting also reports no default.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
                    break;
                case "EmptyStateText":
                    value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
                    break;
                default:
                    value = null;
                    break;
            }
            // A null setting makes this false even for a known property name.
            return value != null;
        }

        // The null resolver argument together with GetDefaultValue above means an unset Title
        // falls back to the settings' AdvancedFiltersTitle.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { this.SetPropertyValue("EmptyStateText", value); }
        }

        // Checks run in order and stop at the first failure, so only one error is added per
        // validation. The Smooth UX check comes first, so a panel that fails it is never checked
        // for its grid type.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            if (!((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX())
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // The node looks up its enclosing grid node here; SDT grids are rejected.
            if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Builds one dynamic variable per filter row, numbered from 1 to N. For i = 2 the internal
        // id is "FilterOption_2" and the name pattern is "{InternalName}_FilterOption2". These ids
        // must match the ones GetVariables and the code generators use.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> dynamicVariables = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicVariables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Dynamic, GetVariableNamePatternForFilterOption(i), true));
            }
            return dynamicVariables;
        }

        // Yields the variable definitions only when there is at least one child: first
        // EnabledFilters and SelectedOption, then one FilterOption_i per row. All of them are
        // numeric. The ids "EnabledFilters" and "SelectedOption" match the VariableDef attributes
        // on the class.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (GetOptionalFilterCount() > 0)
            {
                {
                    // The inner braces only scope each local named variable, so the same name can
                    // be reused in the next block.
                    Variable variable = new Variable(varPart);
                    variable.Type = eDBType.NUMERIC;
                    yield return new FormVariable(variable, "EnabledFilters");
                }

                {
                    Variable variable = new Variable(varPart);
                    variable.Type = eDBType.NUMERIC;
                    yield return new FormVariable(variable, "SelectedOption");
                }

                // Row numbering starts at 1 so that it lines up with GetDynamicVariables and with
                // the generated code, where option value 0 means no filter is chosen.
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    Variable variable = new Variable(varPart);
                    variable.Type = eDBType.NUMERIC;
                    // ControlType is set to 0 on each FilterOption_i variable; the same row
                    // variables are later rendered as the per-row combos.
                    variable.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(variable, this.GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        // Declares two events for each row. One is a delete event named
        // 'E_{InternalName}_DeleteRow{i}'. The other is a click event on the
        // &{InternalName}_FilterOption{i} combo. With N = 3 this yields six method definitions.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> dynamicMethods = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Dynamic, GetEventNamePatternForDeleteEvent(i), true));
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Dynamic, GetEventNamePatternForClickEvent(i), true));
            }
            return dynamicMethods;
        }

        // Resolves the per-row dynamic events by comparing the requested internal id with the
        // delete and click ids for rows 1 to N. A delete match returns code specific to that row.
        // A click match returns the same code for every row. Ids that match no row, such as the
        // attribute-declared events, go to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            int i;
            for (i = 1; i <= GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                {
                    return GenerateDeleteFilterRowEvent(i);
                }
                else if (method.InternalId == GetEventInternalIdForClickEvent(i))
                {
                    // Picking a different option in any row only needs the combos and visibility
                    // refreshed, so the row number is not passed.
                    return GenerateFilterOptionClickEvent();
                }
            }

            return base.GetMethod(method);
        }

        // Returning null and false here means the generated per-row events carry no parameters,
        // and parameters a user added are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Emits refresh code that rebuilds each filter's own variable from the rows. Every filter
        // variable is first reset, then each row's Do Case copies the value of the row variable
        // whose filter is selected in that row. For example, if row 2 has option 3, the third
        // filter's variable receives that filter's row-2 variable.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

            for (int j = 0; j < optionalFilters.Length; j++)
            {
                VariableNode optionalFilterVar = optionalFilters[j];

                // Boolean-based filters are reset to False rather than SetEmpty. A filter with no
                // BasedOn takes the SetEmpty branch.
                if (optionalFilterVar.BasedOn != null && optionalFilterVar.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                {
                    sb.AppendLine("&" + optionalFilterVar.GetEffectiveVariableName() + " = False");
                }
                else
                {
                    sb.AppendLine("&" + optionalFilterVar.GetEffectiveVariableName() + ".SetEmpty()");
                }
            }


            // The Case values j + 1 follow the same child order as the combo items built in
            // AppendFilterOptionVariableInitialization. This keeps an option number and its filter
            // in step.
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilterVar = optionalFilters[j];

                    // A row whose option is 0, meaning nothing selected, matches no Case, so it
                    // copies nothing.
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine("&" + optionalFilterVar.GetEffectiveVariableName() + " = &" + optionalFilterVar.GetVariableNameFromId(optionalFilterVar.GetVariableInternalIdForOptionalFilter(i)));
                }

                sb.AppendLine("EndCase");
            }
        }

        // Emits the start-up code that runs before the saved grid state is loaded. It starts with
        // zero rows shown and runs ShowEnabledFilters so the combos and visibility match. It does
        // nothing when there are no children.
        internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                sb.AppendLine();
                // The count must be 0 before the after-load code runs, because each
                // AddSavedAdvancedFilter call appends a row at position EnabledFilters + 1.
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // With collapsible filters and any start state other than Open, the section starts
                // collapsed. The layout itself is always built with the open classes, so they are
                // swapped for the closed ones here. The OpenIfFiltersApplied state is reopened
                // later by GenerateAddSavedFilterSubroutine.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                {
                    sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                    sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                }
            }
        }

        // For every filter whose own variable is non-empty after the state load, emits code that
        // sets SelectedOption to that filter's 1-based position and adds a row for it. Two
        // non-empty filters therefore give rows 1 and 2 in child order.
        internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFilterVar = optionalFilters[i];
                // Emptiness is tested on the filter's own variable, the one AppendGridRefreshCode
                // fills from the rows. A Boolean filter left at False is therefore only skipped if
                // IsEmpty treats False as empty.
                sb.AppendLine("If not &" + optionalFilterVar.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        #region Subroutine Generation

        #region ShowEnabledFilters Subroutine Generation

        // Builds ShowEnabledFilters, the subroutine that every other generated event calls. It
        // runs three steps in order. First it refills each row's option combo without options
        // already taken by earlier rows. Then it shows as many rows as EnabledFilters counts. Last
        // it shows, in each row, only the variable of the selected filter. It returns null when
        // there are no children.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
                StringBuilder sb = new StringBuilder();
                AppendFilterOptionVariableInitialization(sb, optionalFilters);
                AppendFilterRowVisibilityInitialization(sb);
                AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

                return sb.ToString();
            }

            return null;
        }

        // Rebuilds each row's option combo. Row 1 lists every filter. Row i lists only filters not
        // chosen in rows 1 to i-1. The row's previous choice is kept when it is still free,
        // otherwise it is reset to 0. With two filters, if row 1 is 2 and row 2 was 2, row 2
        // offers only option 1 and its value becomes 0.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                // SelectedOption serves as scratch space here, holding the row's old choice while
                // Clear empties the combo's items.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)));
                sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + ".Clear()");
                // Item 0 is the placeholder that means no filter is chosen in this row; its
                // caption comes from the settings.
                sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // For rows after the first, each item is wrapped in an If that excludes any
                    // value chosen by an earlier row. For row 3 and option 2, the condition is
                    // "&FilterOption1 <> 2 and &FilterOption2 <> 2".
                    if (i != 1)
                    {
                        var equalsComparers = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            equalsComparers[k - 1] = string.Format("&{0} <> {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k)), j + 1);
                        }
                        sb.AppendLine("If " + string.Join(" and ", equalsComparers));
                    }

                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1, optionalFilters[j].Description));

                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // Row 1 has no earlier rows to clash with, so its saved choice is restored as is.
                if (i == 1)
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId("SelectedOption"));
                }
                else
                {
                    // A later row keeps its old choice only when it differs from every earlier
                    // row's choice. This matches the item filtering above, so the value stays one
                    // of the listed items or 0.
                    var equalsComparers = new string[i - 1];
                    for (int j = 1; j < i; j++)
                    {
                        equalsComparers[j - 1] = "&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(j)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
                    }
                    sb.AppendLine("If " + string.Join(" and ", equalsComparers));
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId("SelectedOption"));
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each EnabledFilters value from 0 through N, so N + 1 cases in all. In
        // Case i, rows 1 to i are visible, the empty-state text shows only at 0, and the add
        // action hides once all N rows are shown. For N = 2 and i = 1, row 1 is visible, row 2 is
        // hidden, and the add action stays visible.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine(string.Format("Do Case"));


            // The loop bound is inclusive and starts at 0, unlike the row loops, so that the
            // no-rows state gets its own case.
            for (int i = 0; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                if (this.HasEmptyStateText())
                {
                    // C# bool ToString yields "True" or "False", which is written directly into
                    // the generated assignment.
                    sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
                }
                for (int visibilityCounter = 1; visibilityCounter <= this.GetOptionalFilterCount(); visibilityCounter++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(visibilityCounter)), (visibilityCounter <= i).ToString()));
                }
                // The add action stays visible while fewer than N rows are shown. At i = N it is
                // hidden, which also matches the clamping in GenerateAddFilterEvent.
                sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (this.GetOptionalFilterCount() != i).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, first hides every filter's row variable, then uses a Do Case on the row's
        // option to refresh and show just the selected filter's variable. A row whose option is 0
        // matches no case, so it shows only its combo.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                // The alias points at the same array, so every filter in the row is hidden before
                // the single selected one is shown again.
                VariableNode[] varsToInvisible = optionalFilters;
                for (int j = 0; j < varsToInvisible.Length; j++)
                {
                    VariableNode optionalVar = varsToInvisible[j];
                    sb.AppendLine(string.Format("&{0}.Visible = False", optionalVar.GetVariableNameFromId(optionalVar.GetVariableInternalIdForOptionalFilter(i))));
                }

                // Each case first repopulates dynamic list content and then makes the variable
                // visible. This keeps a dynamic combo's items current whenever ShowEnabledFilters
                // runs.
                sb.AppendLine(string.Format("Do Case"));

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalVar = optionalFilters[j];

                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
                    // AppendRefreshFilterDynamicContent emits nothing unless the filter's control
                    // is a dynamic combo or list box.
                    this.AppendRefreshFilterDynamicContent(optionalVar, i, sb);
                    sb.AppendLine(string.Format("&{0}.Visible = True", optionalVar.GetVariableNameFromId(optionalVar.GetVariableInternalIdForOptionalFilter(i))));
                }

                sb.AppendLine("EndCase");
            }
        }

        // Emits code that refills the item list of one filter's row variable, either from a For
        // Each over attributes or from a data provider loop. The row's current value is parked in
        // the filter's own variable before Clear and is written back at the end, so the user's
        // selection survives the refill. Filters without a ControlInfoNode, or with another
        // control type, produce no code.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            var controlInfoNode = var.GetChildByType<ControlInfoNode>();
            // The object cast makes this a reference comparison against null, rather than one that
            // goes through any equality operator overload on the node type.
            if ((object)controlInfoNode == null || (controlInfoNode.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox
                && controlInfoNode.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox))
                return;

            // This is the per-row variable, for example the filter's variable for row 2, and not
            // the filter's own variable.
            string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            // The filter's own variable serves as temporary storage here, and
            // AppendGridRefreshCode later overwrites it from the rows.
            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
            sb.AppendLine("&" + filterVariableName + ".Clear()");

            // The optional empty item uses nullvalue of the variable's own type as its value, with
            // the configured caption.
            if (controlInfoNode.EmptyItem)
                sb.AppendLine("&" + filterVariableName + ".AddItem(nullvalue(&" + filterVariableName + "), \"" + controlInfoNode.EmptyItemText + "\")");

            DataSourceFrom_Enum dataSourceFrom = controlInfoNode.DataSourceFrom;
            if (dataSourceFrom == DataSourceFrom_Enum.Attributes)
            {
                // The value and description attributes are resolved from the model. Only the
                // description's name and type, and the value's name, are used in the emitted For
                // Each.
                Attribute itemValue = controlInfoNode.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
                Attribute itemDescription = controlInfoNode.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Attribute;

                sb.AppendLine("For Each");

                if (controlInfoNode.SortDescriptions)
                {
                    sb.AppendLine("order " + itemDescription.Name);
                }

                if (controlInfoNode.Conditions != null && controlInfoNode.Conditions.Data != null)
                {
                    // Conditions is split on semicolons, each part is trimmed, and blank parts are
                    // dropped. Each part becomes a where clause. For example "A > 1; ; B = 2"
                    // produces "where A > 1" and "where B = 2".
                    foreach (string condition in controlInfoNode.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !String.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine("where " + condition);
                    }
                }

                // A description attribute that is not a string type is converted with ToString in
                // the generated AddItem, because the item caption is text.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescription.Type))
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(" + itemValue.Name + "," + itemDescription.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(" + itemValue.Name + "," + itemDescription.Name + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == DataSourceFrom_Enum.Provider)
            {
                // In provider mode the loop iterates the data provider's output into the
                // ControlInfoNode's DataProviderSdtItem variable.
                DataProvider dataProvider = (DataProvider)controlInfoNode.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                string itemDataIterator = controlInfoNode.GetVariableNameFromId("DataProviderSdtItem");

                SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
                // The description member's type is looked up among the root items of the
                // provider's output SDT by a case-insensitive name match, so that the caption can
                // be converted with ToString when needed.
                SDTItem descriptionItem = (SDTItem)((IEnumerable<IStructureItem>)outputSdt.SDTStructure.Root.Items).FirstOrDefault(item => item.Name.ToLower() == controlInfoNode.DataProviderItemDescriptions.ToLower());

                // Without parameters the provider is called with empty parentheses. Otherwise the
                // stored parameter text is trimmed and inserted as the argument list.
                if (controlInfoNode.Parameters == null || controlInfoNode.Parameters.Data == null)
                {
                    sb.AppendLine("For &" + itemDataIterator + " in " + dataProvider.Name + "()");
                }
                else
                {
                    sb.AppendLine("For &" + itemDataIterator + " in " + dataProvider.Name + "(" + controlInfoNode.Parameters.Data.Trim() + ")");
                }

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(&" + itemDataIterator + "." + controlInfoNode.DataProviderItemValues + ",&" + itemDataIterator + "." + controlInfoNode.DataProviderItemDescriptions + ")");
                }
                else
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(&" + itemDataIterator + "." + controlInfoNode.DataProviderItemValues + ",&" + itemDataIterator + "." + controlInfoNode.DataProviderItemDescriptions + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }

            // This restores the row's selection saved at the start, so it now refers to the
            // freshly loaded items.
            sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
        }

        #endregion

        #region AddFilter Event Generation

        // Builds the add event. Case EnabledFilters = i raises the count to i + 1, sets the new
        // row's option to 0, and clears that row's filter variables. Boolean filters are set to
        // False and the others use SetEmpty. A final Case clamps any count of N or more to N. For
        // N = 2 and a count of 1, the count becomes 2 and row 2 starts blank.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                int filterCount = this.GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");
                // The cases cover i from 0 to N - 1, so only a state with room left adds a row.
                for (int i = 0; i < filterCount; i++)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                    // The new row starts with option 0, so ShowEnabledFilters shows only its combo
                    // until a filter is picked.
                    sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1))));
                    // Every filter's variable for the new row is cleared, not just one. Values
                    // left over from an earlier deleted row would otherwise reappear.
                    foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                    {
                        if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                        {
                            sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                        else
                        {
                            sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                    }
                }
                // This case follows the ones above inside the same Do Case, so it only catches
                // counts already at or above N.
                sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine("EndCase");
                sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
                return sb.ToString();
            }

            return null;
        }

        #endregion

        #region AddSavedAdvancedFilter Subroutine Generation


        // Builds the subroutine that the after-load code calls once per saved filter. It appends a
        // row like the add event, but sets the row's option to SelectedOption and copies that
        // filter's own saved value into the row variable. Unlike the add event, it does not check
        // for zero children.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            int filterCount = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // When the start state is OpenIfFiltersApplied, restoring any saved filter expands the
            // section that the before-load code collapsed.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenIfFiltersApplied)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int i = 0; i < filterCount; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                // SelectedOption holds the 1-based position set by
                // AppendAfterLoadGridStateInitializationCode, and it becomes the new row's combo
                // value.
                sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }

                // The nested Case numbers filters by the same child order as the after-load code.
                // Option 1 therefore copies the first VariableNode's value into its row-(i+1)
                // variable.
                sb.AppendLine("Do Case");
                int option = 1;
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
                    option++;
                }
                sb.AppendLine("EndCase");
            }

            // Once all N rows are in use, a further saved filter only clamps the count; that
            // filter gets no row.
            sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
            return sb.ToString();
        }

       


        #endregion

        #region DeleteRow Subroutine Generation

        // Builds the delete event for one row. It lowers EnabledFilters by one and shifts every
        // later row up by one, both its option and all its filter variables. It then blanks row N,
        // reruns ShowEnabledFilters and appends the grid's refresh call. For N = 3 and deleting
        // row 1, rows 2 and 3 move to 1 and 2, and row 3 is cleared.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            // The count drops before the shift, so after ShowEnabledFilters the last visible row
            // is the one just vacated by the shift.
            sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));
            int filterCount = this.GetOptionalFilterCount();
            // The loop runs from row to N - 1 and copies row i + 1 into row i in ascending order.
            // Each source row is read before it is itself overwritten. Deleting row N runs no
            // copies.
            for (int i = row; i < filterCount; i++)
            {
                sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1))));
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }

            // Row N is blanked, not row EnabledFilters. After the shift, row N always holds a
            // duplicate or unused data.
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(filterCount))));

            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
                }
            }

            // The grid refresh is appended after ShowEnabledFilters, so the grid reloads once the
            // removed filter is gone from the rows.
            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            gridNode.AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }


        #endregion

        #region FilterOption Click Event Generation

        // The click handler for every row's combo only reruns ShowEnabledFilters. That refreshes
        // which filter variable the row shows and which options the other rows offer.
        private string GenerateFilterOptionClickEvent()
        {
            return string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
        }



        #endregion

        #region ToggleSection Event Generation

        // With collapsible filters enabled, emits a toggle that flips the inner table's visibility
        // and swaps the header section and textblock between the open and closed theme classes. It
        // returns null when the setting is off.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");
                return sb.ToString();
            }

            return null;
        }


        #endregion

        #endregion

        #region WebForm Generation

        #region Standard WebForm

        // Renders the standard form: a group titled with Title and holding one inner table. The
        // table has an optional empty-state row, N filter rows and the add row. Every row is
        // emitted up front, and runtime visibility decides which show. With no children it returns
        // an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                {
                    sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));
                    {
                        if (this.HasEmptyStateText())
                        {
                            sb.Append(WebForm.BeginTableRow());
                            {
                                sb.Append(WebForm.BeginTableCell());
                                {
                                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                                }
                                sb.Append(WebForm.EndTableCell());
                            }
                            sb.Append(WebForm.EndTableRow());
                        }

                        // Rows are numbered 1 to N to match the FilterOption_i and
                        // AdvancedFilterRow_i ids in GetDynamicControls and GetDynamicVariables.
                        for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                        {
                            this.AppendHTMLFormForFilterRow(sb, i, settings);
                        }

                        // The add row is always rendered. Its visibility is set at runtime by
                        // AppendFilterRowVisibilityInitialization.
                        this.AppendHTMLFormForAddButtonRow(sb, settings);
                    }
                    sb.Append(WebForm.EndTable());
                }
                sb.Append(WebForm.EndGroup());

                return sb.ToString();
            }

            return string.Empty;
        }

        // Renders one filter row as a nested table: a delete action, the row's option combo, then
        // a cell for every filter's row-i variable. Only one of those variables is made visible at
        // runtime, by ShowEnabledFilters.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            // The delete action is an image when the settings give one, otherwise a caption
            // button. Either way it fires this row's delete event.
            if (settings.RemoveFilterActionImage != null)
            {
                var imageProperties = new Dictionary<string, object>();
                imageProperties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProperties));
            }
            else
            {
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            var selectableOptionsVarProps = new Dictionary<string, object>();
            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, selectableOptionsVarProps));
            sb.Append(WebForm.EndTableCell());

            // Each filter's variable takes its properties from the attributes-section setup. The
            // label is hidden because the option combo already names the filter.
            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                // Dynamic list settings are stripped so the rendered control does not load its own
                // items. The generated AppendRefreshFilterDynamicContent code fills them instead.
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, (ControlInfo)null, varProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Renders the add action as a button, or as an image with alternate text when an image is
        // configured; both fire the Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> varProps;
            if (settings.AddFilterActionImage == null)
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }
            else
            {
                varProps = new Dictionary<string, object>();
                varProps["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, varProps));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        #endregion

        // Declares two dynamic controls for each row: the row table AdvancedFilterRow_i and the
        // delete action DeleteAction_i. With N = 3 that gives six controls, whose ids match those
        // used in the form and visibility code.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> dynamicControls = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Dynamic, GetControlNamePatternForFilterRow(i), true));
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Dynamic, GetControlNamePatternForDeleteAction(i), true));
            }
            return dynamicControls;
        }

        #region AbstractWebForm

        // Renders the responsive layout form when there are children. With collapsible filters, an
        // outer container holds a header section whose textblock fires ToggleSection, above the
        // filter content. Otherwise the content sits in a titled group.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if ((this.Children.Count > 0))
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

                var sb = new StringBuilder();
                // The header is built with the open classes. Start-up code switches them to the
                // closed classes when the configured start state is not Open.
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    // This header table's control name is what the toggle and start-up code
                    // restyle through HeaderSection.
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());

                    var varProps = new Dictionary<string, object>();
                    // The textblock's Event property makes clicking the header run the
                    // ToggleSection event.
                    varProps["Event"] = this.GetEventNameFromId("ToggleSection");
                    sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, varProps));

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
                    // The non-collapsible branch uses the node's Title, while the collapsible
                    // header uses the settings title directly.
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                    AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndGroup());
                }


                return sb.ToString();
            }

            return string.Empty;
        }

        // Builds the GroupInnerTable content shared by both layout branches: an optional
        // empty-state row, N filter rows and the add row. ToggleSection shows and hides this whole
        // table as one control.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

            if (this.HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                this.AppendAbstractFormForFilterRow(sb, i, settings);
            }

            this.AppendAbstractFormForAddButtonRow(sb, settings);

            sb.Append(WebLayoutHelper.EndTable());
        }

        // This is the responsive-layout version of AppendHTMLFormForFilterRow, with the same cells
        // in the same order. The image delete action passes its event, alternate text and tooltip
        // through the properties dictionary, under the keys "eventGX", "alt" and "title".
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Without a configured image, the delete action is a caption button that fires this
            // row's delete event.
            if (settings.RemoveFilterActionImage == null)
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            else
            {
                var selectableOptionVarProps = new Dictionary<string, object>();
                selectableOptionVarProps["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                selectableOptionVarProps["alt"] = settings.RemoveFilterActionAlternateText;
                selectableOptionVarProps["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), selectableOptionVarProps));
            }

            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.BeginTableCell());
            var varProps2 = new Dictionary<string, object>();
            varProps2["labelPosition"] = "None";
            // The option combo's label is also hidden, so each row shows only the delete action,
            // the combo and the selected filter's field.
            string selectableOptionVarVisible = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (ControlInfo)null, varProps2);
            sb.Append(selectableOptionVarVisible);
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                // This must run after AppendAbstractSpecificProperties, which may add the
                // ControlType and data-source keys that are checked here.
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, (ControlInfo)null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // When ControlType is 4 it becomes 0, and when it is 7 it becomes 6. In either case the
        // listed data-source keys are removed. Other values, or a missing ControlType, leave the
        // dictionary unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool transformed = false;

                // The two checks run one after the other. A value changed from 4 to 0 cannot then
                // match 7, so at most one change happens.
                if ((int)varProps["ControlType"] == 4)
                {
                    transformed = true;
                    varProps["ControlType"] = 0;
                }

                // The value is read again here, so it already reflects any change made by the
                // first check.
                if ((int)varProps["ControlType"] == 7)
                {
                    transformed = true;
                    varProps["ControlType"] = 6;
                }

                if (transformed)
                {
                    string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    // The matching keys are copied with ToArray before any removal, because
                    // removing entries while enumerating the dictionary's Keys would throw.
                    foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(k);
                    }
                }
            }
        }

        // This is the responsive-layout add action. The image version passes its alternate text,
        // tooltip and event through the properties dictionary, and the button version passes its
        // event directly.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage == null)
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }
            else
            {
                var varProps = new Dictionary<string, object>();
                varProps["alt"] = settings.AddFilterActionAlternateText;
                varProps["title"] = settings.AddFilterActionTooltip;
                varProps["eventGX"] = this.GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), varProps));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }



        #endregion


        #endregion

        #region Helpers

        // These four theme class names pair up as open and closed states, for the header section
        // and the header textblock. ToggleSection, the before-load code, the saved-filter
        // subroutine and the layout all use them.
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

        // A null or empty text means no empty-state row is rendered and no visibility code is
        // emitted for it.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(this.EmptyStateText);
        }

        // Internal id of row i's table; for example 2 gives "AdvancedFilterRow_2".
        private string GetControlInternalIdForFilterRow(int i)
        {
            return string.Format("AdvancedFilterRow_{0}", i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            // The doubled braces escape to literal braces, so i = 2 yields
            // "{InternalName}_AdvancedFilterRow2" for the name resolver to fill in.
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

        // Internal id of row i's option combo; GetVariables, GetDynamicVariables and every
        // generator use it to reach the same variable.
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

        private string GetEventNamePatternForClickEvent(int i)
        {
            // The pattern names the Click event of row i's combo variable, for example
            // "&{InternalName}_FilterOption2.Click".
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            // The single quotes make the result a user-defined event name, for example
            // "'E_{InternalName}_DeleteRow2'".
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // The row count N is the number of all children, not only VariableNode children. It sets
        // how many rows, combos, row controls and per-row events are declared.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }

        #endregion

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
