/*
 * Turns this node's child filter variables into optional filter rows that users add and remove on
 * a generated web panel, emitting both layout and event code. Row r, one per child, has a combo
 * holding 0 or a child's 1-based index, a row table, a delete action and its own copy of every
 * child variable. The shared variables EnabledFilters, the count of rows shown, and
 * SelectedOption, a carried option index, link the events, each of which ends by calling
 * ShowEnabledFilters. Grid refresh code then copies row values back into the children's main
 * variables.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Collections.ObjectModel;

using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.UI;
using Artech.Common.Framework.UI.ContentPanel;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Location;
using Artech.Common.Framework.Navigation;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.CodeParts;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using System.Drawing;
using LanviRa.Utils.BIObject;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Sections;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes below declare the fixed controls, the two shared variables and the four fixed
    // events, each with a name pattern in which {InternalName} is replaced. Everything that exists
    // once per filter row is added by GetDynamicControls, GetDynamicVariables and
    // GetDynamicMethods instead, because its count depends on the number of children.
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
    [ControlDef("ContainerTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.HiddenAndNotAssignable, "{InternalName}_ContainerTable", true)]
    [ControlDef("GroupInnerTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.HiddenAndNotAssignable, "{InternalName}_GroupInnerTable", true)]
    [ControlDef("AddAction", ControlType_Enum.Standard, ControlVisibilityType_Enum.HiddenAndNotAssignable, "{InternalName}_AddAction", true)]
    [ControlDef("HeaderSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.HiddenAndNotAssignable, "{InternalName}_HeaderSection", true)]
    [ControlDef("HeaderTextblock", ControlType_Enum.Standard, ControlVisibilityType_Enum.HiddenAndNotAssignable, "{InternalName}_HeaderTextblock", true)]
    [ControlDef("Group", ControlType_Enum.Standard, ControlVisibilityType_Enum.HiddenAndNotAssignable, "{InternalName}_ContainerGroup", true)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Standard, ControlVisibilityType_Enum.HiddenAndNotAssignable, "{InternalName}_EmptyStateTextblock", true)]

    [VariableDef("SelectedOption", VariableVisibilityType_Enum.HiddenAndNotAssignable, "{InternalName}_SelectedOption", true)]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.HiddenAndNotAssignable, "{InternalName}_EnabledFilters", true)]

    [MethodDef("Add", MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.HiddenAndNotAssignable, "'E_{InternalName}_AddFilter'", true)]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.ClientSubroutine, MethodVisibilityType_Enum.HiddenAndNotAssignable, "'E_{InternalName}_AddSavedFilter'", true)]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.ClientSubroutine, MethodVisibilityType_Enum.HiddenAndNotAssignable, "'E_{InternalName}_ShowEnabledFilters'", true)]
    [MethodDef("ToggleSection", MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.HiddenAndNotAssignable, "'E_{InternalName}_ToggleSection'", true)]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IWebFormGenerator, IDynamicVariablesGenerator, IDynamicControlsGenerator, IAbstractWebFormGenerator, IDynamicMethodsGenerator
    {
        #region Node properties

        // Caption of the filter group in both layouts; GetDefaultValue maps this property to the
        // settings' AdvancedFiltersTitle when no value is set.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text shown while no filter row is enabled. An empty value removes the empty-state
        // textblock entirely, both from the layouts and from the visibility code, through
        // HasEmptyStateText.
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        // Resolves defaults for the two text properties from the web panel designer settings of
        // the owning form. Any other property name yields null and false, and a setting that is
        // null also makes the method return false, so no default is reported.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Title")
            {
                value = ((this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
            }
            else if (propertyName == "EmptyStateText")
            {
                value = ((this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
            }
            else
            {
                value = null;
            }
            return (value != null);
        }

        #endregion

        #region IValidatable

        // Rejects the node on a form without the smooth UX and inside an SDT-based grid. Each
        // check returns at its first failure, so at most one error message is added per
        // validation. The second check reads the grid type of the nearest BaseGridNode ancestor.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        #endregion

        #region IVariablesGenerator Members

        // Declares one combo variable per filter row, FilterOption_1 to FilterOption_N with N the
        // child count. With three children this yields FilterOption_1, FilterOption_2 and
        // FilterOption_3, whose name patterns are {InternalName}_FilterOption1 and so on.
        // GetVariables gives these ids their types.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            Collection<VariableDefAttribute> dynamicVariables = new Collection<VariableDefAttribute>();
            for (int filterNumber = 1; filterNumber <= this.GetOptionalFilterCount(); filterNumber++)
            {
                dynamicVariables.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(filterNumber), VariableVisibilityType_Enum.HiddenAndNotAssignable,
                                                                        this.GetVariableNamePatternForFilterOption(filterNumber), true));
            }
            return dynamicVariables;
        }

        // Supplies variable definitions only when the node has children: first the two shared
        // numeric variables EnabledFilters and SelectedOption, then one numeric combo box per row.
        // In the emitted code a row value of 0 means no filter chosen and k means the k-th child
        // filter.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Children.Count > 0)
            {
                // Master variables
                Variable masterVar = new Variable(varPart);
                masterVar.Type = eDBType.NUMERIC;
                yield return new FormVariable(masterVar, "EnabledFilters");

                Variable selectedOptionVar = new Variable(varPart);
                selectedOptionVar.Type = eDBType.NUMERIC;
                yield return new FormVariable(selectedOptionVar, "SelectedOption");

                // Dynamic variables
                for (int filterNumber = 1; filterNumber <= GetOptionalFilterCount(); filterNumber++)
                {
                    // Filter option selectors
                    masterVar = new Variable(varPart);
                    // Each row gets a new Variable instance, typed numeric and shown as a combo
                    // box, yielded under that row's FilterOption id; the local is only reused as a
                    // holder.
                    masterVar.Type = eDBType.NUMERIC;
                    masterVar.SetPropertyValue("ControlType", KBObjectProperties.ControlClass.COMBO_BOX);
                    yield return new FormVariable(masterVar, this.GetVariableInternalIdForFilterOption(filterNumber));
                }
            }
        }

        #endregion


        #region IMethodsGenerator Members

        // Adds two client events per row: DeleteRow_r, bound to the row's delete action, and
        // FilterOption{r}_Click, whose pattern &{InternalName}_FilterOption{r}.Click targets the
        // row's combo variable. GetMethod resolves both ids back to generated code.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            Collection<MethodDefAttribute> dynamicMethods = new Collection<MethodDefAttribute>();
            for (int filterNumber = 1; filterNumber <= this.GetOptionalFilterCount(); filterNumber++)
            {
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(filterNumber), MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.HiddenAndNotAssignable,
                                                                        this.GetEventNamePatternForDeleteEvent(filterNumber), true));
                dynamicMethods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(filterNumber), MethodType_Enum.ClientEvent, MethodVisibilityType_Enum.HiddenAndNotAssignable,
                                                                        this.GetEventNamePatternForClickEvent(filterNumber), true));
            }
            return dynamicMethods;
        }

        // Dispatches dynamic method ids by scanning rows 1 to N and comparing against both per-row
        // ids. A delete id yields the row-specific shifting code, while every click id yields the
        // same single call to ShowEnabledFilters. Ids not produced by GetDynamicMethods fall
        // through to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int filterNumber = 1; filterNumber <= this.GetOptionalFilterCount(); filterNumber++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(filterNumber))
                {
                    return GenerateDeleteFilterRowEvent(filterNumber);
                }
                else if (method.InternalId == GetEventInternalIdForClickEvent(filterNumber))
                {
                    return GenerateFilterOptionClickEvent();
                }
            }

            return base.GetMethod(method);
        }

        // No parameters are declared for any generated method, and KeepUserParameters reports
        // false for all of them.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef) { return false; }

        #endregion

        #region Method code generation

        // Emits the code that rebuilds each child's main filter variable from the rows. Every main
        // variable is reset first, then each row gets a Do Case on its combo value. With children
        // A, B, C and row 2 showing option 3, the case 'Case &FilterOption2 = 3' assigns the row-2
        // copy of C to &C. Rows with option 0 match no case and contribute nothing.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            foreach (VariableNode var in optionalFilters)
            {
                // Variables based on a boolean type are reset to False rather than emptied; a
                // variable with no BasedOn reference is treated as non-boolean and gets SetEmpty.
                if (var.BasedOn == null || var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
                {
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
                }
                else
                {
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
                }
            }
            for (int row = 1; row <= this.GetOptionalFilterCount(); row++)
            {
                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    VariableNode filterVar = optionalFilters[i];
                    // The case value is the 1-based position of the child in optionalFilters,
                    // which matches the item values AppendFilterOptionVariableInitialization adds
                    // to the combos. Both therefore depend on iterating children in the same
                    // order.
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row)), i + 1));
                    sb.AppendLine("&" + filterVar.GetEffectiveVariableName() + " = &" + filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(row)));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits the reset that runs before filter values are applied: no rows enabled, the
        // visibility subroutine run once, the collapsible section optionally shown closed, and
        // every row's combo value set to 0. Nothing is emitted when there are no children.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

                WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // The section is closed at start for any configured start state other than Open.
                // This switches the inner table off and both header controls to their closed
                // classes, while the layout itself always begins with the open classes.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                {
                    sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetClosedHeaderSectionClass());
                    sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetClosedHeaderTextblockClass());
                }

                for (int row = 1; row <= this.GetOptionalFilterCount(); row++)
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row)) + " = 0");
                }
            }
        }

        // Emits the restore step after filter values are applied. For each child whose main
        // variable is not empty, SelectedOption is set to that child's 1-based position and
        // AddSavedAdvancedFilter appends a row for it. With children A, B, C where only A and C
        // hold values, rows 1 and 2 end up showing options 1 and 3. With no children this only
        // adds a blank line.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFilter = optionalFilters[i];
                sb.AppendLine("If not &" + optionalFilter.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine("EndIf");
            }
        }

        // Builds the body of ShowEnabledFilters, the subroutine every event ends with. It runs
        // three passes in order: rebuild each row's combo items so no option is offered twice, set
        // which rows and actions are visible from EnabledFilters, then show only the per-row
        // variable matching each row's choice. The last pass reads combo values that the first
        // pass may have reset to 0, so it must come after it.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.Children.Count <= 0)
            {
                return null;
            }

            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            StringBuilder sb = new StringBuilder();

            AppendFilterOptionVariableInitialization(sb, optionalFilters);
            AppendFilterRowVisibilityInitialization(sb);
            AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

            return sb.ToString();
        }

        // Emits, for each row, code that rebuilds the combo items and then restores its value,
        // which is first saved in SelectedOption because the list is cleared and refilled. Row 1
        // offers every child; row r wraps each item k in a check that no earlier row holds k. With
        // three children and row 1 set to 2, row 2 lists only the empty item and options 1 and 3
        // at run time.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            for (int filterNumber = 1; filterNumber <= this.GetOptionalFilterCount(); filterNumber++)
            {
                string filterOptionName = this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(filterNumber));
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + filterOptionName);
                sb.AppendLine("&" + filterOptionName + ".Clear()");
                // Item 0 is the placeholder meaning no filter chosen; its text comes from the
                // settings.
                sb.AppendLine("&" + filterOptionName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

                for (int val = 0; val < optionalFilters.Length; val++)
                {
                    if (filterNumber > 1)
                    {
                        // Builds the condition 'earlier row <> k' for every row before this one,
                        // joined with 'and'. For row 3 and option 2 this gives 'If &FilterOption1
                        // <> 2 and &FilterOption2 <> 2'.
                        string[] conditionParts = new string[filterNumber - 1];
                        for (int i = 1; i < filterNumber; i++)
                        {
                            conditionParts[i - 1] = String.Format("&{0} <> {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), val + 1);
                        }
                        sb.AppendLine("If " + String.Join(" and ", conditionParts));
                    }

                    VariableNode filterVal = optionalFilters[val];
                    sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, val + 1, filterVal.GetDescriptionValue()));

                    if (filterNumber > 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }

                // The saved value is written back only if no earlier row now holds it; otherwise
                // the row drops to 0. Because rows are processed from first to last, picking in an
                // earlier row the option a later row already had clears the later row.
                if (filterNumber > 1)
                {
                    string[] selectedOptionConditionParts = new string[filterNumber - 1];
                    for (int i = 1; i < filterNumber; i++)
                    {
                        selectedOptionConditionParts[i - 1] = "&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
                    }
                    sb.AppendLine("If " + String.Join(" and ", selectedOptionConditionParts));
                }

                sb.AppendLine("&" + filterOptionName + " = &" + this.GetVariableNameFromId("SelectedOption"));

                if (filterNumber > 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOptionName + " = 0");
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits one Do Case on EnabledFilters with a case for every count from 0 to N. For N = 2:
        // count 0 shows the empty-state textblock and hides both rows, count 1 shows row 1 only,
        // count 2 shows both rows. The add action stays visible in every case except count N, so
        // no more rows can be added once all are shown.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int filterNumber = 0; filterNumber <= this.GetOptionalFilterCount(); filterNumber++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), filterNumber));
                if (HasEmptyStateText())
                {
                    sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (filterNumber == 0 ? "True" : "False")));
                }
                for (int row = 1; row <= this.GetOptionalFilterCount(); row++)
                {
                    sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(row)), (row <= filterNumber ? "True" : "False")));
                }
                sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (this.GetOptionalFilterCount() != filterNumber ? "True" : "False")));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, emits code that hides that row's copy of every child variable and then, by
        // Do Case on the row's combo value, shows only the copy of the chosen child. A row with
        // value 0 therefore shows no input. Dynamic list contents for the chosen child are
        // refreshed inside the same case.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int filterNumber = 1; filterNumber <= this.GetOptionalFilterCount(); filterNumber++)
            {
                foreach (VariableNode hiddenVar in optionalFilters)
                {
                    sb.AppendLine("&" + hiddenVar.GetVariableNameFromId(hiddenVar.GetVariableInternalIdForOptionalFilter(filterNumber)) + ".Visible = False");
                }
                sb.AppendLine("Do Case");
                for (int i = 0; i < optionalFilters.Length; i++)
                {
                    VariableNode filterVar = optionalFilters[i];
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterNumber)), i + 1));
                    AppendRefreshFilterDynamicContent(filterVar, filterNumber, sb);
                    sb.AppendLine("&" + filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(filterNumber)) + ".Visible = True");
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits code that refills a row's item list at run time, only for children whose control
        // info is a dynamic combo box or list view; other children produce nothing. The row's
        // current value is parked in the child's main variable, the list is cleared and rebuilt,
        // and the value is assigned back at the end so the selection carries across the rebuild.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode controlInfoNode = var.GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
            {
                return;
            }
            if (controlInfoNode.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfoNode.ControlType != LanviRaControlType_Enum.ListView)
            {
                return;
            }

            string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
            sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
            sb.AppendLine("&" + filterVariableName + ".Clear()");
            // The optional empty item uses nullvalue of the row variable as its value, with the
            // text configured on the control info.
            if (controlInfoNode.EmptyItem)
            {
                sb.AppendLine(String.Format("&{0}.AddItem(nullvalue(&{0}), \"{1}\")", filterVariableName, controlInfoNode.EmptyItemText));
            }

            ControlDataSourceFrom_Enum dataSource = controlInfoNode.DataSourceFrom;

            // Attribute source: emits a For Each that optionally orders by the description
            // attribute, adds one where clause per condition, and adds one item of value and
            // description per record.
            if (dataSource == ControlDataSourceFrom_Enum.Attributes)
            {
                Jalnora.Genexus.Common.Objects.Attribute valueAtt = controlInfoNode.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Jalnora.Genexus.Common.Objects.Attribute descriptionAtt = controlInfoNode.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

                // For
                sb.AppendLine("For Each");
                if (controlInfoNode.SortDescriptions)
                {
                    sb.AppendLine("order " + descriptionAtt.Name);
                }

                // Conditions
                if (controlInfoNode.Conditions != null && controlInfoNode.Conditions.Data != null)
                {
                    // Conditions are stored as one string separated by semicolons, and blank
                    // entries are dropped. For example 'X > 1; ;Y = 2' yields the two lines 'where
                    // X > 1' and 'where Y = 2'.
                    IEnumerable<string> conditions = controlInfoNode.Conditions.Data.Split(';').Select((c) => c.Trim()).Where((c) => !String.IsNullOrEmpty(c));
                    foreach (string condition in conditions)
                    {
                        sb.AppendLine("where " + condition);
                    }
                }

                // Descriptions of a non-string type get a ToString() call in the emitted AddItem;
                // string types are passed as they are.
                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAtt.Type))
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(" + valueAtt.Name + "," + descriptionAtt.Name + ")");
                }
                else
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(" + valueAtt.Name + "," + descriptionAtt.Name + ".ToString())");
                }

                // EndFor
                sb.AppendLine("EndFor");
            }
            else if (dataSource == ControlDataSourceFrom_Enum.DataProviders)
            {
                // Data provider source: iterates the provider's output through a per-child item
                // variable, passing the parameters configured on the child, and adds one item per
                // element.
                DataProvider dp = var.GetValuesDataProvider() as DataProvider;

                // For
                string dataProviderItem = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                string description = var.GetDataProviderItemDescription();
                string value = var.GetDataProviderItemValue();

                // The output SDT reference is resolved in the current model, and the description
                // member is looked up by name in its root structure to decide whether ToString()
                // is needed, as in the attribute branch.
                Jalnora.Genexus.Common.Objects.SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                SDTItem dataProviderItemStructure = outputSdt.SDTStructure.Root.GetItem(description) as SDTItem;
                sb.AppendLine(String.Format("For &{0} in {1}({2})", dataProviderItem, dp.QualifiedName, var.GetDataProviderParameters()));

                if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(dataProviderItemStructure.Type))
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(&" + dataProviderItem + "." + value + ",&" + dataProviderItem + "." + description + ")");
                }
                else
                {
                    sb.AppendLine("&" + filterVariableName + ".AddItem(&" + dataProviderItem + "." + value + ",&" + dataProviderItem + "." + description + ".ToString())");
                }

                // EndFor
                sb.AppendLine("EndFor");
            }

            // Restores the value parked in the main variable before the list was cleared. For
            // other data source kinds neither branch runs, so the list keeps only the optional
            // empty item before this assignment.
            sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
        }

        // Builds the Add event: a Do Case on EnabledFilters where the case for count k raises it
        // to k + 1, sets the new row's combo to 0 and resets that row's copies of every child. For
        // N = 2 this emits cases 0 and 1, then 'Case &EnabledFilters >= 2', which clamps the count
        // to 2 so a click at full capacity changes nothing. ShowEnabledFilters then updates combos
        // and visibility.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.Children.Count <= 0)
            {
                return null;
            }

            StringBuilder sb;
            int rows = this.GetOptionalFilterCount();

            sb = new StringBuilder();
            sb.AppendLine("Do Case");
            for (int row = 0; row < rows; row++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), row));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), row + 1));
                sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row + 1))));
                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    if (var.BasedOn == null || var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
                    {
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row + 1))));
                    }
                    else
                    {
                        sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row + 1))));
                    }
                }
            }
            sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), rows));
            sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), rows));
            sb.AppendLine("EndCase");
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Builds AddSavedAdvancedFilter, used by the restore code. Like Add it appends row k + 1
        // and clamps at N, but the new row's combo takes SelectedOption and the chosen child's
        // main value is copied into that row's copy. With SelectedOption = 3 and one row enabled,
        // row 2 gets option 3 and the third child's value.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            int filterCount = this.GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // When the collapsible section starts Closed, this opens it every time a saved filter
            // is appended, showing the inner table and switching the header to its open classes.
            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
            }

            sb.AppendLine("Do Case");
            for (int row = 0; row < filterCount; row++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), row));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), row + 1));
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row + 1)), this.GetVariableNameFromId("SelectedOption")));
                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    // The row copies are reset first, and the inner Do Case that follows
                    // overwrites only the copy of the selected child.
                    if (var.BasedOn == null || var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
                    {
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row + 1))));
                    }
                    else
                    {
                        sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row + 1))));
                    }
                }

                sb.AppendLine("Do Case");
                // option counts children in the order GetChildrenByType returns them, starting at
                // 1, matching the indexes used by the combo items and by the restore code.
                int option = 1;
                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row + 1)) + " = &" + var.GetEffectiveVariableName());
                    option++;
                }
                sb.AppendLine("EndCase");
            }
            sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), filterCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
            return sb.ToString();
        }

        // Builds the delete event of one row: decrement EnabledFilters, shift every later row's
        // combo value and child copies up by one, then reset the last row. Deleting row 1 with N =
        // 3 emits FilterOption1 = FilterOption2 and FilterOption2 = FilterOption3 with matching
        // copies for each child, then FilterOption3 = 0 and cleared row-3 copies. It ends with
        // ShowEnabledFilters and the parent grid's refresh code for a filter change.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));
            int filterCount = this.GetOptionalFilterCount();
            // Copying proceeds from the deleted row downward, so each row reads its successor
            // before that successor is overwritten.
            for (int filterNumber = row; filterNumber < filterCount; filterNumber++)
            {
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(filterNumber)), this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(filterNumber + 1))));
                foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterNumber)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterNumber + 1))));
                }
            }
            sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))));
            foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
            {
                if (var.BasedOn == null || var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
                {
                    sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
                }
                else
                {
                    sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
                }
            }
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // A combo change only needs the shared subroutine, which recomputes the other rows'
        // available options and switches the visible input of the changed row.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
        }

        // Builds ToggleSection when collapsible filters are enabled: if the inner table is visible
        // it is hidden and both header controls take the closed classes, otherwise the reverse.
        // Returns null when the setting is off.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if ((this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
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
            else
            {
                return null;
            }
        }

        #endregion

        #region IWebFormGenerator Members

        // Produces the HTML-style form: a group captioned with Title holding one inner table with
        // the optional empty-state row, one row per filter and the add row. With no children the
        // empty string is returned. This layout does not read the collapsible setting and always
        // uses the group.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

            StringBuilder sb = new StringBuilder();
            sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(WebForm.BeginTableRow());
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                sb.Append(WebForm.EndTableCell());
                sb.Append(WebForm.EndTableRow());
            }

            for (int filterRow = 1; filterRow <= GetOptionalFilterCount(); filterRow++)
            {
                AppendHTMLFormForFilterRow(sb, filterRow, settings);
            }

            AppendHTMLFormForAddButtonRow(sb, settings);

            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }

        // Each filter row is its own table, named through the row's dynamic control id, holding
        // the delete action, the option combo and one cell per child with that child's row copy.
        // Every copy is present in the layout; ShowEnabledFilters decides at run time which one is
        // visible.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));

            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            // A configured image turns the delete action into a clickable image with alt text and
            // tooltip; otherwise a captioned button is used. Both are bound to this row's
            // DeleteRow event.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imageOptions = new Dictionary<string, object>();
                imageOptions["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass,
                                                settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageOptions));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass,
                                                settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> variableOptions = new Dictionary<string, object>();
            sb.Append(WebForm.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, variableOptions));
            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                // Child copies reuse the child's attribute-section properties with no label, and
                // TransformDynamicControlInfoToStatic strips data-source settings; for dynamic
                // combo and list view children the item list is filled by the code from
                // AppendRefreshFilterDynamicContent.
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps, "None", null);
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

        // The add row holds a single action bound to the Add event, rendered as an image when one
        // is configured and as a captioned button otherwise; ShowEnabledFilters switches its
        // visibility.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> imageOptions = new Dictionary<string, object>();
                imageOptions["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass,
                                                                                settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageOptions));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass,
                                                        settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        #endregion

        #region Dynamic controls

        // Declares two dynamic controls per row, the row table and its delete action. For row 2
        // the ids are AdvancedFilterRow_2 and DeleteAction_2 with name patterns
        // {InternalName}_AdvancedFilterRow2 and {InternalName}_DeleteAction2.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            ICollection<ControlDefAttribute> dynamicControls = new Collection<ControlDefAttribute>();
            for (int filterNumber = 1; filterNumber <= this.GetOptionalFilterCount(); filterNumber++)
            {
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(filterNumber), ControlType_Enum.Dynamic,
                                                                        ControlVisibilityType_Enum.HiddenAndNotAssignable, this.GetControlNamePatternForFilterRow(filterNumber), true));
                dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(filterNumber), ControlType_Enum.Dynamic,
                                                                        ControlVisibilityType_Enum.HiddenAndNotAssignable, this.GetControlNamePatternForDeleteAction(filterNumber), true));
            }
            return dynamicControls;
        }

        #endregion

        #region IAbstractFormGenerator Members

        // Produces the abstract responsive layout. With collapsible filters on, a container table
        // holds a header section whose textblock raises ToggleSection on click, followed by the
        // filter content; it starts with the open header classes and the initialization code may
        // close it. Otherwise the content sits in a group captioned with Title. With no children
        // the empty string is returned.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> controlProperties = new Dictionary<string, object>();
                controlProperties["Event"] = this.GetEventNameFromId("ToggleSection");
                // The header text comes from the settings' AdvancedFiltersTitle, and the Event
                // entry makes a click on the textblock fire ToggleSection.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, controlProperties));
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
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));

                AppendAdvancedFiltersContent(settings, sb);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
            }

            return sb.ToString();
        }

        // Shared body of both abstract variants. The inner table is named GroupInnerTable, the
        // control whose visibility the toggle, initialization and restore code switch.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

            if (HasEmptyStateText())
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            AppendAbstractFormForAddButtonRow(sb, settings);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
        }

        // Abstract counterpart of AppendHTMLFormForFilterRow. Here the image action receives its
        // event, alt text and title through the options dictionary, and the option combo is placed
        // without a label.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> imageOptions = new Dictionary<string, object>();
                imageOptions["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
                imageOptions["alt"] = settings.RemoveFilterActionAlternateText;
                imageOptions["title"] = settings.RemoveFilterActionTooltip;

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageOptions));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass,
                                                        settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> variableOptions = new Dictionary<string, object>();
            variableOptions["labelPosition"] = "None";
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, variableOptions));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps, "None", null);
                TransformDynamicControlInfoToStatic(varProps);

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
        }

        // Rewrites a copied property set when its ControlType holds one of two specific integer
        // codes: the code is replaced by another and all data-source related keys are removed.
        // Neither replacement value equals the second code checked, so at most one rewrite
        // applies. A ControlType that is not a boxed int, or any other value, leaves the
        // dictionary unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool changedControlType = false;

                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 4)
                {
                    changedControlType = true;
                    varProps["ControlType"] = 0;
                }
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 7)
                {
                    changedControlType = true;
                    varProps["ControlType"] = 6;
                }

                if (changedControlType)
                {
                    string[] toDelete = new string[] {
                        "DataSourceFrom",
                        "DataProvider",
                        "DataProviderParameters",
                        "ControlItemValues",
                        "ControlItemDescription",
                        "DPItemValuesFieldSpecifier",
                        "DPItemDescriptionFieldSpecifier",
                        "ControlWhere",
                        "ControlRestrictedBy" ,
                        "FilterOperator",
                        "ControlSortDescription"};

                    // The keys are copied to an array first so entries can be removed without
                    // altering the collection being enumerated; listed keys that are absent are
                    // simply skipped.
                    foreach (string key in varProps.Keys.ToArray().Where((k) => toDelete.Contains(k)))
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // Abstract counterpart of AppendHTMLFormForAddButtonRow, with the Add event, alt text and
        // title passed through the image options.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> imageOptions = new Dictionary<string, object>();
                imageOptions["alt"] = settings.AddFilterActionAlternateText;
                imageOptions["title"] = settings.AddFilterActionTooltip;
                imageOptions["eventGX"] = this.GetEventNameFromId("Add");

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass,
                                                                                settings.AddFilterActionImage.EntityKey.ToString(), imageOptions));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass,
                                                        settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
        }

        #endregion

        // These four fixed style class names come in open and closed pairs for the header section
        // and its textblock; the initialization, toggle, restore and layout code apply them as
        // matching pairs.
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

        // Both the layouts and the visibility code test this, so the empty-state control exists
        // and is switched only when the text is non-empty.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(this.EmptyStateText);
        }

        #region Control/Event naming

        // Internal ids and name patterns for per-row items. The doubled braces are String.Format
        // escapes, so GetControlNamePatternForFilterRow(3) returns
        // {InternalName}_AdvancedFilterRow3. Declarations in the GetDynamic methods and lookups
        // through the GetNameFromId calls both use these helpers, so the ids agree.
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

        private string GetEventInternalIdForClickEvent(int i)
        {
            return String.Format("FilterOption{0}_Click", i);
        }

        private string GetEventNamePatternForClickEvent(int i)
        {
            // The click event pattern targets the row's combo variable itself, for row 2 giving
            // &{InternalName}_FilterOption2.Click.
            return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return String.Format("DeleteRow_{0}", i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
        }

        #endregion

        // The row count is the total number of children, so adding a child filter adds both one
        // selectable option and one more row; the per-row loops in this class run up to this
        // value.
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
