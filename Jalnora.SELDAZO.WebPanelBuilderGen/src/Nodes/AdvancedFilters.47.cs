/*
 * Builds an advanced-filters panel for a grid. For a node with N child filter variables it
 * declares N filter rows; each row has a combo that picks which filter it shows, a delete action
 * and one input per filter. The form methods emit the layout, and the method generators emit event
 * and subroutine text for adding a row, restoring a saved filter into a row, deleting a row, and a
 * ShowEnabledFilters subroutine that rebuilds the combos and visibility after each change. All of
 * that text shares the EnabledFilters counter, the FilterOption_i combos and the per-row filter
 * variables. Most generators emit nothing when the node has no children.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;

using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Descriptors;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Descriptors;
using Artech.Common.Exceptions;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Fixed variables, controls and methods that exist once per node. Each name pattern embeds
    // {InternalName}, so two panels on one form get distinct names. The per-row items are added at
    // run time by GetDynamicVariables, GetDynamicMethods and GetDynamicControls. EnabledFilters
    // counts how many rows are shown, and SelectedOption is a scratch holder used while combos are
    // rebuilt and saved filters are restored.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", true)]
    [ControlDef("AddAction", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
    [ControlDef("Group", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IWebFormGenerator, IAbstractWebFormGenerator, IDynamicVariablesGenerator, IDynamicControlsGenerator, IVariablesGenerator, IDynamicMethodsGenerator, IMethodsGenerator
    {
        #region Properties

        // Caption of the group in the plain layout and in the non-collapsible responsive layout.
        // When unset, its default comes from GetDefaultValue.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            // Reads from the node's property bag under the key "Title"; the key must stay in step
            // with the name checked in GetDefaultValue.
            get { return GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        // Text shown while no filter row is enabled. When it is null or empty, HasEmptyStateText
        // is false and no empty-state row or visibility code is generated at all.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            // Same property-bag pattern as Title; the key "EmptyStateText" is also matched in
            // GetDefaultValue.
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { this.SetPropertyValue("EmptyStateText", value); }
        }

        #endregion

        #region ValidateData

        // Supplies defaults for the two string properties from the web panel designer settings. It
        // returns true only when a non-null value was found; any other property name leaves value
        // null and returns false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Cleared first so that an unknown property name or a missing setting ends with value
            // null and a false result.
            value = null;

            if (propertyName == "Title")
            {
                // The settings object is looked up on every call, so a change to the designer
                // settings shows up as a new default without storing anything on the node.
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
            }

            else if (propertyName == "EmptyStateText")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
            }

            // The result reports whether a default exists, not whether the setting is non-empty;
            // an empty string still counts as found.
            return (value != null);
        }

        // Two checks run in order and the method stops at the first failure, so at most one error
        // is added per call. Both errors carry a position pointing at this node.
        protected override bool InternalValidateData(OutputMessages output)
        {
            // SmoothUX required for AdvancedFilters to be valid
            if (!(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
            {
                // The root element is cast to WebFormNode with "as"; the check relies on the root
                // always being a WebFormNode when this node is present.
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error,
                    new FormDesignerPosition(this)));
                return false;
            }

            // GetParent<BaseGridNode> assumes the node sits inside a grid. A panel placed in an
            // SDT-based grid is rejected here, after the smooth-UX check has already passed.
            if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error,
                    new FormDesignerPosition(this)));
                // Returning false here means the SDT grid error is reported only for forms that
                // already have smooth UX.
                return false;
            }
            // Both rules passed, so no message is added.
            return true;
        }

        #endregion ValidateData

        
        #region IDynamicVariablesGenerator

        // Declares one FilterOption combo variable per row. For a node with 2 children this gives
        // internal ids FilterOption_1 and FilterOption_2, with name patterns
        // "{InternalName}_FilterOption1" and "{InternalName}_FilterOption2".
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> varDefsList = new Collection<VariableDefAttribute>();
            {
                // Rows are numbered from 1 because every generated Case and name suffix uses
                // 1-based row numbers, while 0 is kept as the "no filter chosen" combo value.
                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    varDefsList.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i),
                                                         VariableVisibilityType_Enum.Private,
                                                         GetVariableNamePatternForFilterOption(i), true));
                }
            }

            // With no children the loop never runs, and an empty collection is returned.
            return varDefsList;
        }

       #endregion IDynamicVariablesGenerator

        #region IVariablesGenerator Members

        // Yields the concrete variables behind the fixed and dynamic variable definitions, but
        // only when the node has at least one child. The ids passed as the second argument must
        // match the internal ids declared in the class attributes and in GetDynamicVariables.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // With no children the iterator yields nothing, which matches the empty forms returned
            // by GetWebForm and GetAbstractWebForm.
            if (this.Children.Count > 0)
            {
                // Counter of how many filter rows are shown. The generated code compares it with
                // 0..N and increments and decrements it.
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR }, "EnabledFilters");

                // Scratch holder: ShowEnabledFilters parks each row's current choice in it, and
                // the saved-filter subroutine receives the 1-based filter number through it.
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR }, "SelectedOption");

                // One combo variable per row, paired with the FilterOption_i ids declared in
                // GetDynamicVariables.
                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    Variable filterOption = new Variable(varPart) { Type = eDBType.VARCHAR };
                    // Sets the combo's control type property explicitly on each row variable; the
                    // combo items themselves are added at run time by ShowEnabledFilters.
                    filterOption.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(filterOption, this.GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        #endregion IVariablesGenerator

        #region IDynamicMethodsGenerator Members

        // Declares two events per row: a delete event bound to the row's delete action, and a
        // click event on the row's combo. For row 2 this gives DeleteRow_2 named
        // "'E_{InternalName}_DeleteRow2'" and FilterOption2_Click named
        // "&{InternalName}_FilterOption2.Click".
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> eventDefsList = new Collection<MethodDefAttribute>();
            {
                // Uses the same 1..N row range as the variable and control generators, so each
                // event has a matching combo and delete control.
                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    eventDefsList.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i),
                                                         MethodType_Enum.Event,
                                                         MethodVisibilityType_Enum.Private,
                                                         GetEventNamePatternForDeleteEvent(i), true));

                    eventDefsList.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i),
                                                         MethodType_Enum.Event,
                                                         MethodVisibilityType_Enum.Private,
                                                         GetEventNamePatternForClickEvent(i), true));
                }
            }

            return eventDefsList;
        }

        // Dispatches a dynamic method by matching its internal id against the ids of every row.
        // Delete events get row-specific shifting code. Click events on any row all get the same
        // body, because ShowEnabledFilters recomputes every row at once. Ids that match no row go
        // to the base class, which serves the attribute-marked implementers below.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                {
                    // The row number is passed on so that the generated deletion shifts only the
                    // rows after it.
                    return GenerateDeleteFilterRowEvent(i);
                }

                if (method.InternalId == GetEventInternalIdForClickEvent(i))
                {
                    // The clicked row is not needed: rebuilding every combo is what removes the
                    // newly chosen filter from the later rows.
                    return GenerateFilterOptionClickEvent();
                }

            }

            // Fixed methods such as Add, ShowEnabledFilters, AddSavedAdvancedFilter and
            // ToggleSection are not matched above and fall through here.
            return base.GetMethod(method);
        }

        // No generated method of this node takes parameters, so null is returned for every
        // definition.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Parameters typed by the user on these generated methods are not kept; the generated
        // signature always wins.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        #region IMethodsGenerator 

        // Appends code that copies what the rows hold into each filter's own variable before the
        // grid refreshes. Every filter variable is reset first, then for each row a Do Case on
        // that row's combo copies the chosen filter's row variable into the filter variable. If
        // row 2 has option 3 selected, the third filter's variable receives its row-2 value;
        // filters chosen in no row stay empty or False.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            // Option number j+1 in the generated Case corresponds to position j in this array. The
            // combos are filled in the same child order, so the two must keep using the same
            // enumeration.
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            foreach(VariableNode optionalFilter in optionalFilters)
            {
                // Boolean-based variables are reset to False rather than with SetEmpty; the same
                // rule is repeated wherever row variables are cleared.
                if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = False");
                }
                else
                {
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + ".SetEmpty()");
                }
            }
            // Rows are handled in order, so if two rows ever held the same option, the later row's
            // value would be the one left in the filter variable.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), (j + 1)));
                    sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = &" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Appends start-up code that runs before filter values are applied. It zeroes the row
        // counter and runs ShowEnabledFilters so only the Add action and empty text are visible.
        // It collapses the section when collapsible filters are configured to start in any state
        // other than Open, then resets every row combo to 0. It emits nothing when the node has no
        // children.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if(this.Children.Count > 0)
            {
                sb.AppendLine();
                // EnabledFilters = 0 makes the ShowEnabledFilters Case hide every row before any
                // saved filter is restored.
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // The responsive layout always draws the header with the open classes, so any
                // other start state has to be applied here at run time by hiding the inner table
                // and switching to the closed classes.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                {
                    sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
                    sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
                }

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    // Each combo goes back to the empty option 0 so that later row additions start
                    // from a blank choice.
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // Appends code that runs after filter values are loaded. For each filter whose own
        // variable is not empty, it sets SelectedOption to that filter's 1-based position and
        // calls AddSavedAdvancedFilter, which opens a new row showing that value. With three
        // filters where only the second has a value, one row is added with option 2.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            // Position i here must match option i+1 in the combo and in AddSavedAdvancedFilter's
            // Case, which relies on the same child enumeration order.
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode varNode = optionalFilters[i];
                sb.AppendLine("If not &" + varNode.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), (i + 1)));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Builds the ShowEnabledFilters subroutine called after every add, delete, restore and
        // combo click. The three parts must run in this order: first rebuild each row's combo and
        // its selection, then show the first EnabledFilters rows, then show inside each row only
        // the input of its chosen filter.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            // Returns null with no children, matching the absence of rows, combos and counters in
            // that case.
            if (this.Children.Count > 0)
            {
                VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
                StringBuilder showEnabledFilters = new StringBuilder();
                this.AppendFilterOptionVariableInitialization(showEnabledFilters, optionalFilters);
                this.AppendFilterRowVisibilityInitialization(showEnabledFilters);
                this.AppendFilterVariableVisibilityInitialization(showEnabledFilters, optionalFilters);
                return showEnabledFilters.ToString();
            }

            return null;
        }

        /// <summary>
        /// Creates the filter options variables values.
        /// </summary>
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                string filterOptionName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

                // The current value is parked before Clear so it can be put back once the items
                // are rebuilt.
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + filterOptionName);
                sb.AppendLine("&" + filterOptionName + ".Clear()");

                // Item 0 uses the configured empty-item text and stands for "no filter chosen"
                // throughout the generated code.
                sb.AppendLine(string.Format("&{0}.AddItem(0, \"{1}\")", filterOptionName, settings.AdvancedFilterComboEmptyItemText));

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // Row 1 lists every filter without conditions; later rows wrap each AddItem in
                    // a test against all earlier rows.
                    if (i != 1)
                    {
                        string[] previousOptions = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            // For row 3 and filter 2 this yields "&<row1 combo> <> 2" and "&<row2
                            // combo> <> 2", joined with "and" into a single If.
                            previousOptions[k - 1] = string.Format("&{0} <> {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), (j + 1));
                        }
                        sb.AppendLine("If " + string.Join(" and ", previousOptions));
                    }
                    // The item value is the 1-based filter position and the text is the filter's
                    // Description, which is emitted verbatim inside double quotes.
                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, (j + 1), optionalFilters[j].Description));
                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // This test keeps the rows unique. If an earlier row has taken the filter this row
                // showed, the row falls back to 0 instead of duplicating it.
                if (i != 1)
                {
                    string[] ands = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        ands[k - 1] = "&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
                    }
                    sb.AppendLine("If " + string.Join(" and ", ands));
                }
                // Row 1 always gets its previous choice back, since nothing before it can
                // conflict.
                sb.AppendLine("&" + filterOptionName + " = &" + this.GetVariableNameFromId("SelectedOption"));
                if (i != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOptionName + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each possible counter value 0..N. Case i shows the first i rows and
        // hides the rest. It shows the empty-state text only for 0 and hides the Add action only
        // when all N rows are in use. With N = 2 and EnabledFilters = 1, row 1 is visible, row 2
        // is hidden and Add stays visible.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            // The range includes 0 and N, so it has N+1 Cases; a counter outside that range
            // matches no Case and leaves visibility unchanged, which is why the add code clamps it
            // to N.
            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                if (this.HasEmptyStateText())
                {
                    // bool.ToString() gives "True" or "False", the literals written into the
                    // generated assignment.
                    sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
                }
                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
                }
                // Once every filter has its row, no further row can be added, so the action is
                // hidden.
                sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), ((GetOptionalFilterCount() == i) ? "False" : "True")));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, emits code that hides every filter's input in that row, then a Do Case on
        // the row's combo that refreshes and shows only the chosen filter's input. A row whose
        // combo is 0 matches no Case and stays with every input hidden.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode optionalFilter in optionalFilters)
                {
                    // Everything is hidden first, so switching a row from one filter to another
                    // leaves only the new input visible.
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
                }
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), (j + 1)));
                    // Dynamic combo and autocomplete items are reloaded only for the filter a row
                    // has actually chosen.
                    this.AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits item-loading code for a row variable whose filter uses a dynamic combo or
        // autocomplete; other control types and filters without control info emit nothing. The
        // row's current value is moved into the filter's own variable and the list is cleared and
        // refilled. The value is then copied back, so the selection survives the reload, while the
        // filter's own variable is left holding that value.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode controlInfoNode = var.GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
            {
                return;
            }

            if (controlInfoNode.ControlType != LanviRaControlType_Enum.ComboBoxDynamic && controlInfoNode.ControlType != LanviRaControlType_Enum.AutocompleteDynamic)
            {
                return;
            }

            // The row variable receives the loaded items, while the effective variable only holds
            // the value across the Clear.
            string rowVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + rowVariableName);
            sb.AppendLine("&" + rowVariableName + ".Clear()");

            if (controlInfoNode.EmptyItem)
            {
                // The empty item uses the null value of the row variable's own type as its value,
                // with the configured empty-item text.
                sb.AppendLine("&" + rowVariableName + ".AddItem(nullvalue(&" + rowVariableName + "), \"" + controlInfoNode.EmptyItemText + "\")");
            }

            ATT.DataSourceFrom_Enum datasource = controlInfoNode.DataSourceFrom;
            // Only the Attributes and DataProvider sources emit loading code; any other source
            // just clears the row variable and restores its value.
            if (datasource == ATT.DataSourceFrom_Enum.Attributes)
            {
                // The value and description references are resolved against the current model and
                // cast with "as", so the code below relies on both resolving to attributes.
                Attribute valueAtt = controlInfoNode.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Attribute;
                Attribute textAtt = controlInfoNode.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Attribute;

                sb.AppendLine("For Each");
                if (controlInfoNode.SortDescriptions)
                {
                    // Sorting orders the items by the description attribute.
                    sb.AppendLine("order " + textAtt.Name);
                }
                if (controlInfoNode.Conditions != null && controlInfoNode.Conditions.Data != null)
                {
                    // Conditions are split on ';', trimmed, and blank parts dropped, each becoming
                    // its own where line; "A > 1; ; B = 2" gives two where lines.
                    foreach (string wh in controlInfoNode.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine("where " + wh);
                    }
                }
                // Descriptions of non-string types are converted with ToString() in the generated
                // code so AddItem receives text.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(textAtt.Type))
                {
                    sb.AppendLine("&" + rowVariableName + ".AddItem(" + valueAtt.Name + "," + textAtt.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + rowVariableName + ".AddItem(" + valueAtt.Name + "," + textAtt.Name + ".ToString())");
                }
                sb.AppendLine("EndFor");
            }
            else if (datasource == ATT.DataSourceFrom_Enum.DataProvider)
            {
                // The data provider's output SDT is looked up so the description item's type can
                // decide whether ToString() is needed below.
                DataProvider dataProvider = (DataProvider)controlInfoNode.DataProvider.GetKBObject(this.FormDesignerPart.Model);
                string sdtItemName = controlInfoNode.GetVariableNameFromId("DataProviderSdtItem");

                SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
                // The description item is matched by name ignoring case, against the root items of
                // the output structure only.
                SDTItem textItem = (SDTItem)outputSdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == controlInfoNode.DataProviderItemDescriptions.ToLower());

                if (controlInfoNode.Parameters != null && controlInfoNode.Parameters.Data != null)
                {
                    // Parameters are inserted as written, trimmed; without them the provider is
                    // called with empty parentheses.
                    sb.AppendLine("For &" + sdtItemName + " in " + dataProvider.Name + "(" + controlInfoNode.Parameters.Data.Trim() + ")");
                }
                else
                {
                    sb.AppendLine("For &" + sdtItemName + " in " + dataProvider.Name + "()");
                }

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(textItem.Type))
                {
                    sb.AppendLine("&" + rowVariableName + ".AddItem(&" + sdtItemName + "." + controlInfoNode.DataProviderItemValues + ",&" + sdtItemName + "." + controlInfoNode.DataProviderItemDescriptions + ")");
                }
                else
                {
                    sb.AppendLine("&" + rowVariableName + ".AddItem(&" + sdtItemName + "." + controlInfoNode.DataProviderItemValues + ",&" + sdtItemName + "." + controlInfoNode.DataProviderItemDescriptions + ".ToString())");
                }
                sb.AppendLine("EndFor");
            }

            // Puts back the value saved above, so the reload keeps the selection when the value is
            // still among the new items.
            sb.AppendLine("&" + rowVariableName + " = &" + var.GetEffectiveVariableName());
        }

        // Builds the Add event. A Do Case on the counter handles each value i below N by raising
        // it to i+1, setting the new row's combo to 0 and clearing that row's filter inputs. When
        // the counter is already N or more it is pinned to N. ShowEnabledFilters then redraws.
        // Starting from 1 of 3 rows, row 2 appears empty.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.Children.Count > 0)
            {
                int optionalFilterCount = this.GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");

                // Each Case only touches row i+1, the row that becomes visible, so rows already in
                // use keep their choices and values.
                for (int i = 0; i < optionalFilterCount; i++)
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), (i + 1)));
                    sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                    foreach (VariableNode variable in GetChildrenByType<VariableNode>())
                    {
                        string rowVariableName = variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1));
                        // The same reset rule as elsewhere: boolean-based inputs become False, all
                        // others SetEmpty.
                        if (variable.BasedOn != null && variable.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                        {
                            sb.AppendLine(string.Format("&{0} = False", rowVariableName));
                        }
                        else
                        {
                            sb.AppendLine(string.Format("&{0}.SetEmpty()", rowVariableName));
                        }
                    }
                }

                // This guard covers a counter already at or past N, keeping it inside the 0..N
                // range the visibility Case expects.
                sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));

                sb.AppendLine("EndCase");
                sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
                return sb.ToString();
            }

            return null;
        }

        // Builds the subroutine that adds a row already filled with a saved filter. The caller
        // puts the 1-based filter number in SelectedOption first. The row gets that option, its
        // inputs are cleared, and a nested Case copies the chosen filter's own variable into it.
        // Unlike GenerateAddFilterEvent, it emits the Case even when the node has no children.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            int optionalFilterCount = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // Only the Close start state reopens the section here, so a restored filter is not
            // left hidden inside a collapsed panel.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Close)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int i = 0; i < optionalFilterCount; i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), (i + 1)));
                // The new row's combo takes the passed option directly, instead of the 0 used by a
                // plain Add.
                sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode variable in GetChildrenByType<VariableNode>())
                {
                    string rowVariableName = variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1));
                    if (variable.BasedOn != null && variable.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                    {
                        sb.AppendLine(string.Format("&{0} = False", rowVariableName));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("&{0}.SetEmpty()", rowVariableName));
                    }
                }

                // The nested Case walks filters in child order, so j must match the option numbers
                // used by the combos and AppendAfterFilterValueChangeInitializationCode.
                sb.AppendLine("Do Case");
                int j = 1;
                foreach (VariableNode variable in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), j));
                    sb.AppendLine("&" + variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + variable.GetEffectiveVariableName());
                    ++j;
                }
                sb.AppendLine("EndCase");
            }

            // Same clamp as the Add event: the counter never exceeds N, and a restore arriving
            // with all rows in use changes no row.
            sb.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Builds the delete event for one row. It decrements the counter, shifts every later row's
        // combo and inputs up by one, and clears the last row, which is now free. It then redraws
        // and asks the grid to refresh. With 3 rows and row 1 deleted, row 1 takes row 2, row 2
        // takes row 3, and row 3 is cleared.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

            // The shift always runs up to the last row N, whether or not that row was shown;
            // copying empty rows upward is harmless.
            int varCount = this.GetOptionalFilterCount();

            // Shift filter options and clear last filter options row
            for (int i = row; i < varCount; i++)
            {
                // Copying combos and inputs from i+1 into i in ascending order overwrites each row
                // only after its own value has been copied down.
                sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                foreach (VariableNode variable in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(string.Format("&{0} = &{1}", variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }

            // The last row ends with option 0 and empty inputs so it matches the "no filter" state
            // a new Add expects.
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(varCount))));

            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                string rowVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(varCount));
                if (var.BasedOn != null && var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
                {
                    sb.AppendLine(string.Format("&{0} = False", rowVariableName));
                }
                else
                {
                    sb.AppendLine(string.Format("&{0}.SetEmpty()", rowVariableName));
                }
            }

            // The redraw must come before the grid refresh so the combos and visibility already
            // reflect the removal.
            sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

            BaseGridNode grid = this.GetParent<BaseGridNode>();
            // The grid decides what refresh code to append; the removed row's value must no longer
            // reach the grid query.
            grid.AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // Body shared by every row's combo click event; a change in one row can free or block
        // options in later rows, so all rows are recomputed.
        private string GenerateFilterOptionClickEvent()
        {
            return string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
        }

        // Builds the event fired by the clickable header in the collapsible layout. It flips the
        // inner table's visibility and swaps the header section and textblock between their open
        // and closed theme classes. It returns null when collapsible filters are off, since no
        // header exists then.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                // The current visibility decides the direction, so the same event both closes and
                // opens the section.
                sb.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());

                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");

                return sb.ToString();
            }
            return null;
        }

        #endregion

        #region IWebFormGenerator Members

        // Builds the plain web form: a group captioned with Title holding an inner table. The
        // table has an optional empty-state row, one row per filter and a final row with the Add
        // action. Control names come from the same ids used by the generated event code, so the
        // two must stay in step. It returns an empty string when there are no children.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            {
                sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));

                // GroupInnerTable is the control hidden and shown by the collapse code, so it
                // wraps every row.
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));
                {
                    if (this.HasEmptyStateText())
                    {
                        sb.Append(WebForm.BeginTableRow());
                        {
                            sb.Append(WebForm.BeginTableCell());

                            sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));

                            sb.Append(WebForm.EndTableCell());
                        }
                        sb.Append(WebForm.EndTableRow());
                    }

                    // All N rows are always present in the layout; which ones show is decided at
                    // run time by ShowEnabledFilters.
                    for (int i = 1; i <= GetOptionalFilterCount(); i++)
                    {
                        this.AppendHTMLFormForFilterRow(sb, i, settings);
                    }

                    this.AppendHTMLFormForAddButtonRow(sb, settings);
                }
                sb.Append(WebForm.EndTable());

                sb.Append(WebForm.EndGroup());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Create Filter Row HTML Tags
        /// </summary>
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            {
                sb.Append(WebForm.BeginTableRow());
                {
                    sb.Append(WebForm.BeginTableCell());
                    {
                        //Delete filter start
                        if (settings.RemoveFilterActionImage != null)
                        {
                            Dictionary<string, object> imageProps = new Dictionary<string, object>();
                            imageProps["alt"] = settings.RemoveFilterActionAlternateText;
                            // The image variant takes the delete event name directly; with no
                            // image configured, a button with the configured caption is used
                            // instead.
                            sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProps));

                        }
                        else
                        {

                            sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
                        }
                        //Delete filter end
                    }
                    sb.Append(WebForm.EndTableCell());

                    sb.Append(WebForm.BeginTableCell());
                    {
                        //Filter combo start
                        Dictionary<string, object> varProps = new Dictionary<string, object>();
                        // The combo gets an empty property set; its items come only from
                        // ShowEnabledFilters at run time.
                        sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, varProps));
                    }
                    sb.Append(WebForm.EndTableCell());

                    // Filter variables start
                    foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                    {
                        // Every filter's row input is laid out in the row, even though only the
                        // chosen one is made visible at run time.
                        Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                        var.AppendAbstractSpecificProperties(varProps);
                        // Labels are suppressed because the combo already names the filter shown
                        // in the row.
                        varProps["labelPosition"] = "None";
                        // Dynamic data-source settings are removed from the layout, since
                        // AppendRefreshFilterDynamicContent fills these inputs at run time
                        // instead.
                        TransformDynamicControlInfoToStatic(varProps);

                        sb.Append(WebForm.BeginTableCell());
                        // The input is bound to the row-specific variable, not to the filter's own
                        // variable, which only receives values through AppendGridRefreshCode.
                        sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
                        sb.Append(WebForm.EndTableCell());
                    }
                }
                sb.Append(WebForm.EndTableRow());
            }
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        /// <summary>
        /// Create Add Button HTML Tags
        /// </summary>
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.AddFilterActionAlternateText;
                // An image is used when one is configured, with alternate text in its properties
                // and the tooltip passed separately; otherwise a captioned button.
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageProps));

            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));

            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }
        #endregion

        #region IDynamicControlsGenerator

        #region Helpers

        // The four class helpers give the closed and open theme classes swapped by the toggle and
        // start-state code; both sides must use the same pair.
        private string GetClosedHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorClose";
        }

        private string GetClosedHeaderSectionClass()
        {
            return"Section_LineSeparatorClose";
        }

        private string GetOpenHeaderTextblockClass()
        {
            return "TextBlock_LineSeparatorOpen";
        }

        private string GetOpenHeaderSectionClass()
        {
            return "Section_LineSeparatorOpen";
        }

        // Null and empty both count as "no empty-state text", so neither the textblock nor its
        // visibility lines are generated.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(this.EmptyStateText);
        }

        // Row table internal id, e.g. AdvancedFilterRow_3; the same id is declared in
        // GetDynamicControls and used by the visibility Case.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return string.Format("AdvancedFilterRow_{0}", i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            // The doubled braces produce a literal "{InternalName}" placeholder, so row 3 gives
            // "{InternalName}_AdvancedFilterRow3" for later substitution.
            return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            // Delete control id per row, e.g. DeleteAction_2, shared by the layout and
            // GetDynamicControls.
            return string.Format("DeleteAction_{0}", i);
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return string.Format("{{InternalName}}_DeleteAction{0}", i);
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            // Combo variable id per row, e.g. FilterOption_2. It is the most used id in the
            // generated code and must match GetDynamicVariables and GetVariables.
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
            // For row 2 this gives "&{InternalName}_FilterOption2.Click", the click event of that
            // row's combo variable.
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            // Delete event id per row, e.g. DeleteRow_2, the id GetMethod matches to pick the row
            // to remove.
            return string.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // The number of rows equals the number of children, so each filter can occupy at most one
        // row. Every loop over rows in this node uses this value as its upper bound.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }
        #endregion

        // Declares one row table and one delete action per row, with ids and name patterns taken
        // from the helpers above. For 2 rows this gives four definitions.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> ctrlDefList = new Collection<ControlDefAttribute>();
            {
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    ctrlDefList.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i),
                                                         ControlType_Enum.Image,
                                                         ControlVisibilityType_Enum.Private,
                                                         GetControlNamePatternForFilterRow(i), true));

                    ctrlDefList.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i),
                                                         ControlType_Enum.Image,
                                                         ControlVisibilityType_Enum.Private,
                                                         GetControlNamePatternForDeleteAction(i), true));
                }
            }

            return ctrlDefList;
        }

        #endregion

        #region IAbstractWebFormGenerator

        // Builds the responsive layout. With collapsible filters enabled, a container table holds
        // a header section with a clickable title textblock and a second row with the filter
        // content. Otherwise the content sits in a group captioned with Title. It returns an empty
        // string when there are no children.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            {
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                    {
                        sb.Append(WebLayoutHelper.BeginTableRow());
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        // The header is always laid out with the open class; the before-filter
                        // initialization code switches it to closed when the start state requires
                        // it.
                        sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                        {
                            sb.Append(WebLayoutHelper.BeginTableRow());
                            sb.Append(WebLayoutHelper.BeginTableCell());

                            Dictionary<string, object> textblockProps = new Dictionary<string, object>();
                            // Clicking the header text fires ToggleSection, which is only
                            // generated when collapsible filters are on, the same condition as
                            // this branch.
                            textblockProps["Event"] = this.GetEventNameFromId("ToggleSection");
                            // The header text comes from the designer settings'
                            // AdvancedFiltersTitle.
                            sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, textblockProps));

                            sb.Append(WebLayoutHelper.EndTableCell());
                            sb.Append(WebLayoutHelper.EndTableRow());
                        }
                        sb.Append(WebLayoutHelper.EndTable());
                        sb.Append(WebLayoutHelper.EndTableCell());
                        sb.Append(WebLayoutHelper.EndTableRow());

                        sb.Append(WebLayoutHelper.BeginTableRow());
                        sb.Append(WebLayoutHelper.BeginTableCell());
                        this.AppendAdvancedFiltersContent(settings, sb);
                        sb.Append(WebLayoutHelper.EndTableCell());
                        sb.Append(WebLayoutHelper.EndTableRow());
                    }
                    sb.Append(WebLayoutHelper.EndTable());
                }
                else
                {
                    sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                    this.AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndGroup());
                }
            }
            return sb.ToString();
        }

        // Shared by both responsive variants: the inner table named GroupInnerTable, the optional
        // empty-state row, all N filter rows and the Add row, in the same order as the plain form.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));
            {
                if (this.HasEmptyStateText())
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    {
                        sb.Append(WebLayoutHelper.BeginTableCell());

                        sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));

                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                    sb.Append(WebLayoutHelper.EndTableRow());
                }

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    this.AppendAbstractFormForFilterRow(sb, i, settings);
                }

                this.AppendAbstractFormForAddButtonRow(sb, settings);
            }
            sb.Append(WebLayoutHelper.EndTable());
        }

        /// <summary>
        /// Create Filter Row HTML Tags
        /// </summary>
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                {
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    {
                        // Delete filter start
                        if (settings.RemoveFilterActionImage != null)
                        {
                            Dictionary<string, object> imageProps = new Dictionary<string, object>();
                            // In this layout the delete event, alternate text and tooltip all
                            // travel in the image properties instead of as separate arguments.
                            imageProps["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                            imageProps["alt"] = settings.RemoveFilterActionAlternateText;
                            imageProps["title"] = settings.RemoveFilterActionTooltip;

                            sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageProps));
                        }
                        else
                        {
                            sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
                        }
                        // Delete filter end
                    }
                    sb.Append(WebLayoutHelper.EndTableCell());

                    sb.Append(WebLayoutHelper.BeginTableCell());
                    {
                        //Filter combo start
                        Dictionary<string, object> varProps = new Dictionary<string, object>();
                        // Unlike the plain form, the combo here gets labelPosition None
                        // explicitly, so no label is drawn beside it.
                        varProps["labelPosition"] = "None";

                        sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, varProps));
                    }
                    sb.Append(WebLayoutHelper.EndTableCell());

                    // Filter variables start
                    foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                    {
                        Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();

                        var.AppendAbstractSpecificProperties(varProps);
                        varProps["labelPosition"] = "None";
                        // The same conversion as the plain form; dynamic items are loaded by
                        // AppendRefreshFilterDynamicContent instead.
                        TransformDynamicControlInfoToStatic(varProps);

                        sb.Append(WebLayoutHelper.BeginTableCell());
                        sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
                        sb.Append(WebLayoutHelper.EndTableCell());
                    }
                }
                sb.Append(WebLayoutHelper.EndTableRow());
            }
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        /// <summary>
        /// Transform dynamic control info to a static control info  (based on information from property window)
        /// When its a dynamic combo box or a dynamic autocomplete it is needed to remove this information because
        /// it will be used to create the control not the variable therefore visual control need to be
        /// assigned to the control not the variable.
        /// </summary>
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            // Property sets without a ControlType key are left as they are.
            if (varProps.ContainsKey("ControlType"))
            {
                bool removeDynamicProps = false;
                // The stored value is read as an int and compared with the enum's numeric value; a
                // dynamic combo becomes a static combo.
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.ComboBoxDynamic)
                {
                    removeDynamicProps = true;
                    varProps["ControlType"] = (object)LanviRaControlType_Enum.ComboBoxStatic;
                }

                // A dynamic autocomplete becomes a plain autocomplete.
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.AutocompleteDynamic)
                {
                    removeDynamicProps = true;
                    varProps["ControlType"] = (object)LanviRaControlType_Enum.Autocomplete;
                }

                if (removeDynamicProps)
                {
                    // Keys describing where and how items are loaded, which the static control
                    // would otherwise receive.
                    string[] toDelete = { "DataSourceFrom",
                                          "DataProvider",
                                          "DataProviderParameters",
                                          "ControlItemValues",
                                          "ControlItemDescription",
                                          "DPItemValuesFieldSpecifier",
                                          "DPItemDescriptionFieldSpecifier",
                                          "ControlWhere",
                                          "ControlRestrictedBy", 
                                          "FilterOperator", 
                                          "ControlSortDescription" };

                    // The matching keys are copied with ToArray before removal, because removing
                    // entries while enumerating Keys directly would throw.
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Create Add Button HTML Tags
        /// </summary>
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.AddFilterActionAlternateText;
                imageProps["title"] = settings.AddFilterActionTooltip;
                imageProps["eventGX"] = this.GetEventNameFromId("Add");

                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imageProps));

            }
            else
            {
                // Without a configured image a button with the configured caption fires the Add
                // event.
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        #endregion

        // Returns a fixed value, the same for every instance regardless of settings or children.
        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
