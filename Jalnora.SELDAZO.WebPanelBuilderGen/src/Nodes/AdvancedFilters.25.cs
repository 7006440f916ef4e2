/*
 * Generates the advanced-filters section of a smooth-UX web panel grid: a form with one row per
 * child filter variable, and the event and subroutine code that lets the end user add, choose,
 * remove and restore filter rows at run time. Row i has a FilterOption_i combo, a delete action
 * and one row-specific variable per VariableNode child. The combo value j+1 picks the j-th child,
 * and 0 picks none. EnabledFilters holds how many rows are visible, and SelectedOption is scratch
 * space. The Add, saved-filter, delete and click code all end by calling ShowEnabledFilters, which
 * rebuilds the combos and visibility, while the internal Append methods emit code that resets
 * filters, restores saved values as rows and copies row values back into each child's own
 * variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using System.Collections.ObjectModel;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Error;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Static controls, methods and variables are declared here with {InternalName} name patterns.
	// Per-row members can't be declared statically, because their number follows the child count,
	// so GetDynamicControls, GetDynamicMethods and GetDynamicVariables add them.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false )]
    [ControlDef("HeaderTextblock", ControlType_Enum.None, ControlVisibilityType_Enum.WebOnly,"{InternalName}_HeaderTextblock")]
    [ControlDef("HeaderSection", ControlType_Enum.None, ControlVisibilityType_Enum.WebOnly,"{InternalName}_HeaderSection")]
    [ControlDef("ContainerTable", ControlType_Enum.None, ControlVisibilityType_Enum.WebOnly, "{InternalName}_ContainerTable")]
    [ControlDef("EmptyStateTextblock", ControlType_Enum.None, ControlVisibilityType_Enum.WebOnly, "{InternalName}_EmptyStateTextblock")]
    [ControlDef("Group", ControlType_Enum.None, ControlVisibilityType_Enum.WebOnly, "{InternalName}_ContainerGroup")]
    [ControlDef("GroupInnerTable", ControlType_Enum.None, ControlVisibilityType_Enum.WebOnly, "{InternalName}_GroupInnerTable")]
    [MethodDef("ToggleSection", MethodType_Enum.None, MethodVisibilityType_Enum.WebOnly, "'E_{InternalName}_ToggleSection'")]
    [MethodDef("Add", MethodType_Enum.None, MethodVisibilityType_Enum.WebOnly, "'E_{InternalName}_AddFilter'")]
    [ControlDef("AddAction", ControlType_Enum.None, ControlVisibilityType_Enum.WebOnly, "{InternalName}_AddAction")]
    [VariableDef("SelectedOption", VariableVisibilityType_Enum.WebOnly, "{InternalName}_SelectedOption")]
    [VariableDef("EnabledFilters", VariableVisibilityType_Enum.WebOnly, "{InternalName}_EnabledFilters")]
    [MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebOnly, "'E_{InternalName}_ShowEnabledFilters'")]
    [MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WebOnly, "'E_{InternalName}_AddSavedFilter'")]
    public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator
    {
		#region NodeProperties

        // Caption of the filter group in both the HTML form and the non-collapsible responsive
        // layout. Its initial value comes from the designer settings through GetDefaultValue.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string Title
        {
            get { return this.GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        // When null or empty, HasEmptyStateText is false, so neither form emits the empty-state
        // textblock and the visibility code never refers to it.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public string EmptyStateText
        {
            get { return this.GetPropertyValue<string>("EmptyStateText"); }
            set { this.SetPropertyValue("EmptyStateText", value); }
        }
        #endregion

		#region Implementations of INodeGetDefaultValue

		/// <summary>
		/// This function will be called on the creation of the node, for each attribute marked with [BaseDesignerNodeDefaultValueResolver(null)]. 
		/// 
		/// It defines the value with which the attribute/property will be initialized.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="properties"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
		    // Both defaults are read from the WebPanelDesignerSettings of the owning form designer
		    // part when the node is created.
		    switch (propertyName)
		    {
		        case "Title":
		            value = (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle);
		            break;
                case "EmptyStateText":
                    value = (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText);
                    break;
		        default:
		            value = null;
		            break;
		    }
		    // Only a non-null value counts as a default, so an unknown property name or a null
		    // setting both return false.
		    return (value != null);
		}

		#endregion

		/// <summary>
		/// Internal validations required before add the node
		/// </summary>
		/// <param name="output"></param>
		/// <returns></returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
            // The || short-circuits, so the cast to WebFormNode runs only after the type test has
            // passed. A root that isn't a web form, or one without smooth UX, is rejected.
            if ((!(this.FormDesignerPart.RootElement is WebFormNode)) || (!((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX()))
            {
		        output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.ErrorOnly, new FormDesignerPosition(this)));
                return false;
            }
		    // The parent grid's type decides the outcome. SDT-based grids are rejected with an
		    // error at this node's position.
		    if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
		    {
		        output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.ErrorOnly, new FormDesignerPosition(this)));
		        return false;
		    }
		    return true;
		}

		// Adds one FilterOption definition per row, for i from 1 to the child count. For example,
		// 3 children give internal IDs FilterOption_1 to FilterOption_3, with name patterns ending
		// _FilterOption1 to _FilterOption3.
		public System.Collections.Generic.ICollection<VariableDef> GetDynamicVariables()
		{
			Collection<VariableDef> variables = new Collection<VariableDef>();
            int count = GetOptionalFilterCount();
			for (int i = 1; i <= count; i++)
				variables.Add(new VariableDef(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.WebOnly, GetVariableNamePatternForFilterOption(i)));

			return variables;
		}

		public System.Collections.Generic.IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Lazy iterator: with no children it yields nothing, which matches the empty form
			// returned by GetWebForm and GetAbstractWebForm.
			if (this.Children.Count > 0)
			{
                // EnabledFilters and SelectedOption are both decimal counters or option numbers,
                // never text.
                Variable variable = new Variable(varPart);
                variable.Type = eDBType.DECIMAL;
				yield return new FormVariable(variable, "EnabledFilters");
                variable = new Variable(varPart);
                variable.Type = eDBType.DECIMAL;
				yield return new FormVariable(variable, "SelectedOption");
				// Each row's option variable is a decimal whose ControlType property is set to 0,
				// keyed by the same FilterOption_i ID that GetDynamicVariables declares.
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
	                variable = new Variable(varPart);
	                variable.Type = eDBType.DECIMAL;
	                variable.SetPropertyValue("ControlType", 0);
	                yield return new FormVariable(variable, this.GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Two methods per row: a user event 'E_{InternalName}_DeleteRow{i}' for the row's delete
		// action, and a Click event on the row's option variable. GetMethod maps both IDs back to
		// generated code.
		public ICollection<MethodDef> GetDynamicMethods()
		{
            Collection<MethodDef> methods = new Collection<MethodDef>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                methods.Add(new MethodDef(this.GetEventInternalIdForDeleteEvent(i), MethodType_Enum.None, MethodVisibilityType_Enum.WebOnly, this.GetEventNamePatternForDeleteEvent(i)));
                methods.Add(new MethodDef(this.GetEventInternalIdForClickEvent(i), MethodType_Enum.None, MethodVisibilityType_Enum.WebOnly, this.GetEventNamePatternForClickEvent(i)));
            }
            return methods;
		}

		// Scans the rows for a matching ID. Delete IDs get row-specific shifting code, while every
		// click ID gets the same ShowEnabledFilters call. Any other method, including the
		// statically declared ones, is passed to the base implementation.
		public override string GetMethod(MethodDef method)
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

        // No parameter list is supplied for any method of this node, and user-edited parameters
        // are not kept (KeepUserParameters returns false).
        public string GetMethodParameters(MethodDef method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDef methodDef)
        {
            return false;
        }

        // Emits code that first resets each child's own variable and then refills it from
        // whichever row picked that child. Option numbers are child indexes plus 1 in
        // GetChildrenByType order, the same numbering the combos, AddSavedAdvancedFilter and the
        // after-change code use, so the child order must stay consistent across all of them.
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            var children = this.GetChildrenByType<VariableNode>().ToArray();

            foreach (var child in children)
            {
                // Boolean-based children are reset to False. All others, including children
                // without BasedOn, use SetEmpty().
                if ((child.BasedOn != null) && (child.BasedOn.GeteDBType(this.GetKBModel()) == Jalnora.Genexus.Common.eDBType.Boolean))
                    sb.AppendLine("&" + child.GetEffectiveVariableName() + " = False");
                else
                    sb.AppendLine("&" + child.GetEffectiveVariableName() + ".SetEmpty()");
            }

            // For each row, the code does a Do Case on the row option. Example with children A and
            // B, where row 1 has option 2: only "Case ... = 2" matches, giving &B = &B's row-1
            // variable. A row with option 0 matches no case and copies nothing.
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int j = 0; j < children.Length; j++)
                {
                    sb.AppendLine("Case &{0} = {1}"._Format(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    sb.AppendLine("&" + children[j].GetEffectiveVariableName() + " = &" + children[j].GetVariableNameFromId(children[j].GetVariableInternalIdForOptionalFilter(i)));
                }
                sb.AppendLine(@"EndCase");
            }
        }

        // Emits nothing when there are no children. Otherwise the code sets EnabledFilters to 0
        // and calls ShowEnabledFilters, so every row hides and the empty state shows. It then
        // collapses the section if required, and last sets every row option to 0.
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // The collapsible section starts closed for every start state except AlwaysOpened:
                // the inner table is hidden and the header gets the closed classes.
                if (settings.GenerateCollapsibleAdvancedFilters && (settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.AlwaysOpened))
                {
                    sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
                    sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
                }
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }

        // For each child whose own variable already holds a value, the code sets SelectedOption to
        // that child's 1-based index and calls AddSavedAdvancedFilter, which appends a row for it.
        // Example: with children A, B and C where only C is filled, one row is added with option
        // 3.
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            var children = this.GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < children.Length; i++)
            {
                VariableNode child = children[i];
                sb.AppendLine("If not &" + child.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = " + (i + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
                sb.AppendLine(@"EndIf");
            }
        }

        // Body of ShowEnabledFilters, built in three passes whose order matters. The combos are
        // rebuilt first, because that pass may reset a duplicate option to 0. Rows are then shown
        // or hidden from EnabledFilters. Last, the variable that each row's option now picks is
        // shown. Returns null when there are no children.
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            if (this.Children.Count > 0)
            {
                var children = this.GetChildrenByType<VariableNode>().ToArray();
                StringBuilder sb = new StringBuilder();
                AppendFilterOptionVariableInitialization(sb, children);
                AppendFilterRowVisibilityInitialization(sb);
                AppendFilterVariableVisibilityInitialization(sb, children);
                return sb.ToString();
            }
            return null;
        }

        // Rebuilds each row's option combo so that a row never offers a child already chosen in an
        // earlier row. Rows are processed in order, so each guard reads the earlier rows' options
        // as they stand after their own rebuild.
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            string selectedOptionName = GetVariableNameFromId("SelectedOption");
            string[] conditions;
            string[] conditions2;
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                string filterOptionName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
                // The current choice is parked in SelectedOption before Clear() wipes the combo,
                // so it can be restored after the items are re-added.
                sb.AppendLine("&" + selectedOptionName + " = &" + filterOptionName);
                sb.AppendLine("&" + filterOptionName + ".Clear()");
                // Item 0 is the "no filter" entry, labelled with the empty-item text from the
                // settings.
                sb.AppendLine("&" + filterOptionName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    // From row 2 on, each item is wrapped in a guard. Example for row 3 and item
                    // 2: "If &FilterOption1 <> 2 and &FilterOption2 <> 2". Row 1 always gets every
                    // child.
                    if (i > 1)
                    {
                        conditions = new string[i - 1];
                        for (int k = 1; k < i; k++)
                        {
                            conditions[k - 1] = String.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
                        }
                        sb.AppendLine("If " + String.Join(" and ", conditions));
                    }
                    // The item value is the child's 1-based position, and its text is the child's
                    // description.
                    sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, j + 1, optionalFilters[j].GetDescriptionValue()));
                    if (i > 1)
                        sb.AppendLine(@"EndIf");
                }

                // The saved choice is restored only when no earlier row holds it. Otherwise the
                // row falls back to 0, so two rows never show the same filter.
                if (i > 1)
                {
                    conditions2 = new string[i - 1];
                    for (int k = 1; k < i; k++)
                    {
                        conditions2[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + selectedOptionName;
                    }
                    sb.AppendLine("If " + String.Join(" and ", conditions2));
                }
                sb.AppendLine("&" + filterOptionName + " = &" + selectedOptionName);
                if (i > 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + filterOptionName + " = 0");
                    sb.AppendLine(@"EndIf");
                }
            }
        }

        // Emits one Case for each EnabledFilters value from 0 to N, which is N+1 cases. In case i,
        // the empty-state text shows only for 0, rows 1 to i show, and the Add action hides once
        // all N rows are shown. Example with N=2 and the value 1: row 1 True, row 2 False,
        // AddAction True.
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
            sb.AppendLine("Do Case");
            for (int i = 0; i <= GetOptionalFilterCount(); i++)
            {
                // C# bool.ToString() yields "True" or "False", which is written straight into the
                // generated assignments.
                sb.AppendLine("Case &{0} = {1}"._Format(GetVariableNameFromId("EnabledFilters"), i));
                // Guarded like the form builders, since the textblock exists only when
                // EmptyStateText is set.
                if (this.HasEmptyStateText())
                    sb.AppendLine("{0}.Visible = {1}"._Format(GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
                for (int j = 1; j <= GetOptionalFilterCount(); j++)
                {
                    sb.AppendLine("{0}.Visible = {1}"._Format(GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
                }
                sb.AppendLine("{0}.Visible = {1}"._Format(GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
            }
            sb.AppendLine("EndCase");
        }

        // For each row, every child's row variable is hidden, and then a Do Case on the row option
        // refreshes and shows only the chosen one. Option 0 leaves them all hidden. othersFilters
        // is the same array as optionalFilters.
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                VariableNode[] othersFilters = optionalFilters;
                for (int j = 0; j < othersFilters.Length; j++)
                {
                    VariableNode othersFilter = othersFilters[j];
                    sb.AppendLine(String.Format("&{0}.Visible = False", othersFilter.GetVariableNameFromId(othersFilter.GetVariableInternalIdForOptionalFilter(i))));
                }
                sb.AppendLine("Do Case");
                for (int j = 0; j < optionalFilters.Length; j++)
                {
                    VariableNode optionalFilter = optionalFilters[j];
                    sb.AppendLine("Case &{0} = {1}"._Format(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
                    AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
                    sb.AppendLine(String.Format("&{0}.Visible = True", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i))));
                }
                sb.AppendLine(@"EndCase");
            }
        }

        // Produces code only for children whose ControlInfoNode is a Combo or GroupCombo; others
        // emit nothing. The code parks the row value in the child's own variable, clears and
        // refills the row combo, and then copies the value back, so the chosen item is kept while
        // its list is rebuilt.
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            ControlInfoNode control = var.GetChildByType<ControlInfoNode>();
            if (control == null)
                return;
            switch (control.ControlType)
            {   
                case LanviRaControlType_Enum.Combo:
                case LanviRaControlType_Enum.GroupCombo:
                    string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
                    sb.AppendLine("&" + filterVariableName + ".Clear()");
                    // The optional empty item uses nullvalue() of the row variable as its value,
                    // with the control's empty-item text.
                    if (control.EmptyItem)
                    {
                        sb.AppendLine("&" + filterVariableName + ".AddItem(nullvalue(&" + filterVariableName + "), \"" + control.EmptyItemText + "\")");
                    }
                    Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = control.DataSourceFrom;
                    // Attribute source: a For Each over the values attribute. The descriptions
                    // come from ItemDescriptions, or from the values attribute itself when that is
                    // null.
                    if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attValues = control.ItemValues.GetTypedObject(this.GetKBModel()) as Jalnora.Genexus.Common.Objects.Attribute;
                        Jalnora.Genexus.Common.Objects.Attribute attDescriptions = (control.ItemDescriptions == null) ? attValues : control.ItemDescriptions.GetTypedObject(this.GetKBModel()) as Jalnora.Genexus.Common.Objects.Attribute;
                        sb.AppendLine("For Each");
                        if (control.SortDescriptions)
                        {
                            // When ItemDescriptions is unset, attDescriptions is the values
                            // attribute, so the order uses the values.
                            sb.AppendLine("order " + attDescriptions.Name);
                        }
                        // The conditions are split on ';', trimmed, and blank parts dropped.
                        // Example: "A > 1; ;B = 2" gives "where A > 1" and "where B = 2".
                        if ((control.Conditions != null) && (control.Conditions.Data != null))
                        {
                            IEnumerable<string> conditions = control.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !String.IsNullOrEmpty(s));
                            foreach (string s in conditions)
                            {
                                sb.AppendLine("where " + s);
                            }
                        }
                        // A non-string description gets .ToString() so AddItem always receives
                        // text.
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attDescriptions.Type))
                            sb.AppendLine("&" + filterVariableName + ".AddItem(" + attValues.Name + "," + attDescriptions.Name + ")");
                        else
                            sb.AppendLine("&" + filterVariableName + ".AddItem(" + attValues.Name + "," + attDescriptions.Name + ".ToString())");
                        sb.AppendLine("EndFor");
                    }
                    else if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
                    {
                        // Data provider source: the loop variable comes from the child's
                        // ControlInfoDataProviderItem ID, and the parameters from
                        // GetDataProviderParameters.
                        Jalnora.Genexus.Common.Objects.DataProvider provider = (Jalnora.Genexus.Common.Objects.DataProvider)var.GetValuesDataProvider();
                        string itemName = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                        string textName = var.GetDataProviderItemDescription();
                        string valueName = var.GetDataProviderItemValue();
                        // The description field's type is looked up by name in the root of the
                        // provider's output SDT, to decide below whether .ToString() is needed.
                        Jalnora.Genexus.Common.Objects.SDT outputSDT = provider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.GetKBModel()) as Jalnora.Genexus.Common.Objects.SDT;
                        Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)(outputSDT.SDTStructure.Root).GetItem(textName);
                        sb.AppendLine(String.Format("For &{0} in {1}({2})", itemName, provider.QualifiedName, var.GetDataProviderParameters()));
                        if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(item.Type))
                            sb.AppendLine("&" + filterVariableName + ".AddItem(&" + itemName + "." + valueName + ",&" + itemName + "." + textName + ")");
                        else
                            sb.AppendLine("&" + filterVariableName + ".AddItem(&" + itemName + "." + valueName + ",&" + itemName + "." + textName + ".ToString())");
                        sb.AppendLine("EndFor");
                    }
                    // Puts back the value parked before Clear().
                    sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
                    break;
            }    
        }

        // Emits the Add event, a Do Case on EnabledFilters. Case i, for i from 0 to N-1, raises
        // the count to i+1, sets the new row's option to 0 and clears its row variables. A final
        // case caps the count at N. Example with N=2: 0 becomes 1 and clears row 1, 1 becomes 2
        // and clears row 2, and 2 or more stays 2.
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            if (this.Children.Count > 0)
            {
                int filterCount = GetOptionalFilterCount();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Do Case");
                for (int i = 0; i < filterCount; i++)
                {
                    sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + (i) + "");
                    sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i+1) + "");
                    sb.AppendLine("&{0} = 0"._Format(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                    // Every child's variable for the new row is reset, so values left from an
                    // earlier use of that row don't reappear. Boolean-based children get False,
                    // and the others, including those without BasedOn, get SetEmpty().
                    foreach (var child in this.GetChildrenByType<VariableNode>())
                    {
                        Jalnora.Genexus.Common.eDBType? DBType = (child.BasedOn == null) ? null : (Jalnora.Genexus.Common.eDBType?)child.BasedOn.GeteDBType(this.GetKBModel());

                        if (DBType == Jalnora.Genexus.Common.eDBType.Boolean)
                            sb.AppendLine("&{0} = False"._Format(child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                        else
                            sb.AppendLine("&{0}.SetEmpty()"._Format(child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }
                sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + (filterCount) + "");
                sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + filterCount + "");
                sb.AppendLine(@"EndCase");
                // Redisplays the section so the new row and its freshly built combo appear.
                sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
                return sb.ToString();
            }
            return null;
        }

        // Like the Add event, but the new row's option is taken from SelectedOption, and the
        // chosen child's own variable is copied into the new row. With no children, only the cap
        // case and the ShowEnabledFilters call are emitted.
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            int filterCount = GetOptionalFilterCount();
            StringBuilder sb = new StringBuilder();

            // The before-change code collapses the section for every start state except
            // AlwaysOpened. This branch reopens it for the Opened state when a saved filter is
            // restored.
            if (settings.GenerateCollapsibleAdvancedFilters && (settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Opened))
            {
                sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass()); 
            }
            sb.AppendLine("Do Case");
            for (int i = 0; i < filterCount; i++)
            {
                sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + (i));
                sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
                // The row takes the option number the caller put in SelectedOption.
                sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i+1)) + " = &" + GetVariableNameFromId("SelectedOption") + "");
                foreach (var child in this.GetChildrenByType<VariableNode>())
                {
                    Jalnora.Genexus.Common.eDBType? DBType = (child.BasedOn == null) ? null : (Jalnora.Genexus.Common.eDBType?)child.BasedOn.GeteDBType(this.GetKBModel());
                    if (DBType == Jalnora.Genexus.Common.eDBType.Boolean)
                        sb.AppendLine("&{0} = False"._Format(child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                    else
                        sb.AppendLine("&{0}.SetEmpty()"._Format(child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
                // Inner Do Case numbered from 1 in child order. Only the chosen child's row
                // variable receives that child's current value, and the other children's row
                // variables stay cleared.
                sb.AppendLine("Do Case");
                int j = 1;
                foreach (var child in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine("Case &" + GetVariableNameFromId("SelectedOption") + " = " + j);
                    sb.AppendLine("&" + child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i+1)) + " = &" + child.GetEffectiveVariableName() + "");
                    j+=1;
                }
                sb.AppendLine(@"EndCase");
            }
            // The final case caps EnabledFilters at N, so restoring more saved filters than there
            // are rows can't raise the count past N.
            sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + (filterCount));
            sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (filterCount));
            sb.AppendLine(@"EndCase");
            sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
            return sb.ToString();
        }


        // Delete event for a row. It lowers EnabledFilters, shifts each later row up by one, and
        // clears the last row. Example with N=3 and row 1 deleted: option1=option2 and row-1
        // variables = row-2 variables, then option2=option3 and row 2 = row 3, then option3=0 and
        // row 3 is cleared. Deleting row N skips the shift.
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("&{0} -= 1"._Format(GetVariableNameFromId("EnabledFilters")));
            for (int i = row; i < GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("&{0} = &{1}"._Format(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
                foreach (var child in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine("&{0} = &{1}"._Format(child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i)), child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }
            // After the shift, the last row is a duplicate of the row above it or the deleted row
            // itself, so its option is zeroed and its variables are reset.
            sb.AppendLine("&{0} = 0"._Format(GetVariableNameFromId(GetVariableInternalIdForFilterOption(GetOptionalFilterCount()))));

            foreach (var child in this.GetChildrenByType<VariableNode>())
            {                
                Jalnora.Genexus.Common.eDBType? DBType = (child.BasedOn == null) ? null : (Jalnora.Genexus.Common.eDBType?)child.BasedOn.GeteDBType(this.GetKBModel());

                if (DBType == Jalnora.Genexus.Common.eDBType.Boolean)
                    sb.AppendLine("&{0} = False"._Format(child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(GetOptionalFilterCount()))));
                else
                    sb.AppendLine("&{0}.SetEmpty()"._Format(child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(GetOptionalFilterCount()))));
            }
            
            // The section is redisplayed first, and then the parent grid appends its refresh call
            // so the removed filter no longer applies to the grid.
            sb.AppendLine("Do {0}"._Format(GetEventNameFromId("ShowEnabledFilters")));
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            grid.AppendGridRefreshCallAfterFilterChange(sb);
            return sb.ToString();
        }

        // Changing any row's option just reruns ShowEnabledFilters, so later rows' combos and the
        // visible filter variable follow the new choice.
        private string GenerateFilterOptionClickEvent()
        {
            return "Do {0}"._Format(this.GetEventNameFromId("ShowEnabledFilters"));
        }

		// Emits nothing unless the collapsible setting is on. The generated code flips
		// GroupInnerTable's visibility and swaps the header section and textblock between the open
		// and closed theme classes.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
                StringBuilder sb = new StringBuilder();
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

        /// <summary>
        /// Returns the advanced filters form that will be added to the Web Panel. If the node has no filters, returns an empty string.
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            if (this.Children.Count > 0)
            {
                sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));
                if (HasEmptyStateText()) 
                {
                    sb.Append(WebForm.BeginTableRow());
                    sb.Append(WebForm.BeginTableCell());
                    sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                    sb.Append(WebForm.EndTableCell());
                    sb.Append(WebForm.EndTableRow());
                }
                // All N rows are always emitted. Which of them are visible is decided at run time
                // by ShowEnabledFilters.
                for (int i = 1; i <= GetOptionalFilterCount(); i++)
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

        // Each row is its own nested table named by AdvancedFilterRow_i, so the row visibility
        // code can show or hide the whole row as one control.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            // The delete action is an image when a remove image is configured, and a caption
            // button otherwise. Both are wired to this row's DeleteRow event.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> removeProps = new Dictionary<string, object>();
                removeProps["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, removeProps));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, object> combProps = new Dictionary<string, object>();
            // The row's option combo, with no control info and no extra properties.
            sb.Append(WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, combProps));
            sb.Append(WebForm.EndTableCell());
            // Every child's row variable is placed in the row. Only the one matching the row
            // option is made visible by the generated code.
            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                // Combo controls are rewritten so the form carries no item source. The generated
                // ShowEnabledFilters code fills the items with AddItem instead.
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebForm.BeginTableCell());
                string name = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i));
                sb.Append(WebForm.Variable(name, null, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

        // Changes only a boxed Int32 ControlType: Combo becomes Text and GroupCombo becomes
        // GroupSelect. When either change happens, the data-source, condition and sorting keys
        // listed below are removed too. Any other ControlType, or one stored as a non-int value,
        // leaves the dictionary untouched.
        private void TransformDynamicControlInfoToStatic (Dictionary<string, Object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool toDeleteProps = false;
                if ((varProps["ControlType"] is Int32) && ((Int32)varProps["ControlType"] == (int)Jalnora.SELDAZO.Common.LanviRaControlType_Enum.Combo))
                {
                    toDeleteProps = true;
                    varProps["ControlType"] = (int)Jalnora.SELDAZO.Common.LanviRaControlType_Enum.Text;
                }
                if ((varProps["ControlType"] is Int32) && ((Int32)varProps["ControlType"] == (int)Jalnora.SELDAZO.Common.LanviRaControlType_Enum.GroupCombo))
                {
                    toDeleteProps = true;
                    varProps["ControlType"] = (int)Jalnora.SELDAZO.Common.LanviRaControlType_Enum.GroupSelect;
                }
                if (toDeleteProps)
                {
                    string[] toDelete = {"DataSourceFrom","DataProvider","DataProviderParameters","ControlItemValues","ControlItemDescription",
					"DPItemValuesFieldSpecifier","DPItemDescriptionFieldSpecifier","ControlWhere","ControlRestrictedBy","FilterOperator",
					"ControlSortDescription"};

                    // The matching keys are copied with ToArray() before removal, because removing
                    // from a Dictionary while enumerating its Keys would throw.
                    var toDelete_iterator = (from k in varProps.Keys where toDelete.Contains(k) select k);
                    foreach (String p in toDelete_iterator.ToArray())
                    {
                        varProps.Remove(p);
                    }
                }
            }
        }

        // The Add row is an image when an add image is configured, and a caption button otherwise,
        // both wired to the Add event. Its AddAction control is hidden by ShowEnabledFilters once
        // all rows are shown.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> addProps = new Dictionary<string, object>();
                addProps["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, addProps));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }

		// One Dynamic control pair per row: the row table and its delete action. Their IDs and
		// patterns must match the ones the forms and the visibility code use through the same
		// helper methods.
		public System.Collections.Generic.IEnumerable<ControlDef> GetDynamicControls()
        {
			System.Collections.Generic.ICollection<ControlDef> controls = new Collection<ControlDef>();
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                controls.Add(new ControlDef(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.WebOnly, GetControlNamePatternForFilterRow(i)));
                controls.Add(new ControlDef(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.WebOnly, GetControlNamePatternForDeleteAction(i)));
            }
            return controls;
        }

        // Responsive layout version of the form; it returns an empty string when there are no
        // children. With collapsible filters, a header section whose textblock fires ToggleSection
        // is drawn in the open classes, with its text taken from the settings title. Otherwise the
        // content sits in a group captioned by the node's Title.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count > 0)
            {
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder sb = new StringBuilder();
                if (settings.GenerateCollapsibleAdvancedFilters)
                {
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    Dictionary<string, object> textBlockProperties = new Dictionary<string, object>();
                    // Clicking the header textblock raises ToggleSection.
                    textBlockProperties["Event"] = this.GetEventNameFromId("ToggleSection");
                    sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, textBlockProperties));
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
                    sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
                    AppendAdvancedFiltersContent(settings, sb);
                    sb.Append(WebLayoutHelper.EndGroup());
                }
                return sb.ToString();
            }

            return string.Empty;
        }

        // GroupInnerTable wraps the empty-state row, the N filter rows and the Add row. It is the
        // control that ToggleSection and the collapse code hide and show.
        void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));
			bool hasEmptyStateText = this.HasEmptyStateText();
            if (hasEmptyStateText)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }
            for (int i = 1; i <= GetOptionalFilterCount(); i++)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            this.AppendAbstractFormForAddButtonRow(sb, settings);
			sb.Append(WebLayoutHelper.EndTable());
		}

        // Mirrors AppendHTMLFormForFilterRow for the responsive layout. The image action takes its
        // event through the "eventGX" property and its tooltip through "title", and the option
        // combo's label is hidden.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, object> removeProps = new Dictionary<string, object>();
                removeProps["eventGX"] = GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
                removeProps["alt"] = settings.RemoveFilterActionAlternateText;
                removeProps["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), removeProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
            Dictionary<string, object> combProps = new Dictionary<string, object>();
            combProps["labelPosition"] = "None";
            sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null,combProps));
            sb.Append(WebLayoutHelper.EndTableCell());
            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
                var.AppendAbstractSpecificProperties(varProps);
                varProps["labelPosition"] = "None";
                TransformDynamicControlInfoToStatic(varProps);
                sb.Append(WebLayoutHelper.BeginTableCell());
                string name = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i));
                sb.Append(WebLayoutHelper.Variable(name, null, string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Responsive counterpart of the Add row. The image takes its event, alternate text and
        // tooltip through the properties dictionary.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, object> addProps = new Dictionary<string, object>();
				addProps["alt"] = settings.AddFilterActionAlternateText;
				addProps["title"] = settings.AddFilterActionTooltip;
                addProps["eventGX"] = GetEventNameFromId("Add");
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), addProps));
            }
            else
            {
                sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // The four theme class names below are used in open and closed pairs by ToggleSection, the
        // before-change collapse, AddSavedAdvancedFilter and the responsive header.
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

        // Shared by both forms and the row visibility code, so the code never refers to an
        // empty-state textblock that the form omitted.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(this.EmptyStateText);
        }

        // The internal IDs such as "AdvancedFilterRow_3" are the keys passed to
        // GetControlNameFromId. The matching name patterns below use doubled braces as format
        // escapes, so the result keeps the {InternalName} placeholder.
        private string GetControlInternalIdForFilterRow(int i)
        {
            return "AdvancedFilterRow_{0}"._Format(i);
        }

        private string GetControlNamePatternForFilterRow(int i)
        {
            return "{{InternalName}}_AdvancedFilterRow{0}"._Format(i);
        }

        private string GetControlInternalIdForDeleteAction(int i)
        {
            return "DeleteAction_{0}"._Format(i);
        }

        private string GetControlNamePatternForDeleteAction(int i)
        {
            return "{{InternalName}}_DeleteAction{0}"._Format(i);
        }

        private string GetVariableInternalIdForFilterOption(int i)
        {
            return "FilterOption_{0}"._Format(i);
        }

        private string GetVariableNamePatternForFilterOption(int i)
        {
            return "{{InternalName}}_FilterOption{0}"._Format(i);
        }

        private string GetEventInternalIdForClickEvent(int i)
        {
            return "FilterOption{0}_Click"._Format(i);
        }

        // The pattern attaches to the Click event of the row's option variable, for example
        // &{InternalName}_FilterOption2.Click.
        private string GetEventNamePatternForClickEvent(int i)
        {
            return "&{{InternalName}}_FilterOption{0}.Click"._Format(i);
        }

        private string GetEventInternalIdForDeleteEvent(int i)
        {
            return "DeleteRow_{0}"._Format(i);
        }

        private string GetEventNamePatternForDeleteEvent(int i)
        {
            return "'E_{{InternalName}}_DeleteRow{0}'"._Format(i);
        }

        // The row count equals the number of children, and every row loop, dynamic definition and
        // Case range uses it.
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
