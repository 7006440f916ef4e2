/*
 * Generates the design-time pieces and runtime event code of an advanced filters section in a web
 * panel grid. The section shows a variable number of filter rows. Each row has a remove action, a
 * dropdown that picks one child filter variable, and one input per filter variable, where only the
 * chosen input is shown. In the generated code, a counter variable (EnabledFilters) tracks how
 * many rows are visible. The Add, saved-filter and row-delete events change that counter and then
 * call the ShowEnabledFilters subroutine, which rebuilds each dropdown's items, sets row
 * visibility from the counter, and shows the chosen input in each row. Grid refresh code copies
 * each row's value back into its filter's own variable. The dynamic ids built at the end of the
 * class must match across GetDynamicVariables, GetDynamicMethods, GetDynamicControls, GetMethod
 * and both form generators.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using LanviRa.Resources;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Location;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The fixed controls, variables and methods are declared here with {InternalName} name
    // patterns. The per-row ones are added at design time by GetDynamicControls,
    // GetDynamicVariables and GetDynamicMethods: one set for each row from 1 to
    // GetOptionalFilterCount().
    [ControlDef("HeaderTextblock", ControlType_Enum.Label, ControlVisibilityType_Enum.BothModesBothSeccions, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Label, ControlVisibilityType_Enum.BothModesBothSeccions, "{InternalName}_HeaderSection", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_EnabledFilters", true)]
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Label, ControlVisibilityType_Enum.BothModesBothSeccions, "{InternalName}_EmptyStateTextblock", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.BothModesBothSeccions, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.BothModesBothSeccions, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.ReadOnly, "{InternalName}_SelectedOption", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.BothModesBothSeccions, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.BothModesBothSeccions, "'E_{InternalName}_AddSavedFilter'", true)]
    [ControlDef("AddAction", ControlType_Enum.Label, ControlVisibilityType_Enum.BothModesBothSeccions, "{InternalName}_AddAction", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Label, ControlVisibilityType_Enum.BothModesBothSeccions, "{InternalName}_ContainerTable", true)]
    [ControlDef("Group", ControlType_Enum.Label, ControlVisibilityType_Enum.BothModesBothSeccions, "{InternalName}_ContainerGroup", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Label, ControlVisibilityType_Enum.BothModesBothSeccions, "{InternalName}_GroupInnerTable", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        // Used as the group caption, or as the header textblock text when the section is
        // collapsible. When no value is stored, GetDefaultValue maps this name to the settings'
        // AdvancedFiltersTitle.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set
            {
                SetPropertyValue("Title", value);
            }
        }

        // When this resolves to a non-empty string, both form generators add an extra textblock
        // row. ShowEnabledFilters shows that row only while the counter is 0.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set
            {
                SetPropertyValue("EmptyStateText", value);
            }
        }

        // Supplies defaults from the web panel designer settings for the two string properties
        // only. Any other name leaves value null and returns false. A known name whose setting is
        // null also returns false, so the result means "a value was found", not "the name is
        // handled".
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "EmptyStateText")
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
            else if (propertyName == "Title")
            {
                value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
            }

            return value != null;
        }

        // Stops at the first failing check and reports it at this node's position. A form that is
        // not Smooth UX fails before the grid type is looked at. The grid check relies on a
        // BaseGridNode ancestor being present.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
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

        // Declares one read-only dropdown variable per row, numbered from 1. For example, 3
        // children give internal ids FilterOption_1 to FilterOption_3, with name patterns
        // {InternalName}_FilterOption1 to {InternalName}_FilterOption3.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> varList = new Collection<VariableDefAttribute>();
            // generate as variables the filtering options
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
                varList.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.ReadOnly, GetVariableNamePatternForFilterOption(i), true));

            return varList;
        }

        // Yields nothing at all when the node has no children, so an empty section creates no
        // variables. The internal ids yielded here must be the same ones declared in the class
        // attributes and in GetDynamicVariables.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Children.Count > 0)
            {
                // Enabled filters count variable.
                Variable var = new Variable(varPart);
                // The counter holds how many rows are visible, from 0 up to
                // GetOptionalFilterCount().
                var.Type = eDBType.INT;
                yield return new FormVariable(var, "EnabledFilters");

                // Selected Option
                var = new Variable(varPart);
                // SelectedOption is a scratch value holding a 1-based option number.
                // ShowEnabledFilters overwrites it for every row, so callers set it immediately
                // before use, as the after-initialization code does before each
                // AddSavedAdvancedFilter call.
                var.Type = eDBType.INT;
                yield return new FormVariable(var, "SelectedOption");

                // The variables that hold the selected option on each dropdown list.
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    // Each row's dropdown holds 0 for "no filter chosen", or j+1 for the j-th
                    // VariableNode child.
                    var = new Variable(varPart);
                    var.Type = eDBType.INT;
                    var.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(var, GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        // Adds two events for every row: a user event raised by that row's remove action, and the
        // Click event of that row's dropdown variable. GetMethod then maps each of these internal
        // ids to its generated body.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> events = new Collection<MethodDefAttribute>();
            // generate as event the response to pressing the Remove action on each row
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                // Event to remove a filtering row.
                events.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.BothModesBothSeccions, GetEventNamePatternForDeleteEvent(i), true));

                // Event for selection of an item in the dropdown list.
                events.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.BothModesBothSeccions, GetEventNamePatternForClickEvent(i), true));
            }
            return events;
        }

        // Scans rows 1 to GetOptionalFilterCount() to recognise the dynamic ids. A delete id gets
        // a row-specific body. Any dropdown click id gets the same body, since rebuilding the
        // whole section does not depend on which row was clicked. Ids that match no row, including
        // all attribute-declared methods, go to the base implementation.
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

        // The generated events take no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Generated events do not keep parameters the user may have written.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Emitted inside the grid refresh. First it resets every filter's own variable: Boolean
        // variables become False, all others are SetEmpty. Then, for each row, a Do Case on that
        // row's dropdown copies the row's input into the chosen filter's own variable. For
        // example, with filters A and B and row 1 set to 2, the code runs &B = &B_row1. A row
        // whose option is 0 matches no case and contributes nothing, so its filter stays empty.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            // Option numbers are positions in this array plus 1. The same child order must be used
            // everywhere that option numbers are emitted or tested.
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

            // clear the grid filter variables
            foreach (VariableNode var in optionalFilters)
            {
                if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
                else
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
            }

            // assign the value of each filtering row to the filter selected in it
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                // One Case block per row, with one branch per filter.
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode var = optionalFilters[j];
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emitted before filter values are loaded, and only when there are children. The steps run
        // in this order: zero the counter, run ShowEnabledFilters (which hides every row for a
        // counter of 0), collapse the section if configured, then set every row's dropdown to 0.
        // AppendAfterFilterValueChangeInitializationCode then adds rows back for any filter that
        // already has a value.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (Children.Count <= 0)
                return;

            sb.AppendLine();

            // 1. init enabled filters counter
            sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");

            // 2. refresh advanced filters section
            sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

            // 3. start collapsed unless the section starts expanded
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            // Collapses at start only when the collapsible setting is on and the start state is
            // anything other than Expanded. It hides the inner table and switches the header to
            // the closed theme classes that ToggleSection also uses.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
            {
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
            }

            // 4. clear filter options
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
        }

        // Emitted after filter values are loaded. For each filter whose own variable is not empty,
        // it sets SelectedOption to that filter's 1-based position and calls
        // AddSavedAdvancedFilter, which adds one row holding that value. For example, if filters
        // A, B and C exist and only B and C have values, two rows result, with options 2 and 3 in
        // that order. With no VariableNode children, only a blank line is emitted.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();

            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFilter = optionalFilters[i];
                sb.AppendLine("If not &" + optionalFilter.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Returns null when there are no children. The three passes are emitted in order: dropdown
        // items first, so that each row's selection is settled before row visibility and input
        // visibility are computed from the counter and the selections.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (Children.Count > 0)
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

        // For each row, the code saves the current choice in SelectedOption, clears the dropdown,
        // and adds item 0 with the settings' empty text. It then adds each filter as item j+1.
        // Rows after the first only offer filters that no earlier row has chosen. Finally it
        // restores the saved choice: row 1 always, later rows only if no earlier row already holds
        // it, and otherwise the row is reset to 0. As a result, no two rows end up with the same
        // filter.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                // keep the current selection while the combo is reloaded
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    if (i != 1)
                    {
                        // the option is offered only if no previous row has selected it
                        string[] ifArray = new string[i - 1];
                        for (int k = 1; k < i; k++)
                            ifArray[k - 1] = String.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);

                        sb.AppendLine("If " + String.Join(" and ", ifArray));
                    }

                    sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1, optionalFilters[j].Description));

                    if (i != 1)
                        sb.AppendLine("EndIf");
                }

                if (i == 1)
                {
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId("SelectedOption"));
                }
                else
                {
                    // the selection is restored only if it's different from the previous rows selections
                    string[] ifArrayElseIf = new string[i - 1];
                    for (int k = 1; k < i; k++)
                        ifArrayElseIf[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");

                    sb.AppendLine("If " + String.Join(" and ", ifArrayElseIf));
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId("SelectedOption"));
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each counter value from 0 to GetOptionalFilterCount(), which is
        // count+1 branches. In branch i, rows 1 to i are visible and later rows are hidden. The
        // empty-state text is visible only for 0, and the Add action is hidden only when all rows
        // are in use. For example, with 3 rows and a counter of 2, rows 1 and 2 show, row 3 hides,
        // and Add shows. A counter outside that range matches no branch and leaves visibility
        // unchanged. bool.ToString() yields the True/False literals that the emitted code uses.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");

            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));

                if (HasEmptyStateText())
                    sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));

                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                    sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));

                sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
            }

            sb.AppendLine("EndCase");
        }

        // Inside each row, every filter input is first hidden. A Do Case on that row's dropdown
        // then reloads and shows only the chosen input. A row whose option is 0 keeps all of its
        // inputs hidden.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            // set hidden the filtering variables not in use based on the selected option of each row
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode var in optionalFilters)
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");

                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode var = optionalFilters[j];
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));

                    AppendRefreshFilterDynamicContent(var, i, sb);

                    // set active filter visibility to ON
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Only acts for filters whose ControlInfoNode is a ComboAutoComplete or a
        // DataProviderBasedCombo. These are the same two types that
        // TransformDynamicControlInfoToStatic turns into static combos on the form, so their items
        // are loaded here in code instead. The row's current value is parked in the filter's own
        // variable while the list is cleared and refilled, and it is written back at the end. The
        // filter's own variable is left holding the row value.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode cInfo = var.GetChildByType<ControlInfoNode>();
            if (cInfo == null)
                return;

            if (cInfo.ControlType != LanviRaControlType_Enum.ComboAutoComplete && cInfo.ControlType != LanviRaControlType_Enum.DataProviderBasedCombo)
                return;

            string filterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariable);
            sb.AppendLine("&" + filterVariable + ".Clear()");
            // The optional empty item uses the null value of the row variable's type as its key.
            if (cInfo.EmptyItem)
                sb.AppendLine("&" + filterVariable + ".AddItem(nullvalue(&" + filterVariable + "), \"" + cInfo.EmptyItemText + "\")");

            ATT.DataSourceFrom_Enum dataSourceFrom = cInfo.DataSourceFrom;
            // Attribute sources become a For Each over the value and description attributes, with
            // optional ordering by description and optional where clauses.
            if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute ValueEntity = cInfo.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute DescEntity = cInfo.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");
                if (cInfo.SortDescriptions)
                    sb.AppendLine("order " + DescEntity.Name);

                if (cInfo.Conditions != null && cInfo.Conditions.Data != null)
                {
                    // Conditions are separated by semicolons. Each part is trimmed, and empty
                    // parts are dropped. For example, "A > 1; ;B = 2" yields two where lines.
                    foreach (string condition in cInfo.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !String.IsNullOrEmpty(s)))
                        sb.AppendLine("where " + condition);
                }

                // A description attribute that is not string-typed is converted with ToString() in
                // the emitted AddItem call.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(DescEntity.Type))
                    sb.AppendLine("&" + filterVariable + ".AddItem(" + ValueEntity.Name + "," + DescEntity.Name + ")");
                else
                    sb.AppendLine("&" + filterVariable + ".AddItem(" + ValueEntity.Name + "," + DescEntity.Name + ".ToString())");

                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            {
                Jalnora.Genexus.Common.Objects.DataProvider dp = (Jalnora.Genexus.Common.Objects.DataProvider)cInfo.DataProvider.GetKBObject(FormDesignerPart.Model);
                string sdtItemVariable = cInfo.GetVariableNameFromId("DataProviderSdtItem");

                // The description field's type is read from the data provider's output SDT. The
                // root item whose name matches DataProviderItemDescriptions, ignoring case,
                // decides whether ToString() is needed.
                Jalnora.Genexus.Common.Objects.SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)outputSdt.SDTStructure.Root.Items
                                                    .FirstOrDefault(i => i.Name.ToLower() == cInfo.DataProviderItemDescriptions.ToLower());

                // Load dynamic options
                if (cInfo.Parameters != null && cInfo.Parameters.Data != null)
                    sb.AppendLine("For &" + sdtItemVariable + " in " + dp.Name + "(" + cInfo.Parameters.Data.Trim() + ")");
                else
                    sb.AppendLine("For &" + sdtItemVariable + " in " + dp.Name + "()");

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtItem.Type))
                    sb.AppendLine("&" + filterVariable + ".AddItem(&" + sdtItemVariable + "." + cInfo.DataProviderItemValues + ",&" + sdtItemVariable + "." + cInfo.DataProviderItemDescriptions + ")");
                else
                    sb.AppendLine("&" + filterVariable + ".AddItem(&" + sdtItemVariable + "." + cInfo.DataProviderItemValues + ",&" + sdtItemVariable + "." + cInfo.DataProviderItemDescriptions + ".ToString())");

                sb.AppendLine("EndFor");
            }

            sb.AppendLine("&" + filterVariable + " = &" + var.GetEffectiveVariableName());
        }

        // Returns null when there are no children. The Do Case has a branch for each counter value
        // i from 0 to max-1. Each branch raises the counter to i+1, sets the newly shown row's
        // dropdown to 0, and resets that row's inputs. A final branch clamps any counter at or
        // above max back to max, so Add never shows more rows than exist. For example, with max 3
        // and a counter of 1, the counter becomes 2 and row 2 starts blank.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (Children.Count <= 0)
                return null;

            int iMax = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Do Case");
            for (int i = 0; i < iMax; i++)
            {
                // 1. increment enabled filters count
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));

                // 2. initialize the new filter option
                sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                // 3. initialize the new row filter values
                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                {
                    // Boolean inputs are reset to False, and all other inputs are reset with
                    // SetEmpty, the same rule used by the grid refresh and row delete code.
                    if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                        sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    else
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }
            sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), iMax));
            sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), iMax));
            sb.AppendLine("EndCase");

            // 4. refresh visibility rows
            sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Works like the Add event, but the new row takes its option from SelectedOption and its
        // input value from the matching filter's own variable. It expands the section only when
        // the collapsible setting is on and the start state is exactly Collapsed. With no
        // children, only the clamp branch and the ShowEnabledFilters call are emitted.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int iMax = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // a saved filter expands a collapsed section
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
            {
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int i = 0; i < iMax; i++)
            {
                // 1. add a filtering row
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                // The caller must have set SelectedOption to a 1-based filter position before
                // calling this subroutine.
                sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                {
                    if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                        sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    else
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                }

                // 2. copy the saved value to the new row
                sb.AppendLine("Do Case");
                // Numbers the filters 1, 2, … in child order, which is the same numbering that the
                // dropdown items (j+1) and the after-initialization code (i+1) use. For example,
                // SelectedOption 2 copies the second filter's own variable into row i+1's copy.
                int option = 1;
                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
                    option++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), iMax));
            sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), iMax));
            sb.AppendLine("EndCase");

            // 3. refresh visibility rows
            sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Removes one row by shifting the rows below it up. The counter drops by one, and each
        // later row's dropdown and inputs are copied into the row above. The last row is then
        // cleared, the section is rebuilt, and a grid refresh is appended so the removed filter no
        // longer applies. For example, with 3 rows and row 1 deleted: FO1 = FO2, FO2 = FO3, then
        // row 3 is cleared. Deleting the last row skips the shift.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();

            // decrement enabled filters count
            sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

            // scroll up filtering rows
            int optionalFilters = GetOptionalFilterCount();
            // The copy must go upward in ascending order, because each source row i+1 is read
            // before it is itself overwritten in the next step. Copying in descending order would
            // spread the last row's values into every shifted row.
            for (int i = row; i < optionalFilters; i++)
            {
                sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

                foreach (VariableNode var in GetChildrenByType<VariableNode>())
                    sb.AppendLine(String.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
            }

            // clear last filtering row
            sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilters))));
            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                    sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilters))));
                else
                    sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilters))));
            }

            // refresh visibility rows
            sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        // The same body is used for every row: picking a filter rebuilds all dropdowns, so that
        // later rows drop the new choice, and shows the chosen input. This event does not refresh
        // the grid.
        private string GenerateFilterOptionClickEvent()
        {
            return String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
        }

        // Returns null unless the collapsible setting is on. The current visibility of the inner
        // table decides the direction of the toggle, and the header classes always switch together
        // with it.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If " + GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
                sb.AppendLine("Else");
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        // The HTML form is a group captioned with Title. Inside it, a table holds the optional
        // empty-state row, one row per child, and the Add row. Every row is always present in the
        // form, and the generated ShowEnabledFilters code decides which rows are visible. With no
        // children the result is an empty string.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (Children.Count <= 0)
                return string.Empty;

            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            int iOptionalFilter = 1;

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

            // produce table with dropdown lists for filtering based on optional filter count
            for (; iOptionalFilter <= GetOptionalFilterCount(); iOptionalFilter++)
            {
                AppendHTMLFormForFilterRow(sb, iOptionalFilter, settings);
            }

            AppendHTMLFormForAddButtonRow(sb, settings);

            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        // Each row is a nested table named after the row's dynamic control id. It holds the remove
        // action, the dropdown, and one input cell per filter for this row.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());

            // Action to remove dropdown lists filtering row
            sb.Append(WebForm.BeginTableCell());
            // An image action is used when an image is configured, with the image referenced by
            // its entity key; otherwise a captioned button is used. Both raise this row's
            // DeleteRow event.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imgAttributes = new Dictionary<string, object>();
                imgAttributes["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imgAttributes));
            }
            else
                sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            sb.Append(WebForm.EndTableCell());

            // Filter option dropdown list
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, new Dictionary<string, object>()));
            sb.Append(WebForm.EndTableCell());

            // produce one control per filtering condition
            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                // Inputs get no label, and dynamic combos are rewritten as static ones, because
                // their items are reloaded by the generated ShowEnabledFilters code instead.
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);

                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // The Add action is an image or a button, chosen the same way as the remove action. It
        // raises the Add event, and ShowEnabledFilters hides it once every row is in use.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> props;

            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            // 'add' button
            if (settings.AddFilterActionImage != null)
            {
                props = new Dictionary<string, object>();
                props["alt"] = settings.AddFilterActionAlternateText;

                sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, props));
            }
            else
                sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Declares two controls per row: the row table and its remove action. For row 2 their
        // patterns are {InternalName}_AdvancedFilterRow2 and {InternalName}_DeleteAction2, which
        // match the names the form generators use.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
            // generate one filtering row for each optional filter 
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                // add filtering rows 
                controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Table, ControlVisibilityType_Enum.BothModesBothSeccions, GetControlNamePatternForFilterRow(i), true));
                // add 'remove' action button
                controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Table, ControlVisibilityType_Enum.BothModesBothSeccions, GetControlNamePatternForDeleteAction(i), true));
            }
            return controls;
        }

        // Responsive layout form, returning an empty string with no children. When the collapsible
        // setting is on, a container table holds a header section whose textblock raises
        // ToggleSection, with the filter content below it. Otherwise the content sits in a group
        // captioned with Title. The header is laid out open, and the before-initialization code
        // switches it to closed at runtime when the start state calls for that.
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

                // Header text-block, clicking it toggles the section
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> headerProps = new Dictionary<string, object>();
                headerProps["Event"] = GetEventNameFromId("ToggleSection");
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, headerProps));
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

        // GroupInnerTable wraps all the content. It is the control that ToggleSection and the
        // start-state code hide and show, so the empty-state row, the filter rows and the Add row
        // all collapse together.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            //Container table for filters
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));

            // Now render the empty state, if it's not empty 
            if (HasEmptyStateText() == true)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            int i = 1;
            for (; i <= GetOptionalFilterCount(); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            AppendAbstractFormForAddButtonRow(sb, settings);

            sb.Append(WebLayoutHelper.EndTable());
        }

        // Rewrites ComboAutoComplete to Combo and DataProviderBasedCombo to ComboManual, then
        // drops the data-source keys listed below. When the ControlType key is absent, or has
        // neither value, the dictionary is left unchanged. The stored value must be a boxed int,
        // because the (int) cast unboxes it.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool changedType = false;
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.ComboAutoComplete)
                {
                    changedType = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.Combo;
                }
                if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DataProviderBasedCombo)
                {
                    changedType = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboManual;
                }
                // If we changed the control type to be a list, we need to remove all the dynamic properties as well.
                if (changedType)
                {
                    var toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", 
                        "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", 
                        "ControlWhere","ControlRestrictedBy", "FilterOperator", "ControlSortDescription"};

                    // The matching keys are copied to an array first, because removing entries
                    // from a Dictionary while enumerating its Keys throws.
                    foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                        varProps.Remove(k);
                }
            }
        }

        // In the layout form the image carries its event, alt text and tooltip as attributes,
        // while the button takes the Add event directly.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> props;

            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                props = new Dictionary<string, object>();
                props["alt"] = settings.AddFilterActionAlternateText;
                props["title"] = settings.AddFilterActionTooltip;
                props["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), props));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Mirrors the HTML filter row: a nested row table with the remove action, a label-less
        // dropdown, and one label-less static input per filter for row i.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());

            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));

            sb.Append(WebLayoutHelper.BeginTableRow());

            // Action to remove the filtering row
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imgAttributes = new Dictionary<string, object>();
                imgAttributes["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
                imgAttributes["alt"] = settings.RemoveFilterActionAlternateText;
                imgAttributes["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imgAttributes));
            }
            else
                sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));

            sb.Append(WebLayoutHelper.EndTableCell());

            // Filter option dropdown list
            sb.Append(WebLayoutHelper.BeginTableCell());

            // The dropdown is given no label, like the filter inputs next to it.
            Dictionary<string, object> optionProps = new Dictionary<string, object>();
            optionProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, optionProps));

            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode var in GetChildrenByType<VariableNode>())
            {
                // Force properties for dynamic filters to static ones.
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);

                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));

                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // The open and closed header theme class pairs must stay consistent across ToggleSection,
        // the start-state collapse, the saved-filter expand and the layout form.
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

        // Null and empty text both count as no empty state. The same test gates the textblock in
        // both forms and its visibility in ShowEnabledFilters, so the code never refers to a
        // textblock that was not emitted.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(EmptyStateText);
        }

        #region internal command IDs

        // Internal ids are used to look up generated names through the GetXNameFromId methods.
        // Name patterns use doubled braces so that String.Format leaves a literal placeholder: for
        // example, the pattern for row 2 becomes {InternalName}_AdvancedFilterRow2.
        private string GetControlInternalIdForFilterRow(int i)
        {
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
            return String.Format("FilterOption_{0}", i);
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return String.Format("{{InternalName}}_FilterOption{0}", i);
        }


        // The click event id has no underscore before the number, unlike the other ids. GetMethod
        // compares against this exact form.
        private string GetEventInternalIdForClickEvent(int i)
        {
            return String.Format("FilterOption{0}_Click", i);
        }

        private string GetEventNamePatternForClickEvent(int i)
        {
            // Points at the Click event of row i's dropdown variable, so a new choice triggers the
            // rebuild.
            return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return String.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            // A quoted user event name, the same one the row's remove action raises.
            return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        #endregion

        // Counts all children, not just VariableNode ones. The number of rows is therefore the
        // child count, while each dropdown offers one item per VariableNode child.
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
