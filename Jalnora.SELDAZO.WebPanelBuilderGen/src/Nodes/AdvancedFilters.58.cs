/*
 * Defines a form designer node that turns its child filter variables into a panel of removable
 * filter rows, and emits both the layout and the event code that drive that panel. The number of
 * rows equals the node's child count. Each row has a combo variable holding the 1-based index of
 * the chosen filter, or 0 for none, plus its own copy of every child filter variable. Generated
 * variables carry the runtime state: EnabledFilters counts the shown rows and SelectedOption
 * serves as a scratch index. The Add, delete, combo click and saved-filter events all run the
 * ShowEnabledFilters subroutine, which rebuilds the combos and sets the visibility of rows and
 * variables. The internal Append methods return code fragments for a caller to place around grid
 * state loading and grid refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Types;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers.Pattern;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs one of the constant internal ids below with
    // a name pattern that embeds {InternalName}, so the generated names are built from the node's
    // internal name. Per-row items are not declared here because their number depends on the
    // children. They come from GetDynamicControls, GetDynamicVariables and GetDynamicMethods
    // instead.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef(CONTROL_GROUP_INNER_TABLE, ControlType_Enum.Group, ControlVisibilityType_Enum.ContainerVisible,
        "{InternalName}_GroupInnerTable", true)]
    [ControlDef(CONTROL_GROUP, ControlType_Enum.Group, ControlVisibilityType_Enum.ContainerVisible, "{InternalName}_ContainerGroup", true)]
    [ControlDef(CONTROL_TABLE_MAIN, ControlType_Enum.Group, ControlVisibilityType_Enum.ContainerVisible,
        "{InternalName}_ContainerTable", true)]
    [ControlDef(CONTROL_HEADER_SECTION, ControlType_Enum.Group, ControlVisibilityType_Enum.ContainerVisible,
        "{InternalName}_HeaderSection", true)]
    [ControlDef(CONTROL_TEXTBLOCK_EMPTY_STATE, ControlType_Enum.Group, ControlVisibilityType_Enum.ContainerVisible,
        "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef(CONTROL_ADD_ACTION, ControlType_Enum.Group, ControlVisibilityType_Enum.ContainerVisible,
        "{InternalName}_AddAction", true)]
    [ControlDef(CONTROL_HEADER_TEXTBLOCK, ControlType_Enum.Group, ControlVisibilityType_Enum.ContainerVisible,
        "{InternalName}_HeaderTextblock", true)]
    [VariableDef(VARIABLE_SELECTED_OPTION, VariableVisibilityType_Enum.ContainerVisible,
        "{InternalName}_SelectedOption", true)]
    [VariableDef(VARIABLE_ENABLED_FILTERS, VariableVisibilityType_Enum.ContainerVisible,
        "{InternalName}_EnabledFilters", true)]
    [MethodDef(METHOD_SHOW_ENABLED_FILTERS, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ContainerVisible,
        "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef(METHOD_TOGGLE_SECTION, MethodType_Enum.Event, MethodVisibilityType_Enum.ContainerVisible,
        "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef(METHOD_ADD, MethodType_Enum.Event, MethodVisibilityType_Enum.ContainerVisible,
        "'E_{InternalName}_AddFilter'", true)]
    [MethodDef(METHOD_ADD_SAVED_FILTER, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ContainerVisible,
        "'E_{InternalName}_AddSavedFilter'", true)]
    class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator,
        IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator,
        IVariablesGenerator, IWebFormGenerator
    {
        #region Constants
        // These strings are lookup keys, not display names: the attributes register them and the
        // GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId calls resolve them to
        // generated names, so each value must stay unique within the node.
        private const string CONTROL_GROUP_INNER_TABLE = "GroupInnerTable";
        private const string CONTROL_GROUP = "Group";
        private const string CONTROL_TABLE_MAIN = "ContainerTable";
        private const string CONTROL_HEADER_SECTION = "HeaderSection";
        private const string CONTROL_TEXTBLOCK_EMPTY_STATE = "EmptyStateTextblock";
        private const string CONTROL_ADD_ACTION = "AddAction";
        private const string CONTROL_HEADER_TEXTBLOCK = "HeaderTextblock";
        private const string VARIABLE_SELECTED_OPTION = "SelectedOption";
        private const string VARIABLE_ENABLED_FILTERS = "EnabledFilters";
        private const string METHOD_SHOW_ENABLED_FILTERS = "ShowEnabledFilters";
        private const string METHOD_TOGGLE_SECTION = "ToggleSection";
        private const string METHOD_ADD = "Add";
        private const string METHOD_ADD_SAVED_FILTER = "AddSavedAdvancedFilter";
        #endregion

        #region Properties
        // The default comes from GetDefaultValue, which reads it from the designer settings. Title
        // serves as the caption of the group and as the text of the collapsible header.
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // This text decides whether the empty state textblock exists at all. When it is null or
        // empty, neither form method emits the textblock and ShowEnabledFilters never sets its
        // visibility.
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }
        #endregion

        #region Overrides

        // Supplies defaults for Title and EmptyStateText from the web panel designer settings of
        // the form designer part. Any other property name, or a null setting, gives value null and
        // a false result, which tells the caller that no default applies.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Title":
                    value = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
                    break;
                case "EmptyStateText":
                    value = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
                    break;
                default:
                    value = null;
                    break;
            }
            return value != null;
        }

        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // The root element must use the smooth UX. Validation stops at the first failure, so
            // at most one error is added per call.
            if (!(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.AdvancedFiltersOnlyInSmooth, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // SDT grids are rejected. The parent grid is dereferenced without a null check, so
            // this node is expected to sit inside a BaseGridNode.
            if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Declares one combo variable per filter row, with ids FilterOption_1 through
        // FilterOption_N. With three children this gives FilterOption_1..3, named
        // {InternalName}_FilterOption1..3. GetVariables must yield a FormVariable for each of
        // these ids.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> varDefs = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                varDefs.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.ContainerVisible, GetVariableNamePatternForFilterOption(i), InternalGenerated: true));
            }
            return varDefs;
        }
       
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // This is a lazy iterator: no variable is created and the child count is not read
            // until the caller enumerates. With no rows it yields nothing, which matches
            // GetDynamicVariables declaring nothing in that case.
            if (GetOptionalFilterCount() > 0)
            {
                // EnabledFilters variable (containing the number of enabled filters)
                Variable sdVariable = new Variable(varPart);
                // EnabledFilters holds how many rows are shown, from 0 up to the row count. The
                // Add and AddSavedFilter bodies raise it and the delete body lowers it.
                sdVariable.Type = eDBType.NUMERIC;
                yield return new FormVariable(sdVariable, VARIABLE_ENABLED_FILTERS);
                // Selected filter option variable (containing the number of the desired filter)
                sdVariable = new Variable(varPart);
                sdVariable.Type = eDBType.NUMERIC;
                // SelectedOption is a scratch 1-based option index. The after-load code sets it
                // before calling AddSavedFilter, and ShowEnabledFilters parks each combo's value
                // in it while that combo is rebuilt. Reusing it is harmless because AddSavedFilter
                // reads it before its own final Do ShowEnabledFilters.
                yield return new FormVariable(sdVariable, VARIABLE_SELECTED_OPTION);
                // One filter option variable for each filter row
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sdVariable = new Variable(varPart);
                    sdVariable.Type = eDBType.NUMERIC;
                    // Each row combo stores the chosen filter's 1-based position among the
                    // VariableNode children, with 0 meaning no filter.
                    sdVariable.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(sdVariable, GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        // Declares two events per row: the delete event 'E_{InternalName}_DeleteRowN' and the
        // Click event of that row's combo. GetMethod resolves their bodies by matching the
        // internal ids built by the same helpers.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methodDefs = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methodDefs.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.ContainerVisible, GetEventNamePatternForDeleteEvent(i), InternalGenerated: true));
                methodDefs.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.ContainerVisible, GetEventNamePatternForClickEvent(i), InternalGenerated: true));
            }
            return methodDefs;
        }

        // Scans rows 1..N for the method's internal id. A delete id yields that row's
        // shift-and-clear body, and a click id yields the same single Do ShowEnabledFilters line
        // whatever the row. Any other id goes to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                    return GenerateDeleteFilterRowEvent(i);
                else if (method.InternalId == GetEventInternalIdForClickEvent(i))
                    return GenerateFilterOptionClickEvent();
            }
            return base.GetMethod(method);
        }
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // returning null or the empty string means no parameters
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region Generator

        // Emits code that rebuilds the grid's filter variables from the rows. First every child
        // filter variable is reset, so a filter with no row stops applying. Then, for each row, a
        // Do Case on its combo copies that row's copy of the chosen filter into the main variable.
        // Example: with children A and B and row 2's combo at 2, the case on &FilterOption2 = 2
        // assigns A's sibling B from B's row-2 copy. A row whose combo is 0 matches no case and
        // changes nothing.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] variables = GetChildrenByType<VariableNode>().ToArray();
            // clearing the filter variables
            foreach (VariableNode var in variables)
            {
                // BasedOn null counts as non-boolean and is cleared with SetEmpty. Booleans get
                // False instead. The same rule is repeated in the Add, saved-filter and delete
                // bodies.
                if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
                else
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
            }
            // each filter row loads the value of the filter selected in it
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                int j = 0;
                while (j < variables.Length)
                {
                    VariableNode var = variables[j];
                    // j + 1 keeps option numbers 1-based, so 0 stays free as the "no filter" combo
                    // value. This numbering follows GetChildrenByType order, which every method
                    // here shares.
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)));
                    j++;
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits the reset that runs before saved grid state is applied, and only when rows exist.
        // EnabledFilters goes to 0 so all rows hide, and ShowEnabledFilters applies that. When
        // collapsible filters start in any state but Open, the inner table is hidden and the
        // header gets the closed classes. The abstract layout is always built with the open
        // classes, so this code is what makes a closed start.
        internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
        {
            if (GetOptionalFilterCount() > 0)
            {
                sb.AppendLine();
                // clearing all filters
                sb.AppendLine("&" + GetVariableNameFromId(VARIABLE_ENABLED_FILTERS) + " = 0");
                // setting the visibility of the filter controls
                sb.AppendLine("Do " + GetEventNameFromId(METHOD_SHOW_ENABLED_FILTERS));
                // rendering the panel as "collapsed", if applicable
                WebPanelDesignerSettings settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                {
                    sb.AppendLine(GetControlNameFromId(CONTROL_GROUP_INNER_TABLE) + ".Visible = False");
                    sb.AppendLine(GetControlNameFromId(CONTROL_HEADER_SECTION) + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                    sb.AppendLine(GetControlNameFromId(CONTROL_HEADER_TEXTBLOCK) + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                }
            }
        }

        // Emits code for after the grid state load. For each child variable whose main value is
        // not empty, its 1-based position goes into SelectedOption and AddSavedFilter places it in
        // the next free row. Example: children A, B and C with only C restored gives
        // SelectedOption = 3 and one row showing C. Rows fill in child order, counting from
        // whatever EnabledFilters holds; the before-load code sets that to 0. Unlike the other
        // emitters, this one does not check the row count.
        internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] variables = GetChildrenByType<VariableNode>().ToArray();
            int j = 0;
            while (j < variables.Length)
            {
                VariableNode var = variables[j];
                sb.AppendLine("If not &" + var.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId(VARIABLE_SELECTED_OPTION), j + 1));
                sb.AppendLine("Do " + GetEventNameFromId(METHOD_ADD_SAVED_FILTER));
                sb.AppendLine("EndIf");
                j++;
            }

        }

        // Body of the ShowEnabledFilters subroutine. The combos are rebuilt first because the
        // variable visibility step reads the combo values, and the rebuild may reset a duplicate
        // choice to 0. Returns null when there are no rows.
        [BaseDesignerNodeMethodImplementer(METHOD_SHOW_ENABLED_FILTERS)]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            StringBuilder sb;
            if (GetOptionalFilterCount() > 0)
            {
                VariableNode[] variables = GetChildrenByType<VariableNode>().ToArray();
                sb = new StringBuilder();
                AppendFilterOptionVariableInitialization(sb, variables);
                AppendFilterRowVisibilityInitialization(sb);
                AppendFilterVariableVisibilityInitialization(sb, variables);
                return sb.ToString();
            }
            else
                return null;
        }

        // For each row i, rebuilds the combo items so that a filter chosen in an earlier row is
        // not offered again, then restores the row's previous choice. Example: for row 3 and
        // filter 2, the condition If &FilterOption1 <> 2 and &FilterOption2 <> 2 guards AddItem(2,
        // ...). Row 1 has no guards, so it always keeps its value. Item texts are each
        // VariableNode's Description.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                string filterOptionName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
                // keeping the current selection while the combo is reloaded
                sb.AppendLine("&" + GetVariableNameFromId(VARIABLE_SELECTED_OPTION) + " = &" + filterOptionName);
                sb.AppendLine("&" + filterOptionName + ".Clear()");
                // Item 0 is the empty choice, and its caption comes from the settings.
                sb.AppendLine("&" + filterOptionName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // filters already selected in previous rows are not offered again
                    if (i != 1)
                    {
                        string[] optionConditions = new string[i - 1];
                        // k runs over the earlier rows 1..i-1, so the array holds exactly i-1
                        // conditions joined with "and".
                        for (int k = 1; k < i; k++)
                            optionConditions[k - 1] = String.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        sb.AppendLine("If " + string.Join(" and ", optionConditions));
                    }
                    sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, j + 1, optionalFilters[j].Description));
                    if (i != 1)
                        sb.AppendLine("EndIf");
                }

                // The restore condition compares the parked value with every earlier row's combo.
                // A duplicate arises when an earlier row switches to this row's filter. In that
                // case this row falls back to 0, and the visibility step then hides all of its
                // variables.
                if (i != 1)
                {
                    string[] parameterConditions = new string[i - 1];
                    int k = 1;
                    while (k < i)
                    {
                        parameterConditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId(VARIABLE_SELECTED_OPTION);
                        k++;
                    }
                    sb.AppendLine("If " + string.Join(" and ", parameterConditions));
                }
                sb.AppendLine("&" + filterOptionName + " = &" + GetVariableNameFromId(VARIABLE_SELECTED_OPTION));
                if (i != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOptionName + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case per possible EnabledFilters value from 0 to N, so N+1 cases in all. Each
        // case sets visibility from that count: the empty state textblock only at 0, row i when i
        // <= count, and the add action while count < N. Example: with N = 2 and count 1, row 1 is
        // True, row 2 is False and the add action is True. bool.ToString supplies the True and
        // False text.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            int enabledFilterCount;
            sb.AppendLine("Do Case");
            {
                enabledFilterCount = 0;
                while (enabledFilterCount <= GetOptionalFilterCount())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(VARIABLE_ENABLED_FILTERS), enabledFilterCount));
                    if (HasEmptyStateText())
                    {
                        // This line is emitted only when empty state text exists, since otherwise
                        // the textblock is absent from both forms.
                        sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId(CONTROL_TEXTBLOCK_EMPTY_STATE), (enabledFilterCount == 0).ToString()));
                    }
                    for (int i = 1; i <= GetOptionalFilterCount(); i++)
                    {
                        sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(i)), (i <= enabledFilterCount).ToString()));
                    }
                    sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId(CONTROL_ADD_ACTION), (GetOptionalFilterCount() != enabledFilterCount).ToString()));
                    enabledFilterCount++;
                }
            }
            sb.AppendLine("EndCase");
        }

        // For every row, all of the row's filter variable copies are hidden first. A Do Case on
        // the row's combo then refreshes and shows only the chosen one. A combo at 0 matches no
        // case, so every variable of that row stays hidden.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            int row = 1;
            while (row <= GetOptionalFilterCount())
            {
                VariableNode[] variables = optionalFilters;
                for (int i = 0; i < variables.Length; i++)
                {
                    VariableNode var = variables[i];
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = False");
                }
                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row)), i + 1));
                    this.AppendRefreshFilterDynamicContent(optionalFilters[i], row, sb);
                    sb.AppendLine("&" + optionalFilters[i].GetVariableNameFromId(optionalFilters[i].GetVariableInternalIdForOptionalFilter(row)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
                row++;
            }
        }

        /// <summary>
        /// Generates code that reloads the items of a dynamic combo box or list box filter
        /// in the given filter row, keeping its current value.
        /// </summary>
        /// <param name="var">The filter variable</param>
        /// <param name="row">The filter row</param>
        /// <param name="sb"></param>
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            // Only variables with a ControlInfoNode child of dynamic combo box or dynamic list box
            // type get code. The row copy is cleared and reloaded, so its value is parked in the
            // main filter variable first and copied back on the last line. This overwrites the
            // main variable, which the grid refresh code clears and refills from the rows.
            ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
            if (ci != null)
            {
                if (ci.ControlType == ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox || ci.ControlType == ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
                {
                    string optionalFilterName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalFilterName);
                    sb.AppendLine("&" + optionalFilterName + ".Clear()");
                    // The empty item's key is the null value of the row variable's own type.
                    if (ci.EmptyItem)
                        sb.AppendLine("&" + optionalFilterName + ".AddItem(nullvalue(&" + optionalFilterName + "), \"" + ci.EmptyItemText + "\")");

                    DataSourceFrom_Enum source = ci.DataSourceFrom;
                    // For the attribute source, this emits a For Each over the value and
                    // description attributes, ordered by description when SortDescriptions is set.
                    // A source that is neither Attributes nor DataProvider generates no items:
                    // only the clear, the optional empty item and the restore.
                    if (source == DataSourceFrom_Enum.Attributes)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute valueAttribute = ci.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = ci.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                        sb.AppendLine("For Each");
                        if (ci.SortDescriptions)
                            sb.AppendLine("order " + descriptionAttribute.Name);
                        if (ci.Conditions != null && ci.Conditions.Data != null)
                        {
                            // Conditions are separated by semicolons. Each piece is trimmed and
                            // empty pieces are dropped, so "A > 1; ;B = 2" gives two where lines.
                            foreach (string s in ci.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                                sb.AppendLine("where " + s);
                        }

                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttribute.Type))
                            sb.AppendLine("&" + optionalFilterName + ".AddItem(" + valueAttribute.Name + "," + descriptionAttribute.Name + ")");
                        else
                            sb.AppendLine("&" + optionalFilterName + ".AddItem(" + valueAttribute.Name + "," + descriptionAttribute.Name + ".ToString())");
                        sb.AppendLine("EndFor");
                    }
                    else if (source == DataSourceFrom_Enum.DataProvider)
                    {
                        // For the data provider source, the root items of the output SDT are
                        // searched for the field named by DataProviderItemDescriptions, compared
                        // in lower case. That field is used only to decide whether the description
                        // needs ToString(). The loop variable is the control info's
                        // DataProviderSdtItem variable. Any parameters text is passed through
                        // trimmed; without it the provider is called with empty parentheses.
                        DataProvider dp = (DataProvider)ci.DataProvider.GetKBObject(FormDesignerPart.Model);
                        string dpItemVariableName = ci.GetVariableNameFromId("DataProviderSdtItem");
                        SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
                        SDTItem child = (SDTItem)((IEnumerable<IStructureItem>)((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items)
                            .FirstOrDefault(item => item.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());

                        // Export data provider results
                        if (ci.Parameters != null && ci.Parameters.Data != null)
                            sb.AppendLine("For &" + dpItemVariableName + " in " + dp.Name + "(" + ci.Parameters.Data.Trim() + ")");
                        else
                            sb.AppendLine("For &" + dpItemVariableName + " in " + dp.Name + "()");

                        // A non-string description is converted with ToString() so that the item
                        // text is a string, as in the attribute branch.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(child.Type))
                        {
                            sb.AppendLine("&" + optionalFilterName + ".AddItem(&" + dpItemVariableName + "." + ci.DataProviderItemValues + ",&" + dpItemVariableName + "." + ci.DataProviderItemDescriptions + ")");
                        }
                        else
                        {
                            sb.AppendLine("&" + optionalFilterName + ".AddItem(&" + dpItemVariableName + "." + ci.DataProviderItemValues + ",&" + dpItemVariableName + "." + ci.DataProviderItemDescriptions + ".ToString())");
                        }
                        sb.AppendLine("EndFor");
                    }
                    sb.AppendLine("&" + optionalFilterName + " = &" + var.GetEffectiveVariableName());
                }
            }
        }

        // Body of the Add event. A Do Case on EnabledFilters matches the current count c from 0 to
        // N-1 and raises it to c+1. It then sets the new row's combo to 0 and empties every filter
        // copy in that row, so the row starts blank whatever it held before. Example: with N = 3
        // and count 1, the count becomes 2, FilterOption2 is set to 0 and row 2's copies are
        // emptied. ShowEnabledFilters then shows the new row. Returns null with no rows.
        [BaseDesignerNodeMethodImplementer(METHOD_ADD)]
        public string GenerateAddFilterEvent()
        {
            if (GetOptionalFilterCount() > 0)
            {
                int totalFilters = GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");
                for (int i = 0; i < totalFilters; i++)
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(VARIABLE_ENABLED_FILTERS), i));
                    sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId(VARIABLE_ENABLED_FILTERS), i + 1));
                    sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                    foreach (VariableNode var in GetChildrenByType<VariableNode>())
                    {
                        if (var.BasedOn == null || var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                        {
                            sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                        else
                        {
                            sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                    }
                }
                // A count already at N or above is clamped to N and no row changes.
                sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId(VARIABLE_ENABLED_FILTERS), totalFilters));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId(VARIABLE_ENABLED_FILTERS), totalFilters));
                sb.AppendLine("EndCase");
                sb.AppendLine(String.Format("Do {0}", GetEventNameFromId(METHOD_SHOW_ENABLED_FILTERS)));
                return sb.ToString();
            }
            else
                return null;
        }
        
        // Body of AddSavedFilter, entered with SelectedOption holding a 1-based filter index. When
        // the settings say to open if filters are applied, the inner table is shown with the open
        // header classes. The next free row is chosen as in Add, and its copies are emptied. An
        // inner Do Case then copies the main filter variable into that row's copy of the selected
        // filter. Unlike Add, this body is produced even with no rows.
        [BaseDesignerNodeMethodImplementer(METHOD_ADD_SAVED_FILTER)] 
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            int totalFilters = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();
            // opening the panel, if applicable
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenIfFiltersApplied)
            {
                sb.AppendLine(GetControlNameFromId(CONTROL_GROUP_INNER_TABLE) + ".Visible = True");
                sb.AppendLine(GetControlNameFromId(CONTROL_HEADER_SECTION) + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId(CONTROL_HEADER_TEXTBLOCK) + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
            }

            // the saved filter is added in the first free row
            sb.AppendLine("Do Case");
            int i = 0;
            while (i < totalFilters)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(VARIABLE_ENABLED_FILTERS), i));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId(VARIABLE_ENABLED_FILTERS), i + 1));
                // The new row's combo takes SelectedOption directly, so the caller must set
                // SelectedOption before Do AddSavedFilter.
                sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId(VARIABLE_SELECTED_OPTION)));
                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                {
                    if (var.BasedOn == null || var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                    {
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                    else
                    {
                        sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }
                sb.AppendLine("Do Case");
                // option counts from 1 in child order. This matches the j + 1 numbering of the
                // after-load code and of the combo items.
                int option = 1;
                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(VARIABLE_SELECTED_OPTION), option));
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
                    option++;
                }
                sb.AppendLine("EndCase");
                i++;
            }
            // set the variable for enabled filters
            sb.AppendLine(String.Format("Case &{0} >= {1}",
                GetVariableNameFromId(VARIABLE_ENABLED_FILTERS), totalFilters));
            // The count is clamped at N. When every row is already taken, the saved filter is
            // placed in no row.
            sb.AppendLine(String.Format("&{0} = {1}",
                GetVariableNameFromId(VARIABLE_ENABLED_FILTERS), totalFilters));
            sb.AppendLine("EndCase");
            sb.AppendLine(String.Format("Do {0}", GetEventNameFromId(METHOD_SHOW_ENABLED_FILTERS)));
            return sb.ToString();
        }

        // Body of one row's delete event. EnabledFilters drops by one, each later row's combo and
        // filter copies move up one place, and the last row is reset to 0 and emptied, so the
        // shown rows stay contiguous from row 1. Example: with N = 3 and row 1 deleted, row 1
        // takes row 2's values, row 2 takes row 3's, and row 3 is cleared. Deleting row N skips
        // the shift and only clears. After ShowEnabledFilters, the parent grid appends its refresh
        // call so the removed filter stops applying.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId(VARIABLE_ENABLED_FILTERS)));
            // displaces the values in each optional filter, after row
            int totalFilters = GetOptionalFilterCount();
            for (int i = row; i < totalFilters; i++)
            {
                sb.AppendLine(String.Format("&{0} = &{1}",
                    GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
                    GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("&{0} = &{1}",
                        var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)),
                        var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }
            // clears the last optional filter object
            sb.AppendLine(String.Format("&{0} = 0",
                GetVariableNameFromId(GetVariableInternalIdForFilterOption(totalFilters))));
            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn == null || var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
                {
                    sb.AppendLine(String.Format("&{0}.SetEmpty()",
                        var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(totalFilters))));
                }
                else
                {
                    sb.AppendLine(String.Format("&{0} = False",
                        var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(totalFilters))));
                }
            }
            sb.AppendLine(String.Format("Do {0}",
                GetEventNameFromId(METHOD_SHOW_ENABLED_FILTERS)));
            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // The same body serves every row's combo click. Rebuilding through ShowEnabledFilters
        // updates the items offered by the other combos and shows the variable that matches the
        // new choice.
        private string GenerateFilterOptionClickEvent()
        {
            return String.Format("Do {0}", GetEventNameFromId(METHOD_SHOW_ENABLED_FILTERS));
        }

        /// <summary>
        /// Generates the event that hides or shows the filters
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementer(METHOD_TOGGLE_SECTION)]
        public string GenerateToggleSectionEvent()
        {
            // cancels an event of toggling if the widget is set as not collapsible
            if (((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).GenerateCollapsibleAdvancedFilters)
            {
                // The toggle switches on the inner table's current Visible value. The open and
                // closed class pairs used here must match those written by the before-load and
                // saved-filter code.
                StringBuilder sb = new StringBuilder();
                // if the filters are visible, we must hide them and change the header line
                sb.AppendLine("If " + GetControlNameFromId(CONTROL_GROUP_INNER_TABLE) + ".Visible = True");
                sb.AppendLine(GetControlNameFromId(CONTROL_GROUP_INNER_TABLE) + ".Visible = False");
                sb.AppendLine(GetControlNameFromId(CONTROL_HEADER_SECTION) + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId(CONTROL_HEADER_TEXTBLOCK) + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                // if the filters are hidden, show them and change the header
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId(CONTROL_GROUP_INNER_TABLE) + ".Visible = True");
                sb.AppendLine(GetControlNameFromId(CONTROL_HEADER_SECTION) + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId(CONTROL_HEADER_TEXTBLOCK) + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            else
                return null;
        }
        #endregion

        #region IWebFormGenerator Members
        // Builds the HTML web form: a titled group holding the inner table, with an optional empty
        // state row, one row per filter and the add action row. Returns an empty string with no
        // rows, as the abstract form does. Every row and every filter copy is emitted, and
        // ShowEnabledFilters decides at run time which are visible.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() <= 0)
                return string.Empty;

            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            sb.Append(WebForm.BeginGroup(GetControlNameFromId(CONTROL_GROUP), settings.AdvancedFilterGroupClass, Title));
            sb.Append(WebForm.BeginTable(GetControlNameFromId(CONTROL_GROUP_INNER_TABLE), null));

            // empty state text
            if (HasEmptyStateText())
            {
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetControlNameFromId(CONTROL_TEXTBLOCK_EMPTY_STATE), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendHTMLFormForFilterRow(sb, i, settings);
            }

            // and lastly, the add button
            AppendHTMLFormForAddButtonRow(sb, settings);

            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndGroup());
            return sb.ToString();
        }

        // Each filter row is a nested table named after its row control. It holds the delete
        // action, the combo and one cell for each child variable's row copy. The delete action is
        // an image with alt text when an image is set, otherwise a captioned button, and either
        // one fires that row's delete event.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {

            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());

            // deleting action
            sb.Append(WebForm.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                // Alt attribute:
                Dictionary<string, object> binding = new Dictionary<string, object>();
                binding["alt"] = settings.RemoveFilterActionAlternateText;
                // The image source passed here is the text of the image's entity key.
                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, binding));
            }
            else sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            sb.Append(WebForm.EndTableCell());

            // the combo for selecting the filter
            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> varPropsForSelectedFilter = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, varPropsForSelectedFilter));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                // Each copy takes the child's own properties, with the label removed and the
                // control info properties rewritten by TransformDynamicControlInfoToStatic. For
                // dynamic combo and list box filters, the items are loaded by the code from
                // AppendRefreshFilterDynamicContent.
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, (ControlInfo)null, varProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }


        // The add action is a button when no image is set, otherwise an image carrying the alt
        // text. Either one fires the Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.AddFilterActionImage == null)
                sb.Append(WebForm.Button(GetControlNameFromId(CONTROL_ADD_ACTION), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId(METHOD_ADD), null)); 
            else
            {
                Dictionary<string, object> binding = new Dictionary<string, object>();
                binding["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId(CONTROL_ADD_ACTION), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId(METHOD_ADD), settings.AddFilterActionTooltip, binding)); 
            }
            
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        #endregion

        #region IDynamicControlsGenerator Members
        // Declares two controls per row: the row table and its delete action, with ids and name
        // patterns from the helper pairs below. With N = 2 this declares AdvancedFilterRow_1,
        // DeleteAction_1, AdvancedFilterRow_2 and DeleteAction_2.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controlDefs = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controlDefs.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Control, ControlVisibilityType_Enum.ContainerVisible, GetControlNamePatternForFilterRow(i), true));
                controlDefs.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Control, ControlVisibilityType_Enum.ContainerVisible, GetControlNamePatternForDeleteAction(i), true));
            }
            return controlDefs;
        }
        #endregion

        #region IAbstractWebFormGenerator
        // Builds the abstract layout. With collapsible filters, a main table holds a header table
        // whose textblock fires the toggle event, with the filter content below it. The header
        // starts with the open classes, and the before-load code closes it when needed. Otherwise
        // the content sits in a titled group. Returns an empty string with no rows.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (GetOptionalFilterCount() <= 0)
                return string.Empty;

            WebPanelDesignerSettings settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder sb = new StringBuilder();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(CONTROL_TABLE_MAIN), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // header that toggles the section
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(CONTROL_HEADER_SECTION), GetOpenHeaderSectionClass()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> headerEvents = new Dictionary<string, object>();
                headerEvents["Event"] = GetEventNameFromId(METHOD_TOGGLE_SECTION);
                // headerEvents carries the toggle event name under the Event key, which makes the
                // header textblock the click target.
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(CONTROL_HEADER_TEXTBLOCK), GetOpenHeaderTextblockClass(), Title, headerEvents));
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
                sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId(CONTROL_GROUP), settings.AdvancedFilterGroupClass, Title));
                AppendAdvancedFiltersContent(settings, sb);
                sb.Append(WebLayoutHelper.EndGroup());
            }
            return sb.ToString();
        }

        // Holds the content shared by both layout shapes. The inner table named here is the one
        // that the toggle, before-load and saved-filter code hide and show.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(CONTROL_GROUP_INNER_TABLE), null));

            // empty state text
            if (HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(CONTROL_TEXTBLOCK_EMPTY_STATE), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
                AppendAbstractFormForFilterRow(sb, i, settings);

            // and lastly, the add button
            AppendAbstractFormForAddButtonRow(sb, settings);
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Abstract counterpart of AppendHTMLFormForFilterRow. The image variant passes its event
        // through the eventGX binding key, along with alt and title, and the combo also gets
        // labelPosition None.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // deleting action
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> binding = new Dictionary<string, object>();
                binding["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                binding["alt"] = settings.RemoveFilterActionAlternateText;
                binding["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), binding));
            }
            else sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            sb.Append(WebLayoutHelper.EndTableCell());

            // the combo for selecting the filter
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> varPropsForSelectedFilter = new Dictionary<string, object>();
            varPropsForSelectedFilter["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, String.Empty, (ControlInfo)null, varPropsForSelectedFilter));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, String.Empty, (ControlInfo)null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        /// <summary>
        /// Transforms CIN dynamic properties to CIN known ones.
        /// </summary>
        /// <param name="varProps">Properties to transform</param>
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            // Only property sets that contain a ControlType entry are touched. ControlType 4
            // becomes 0 and 7 becomes 6. Because the 4 case rewrites the value first, at most one
            // of the two changes applies. When either change applies, the data source, data
            // provider, item, where, restriction, filter operator and sort keys are removed, and
            // any key that is absent is ignored.
            if (varProps.ContainsKey("ControlType"))
            {
                bool transform = false;
                if ((int)varProps["ControlType"] == 4)
                {
                    transform = true;
                    varProps["ControlType"] = 0;
                }
                if ((int)varProps["ControlType"] == 7)
                {
                    transform = true;
                    varProps["ControlType"] = 6;
                }
                if (transform)
                {
                    string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters",
                        "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier",
                        "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", 
                        "FilterOperator", "ControlSortDescription" };
                    // The keys are copied with ToArray before removal, because a dictionary cannot
                    // be changed while its Keys are being enumerated.
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // Abstract counterpart of the HTML add row, with the branches in the other order. It emits
        // an image with alt, title and eventGX bindings when an image is set, otherwise a button
        // that fires Add.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                // this attribute is passed so we can generate events anywhere
                Dictionary<string, object> binding = new Dictionary<string, object>();
                binding["alt"] = settings.AddFilterActionAlternateText;
                binding["title"] = settings.AddFilterActionTooltip;
                // eventGX carries the Add event name for the image, while the button receives the
                // event name as a parameter.
                binding["eventGX"] = GetEventNameFromId(METHOD_ADD);
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(CONTROL_ADD_ACTION), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), binding));
            }
            else sb.Append(WebLayoutHelper.Button(GetControlNameFromId(CONTROL_ADD_ACTION), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId(METHOD_ADD), null));
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Class of the header textblock when the section is closed/collapsed
        /// </summary>
        /// <returns>The name of the class</returns>
        private string GetClosedHeaderTextblockClass()
        {
            // The closed and open class names come in pairs. The toggle, before-load and
            // saved-filter code switch between them, so a change to one pair must be matched in
            // the other.
            return "TextBlock_LineSeparatorClose";
        }

        /// <summary>
        /// Class of the header section when the section is closed/collapsed
        /// </summary>
        /// <returns></returns>
        private string GetClosedHeaderSectionClass()
        {
            return "Section_LineSeparatorClose";
        }

        /// <summary>
        /// Class of the header textblock when the section is open/uncollapsed
        /// </summary>
        /// <returns>The name of the class</returns>
        private string GetOpenHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorOpen";
        }

        /// <summary>
        /// Class of the header section when the section is open/uncollapsed
        /// </summary>
        /// <returns></returns>
        private string GetOpenHeaderSectionClass()
        {
            return "Section_LineSeparatorOpen";
        }

        // Returns true only for text that is not null and not empty; text made only of whitespace
        // still counts as present.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(EmptyStateText);
        }

        private string GetControlInternalIdForFilterRow(int i)
        {
            // Internal ids and name patterns come in pairs for each row. The doubled braces in the
            // pattern formats produce literal braces, so i = 2 gives AdvancedFilterRow_2 and
            // {InternalName}_AdvancedFilterRow2.
            return String.Format("AdvancedFilterRow_{0}", i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return String.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            return String.Format("DeleteAction_{0}", i);
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return String.Format("{{InternalName}}_DeleteAction{0}", i);
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            // The variable id and the pattern below must stay in step with the click event
            // pattern, which names this variable's Click event.
            return String.Format("FilterOption_{0}", i);
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return String.Format("{{InternalName}}_FilterOption{0}", i);
        }

        private string GetEventInternalIdForClickEvent(int i)
        {
            return String.Format("FilterOption{0}_Click", i);
        }

        private string GetEventNamePatternForClickEvent(int i)
        {
            // For i = 2 this reads &{InternalName}_FilterOption2.Click, the Click event of the
            // combo named by GetVariableNamePatternForFilterOption.
            return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            // GetMethod matches delete ids of the form DeleteRow_i. The pattern below names a user
            // event quoted in single quotes.
            return String.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // Counts all children and is read fresh on each call, so the rows, combo variables, events
        // and controls all follow the current child count. The option lists, by contrast, use only
        // the VariableNode children.
        internal int GetOptionalFilterCount()
        {
            // identifies how many filter row nodes there are
            return Children.Count;
        }

        #endregion

        #region Help

        public override int GetHelpPageId()
        {
            return 20593;
        }

        #endregion
    }
}
