/*
 * Builds an advanced-filters panel for a form-designer grid. The panel has a fixed number of
 * filter rows. Each row has a combo that picks one of the child variable filters, an input per
 * child filter and a delete action, and one add action sits below the rows. The node declares the
 * numeric variables, per-row controls and events it needs. It then emits GeneXus event and
 * subroutine source as plain text, plus either classic HTML or responsive layout markup. At
 * runtime EnabledFilters counts the visible rows, FilterOption_i holds row i's chosen filter (0
 * for none) and SelectedOption is scratch space. The Add, AddSavedAdvancedFilter, delete and
 * combo-click code all run ShowEnabledFilters, which rebuilds the combos and the visibility. The
 * internal Append methods return code fragments into a caller's StringBuilder; they copy row
 * values into the filters' own variables and restore rows from them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using ResponsiveSizes = Artech.Genexus.Common.CustomTypes.ResponsiveSizes;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Implements the AdvancedFiltersNode
	/// </summary>
    [ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Visible, "{InternalName}_HeaderTextblock")]
    [ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Visible, "{InternalName}_HeaderSection")]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.Visible, "{InternalName}_EnabledFilters")]
    [NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible=false)]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Visible, "{InternalName}_EmptyStateTextblock")]
    [MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'E_{InternalName}_ToggleSection'")]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_{InternalName}_ShowEnabledFilters'")]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.Visible, "{InternalName}_SelectedOption")]
    [MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'E_{InternalName}_AddFilter'")]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_{InternalName}_AddSavedFilter'")]
    [ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Visible, "{InternalName}_AddAction")]
    [ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Visible, "{InternalName}_ContainerTable")]
    [ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Visible, "{InternalName}_ContainerGroup")]
    [ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Visible, "{InternalName}_GroupInnerTable")]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue,IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator,
                              IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
	    public override int GetHelpPageId()
	    {
            return 20593;
	    }

		// Panel caption shown in the group header or in the collapsible header textblock.
		// GetDefaultValue below answers with the designer settings' AdvancedFiltersTitle for this
		// property name.
		[BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Text shown while no filter row is enabled. When it is null or empty, HasEmptyStateText
        // is false, and neither the textblock nor its visibility lines are generated.
        // GetDefaultValue supplies AdvancedFiltersEmptyStateText as its default.
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public string EmptyStateText
        {
            get { return GetPropertyValue<string>("EmptyStateText"); }
            set { SetPropertyValue("EmptyStateText", value); }
        }

        // Resolves defaults for the two text properties by name from the form's
        // WebPanelDesignerSettings; any other name yields null. The return value reports whether a
        // non-null default was found, so a settings value that is null also makes it return false.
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

        // Rejects the node at the first failing check. The root web form must use smooth UX, and
        // the enclosing grid must not be an SDT grid. Each error carries a FormDesignerPosition
        // for this node.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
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

        // Declares one dynamic FilterOption_i variable per row, numbered from 1 to
        // GetOptionalFilterCount. The internal ids built here are the same keys that GetVariables,
        // the layouts and the generated events use. With three rows this yields FilterOption_1 to
        // FilterOption_3, named by the patterns {InternalName}_FilterOption1 to
        // {InternalName}_FilterOption3.
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            var vars = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                vars.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Visible, this.GetVariableNamePatternForFilterOption(i), true));
            }
            return vars;
        }
        // Supplies the numeric definitions behind the declared variables. Because this is an
        // iterator, it runs lazily as the caller enumerates. It yields EnabledFilters and
        // SelectedOption once, then one FilterOption_i per row with its ControlType property set
        // to 0. With no children it yields nothing, matching the empty collection
        // GetDynamicVariables returns then.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (GetOptionalFilterCount() > 0)
            {
                Jalnora.Genexus.Common.Variable variable;
                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                // The FormVariable ids here match the VariableDef ids EnabledFilters and
                // SelectedOption declared on the class.
                yield return new FormVariable(variable, "EnabledFilters");

                variable = new Jalnora.Genexus.Common.Variable(varPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "SelectedOption");

                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    variable = new Jalnora.Genexus.Common.Variable(varPart);
                    variable.Type = eDBType.NUMERIC;
                    variable.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(variable, this.GetVariableInternalIdForFilterOption(i));
                }
            }
        }

        // Declares two events per row. DeleteRow_i is a quoted user event, and
        // FilterOption{i}_Click is bound to the click of that row's combo variable. GetMethod maps
        // these same ids back to generated bodies.
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            var methods = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methods.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, this.GetEventNamePatternForDeleteEvent(i), true));
                methods.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, this.GetEventNamePatternForClickEvent(i), true));
            }
            return methods;
        }
        
        // Scans the per-row ids first. A delete id yields the row-shifting delete body for that
        // row, and a click id yields the shared ShowEnabledFilters call whatever the row. Ids not
        // matched here, such as the statically declared Add or ToggleSection, fall through to the
        // base implementation.
        public override string GetMethod(MethodDefAttribute method)
        {
            int i;
            for(i = 1; i <= GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == this.GetEventInternalIdForDeleteEvent(i))
                {
                    return GenerateDeleteFilterRowEvent(i);
                }
                else if (method.InternalId == this.GetEventInternalIdForClickEvent(i))
                {
                    return GenerateFilterOptionClickEvent();
                }
            }
            return base.GetMethod(method);
        }

        // No generated method takes parameters, and KeepUserParameters returning false means
        // user-edited parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #region Events

        // Builds the code that turns row values into the filters' own variables. First every child
        // filter's effective variable is reset, to False for Boolean-based ones and SetEmpty
        // otherwise, so a filter that no row selects contributes nothing. Then each row gets a Do
        // Case on its FilterOption value that copies the matching child's row variable. Example
        // with children A and B: row 2 choosing option 2 emits a Case testing FilterOption_2's
        // variable = 2, followed by assigning B's row-2 variable to B's effective variable.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFilter = optionalFilters[i];
                // BasedOn may be null; then the Boolean test is skipped and SetEmpty is emitted.
                if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(model) == eDBType.Boolean)
                {
                    sb.AppendLine(String.Concat("&", optionalFilter.GetEffectiveVariableName(), " = False"));
                }
                else
                {
                    sb.AppendLine(String.Concat("&", optionalFilter.GetEffectiveVariableName(), ".SetEmpty()"));
                }
            }
            // Rows are emitted in order, so if two rows held the same option the later row's value
            // would win. ShowEnabledFilters keeps options chosen by earlier rows out of later
            // rows' combos.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    // Case values are 1-based positions among the VariableNode children, the same
                    // numbers used as combo item values.
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine(String.Concat("&", optionalFilter.GetEffectiveVariableName(), " = &", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i))));
                }
                sb.AppendLine("EndCase");
            }
        }

        // Emits start-up code, only when there are rows. It sets enabled rows to zero and runs
        // ShowEnabledFilters, so only the empty state and the add action show. It collapses the
        // section unless collapsible filters start Open, and it zeroes every row's option.
        // ShowEnabledFilters runs before the options are zeroed, so it works from whatever values
        // they hold at that point.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                sb.AppendLine();
                sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("EnabledFilters"), " = 0"));
                sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("ShowEnabledFilters")));

                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                // Every start state other than Open collapses here. With OpenIfFiltersApplied,
                // GenerateAddSavedFilterSubroutine reopens the section whenever it restores a row.
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
                {
                    sb.AppendLine(String.Concat(this.GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                    sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", this.GetClosedHeaderSectionClass()));
                    sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", this.GetClosedHeaderTextblockClass()));
                }
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine(String.Concat("&", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), " = 0"));
                }
            }
        }

        // Restores rows from filter values already present. For each child, in child order, whose
        // effective variable is not empty, SelectedOption is set to its 1-based position and
        // AddSavedAdvancedFilter is run. Example: if only the second child holds a value, one call
        // runs with SelectedOption = 2, and EnabledFilters goes from 0 to 1 when the
        // before-initialization code has zeroed it.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode optionalFilter = optionalFilters[i];
                sb.AppendLine(String.Concat("If not &", optionalFilter.GetEffectiveVariableName(), ".IsEmpty()"));
                sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedOption"), " = ", (i + 1).ToString()));
                
                sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("AddSavedAdvancedFilter")));
                sb.AppendLine("EndIf");
            }
        }

        // Body of the ShowEnabledFilters subroutine, or null when there are no rows. The order
        // matters. Combos are rebuilt and duplicate choices cleared first. Then rows are shown or
        // hidden from EnabledFilters. Then each row shows the input of its option, reading the
        // FilterOption values that the first part may have reset.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                StringBuilder sb = new StringBuilder();
                VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
                this.AppendFilterOptionVariableInitialization(sb, optionalFilters);
                this.AppendFilterRowVisibilityInitialization(sb);
                this.AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
                return sb.ToString();
            }
            return null;
        }

        // For each row i, rebuilds the option combo while keeping its selection. The current value
        // is parked in SelectedOption, the list is cleared, item 0 gets the settings' empty text,
        // and child j becomes item j+1. From row 2 on, an item is added only if no earlier row
        // already chose it. The parked value is restored only under the same test; otherwise the
        // row falls back to 0. Example: rows 1 and 2 both holding 2 leaves row 1 at 2 and resets
        // row 2 to 0, with item 2 missing from row 2's list.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                string filterOptionName = this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i));
                sb.AppendLine(String.Concat("&", this.GetVariableNameFromId("SelectedOption"), " = &", filterOptionName));
                sb.AppendLine(String.Concat("&", filterOptionName, ".Clear()"));
                sb.AppendLine(String.Concat("&", filterOptionName, ".AddItem(0, \"", settings.AdvancedFilterComboEmptyItemText, "\")"));
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // Row 1 sees every option unconditionally because no row comes before it.
                    if (i != 1)
                    {
                        // For row 3 and child index 1, this produces two tests, FilterOption_1's
                        // variable <> 2 and FilterOption_2's variable <> 2, which the If line
                        // joins with and.
                        string[] optionConditions = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            optionConditions[k - 1] = String.Format("&{0} <> {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k)), j + 1);
                        }
                        sb.AppendLine(String.Concat("If ", String.Join(" and ", optionConditions)));
                    }
                    // Description is inserted between quotes exactly as stored.
                    sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, j + 1, optionalFilters[j].Description));
                    if (i != 1)
                    {
                        sb.AppendLine("EndIf");
                    }
                }
                if (i == 1)
                {
                    sb.AppendLine(String.Concat("&", filterOptionName, " = &", this.GetVariableNameFromId("SelectedOption")));
                }
                else
                {
                    // When SelectedOption is 0, an earlier row at 0 fails the test and the Else
                    // also gives 0, so an empty choice stays empty either way.
                    string[] selectedConditions = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        selectedConditions[k - 1] = String.Concat("&", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k)), " <> &", this.GetVariableNameFromId("SelectedOption"));
                    }
                    sb.AppendLine(String.Concat("If ", String.Join(" and ", selectedConditions)));
                    sb.AppendLine(String.Concat("&", filterOptionName, " = &", this.GetVariableNameFromId("SelectedOption")));
                    sb.AppendLine("Else");
                    sb.AppendLine(String.Concat("&", filterOptionName, " = 0"));
                    sb.AppendLine("EndIf");
                }
            }
        }

        // Emits a Do Case over EnabledFilters with one branch per possible count. In branch i,
        // rows 1 to i are visible, the empty-state textblock only when i is 0, and the add action
        // only while i is below the row count. Example with three rows and EnabledFilters = 2:
        // rows 1 and 2 show, row 3 hides and Add stays visible. bool.ToString writes True or
        // False, which go into the emitted code as literals.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            // Starts at 0, unlike the row loops, so the no-rows-enabled state has its own branch.
            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                if (this.HasEmptyStateText())
                {
                    sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i==0).ToString()));
                }
                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
                }
                sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (this.GetOptionalFilterCount()!=i).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, first hides that row's input for every child. Then a Do Case on the row's
        // option refreshes the matching child's dynamic list and shows only that child's input. A
        // row whose option is 0 matches no branch and so shows no input.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    sb.AppendLine(String.Concat("&", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), ".Visible = False"));
                }
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
                    sb.AppendLine(String.Concat("&", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), ".Visible = True"));
                }
                sb.AppendLine("EndCase");
            }
        }


        // Runs only for a child whose ControlInfoNode is a dynamic combo or dynamic list box, and
        // refills that child's row-specific list in the emitted code. The row value is held in the
        // child's effective variable across Clear and copied back at the end. The effective
        // variable is left holding the row value, which AppendGridRefreshCode rewrites from the
        // rows.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode controlInfoNode = var.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null && (controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicComboBox || controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicListBox))
            {
                KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
                string rowVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
                sb.AppendLine(String.Concat("&", var.GetEffectiveVariableName(), " = &", rowVariableName));
                sb.AppendLine(String.Concat("&", rowVariableName, ".Clear()"));
                // The optional empty item uses the row variable's null value as its key and the
                // control's EmptyItemText as its caption.
                if (controlInfoNode.EmptyItem)
                {
                    sb.AppendLine(String.Concat("&", rowVariableName, ".AddItem(nullvalue(&", rowVariableName, "), \"", controlInfoNode.EmptyItemText, "\")"));
                }

                ATT.DataSourceFrom_Enum dataSourceFrom = controlInfoNode.DataSourceFrom;
                // Attribute source: emits a For Each over the value and description attributes,
                // optionally ordered by the description. It adds one where line per
                // semicolon-separated condition, trimmed, with blank pieces dropped, so "A > 1; ;B
                // < 5" gives two where lines.
                if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute valueAttribute = controlInfoNode.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                    Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = controlInfoNode.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
                    sb.AppendLine("For Each");
                    if (controlInfoNode.SortDescriptions)
                    {
                        sb.AppendLine(String.Concat("order ", descriptionAttribute.Name));
                    }
                    if (controlInfoNode.Conditions != null && controlInfoNode.Conditions.Data != null)
                    {
                        IEnumerable<string> conditions = controlInfoNode.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
                        foreach (string condition in conditions)
                        {
                            sb.AppendLine(String.Concat("where ", condition));
                        }
                    }
                    // A non-string description gets ToString() in the emitted call, so the caption
                    // passed to AddItem is text.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttribute.Type))
                    {
                        sb.AppendLine(String.Concat("&", rowVariableName, ".AddItem(", valueAttribute.Name, ",", descriptionAttribute.Name, ")"));
                    }
                    else
                    {
                        sb.AppendLine(String.Concat("&", rowVariableName, ".AddItem(", valueAttribute.Name, ",", descriptionAttribute.Name, ".ToString())"));
                    }
                    sb.AppendLine("EndFor");
                }
                else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
                {
                    // Data provider source: the description item is found by case-insensitive name
                    // match among the root items of the provider's OutputSDT. The emitted loop
                    // walks the provider's output into the control's DataProviderSdtItem variable,
                    // passing the stored parameter text trimmed, or an empty argument list when
                    // there is none.
                    Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)controlInfoNode.DataProvider.GetKBObject(model);
                    string loopVar = controlInfoNode.GetVariableNameFromId("DataProviderSdtItem");
                    Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                    SDTItem descriptionItem = (SDTItem)((IEnumerable<IStructureItem>)outputSdt.SDTStructure.Root.Items).FirstOrDefault(i => i.Name.ToLower() == controlInfoNode.DataProviderItemDescriptions.ToLower());

                    if (controlInfoNode.Parameters != null && controlInfoNode.Parameters.Data != null)
                    {
                        sb.AppendLine(String.Concat("For &", loopVar, " in ", dataProvider.Name, "(", controlInfoNode.Parameters.Data.Trim(), ")"));
                    }
                    else
                    {
                        sb.AppendLine(String.Concat("For &", loopVar, " in ", dataProvider.Name, "()"));
                    }
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
                    {
                        sb.AppendLine(String.Concat("&", rowVariableName, ".AddItem(&", loopVar, ".", controlInfoNode.DataProviderItemValues, ",&", loopVar, ".", controlInfoNode.DataProviderItemDescriptions, ")"));
                    }
                    else
                    {
                        sb.AppendLine(String.Concat("&", rowVariableName, ".AddItem(&", loopVar, ".", controlInfoNode.DataProviderItemValues, ",&", loopVar, ".", controlInfoNode.DataProviderItemDescriptions, ".ToString())"));
                    }
                    sb.AppendLine("EndFor");
                }
                sb.AppendLine(String.Concat("&", rowVariableName, " = &", var.GetEffectiveVariableName()));
            }
        }

        // Body of the Add event, or null when there are no rows. A Do Case on EnabledFilters
        // handles each current count i below the row count: it raises the count to i+1 and clears
        // the newly revealed row, setting its option to 0 and resetting each child's row variable.
        // A count already at or above the row count is clamped to it, so Add never reveals more
        // rows than exist. Example with three rows and EnabledFilters = 1: the count becomes 2 and
        // row 2 is cleared before ShowEnabledFilters redraws.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                int optCount = this.GetOptionalFilterCount();
                KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");
                for (int i = 0; i < optCount; i++)
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                    foreach (VariableNode child in this.GetChildrenByType<VariableNode>())
                    {
                        if (child.BasedOn != null && child.BasedOn.GeteDBType(model) == eDBType.Boolean)
                        {
                            sb.AppendLine(String.Format("&{0} = False", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                        else
                        {
                            sb.AppendLine(String.Format("&{0}.SetEmpty()", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                        }
                    }
                }
                sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optCount));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optCount));
                sb.AppendLine("EndCase");
                sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
                return sb.ToString();
            }
            return null;
        }

        // Body of AddSavedAdvancedFilter, which appends a row preset to SelectedOption instead of
        // an empty one. The new row's option takes SelectedOption and its child variables are
        // reset. An inner Do Case then copies the chosen child's effective variable into that
        // child's new-row variable. With collapsible filters set to OpenIfFiltersApplied, it first
        // reopens the section that the before-initialization code closed.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
            int optCount = this.GetOptionalFilterCount();
            KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
            StringBuilder sb = new StringBuilder();

            if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenIfFiltersApplied)
            {
                sb.AppendLine(String.Concat(this.GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", this.GetOpenHeaderSectionClass()));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", this.GetOpenHeaderTextblockClass()));
            }
            sb.AppendLine("Do Case");
            for (int i = 0; i < optCount; i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));
                foreach (VariableNode child in this.GetChildrenByType<VariableNode>())
                {
                    if (child.BasedOn != null && child.BasedOn.GeteDBType(model) == eDBType.Boolean)
                    {
                        sb.AppendLine(String.Format("&{0} = False", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                    else
                    {
                        sb.AppendLine(String.Format("&{0}.SetEmpty()", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }
                sb.AppendLine("Do Case");
                // option counts the VariableNode children from 1 in the same order as the combo
                // items, so SelectedOption n copies the n-th child's value.
                int option = 1;
                foreach (VariableNode child in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), option));
                    sb.AppendLine(String.Concat("&", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1)), " = &", child.GetEffectiveVariableName()));
                    option++;
                }
                sb.AppendLine("EndCase");
            }
            // When every row is already in use, the count is only clamped, so the saved value is
            // not placed in any row.
            sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optCount));
            sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optCount));
            sb.AppendLine("EndCase");
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

            return sb.ToString();
        }

        // Body of DeleteRow_row. It lowers EnabledFilters, shifts every later row up by one (its
        // option and each child's row value), then clears the last row, so the visible rows stay
        // packed from row 1. Example with three rows: deleting row 1 moves row 2 into row 1 and
        // row 3 into row 2, then resets row 3. Deleting row 3 skips the shift and only resets it.
        // ShowEnabledFilters then redraws, and the parent grid's refresh-after-filter-change code
        // is appended.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
            sb.AppendLine(String.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));
            int optCount = this.GetOptionalFilterCount();
            for (int i = row; i < optCount; i++)
            {
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (VariableNode child in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("&{0} = &{1}", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i)), child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }
            // optCount is at least 1 here, because GetMethod only maps delete ids for rows that
            // exist.
            sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(optCount))));
            foreach (VariableNode child in this.GetChildrenByType<VariableNode>())
            {
                if (child.BasedOn != null && child.BasedOn.GeteDBType(model) == eDBType.Boolean)
                {
                    sb.AppendLine(String.Format("&{0} = False", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(optCount))));
                }
                else
                {
                    sb.AppendLine(String.Format("&{0}.SetEmpty()", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(optCount))));
                }
            }
            sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // Every row's combo click runs the same body. Changing one row's option can change which
        // items later rows offer, so the whole ShowEnabledFilters redraw is reused.
        private string GenerateFilterOptionClickEvent()
        {
            return String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
        }

        // Body of ToggleSection, emitted only when collapsible filters are enabled, otherwise
        // null. It flips GroupInnerTable's visibility and swaps both header classes between the
        // open and closed theme classes.
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
            if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(String.Concat("If ", this.GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", this.GetClosedHeaderSectionClass()));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", this.GetClosedHeaderTextblockClass()));
                sb.AppendLine("Else");
                sb.AppendLine(String.Concat(this.GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", this.GetOpenHeaderSectionClass()));
                sb.AppendLine(String.Concat(this.GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", this.GetOpenHeaderTextblockClass()));
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        #endregion

        #region classic webpanel

        // Classic web form markup: a titled group holding one inner table, with an optional
        // empty-state row, one row per filter and the add row. Returns an empty string when there
        // are no rows. The control and variable names used here come from the same ids the
        // generated events address.
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));

                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));
                if (this.HasEmptyStateText())
                {
                    sb.Append(WebForm.BeginTableRow());
                    sb.Append(WebForm.BeginTableCell());
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                    sb.Append(WebForm.EndTableCell());
                    sb.Append(WebForm.EndTableRow());
                }
                int i = 0;
                for (i = 1; i <= GetOptionalFilterCount(); i++)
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

        // Renders row i as its own inner table named from AdvancedFilterRow_i, the control whose
        // visibility ShowEnabledFilters toggles. Hiding it therefore hides the delete action, the
        // combo and the inputs together. The delete action is an image when the settings give one
        // and a button otherwise, and both raise DeleteRow_i.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> actionProps = new Dictionary<string, object>();
                actionProps["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, actionProps));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());

            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> varProps = new Dictionary<string, object>();
            // The combo is given no ControlInfo; its items come from the AddItem calls emitted by
            // ShowEnabledFilters.
            sb.Append(WebForm.Variable((string)this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (ControlInfo)null, varProps));
            sb.Append(WebForm.EndTableCell());

            // Each child filter gets a cell for its row-i variable, with the label suppressed and
            // its ControlType rewritten by TransformDynamicControlInfoToStatic.
            foreach (VariableNode child in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> childProps = child.GetPropertiesForAttributesSectionVariable();
                child.AppendAbstractSpecificProperties(childProps);
                childProps["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(childProps);
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.Variable((string)child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i)), (string)null, (ControlInfo)null, childProps));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Add row: an image when AddFilterActionImage is set and a button otherwise, both wired to
        // the Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> imageControlProperties = new Dictionary<string, object>();
                imageControlProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageControlProperties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }
        #endregion

        #region abstract webpanel

        // Declares two dynamic controls per row, the row table and its delete action, whose ids
        // the layouts and the visibility code reference. Example for row 2: AdvancedFilterRow_2
        // with pattern {InternalName}_AdvancedFilterRow2, and DeleteAction_2 with pattern
        // {InternalName}_DeleteAction2.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            Collection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Visible, GetControlNamePatternForFilterRow(i), true));
                controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Visible, GetControlNamePatternForDeleteAction(i), true));
            }
            return controls;
        }

        // Responsive layout counterpart of GetWebForm, returning an empty string when there are no
        // rows. With collapsible filters the content sits under a header section whose textblock
        // raises ToggleSection. The header is laid out with the open classes, and the runtime
        // start-up code closes it when the start state asks for that. Otherwise a titled group
        // wraps the same content.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.GetOptionalFilterCount() > 0)
            {
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    Dictionary<string, object> props = new Dictionary<string, object>();
                    props["Event"] = this.GetEventNameFromId("ToggleSection");
                    sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), Title, props));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    this.AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());
                }
                else
                {
                    sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
                    this.AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndGroup());
                }
                return sb.ToString();
            }
            return string.Empty;
        }

        // Shared body of both responsive variants. It is the GroupInnerTable that ToggleSection
        // shows or hides, holding the optional empty-state row, the filter rows and the add row.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("GroupInnerTable"), null));
            if (this.HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                this.AppendAbstractFormForFilterRow(sb, i, settings);
            }
            this.AppendAbstractFormForAddButtonRow(sb, settings);
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Responsive version of row i. The image delete action gets its event, alt text and
        // tooltip through the eventGX, alt and title properties, while the button form takes the
        // event name as an argument. The combo is rendered with no label.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> actionProps = new Dictionary<string, object>();
                actionProps["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
                actionProps["alt"] = settings.RemoveFilterActionAlternateText;
                actionProps["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), actionProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());

            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> props = new Dictionary<string, object>();
            props["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable((string)this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (ControlInfo)null, props));
            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode child in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> childProps;
                childProps = child.GetPropertiesForAttributesSectionVariable();
                child.AppendAbstractSpecificProperties(childProps);
                childProps["labelPosition"] = "None";
                this.TransformDynamicControlInfoToStatic(childProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.Variable((string)child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i)), (string)null, string.Empty, (ControlInfo)null, childProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Rewrites a child's control properties for its per-row copy: ControlType 4 becomes 0 and
        // 7 becomes 6. Only when one of these rewrites happened are the data-source, item, where,
        // restriction, filter-operator and sort keys removed. The rows' list items are instead
        // loaded by the code AppendRefreshFilterDynamicContent emits. The ControlType value must
        // be a boxed int, or the unboxing cast throws.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool isDynamic = false;
                if ((int)varProps["ControlType"] == 4)
                {
                    isDynamic = true;
                    varProps["ControlType"] = 0;
                }
                if ((int)varProps["ControlType"] == 7)
                {
                    isDynamic = true;
                    varProps["ControlType"] = 6;
                }
                if (isDynamic)
                {
                    string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
                    // Keys are copied into an array before removal, because a Dictionary cannot be
                    // modified while its Keys are being enumerated.
                    foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(key);
                    }
                }
            }
        }

        // Responsive add row; the image form carries alt, title and the Add event in its property
        // dictionary.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> actionProps = new Dictionary<string, object>();
                actionProps["alt"] = settings.AddFilterActionAlternateText;
                actionProps["title"] = settings.AddFilterActionTooltip;
                actionProps["eventGX"] = this.GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), actionProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        #endregion

        #region Control Ids

        
        // Theme class names for the collapsible header. The Closed pair is set when the inner
        // table is hidden and the Open pair when it is shown, and the layout starts with the Open
        // pair.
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
        private bool HasEmptyStateText()
        {
            return !string.IsNullOrEmpty(this.EmptyStateText);
        }
        // Each row element has an internal id and a name pattern, and the node's FromId helpers
        // look names up by the id. Doubled braces in String.Format emit a literal {InternalName}
        // placeholder, so row 2 gives AdvancedFilterRow_2 and {InternalName}_AdvancedFilterRow2.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return (String.Format("AdvancedFilterRow_{0}", i));
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return (String.Format("{{InternalName}}_AdvancedFilterRow{0}", i));
        }
        private string GetControlInternalIdForDeleteAction(int i)
        {
            return (String.Format("DeleteAction_{0}", i));
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return (String.Format("{{InternalName}}_DeleteAction{0}", i));
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            return (String.Format("FilterOption_{0}", i));
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return (String.Format("{{InternalName}}_FilterOption{0}", i));
        }
        // The click pattern names an event on the row's combo variable,
        // &{InternalName}_FilterOption{i}.Click, rather than a quoted user event.
        private string GetEventInternalIdForClickEvent(int i)
        {
            return (String.Format("FilterOption{0}_Click", i));
        }

        private string GetEventNamePatternForClickEvent(int i)
        {
            return (String.Format("&{{InternalName}}_FilterOption{0}.Click", i));
        }

        // Delete events are quoted user events, 'E_{InternalName}_DeleteRow{i}', raised by the
        // row's delete action.
        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return (String.Format("DeleteRow_{0}", i));
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return (String.Format("'E_{{InternalName}}_DeleteRow{0}'", i));
        }

        // Row count used by every loop above. It counts all children, while the combo options and
        // per-row inputs come only from the VariableNode children.
        internal int GetOptionalFilterCount()
        {
            return this.Children.Count;
        }

        #endregion
    }
}
