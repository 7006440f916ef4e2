/*
 * Turns a designer node's child filter variables into an add/remove list of optional filter rows
 * on a web panel, and generates both the form layout and the event code behind it. The number of
 * rows equals the child count. Each row holds an option combo whose values 1..N pick a child
 * filter, plus one input per child, of which only the picked one is shown. At runtime
 * EnabledFilters counts the shown rows, SelectedOption serves as a scratch slot, and
 * ShowEnabledFilters rebuilds combos and visibility after every add, delete, click or restore. The
 * internal Append* methods write snippets into a caller's builder rather than returning whole
 * events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Static members declared here get their names from patterns in which {InternalName} is
    // replaced. Per-row members (FilterOption_i, AdvancedFilterRow_i, DeleteAction_i, DeleteRow_i,
    // FilterOption{i}_Click) are added by the GetDynamic* methods instead, because their count
    // follows the child count. All generated code finds members by internal id through
    // GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId, so renaming an id here
    // means renaming every lookup string below that uses it.
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Structural, "'E_{InternalName}_ToggleSection'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Structural, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Structural, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Structural, "'E_{InternalName}_AddFilter'", true)]
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Structural, "{InternalName}_EnabledFilters", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Structural, "{InternalName}_SelectedOption", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Structural, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("Group", ControlType_Enum.Table, ControlVisibilityType_Enum.Structural, "{InternalName}_ContainerGroup", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Structural, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Table, ControlVisibilityType_Enum.Structural, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("AddAction", ControlType_Enum.Table, ControlVisibilityType_Enum.Structural, "{InternalName}_AddAction", true)]
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Structural, "{InternalName}_ContainerTable", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Table, ControlVisibilityType_Enum.Structural, "{InternalName}_EmptyStateTextblock", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        // Caption of the group and, in collapsible mode, the text of the clickable header;
        // GetDefaultValue below answers for this property with the settings' AdvancedFiltersTitle.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver()]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text of the row shown while no filter row is enabled. A null or empty value removes both
        // that row and its Visible line, through HasEmptyStateText.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver()]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        // Reads defaults from the panel's designer settings for the two properties above. Any
        // other name yields false with value null, and so does a setting that is itself null,
        // because the result only reports whether value ended up non-null.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "Title")
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
            else if (propertyName == "EmptyStateText")
                value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;

            return value != null;
        }


        // Rejects the node with a warning in two cases: the form root is not a WebFormNode or its
        // HasSmoothUX check fails, or the enclosing BaseGridNode is an SDT grid. The checks run in
        // that order and the first failure returns at once, so at most one message is added per
        // call.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            if (!(this.FormDesignerPart.RootElement is WebFormNode) || !(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #region IVariableGenerator

        // Declares one FilterOption_i variable per row, numbered from 1 to the child count; with
        // no children the collection is empty. These ids must match the ones GetVariables yields
        // and the ones the code generators below look up.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> varCollection = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                varCollection.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Structural, GetVariableNamePatternForFilterOption(i), true));
            }
            return varCollection;
        }

        // Yields the numeric variables that hold the runtime state: EnabledFilters, SelectedOption
        // and one FilterOption_i per row. Each is built lazily as the sequence is enumerated. With
        // no children it yields nothing. The per-row option variables also get their ControlType
        // property set to 0.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Children.Count > 0)
            {
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "EnabledFilters");

                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "SelectedOption");

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    variable = new Jalnora.Genexus.Common.Variable(varPart);
                    variable.Type = eDBType.NUMERIC;
                    variable.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        #endregion

        #region IMethodsGenerator

        // Declares two events per row: DeleteRow_i, named for example
        // 'E_{InternalName}_DeleteRow2', and FilterOption{i}_Click, which is bound to the click of
        // that row's option combo. GetMethod below recognises exactly these ids.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> methodCollection = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methodCollection.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Structural, GetEventNamePatternForDeleteEvent(i), true));
                methodCollection.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Structural, GetEventNamePatternForClickEvent(i), true));
            }
            return methodCollection;
        }

        // Routes the per-row event ids to their generators by scanning rows 1..N for a match;
        // every other id falls through to the base class. Every click event gets the same body,
        // while a delete event needs the row number to know where shifting starts.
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

        // Both interface answers are constant: no generated method gets a parameter list, and
        // user-edited parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion

        // Emits code that rebuilds each child filter's own variable from the rows. First every
        // filter variable is reset: False for Boolean-based ones, SetEmpty otherwise, and a filter
        // with no BasedOn counts as non-Boolean. Then, for each row, a Do Case matches the row's
        // option number to the child at that 1-based position and copies the row's input into that
        // child's variable. Example with children A and B, and row 1 on option 2: the Case for
        // value 2 sets &B to B's row-1 variable, while A stays empty.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] variables = this.GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode var in variables)
            {
                if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                {
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
                }
                else
                {
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
                }
            }
            // Rows are processed in order, so if two rows held the same option the later row's
            // value would win. The option rebuilding in ShowEnabledFilters sets a repeated choice
            // in a later row back to 0.
            for (int j = 1; j <= GetOptionalFilterCount(); j++)
            {
                sb.AppendLine("Do Case");
                for (int i = 0; i < variables.Length; i++)
                {
                    VariableNode var = variables[i];
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), (i + 1)));
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(j)));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits the start-of-page reset: no rows enabled, the layout redrawn through
        // ShowEnabledFilters, and every row option cleared to 0. Nothing is emitted when there are
        // no children.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // The collapsed start is applied whenever collapsing is generated and the start
                // state is anything other than Expanded. The inner table is hidden and the header
                // is switched to the closed style classes that ToggleSection also uses.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
                {
                    sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
                    sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
                }

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // For each child filter whose own variable already holds a value, emits a call that
        // restores it as a row: SelectedOption gets the child's 1-based position and
        // AddSavedAdvancedFilter appends the row. Restored rows therefore appear in child order.
        // Unlike the Before method this one is not gated on children; with none it emits only a
        // blank line.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode var = optionalFilters[i];
                sb.AppendLine("If not &" + var.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Body of ShowEnabledFilters, which the add, delete, click and restore code all call to
        // resynchronise the page. The three parts run in this order because the
        // variable-visibility Case blocks read option values that the first part may reset to 0.
        // Returns null when there are no children.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            StringBuilder sb = null;
            if (this.Children.Count > 0)
            {
                VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
                sb = new StringBuilder();

                AppendFilterOptionVariableInitialization(sb, optionalFilters);
                AppendFilterRowVisibilityInitialization(sb);
                AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
                return sb.ToString();
            }
            return null;
        }

        // For each row i, emits code that rebuilds its option combo. The current value is parked
        // in SelectedOption, the combo is cleared and refilled with item 0 (the settings' empty
        // text) and one item per child, numbered j+1 and captioned with its description. Rows
        // after the first only offer children that no earlier row has chosen. They get their
        // parked value back only if no earlier row holds it, otherwise 0.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                string vOptionStr = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
                sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + vOptionStr);
                sb.AppendLine("&" + vOptionStr + ".Clear()");
                sb.AppendLine("&" + vOptionStr + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // Example with three children at row 3: each AddItem for child 2 is wrapped in
                    // an If requiring that neither the row-1 nor the row-2 option variable equals
                    // 2, so child 2 is offered only when neither earlier row picked it.
                    if (i != 1)
                    {
                        string[] conditions = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            conditions[k - 1] = String.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }
                        sb.AppendLine("If " + String.Join(" and ", conditions));
                    }
                    sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", vOptionStr, j + 1, optionalFilters[j].GetDescriptionValue()));
                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // Row 1 has no earlier rows, so its parked value is always restored. Because rows
                // are emitted in order, each later row's check sees earlier rows' values after
                // their own restore; if row 2 held row 1's choice, row 2 drops to 0.
                if (i == 1)
                {
                    sb.AppendLine("&" + vOptionStr + " = &" + GetVariableNameFromId("SelectedOption"));
                }
                else
                {
                    string[] conditions = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        conditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
                    }
                    sb.AppendLine("If " + String.Join(" and ", conditions));
                    sb.AppendLine("&" + vOptionStr + " = &" + GetVariableNameFromId("SelectedOption"));
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + vOptionStr + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Case for each possible EnabledFilters value j from 0 to N, with every
        // visibility written out as a literal; bool.ToString yields True or False. Row i shows
        // when i <= j, the empty-state text only when j is 0, and the add action hides once j
        // equals N. Example with N=3 and j=2: rows 1 and 2 True, row 3 False, AddAction True.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int j = 0; j <= this.GetOptionalFilterCount(); j++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), j));
                // This must stay in step with the layout methods, which create the empty-state
                // textblock only under the same check.
                if (HasEmptyStateText())
                {
                    sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (j == 0).ToString()));
                }
                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), (i <= j).ToString()));
                }
                sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (!(this.GetOptionalFilterCount() == j)).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, first hides every child's input in that row. A Do Case on the row's option
        // then refreshes and shows only the chosen child's input. Option 0 matches no Case, so a
        // row with no selection shows only its combo and delete action.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode var in optionalFilters)
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
                }
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode var = optionalFilters[j];
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    AppendRefreshFilterDynamicContent(var, i, sb);
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits item loading for a row's input when its ControlInfoNode is a dynamic combo or list
        // box; other control types and filters without that child get nothing. The row's current
        // value is parked in the child's own variable, the list is cleared and refilled, and the
        // value is restored at the end so the chosen item survives the refresh. The child's own
        // variable is left holding that row's value afterwards.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode control = var.GetChildByType<ControlInfoNode>();

            if (control == null)
            {
                return;
            }
            if (control.ControlType != LanviRaControlType_Enum.DynamicComboBox && control.ControlType != LanviRaControlType_Enum.DynamicListBox)
            {
                return;
            }

            string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
            sb.AppendLine("&" + filterVariableName + ".Clear()");

            if (control.EmptyItem)
            {
                sb.AppendLine("&" + filterVariableName + ".AddItem(nullvalue(&" + filterVariableName + "), \"" + control.EmptyItemText + "\")");
            }

            ControlDataSourceFrom_Enum dataSourceFrom = control.DataSourceFrom;
            // Attribute source: a For Each loop over the value and description attributes,
            // optionally ordered by description, with one where line per non-blank ';'-separated
            // condition. Example: conditions 'A > 1; ; B = 2' give two lines, where A > 1 and
            // where B = 2. Descriptions that are not string-typed are converted with .ToString().
            if (dataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute itemValue = control.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute itemDescription = control.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");
                if (control.SortDescriptions)
                {
                    sb.AppendLine("order " + itemDescription.Name);
                }
                if (control.Conditions != null && control.Conditions.Data != null)
                {
                    foreach (string condition in control.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !String.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine("where " + condition);
                    }
                }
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
            else if (dataSourceFrom == ControlDataSourceFrom_Enum.Provider)
            {
                Jalnora.Genexus.Common.Objects.DataProvider dataProvider = var.GetValuesDataProvider() as Jalnora.Genexus.Common.Objects.DataProvider;
                string itemVariable = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                string itemDescription = var.GetDataProviderItemDescription();
                string itemValue = var.GetDataProviderItemValue();

                Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                SDTItem descriptionItem = outputSdt.SDTStructure.Root.GetItem(itemDescription) as SDTItem;

                sb.AppendLine(String.Format("For &{0} in {1}({2})", itemVariable, dataProvider.QualifiedName, var.GetDataProviderParameters()));
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(&" + itemVariable + "." + itemValue + ",&" + itemVariable + "." + itemDescription + ")");
                }
                else
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(&" + itemVariable + "." + itemValue + ",&" + itemVariable + "." + itemDescription + ".ToString())");
                }
                sb.AppendLine("EndFor");
            }

            sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
        }

        // Body of the Add event. It is a Do Case on EnabledFilters in which the branch for i
        // enabled rows raises the count to i+1 and clears the new row's option and every input in
        // it (False for Boolean-based filters, SetEmpty otherwise), so a reused row does not show
        // old values. The final branch clamps the count to N once all rows are in use. Example
        // with N=2 and a count of 1: the count becomes 2 and row 2's option becomes 0. Ends with
        // ShowEnabledFilters; returns null without children.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.Children.Count > 0)
            {
                int filterCount = this.GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");
                for (int i = 0; i < filterCount; i++)
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                    foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                    {
                        string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1));
                        if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                        {
                            sb.AppendLine(String.Format("&{0} = False", filterVariableName));
                        }
                        else
                        {
                            sb.AppendLine(String.Format("&{0}.SetEmpty()", filterVariableName));
                        }
                    }
                }
                sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
                sb.AppendLine("EndCase");
                sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
                return sb.ToString();
            }
            return null;
        }

        // Body of AddSavedAdvancedFilter, which expects SelectedOption to already hold a child's
        // 1-based position. Like Add, it enables the next row and clears its inputs. It then sets
        // that row's option to SelectedOption, and a nested Do Case copies the chosen child's own
        // variable into the row. The section is reopened first when collapsing is generated and
        // the start state is Collapsed.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int filterCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
            {
                sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
                sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int i = 0; i < filterCount; i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1));
                    if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                    {
                        sb.AppendLine(String.Format("&{0} = False", filterVariableName));
                    }
                    else
                    {
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", filterVariableName));
                    }
                }

                sb.AppendLine("Do Case");
                // Option numbers are counted in the same child order used to fill the combos, so
                // value k always selects the k-th VariableNode child.
                int option = 1;
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
                    option++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine("EndCase");

            sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Body of the delete event for a given row. It decrements EnabledFilters, then shifts each
        // later row up by one (option and every input) so the shown rows stay contiguous from 1.
        // The last row is then cleared, and the layout and grid are refreshed. Example with N=3,
        // deleting row 1: row 1 takes row 2, row 2 takes row 3, and row 3 is reset. Deleting row N
        // skips the shift and only clears that row.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));
            int filterCount = GetOptionalFilterCount();
            for (int j = row; j < filterCount; j++)
            {
                sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(j + 1))));
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(j)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(j + 1))));
                }
            }
            // This always clears row N rather than the previous last enabled row. Rows above
            // EnabledFilters are hidden, and Add clears a row again before showing it.
            sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))));
            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount));
                if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
                {
                    sb.AppendLine(String.Format("&{0} = False", filterVariableName));
                }
                else
                {
                    sb.AppendLine(String.Format("&{0}.SetEmpty()", filterVariableName));
                }
            }
            sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

            // The parent BaseGridNode appends its own after-filter-change call last, once the rows
            // have already been shifted and redrawn.
            base.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        // Every row's combo click gets the same body: any choice changes which items the other
        // rows may offer and which input is shown, so the whole layout is rebuilt.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + GetEventNameFromId("ShowEnabledFilters");
        }

        // Body of ToggleSection: flips the visibility of GroupInnerTable and swaps the header
        // between the open and closed class pairs. Returns null when collapsible filters are off,
        // which is also the case in which GetAbstractWebForm builds no header to click.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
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

        // Builds the classic web form markup: a titled group holding one table with the optional
        // empty-state row, one row per filter and the add row. Every row is always present in the
        // markup, and runtime code only toggles visibility. Returns an empty string when there are
        // no children.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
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
            return string.Empty;
        }

        // Writes one filter row as its own nested table named after AdvancedFilterRow_i, so a
        // single Visible assignment hides the whole row. Its cells are the delete action (an image
        // when the settings give one, otherwise a captioned button, both firing DeleteRow_i), the
        // option combo, and then one cell per child input, of which runtime code shows at most
        // one.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());

            sb.Append(WebForm.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> buttonProperties = new Dictionary<string, object>();
                buttonProperties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, buttonProperties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> varProperties = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, varProperties));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                // Each input copies its child's own variable properties and drops its label. A
                // dynamic combo or list box is turned into a static one, because generated code
                // loads its items instead.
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

        // Add row: an image or captioned button bound to the Add event. Its control is AddAction,
        // which ShowEnabledFilters hides once all rows are in use.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> buttonProperties = new Dictionary<string, object>();
                buttonProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, buttonProperties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add")));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Declares the per-row controls the layouts refer to, numbered 1 to N. For example, row 2
        // gets '{InternalName}_AdvancedFilterRow2' and '{InternalName}_DeleteAction2'.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> control = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                control.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Group, ControlVisibilityType_Enum.Structural, GetControlNamePatternForFilterRow(i), true));
                control.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Group, ControlVisibilityType_Enum.Structural, GetControlNamePatternForDeleteAction(i), true));
            }
            return control;
        }

        // Builds the responsive layout. With collapsing on, a ContainerTable holds a header
        // section whose textblock fires ToggleSection, with the content in the row below. The
        // header always starts in the open classes; the collapsed start state is applied at
        // runtime by the initialization code. Otherwise the content sits in a titled group.
        // Returns an empty string when there are no children.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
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
            return string.Empty;
        }

        // Content shared by both layout variants: the GroupInnerTable that ToggleSection shows and
        // hides, holding the empty-state row, the filter rows and the add row, in that order.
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

        // Responsive counterpart of AppendHTMLFormForFilterRow, with the same cells and control
        // names. Here the image's event and tooltip are passed as eventGX and title properties,
        // and the option combo also has its label hidden.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());

            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> buttonProperties = new Dictionary<string, object>();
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

            Dictionary<string, object> varProperties = new Dictionary<string, object>();
            varProperties["labelPosition"] = "None";

            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, varProperties));

            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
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

        // Turns a dynamic combo or list box into its static counterpart and strips the keys that
        // describe where items come from, since AppendRefreshFilterDynamicContent loads them at
        // runtime. Other control types, or a ControlType value that is not an int, pass through
        // unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool transform = false;
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicComboBox)
                {
                    transform = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
                }
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicListBox)
                {
                    transform = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ListBox;
                }

                if (transform)
                {
                    var toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier" , "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    
                    // The matching keys are copied to an array first, because removing from a
                    // Dictionary while enumerating its Keys throws.
                    foreach (string k in varProps.Keys.Where(k=>toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(k);
                    }
                }
            }
        }

        // Responsive add row: the image carries alt, title and eventGX properties, while the
        // button takes the Add event directly.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> buttonProperties = new Dictionary<string, object>();
                buttonProperties["alt"] = settings.AddFilterActionAlternateText;
                buttonProperties["title"] = settings.AddFilterActionTooltip;
                buttonProperties["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), buttonProperties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add")));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // The four style class names come in open/closed pairs shared by ToggleSection,
        // AddSavedAdvancedFilter, the initial collapse and the header markup, so changing one name
        // affects all of those places.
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

        // This single test gates the empty-state textblock in both layouts and its Visible line in
        // ShowEnabledFilters, which keeps markup and code in agreement.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(this.EmptyStateText);
        }

        // Internal id of row i's table as used with GetControlNameFromId; for example, row 2 gives
        // AdvancedFilterRow_2.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return String.Format("AdvancedFilterRow_{0}", i);
        }

        // Naming pattern for the same control. Doubled braces make String.Format emit literal
        // braces, so row 2 gives {InternalName}_AdvancedFilterRow2 with the placeholder kept.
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

        // Id and pattern of row i's option combo; for example, row 1 gives FilterOption_1 and
        // {InternalName}_FilterOption1.
        private string GetVariableInternalIdForFilterOption(int i)
        {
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

        // The click pattern targets the combo variable's own event; for example, row 1 gives
        // &{InternalName}_FilterOption1.Click.
        private string GetEventNamePatternForClickEvent(int i)
        {
            return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return String.Format("DeleteRow_{0}", i);
        }

        // For example, row 3 gives the id DeleteRow_3 and the name 'E_{InternalName}_DeleteRow3',
        // which the delete actions in both layouts fire.
        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // The row count equals the number of children, whatever their type. Option numbers built
        // from GetChildrenByType<VariableNode> line up with the rows only while every child is a
        // VariableNode. With zero children there are no rows, and most generators then emit
        // nothing.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }

        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
