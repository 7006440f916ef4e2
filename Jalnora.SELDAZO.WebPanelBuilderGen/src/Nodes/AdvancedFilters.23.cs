/*
 * Generates a designer node for a list of optional grid filters that users can add and remove.
 * There is one row per child, and each row holds a delete action, a combo that picks which filter
 * the row shows, and a copy of every child filter variable. The node declares its fixed variables,
 * controls and events through attributes and adds the row-numbered ones through its dynamic
 * generator methods. It then emits the classic and responsive layouts along with the event code
 * that drives them. At runtime the generated code keeps the open-row count in EnabledFilters and
 * passes option numbers through SelectedOption, and nearly every change ends by calling
 * ShowEnabledFilters to rebuild the combos and visibility. The owning grid calls the internal
 * Append methods to reset rows before a value change, restore saved values after it, and copy row
 * values back into the real filter variables on refresh.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Collections;
    using Artech.Common.Diagnostics;
    using Artech.Common.Location;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.SDT;
    using Artech.Genexus.Common.Types;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;

    // Members declared once per node. EnabledFilters holds how many rows are open and
    // SelectedOption carries an option number between generated steps. The controls and events
    // listed here do not depend on the row count, while every row-numbered member comes from
    // GetDynamicVariables, GetDynamicMethods and GetDynamicControls.
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.NotVisible, "{InternalName}_EnabledFilters", true)]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.NotVisible, "{InternalName}_SelectedOption", true)]
    [MethodDef("Add", MethodType_Enum.Private, MethodVisibilityType_Enum.NotAllowed, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Server, MethodVisibilityType_Enum.NotAllowed, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Server, MethodVisibilityType_Enum.NotAllowed, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.Private, MethodVisibilityType_Enum.NotAllowed, "'E_{InternalName}_ToggleSection'", true)]
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Regular, ControlVisibilityType_Enum.NotAllowed, "{InternalName}_GroupInnerTable", representsARealCtrl: true)]
    [ControlDef("ContainerTable", ControlType_Enum.Regular, ControlVisibilityType_Enum.NotAllowed, "{InternalName}_ContainerTable", representsARealCtrl: true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Regular, ControlVisibilityType_Enum.NotAllowed, "{InternalName}_EmptyStateTextblock", representsARealCtrl: true)]
    [ControlDef("Group", ControlType_Enum.Regular, ControlVisibilityType_Enum.NotAllowed, "{InternalName}_ContainerGroup", representsARealCtrl: true)]
    [ControlDef("AddAction", ControlType_Enum.Regular, ControlVisibilityType_Enum.NotAllowed, "{InternalName}_AddAction", representsARealCtrl: true)]
    [ControlDef("HeaderSection", ControlType_Enum.Regular, ControlVisibilityType_Enum.NotAllowed, "{InternalName}_HeaderSection", representsARealCtrl: true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Regular, ControlVisibilityType_Enum.NotAllowed, "{InternalName}_HeaderTextblock", representsARealCtrl: true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
    {
        /// <summary>
        /// Title
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            // Used as the group caption in both forms and as the clickable header text in
            // collapsible mode; its default comes from the designer settings through
            // GetDefaultValue.
            get { return base.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }
        /// <summary>
        /// Empty State Text
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            // A null or empty value suppresses the empty-state textblock in both forms and the
            // line in ShowEnabledFilters that toggles its visibility.
            get { return base.GetPropertyValue<string>("EmptyStateText"); }
            set { this.SetPropertyValue("EmptyStateText", value); }
        }

        // Supplies defaults for the two string properties from the web panel designer settings.
        // Any other property name yields null. The result is true only when a non-null value was
        // found, so a setting left null also reports that there is no default.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
            }
            else if (propertyName == "EmptyStateText")
            {
                value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
            }
            else
            {
                value = null;
            }

            return value != null;
        }

        // Fails validation with a warning in two cases, checked in this order so that only the
        // first one is reported: the root form lacks the smooth UX, or the enclosing grid is an
        // SDT grid. The parent lookup expects the node to sit inside a BaseGridNode.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX()))
            {
                output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Declares one hidden option variable per row, FilterOption_1 to FilterOption_N where N is
        // the child count. These ids must match the ones GetVariables yields and the ones the
        // generators look up by name. With no children the collection is empty.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            ICollection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                variables.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.NotVisible, this.GetVariableNamePatternForFilterOption(i), representsARealVar: true));
            }

            return variables;
        }

        // Lazily yields variable definitions, and only when there is at least one child: first the
        // two numeric static variables, then one numeric option variable per row. Each Variable is
        // created while the sequence is enumerated, so enumerating twice builds fresh objects.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Children.Count > 0)
            {
                Variable variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "EnabledFilters");

                variable = new Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "SelectedOption");

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    variable = new Variable(varPart);
                    variable.Type = eDBType.NUMERIC;
                    // Only the per-row option variables get this ControlType property value; the
                    // two static variables are yielded without it.
                    variable.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(variable, this.GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        // Adds two events per row: the delete action's user event and the Click event of that
        // row's option combo. With three children this gives six definitions, from DeleteRow_1 and
        // FilterOption1_Click up to DeleteRow_3 and FilterOption3_Click.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            ICollection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                methods.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Private, MethodVisibilityType_Enum.NotAllowed, this.GetEventNamePatternForDeleteEvent(i), representsARealMethod: true));
                methods.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), MethodType_Enum.Private, MethodVisibilityType_Enum.NotAllowed, this.GetEventNamePatternForClickEvent(i), representsARealMethod: true));
            }

            return methods;
        }

        // Resolves the dynamic event ids by scanning rows 1 to N. A delete id passes its row
        // number to the delete generator, while every click id maps to the same one-line body. Any
        // id not matched here is passed on to base.GetMethod.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == this.GetEventInternalIdForDeleteEvent(i))
                {
                    return this.GenerateDeleteFilterRowEvent(i);
                }

                if (method.InternalId == this.GetEventInternalIdForClickEvent(i))
                {
                    return this.GenerateFilterOptionClickEvent();
                }
            }

            return base.GetMethod(method);
        }

        // The dynamic events of this node are reported with no parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are not kept for any method of this node.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Emits code that rebuilds the real filter variables from the rows before the grid
        // refreshes. It first resets every child variable: Boolean-based ones become False, and
        // all others, including a variable with no BasedOn, are reset with SetEmpty. Then, for
        // each row, a Do Case on that row's option copies the row's value into the chosen filter
        // variable. Example: if row 2's option is 3, the third child variable receives its row-2
        // copy.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] vars = this.GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode var in vars)
            {
                if (var.BasedOn != null && var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                {
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
                }
                else
                {
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
                }
            }

            // A row whose option is 0 matches no case and contributes nothing. If two rows held
            // the same option, the later row's case runs last and its value wins.
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int row = 0; row < vars.Length; row++)
                {
                    VariableNode var = vars[row];
                    // Options are numbered from 1 in child order, so array index row maps to
                    // option row + 1, the same numbering the combo items use.
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), row + 1));
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)));
                }

                sb.AppendLine("EndCase");
            }
        }

        // Emits the reset that runs before filter values change. With at least one child, it sets
        // the count to zero and calls ShowEnabledFilters, which hides every row and shows the
        // empty-state text. The option of every row is then set to 0.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // Collapsible filters start closed in every start state except
                // ExpandedAndHideButtonAndShowFilters. Closing hides the inner table and switches
                // the header section and textblock to the closed classes, the same lines
                // ToggleSection emits.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.ExpandedAndHideButtonAndShowFilters)
                {
                    sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetClosedHeaderSectionClass());
                    sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetClosedHeaderTextblockClass());
                }

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // Emits the restore step that follows a value change. For each child variable that is not
        // empty, it puts that variable's option number in SelectedOption and calls
        // AddSavedAdvancedFilter, which opens a new row for it. Example: with children A, B and C
        // where only A and C hold values, rows 1 and 2 end up showing A and C.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] vars = this.GetChildrenByType<VariableNode>().ToArray();
            for (int row = 0; row < vars.Length; row++)
            {
                VariableNode var = vars[row];
                sb.AppendLine("If not &" + var.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), row + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Builds the ShowEnabledFilters body in three stages: rebuild every row's option combo,
        // show or hide whole rows for the current count, then show only the chosen filter control
        // in each row. The combo stage comes first because the third stage reads the option values
        // that the first stage may reset to 0. Returns null when there are no children.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.Children.Count > 0)
            {
                VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
                StringBuilder sb = new StringBuilder();
                this.AppendFilterOptionVariableInitialization(sb, optionalFilters);
                this.AppendFilterRowVisibilityInitialization(sb);
                this.AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

                return sb.ToString();
            }

            return null;
        }

        // Rebuilds each row's combo so that a filter already chosen in an earlier row is not
        // offered again. For row i, the current value is parked in SelectedOption, the items are
        // cleared, and item 0 is added with the configured empty text. Option j + 1 is added only
        // if every row k below i differs from it. Row 1 has no earlier rows and gets every option
        // without a guard.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            string[] preCondition, postCondition;

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)));
                sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + ".Clear()");
                sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    if (i != 1)
                    {
                        // For row 3 and option 2, this builds a guard requiring that row 1's
                        // option and row 2's option both differ from 2, joined with and.
                        preCondition = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            preCondition[k - 1] = string.Format("&{0} <> {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k)), j + 1);
                        }

                        sb.AppendLine("If " + string.Join(" and ", preCondition));
                    }

                    sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1, optionalFilters[j].GetDescriptionValue()));

                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // After the items are rebuilt, the parked value is put back only if no earlier row
                // holds it; otherwise the row falls back to 0. Example with three filters: row 1
                // is 2 and row 2 was also 2, so row 2 is offered only 1 and 3, and its value is
                // reset to 0.
                if (i != 1)
                {
                    postCondition = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        postCondition[k - 1] = "&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
                    }

                    sb.AppendLine("If " + string.Join(" and ", postCondition));
                }

                sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId("SelectedOption"));

                if (i != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one case for each possible count from 0 to N. In case i, rows 1 to i are visible
        // and later rows are hidden, the empty-state text shows only when i is 0, and the add
        // action is hidden only when all N rows are in use. Example with N = 3 and a count of 2:
        // rows 1 and 2 are visible, row 3 is hidden and the add action is visible. The C# bool
        // ToString yields True or False, which is written directly into each assignment.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");

            string emptyFilterActionName = this.GetControlNameFromId("AddAction");
            for (int i = 0; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                if (this.HasEmptyStateText())
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
                }

                for (int j = 1; j <= this.GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
                }

                sb.AppendLine(string.Format("{0}.Visible = {1}", emptyFilterActionName, (this.GetOptionalFilterCount() != i).ToString()));
            }

            sb.AppendLine("EndCase");
        }

        // For each row, first hides that row's copy of every filter variable. A Do Case on the
        // row's option then shows only the selected copy, refreshing its item list first when it
        // is a dynamic control. An option of 0 matches no case, so that row shows only its combo
        // and delete action.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                foreach (VariableNode optionalFilter in optionalFilters)
                {
                    sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
                }

                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode var = optionalFilters[j];
                    sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
                    this.AppendRefreshFilterDynamicContent(var, i, sb);
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
                }

                sb.AppendLine("EndCase");
            }
        }

        // Regenerates the item list of one row's copy of a filter variable, and only when its
        // control info is a dynamic check box or dynamic combo; otherwise nothing is emitted. The
        // current row value is held in the filter's own variable while the list is cleared and
        // refilled. It is copied back at the end so the selection survives the rebuild.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
            if (controlInfo == null || (controlInfo.ControlType != LanviRaControlType_Enum.DynamicCheckBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicCombo))
            {
                return;
            }

            string optionalFilterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalFilterVariableName);
            sb.AppendLine("&" + optionalFilterVariableName + ".Clear()");

            // The optional empty item takes nullvalue of the same variable as its value, so the
            // value has that variable's type.
            if (controlInfo.EmptyItem)
            {
                sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(nullvalue(&" + optionalFilterVariableName + "), \"" + controlInfo.EmptyItemText + "\")");
            }

            ControlDataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
            // Attribute source: a For Each over the value and description attributes, ordered by
            // the description attribute when that option is set, with one where clause per
            // condition. Descriptions that are not strings get ToString because the item text must
            // be a string. Both typed objects are used without a null check, so both attributes
            // must resolve in the model.
            if (dataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute itemValues = controlInfo.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute itemDescriptions = controlInfo.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                sb.AppendLine("For Each");
                if (controlInfo.SortDescriptions)
                {
                    sb.AppendLine("order " + itemDescriptions.Name);
                }

                if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
                {
                    // Conditions are separated by semicolons; each part is trimmed and blank parts
                    // are dropped. Example: "X > 1; ; Y = 2" emits where X > 1 and then where Y =
                    // 2.
                    foreach (string condition in controlInfo.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
                    {
                        sb.AppendLine("where " + condition);
                    }
                }

                if (Helpers.IsStringDataType(itemDescriptions.Type))
                {
                    sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(" + itemValues.Name + "," + itemDescriptions.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(" + itemValues.Name + "," + itemDescriptions.Name + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }
            else if (dataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
            {
                // Data provider source: loops over the provider's output with its configured
                // parameters into the ControlInfoDataProviderItem variable, reading the value and
                // description fields by name. The description field's type is taken from the
                // provider's output SDT to decide whether ToString is needed. The cast and the SDT
                // lookups require the provider, its output SDT and that item to exist.
                DataProvider dataProvider = (DataProvider)var.GetValuesDataProvider();
                string itemName = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                string itemDescription = var.GetDataProviderItemDescription();
                string itemValue = var.GetDataProviderItemValue();
                SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
                SDTItem descriptionItem = (SDTItem)outputSdt.SDTStructure.Root.GetItem(itemDescription);
                sb.AppendLine(string.Format("For &{0} in {1}({2})", itemName, dataProvider.QualifiedName, var.GetDataProviderParameters()));

                if (Helpers.IsStringDataType(descriptionItem.Type))
                {
                    sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(&" + itemName + "." + itemValue + ",&" + itemName + "." + itemDescription + ")");
                }
                else
                {
                    sb.AppendLine("&" + optionalFilterVariableName + ".AddItem(&" + itemName + "." + itemValue + ",&" + itemName + "." + itemDescription + ".ToString())");
                }

                sb.AppendLine("EndFor");
            }

            // Puts back the value held at the start. This line is emitted whichever data source
            // branch ran.
            sb.AppendLine("&" + optionalFilterVariableName + " = &" + var.GetEffectiveVariableName());
        }

        // Body of the Add event: a Do Case on the current count opens the next row. For a count i
        // below N, the count becomes i + 1, the new row's option is set to 0, and the new row's
        // copy of every filter variable is reset. A count already at or above N is clamped to N.
        // ShowEnabledFilters then redraws. Example: with N = 2 and a count of 1, the count becomes
        // 2 and row 2 is blank. Returns null when there are no children.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.Children.Count > 0)
            {
                int count = this.GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");
                for (int i = 0; i < count; i++)
                {
                    sb.AppendLine("Case &" + this.GetVariableNameFromId("EnabledFilters") + " = " + i);
                    sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)) + " = 0");
                    foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                    {
                        string optionalFilterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1));
                        // Boolean-based variables are reset to False and all others with SetEmpty,
                        // the same rule AppendGridRefreshCode uses.
                        if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                        {
                            sb.AppendLine("&" + optionalFilterVariableName + " = False");
                        }
                        else
                        {
                            sb.AppendLine("&" + optionalFilterVariableName + ".SetEmpty()");
                        }
                    }
                }

                sb.AppendLine("Case &" + this.GetVariableNameFromId("EnabledFilters") + " >= " + count);
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = " + count);
                sb.AppendLine("EndCase");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
                return sb.ToString();
            }

            return null;
        }

        // Body of AddSavedAdvancedFilter, which the after-change code calls once per saved filter
        // with SelectedOption already set. It opens the next row the way the Add event does, but
        // sets that row's option to SelectedOption. A nested Do Case then copies the saved filter
        // variable into the row's copy.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            int count = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // Only the CollapsedAndShowButton start state expands the section here, so a restored
            // filter becomes visible; other start states leave the section as it is.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.CollapsedAndShowButton)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int i = 0; i < count; i++)
            {
                sb.AppendLine("Case &" + this.GetVariableNameFromId("EnabledFilters") + " = " + i);
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
                sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)) + " = &" + this.GetVariableNameFromId("SelectedOption"));
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    string optionalFilterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1));
                    if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                    {
                        sb.AppendLine("&" + optionalFilterVariableName + " = False");
                    }
                    else
                    {
                        sb.AppendLine("&" + optionalFilterVariableName + ".SetEmpty()");
                    }
                }

                sb.AppendLine("Do Case");
                // Numbers the children from 1 in the order GetChildrenByType returns them, which
                // must match the numbering the after-change code used when setting SelectedOption.
                int option = 1;
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine("Case &" + this.GetVariableNameFromId("SelectedOption") + " = " + option);
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
                    option++;
                }

                sb.AppendLine("EndCase");
            }

            // When all N rows are already open, the count stays at N and the saved value is placed
            // in no row.
            sb.AppendLine("Case &" + this.GetVariableNameFromId("EnabledFilters") + " >= " + count);
            sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = " + count);
            sb.AppendLine("EndCase");
            sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

            return sb.ToString();
        }

        // Body of the delete event for one row. The count drops by one, and rows row + 1 to N each
        // move up one slot with their option and every filter copy. The freed row N is then
        // cleared to option 0 with empty copies. Example with N = 3, deleting row 1: row 1 takes
        // row 2, row 2 takes row 3, and row 3 is cleared. Deleting row N skips the shift and only
        // clears that row.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " -= 1");

            int count = this.GetOptionalFilterCount();
            for (int i = row; i < count; i++)
            {
                sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)));
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)));
                }
            }

            sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(count)) + " = 0");
            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count)) + " = False");
                }
                else
                {
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count)) + ".SetEmpty()");
                }
            }

            // The rows are redrawn first, and then the parent grid appends its own refresh code
            // for a filter change, since removing a row can drop a filter that was in effect.
            sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

            return sb.ToString();
        }

        // A combo change needs only a redraw: other rows' combos must drop the new choice, and
        // this row must show the matching filter control.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
        }

        // Body of ToggleSection, fired by the header textblock. When the inner table is visible,
        // it hides the table and applies the closed classes; otherwise it shows the table with the
        // open classes. Returns null when collapsible filters are off in the settings.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetClosedHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetClosedHeaderTextblockClass());

                sb.AppendLine("Else");
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
                sb.AppendLine("EndIf");

                return sb.ToString();
            }

            return null;
        }

        // Builds the classic form: a group captioned with Title around the inner table, which
        // holds the optional empty-state row, one row per filter and the add-action row. This form
        // has no collapsible variant. Returns an empty string when there are no children.
        public string GetWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings;
            StringBuilder sb;

            if (this.Children.Count > 0)
            {
                settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                sb = new StringBuilder();
                sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

                if (this.HasEmptyStateText())
                {
                    sb.Append(WebForm.BeginTableRow());
                    sb.Append(WebForm.BeginTableCell());
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                    sb.Append(WebForm.EndTableCell());
                    sb.Append(WebForm.EndTableRow());
                }

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    this.AppendHTMLFormForFilterRow(sb, i, settings);
                }

                this.AppendHTMLFormForAddButtonRow(sb, settings);
                sb.Append(WebForm.EndTable());

                sb.Append(WebForm.EndGroup());
                return sb.ToString();
            }

            return string.Empty;
        }

        // Emits row i as a nested table named by the row's dynamic control id, holding the delete
        // action, the option combo and one cell per child with that child's row-i copy. Every copy
        // is placed in every row, and ShowEnabledFilters hides all but the selected one at
        // runtime.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            Dictionary<string, object> properties;
            // A configured remove image makes the delete action an image with alt text and a
            // tooltip; otherwise it is a captioned button. Either way it fires the row's delete
            // event.
            if (settings.RemoveFilterActionImage != null)
            {
                properties = new Dictionary<string, object>();
                properties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, properties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> filterOptionProperties = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, filterOptionProperties));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
            {
                // The copy starts from the child's own attributes-section properties, then loses
                // its label and has dynamic control types made static, because its items come from
                // generated code.
                Dictionary<string, object> varProps = varNode.GetPropertiesForAttributesSectionVariable();
                varNode.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable(varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Emits the last row with the add action: an image when an add image is configured,
        // otherwise a captioned button, both wired to the Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> properties;

            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                properties = new Dictionary<string, object>();
                properties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, properties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Declares the two controls each row needs: the row table and its delete action. The
        // doubled braces in the name patterns are format escapes, so row 2 gets the literal
        // pattern {InternalName}_AdvancedFilterRow2 alongside the id AdvancedFilterRow_2.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();

            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                controls.Add(new ControlDefAttribute(this.GetControlInternalIdForFilterRow(i), ControlType_Enum.ClientUI, ControlVisibilityType_Enum.NotAllowed, this.GetControlNamePatternForFilterRow(i), representsARealCtrl: true));
                controls.Add(new ControlDefAttribute(this.GetControlInternalIdForDeleteAction(i), ControlType_Enum.ClientUI, ControlVisibilityType_Enum.NotAllowed, this.GetControlNamePatternForDeleteAction(i), representsARealCtrl: true));
            }

            return controls;
        }

        // Builds the responsive form with the same content as GetWebForm. The content is wrapped
        // either in a group or, in collapsible mode, in a container table with the header section
        // in its first row. Returns an empty string when there are no children.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings;
            StringBuilder sb;

            if (this.Children.Count > 0)
            {
                settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                sb = new StringBuilder();

                // Collapsible mode replaces the group with a container whose header textblock
                // fires ToggleSection; it is rendered with the open classes and the node's
                // title.
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());

                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    properties["Event"] = this.GetEventNameFromId("ToggleSection");
                    sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), this.Title, properties));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());

                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    // The container's second row holds the content, whose inner table is what
                    // ToggleSection shows and hides while the header above stays visible.
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    this.AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());
                }
                else
                {
                    sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                    this.AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndGroup());
                }

                return sb.ToString();
            }

            return string.Empty;
        }

        // Emits the inner table shared by both wrappers. Its control name, GroupInnerTable, is the
        // one the collapsing code, AddSavedAdvancedFilter and ToggleSection change the visibility
        // of.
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

        // Responsive counterpart of AppendHTMLFormForFilterRow with the same cells in the same
        // order. Here the image delete action carries its event, alt text and tooltip as
        // properties, and the option combo also has its label turned off.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            Dictionary<string, object> properties;
            if (settings.RemoveFilterActionImage != null)
            {
                properties = new Dictionary<string, object>();
                properties["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
                properties["alt"] = settings.RemoveFilterActionAlternateText;
                properties["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), properties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> filterOptionProperties = new Dictionary<string, object>();
            filterOptionProperties["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, filterOptionProperties));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = varNode.GetPropertiesForAttributesSectionVariable();
                varNode.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable(varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Replaces a dynamic check box or dynamic combo type in the copied properties with a fixed
        // numeric control type and removes every data-source key. The item lists of these copies
        // are filled at runtime by AppendRefreshFilterDynamicContent. Other control types, non-int
        // values and a missing ControlType key are left unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool controlTypeChanged = false;
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicCheckBox)
                {
                    controlTypeChanged = true;
                    varProps["ControlType"] = 0;
                }

                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicCombo)
                {
                    controlTypeChanged = true;
                    varProps["ControlType"] = 6;
                }

                if (controlTypeChanged)
                {
                    var toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    // The matching keys are copied into an array first, because removing entries
                    // from a Dictionary while enumerating its Keys throws.
                    foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(k);
                    }
                }
            }
        }

        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> properties;

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                properties = new Dictionary<string, object>();
                properties["alt"] = settings.AddFilterActionAlternateText;
                properties["title"] = settings.AddFilterActionTooltip;
                properties["eventGX"] = this.GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), properties));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Fixed class names for the header in its closed and open states; the collapsing code,
        // AddSavedAdvancedFilter, ToggleSection and the responsive form must all use the same
        // pairs.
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

        // True for any non-empty text, including text made only of whitespace.
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(this.EmptyStateText);
        }

        // Row-numbered id and name helpers. Each pair gives the internal id used to look a member
        // up and the name pattern it is declared with; for row 2, the option variable is
        // FilterOption_2 with pattern {InternalName}_FilterOption2. The dynamic declarations and
        // every generator depend on these formats agreeing.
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

        // The click pattern names the Click event of the row's option variable itself, for example
        // &{InternalName}_FilterOption2.Click.
        private string GetEventNamePatternForClickEvent(int i)
        {
            return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return string.Format("DeleteRow_{0}", i);
        }

        // Delete events are user events, so their pattern is quoted, as in
        // 'E_{InternalName}_DeleteRow2' for row 2.
        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        // The row count equals the number of children, so every row-numbered variable, control and
        // event grows or shrinks as children are added or removed.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }

        /// <summary>
        /// Gets the help page id.
        /// </summary>
        /// <returns>The help page id</returns>
        public override int GetHelpPageId()
        {
            return 20593;
        }
    }
}
