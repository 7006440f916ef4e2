/*
 * Generates the design-time pieces of an advanced-filters panel. Each child variable node is an
 * optional filter, and the panel offers as many filter rows as the node has children. Each row
 * holds a remove action, an option combo (FilterOption_i) whose value is the 1-based position of
 * the chosen child, and one copy of every child's variable, of which only the chosen one is made
 * visible. The node declares its variables, controls and events, emits form markup through
 * GetWebForm or GetAbstractWebForm, and emits the event and subroutine text the generated panel
 * runs. At runtime EnabledFilters counts visible rows, SelectedOption carries an option between
 * routines, and ShowEnabledFilters rebuilds combos and visibility after every add, delete, option
 * click or restore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Services;
using Artech.Common.Framework.Types;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	
	// The fixed members declared here get their names from "{InternalName}" patterns. The per-row
	// members (row tables, delete actions, option variables and their events) are declared through
	// GetDynamicControls, GetDynamicVariables and GetDynamicMethods, and their ids come from the
	// private helpers at the end of the class.
	[ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Session, "{InternalName}_ContainerTable", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Session, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Session, "{InternalName}_AddAction", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Session, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Session, "{InternalName}_HeaderTextblock", true)]
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Session, "{InternalName}_ContainerGroup", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Session, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Session, "{InternalName}_EnabledFilters", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Session, "{InternalName}_EmptyStateTextblock", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Session, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Session, "'E_{InternalName}_AddSavedFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Session, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Session, "'E_{InternalName}_ToggleSection'", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
            // Caption of the filters group, or of the collapsible header. Its default is
            // AdvancedFiltersTitle from the panel's designer settings, supplied through
            // GetDefaultValue.
            [NodePropertyDefinition]
            [BaseDesignerNodeDefaultValueResolver(null)]
            public string Title
            {
                get { return this.GetPropertyValue<string>("Title"); }
                set { this.SetPropertyValue("Title", value); }
            }
            // Text shown while no filter row is enabled. When it is null or empty,
            // HasEmptyStateText makes both forms omit the textblock and makes the
            // ShowEnabledFilters code skip its visibility lines. Its default is
            // AdvancedFiltersEmptyStateText from the settings.
            [BaseDesignerNodeDefaultValueResolver(null)]
            [NodePropertyDefinition]
            public string EmptyStateText
            {
                get { return this.GetPropertyValue<string>("EmptyStateText"); }
                set { this.SetPropertyValue("EmptyStateText", value); }
            }
		
        // Supplies defaults for the two text properties from WebPanelDesignerSettings, and null
        // for any other property name. The result is true only when a non-null value was found, so
        // a null setting reports "no default" just like an unknown name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
        {
            
            if ((propertyName == "Title"))
            {
                value = ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;                
            }
			
            else if ((propertyName == "EmptyStateText"))
            {
                value = ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;                
            }
			
            else
            {
                value = null;                
            }

			
            return value != null;

        }

		
		
		// Validation stops at the first failed check and adds one warning that points at this
		// node. The root must be a WebFormNode with smooth UX, and the enclosing grid must not be
		// an SDT grid. Returning false marks the node invalid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
            WebFormNode rootNode = ((FormDesignerPart)(this.FormDesignerPart)).RootElement as WebFormNode;
            if (rootNode == null || rootNode.HasSmoothUX() == false)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }
            
            if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
                output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
	            return false;
			}
			
            return true;
        }
		
		#region IDynamicVariablesGenerator Members
		
        /// <summary>
        /// Obtains all the dynamic variables to generate for the node.
        /// </summary>
        /// <returns>The collection of variables to generate.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        
        {
            // Declares one option-combo variable per row. With three children this declares
            // FilterOption_1 to FilterOption_3, named "{InternalName}_FilterOption1" and so on.
            Collection<VariableDefAttribute> varDefs;
            varDefs = new Collection<VariableDefAttribute>();
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                varDefs.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Session, this.GetVariableNamePatternForFilterOption(i), true));
            }

            return varDefs;
        }
        #endregion
        #region IVariablesGenerator Members

        /// <summary>
        /// Obtains all the variables to generate for the node.
        /// </summary>
        /// <param name="varPart">Variable part previously created by the visual designer.</param>
        /// <returns>The collection of variables to generate.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Yields nothing for a node without children, so EnabledFilters, SelectedOption and
            // the option variables exist only when there is at least one filter. All are integers:
            // EnabledFilters holds the number of visible rows, SelectedOption a 1-based child
            // position, and each option variable the choice in its row, with 0 for none.
            if (this.Children.Count > 0)
            {
                // A new Variable is created for every yielded FormVariable, so no two generated
                // variables share one instance.
                Variable var = new Variable(varPart);
                var.Type = eDBType.INT;
                yield return new FormVariable(var, "EnabledFilters");
                var = new Variable(varPart);
                var.Type = eDBType.INT;
                yield return new FormVariable(var, "SelectedOption");

                for (int k = 1; k <= this.GetOptionalFilterCount(); k++)
                {
                    var = new Variable(varPart);
                    var.Type = eDBType.INT;
                    var.SetPropertyValue("ControlType", 0);
                    yield return new FormVariable(var, this.GetVariableInternalIdForFilterOption(k));
                }
            }
        }
        #endregion
        
		#region IMethodsGenerator Members
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            // Declares two events per row: the delete event 'E_{InternalName}_DeleteRow{i}' and
            // the option click event &{InternalName}_FilterOption{i}.Click. GetMethod recognizes
            // both by the same internal ids.
            Collection<MethodDefAttribute> methodDefs;
            methodDefs = new Collection<MethodDefAttribute>();
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                methodDefs.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), 
                    MethodType_Enum.Event, 
                    MethodVisibilityType_Enum.Session,
                    this.GetEventNamePatternForDeleteEvent(i),
                    true));
                methodDefs.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), 
                    MethodType_Enum.Event, 
                    MethodVisibilityType_Enum.Session,
                    this.GetEventNamePatternForClickEvent(i),
                    true));
            }
            
            return methodDefs;

        }
		
        // Compares the method's internal id with the delete and click ids of every row before
        // falling back to the base class. Delete events get row-specific shifting code. Every
        // click event gets the same body, because ShowEnabledFilters rebuilds all rows at once.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
                {
                    return GenerateDeleteFilterRowEvent(i);
                }
                if (method.InternalId == GetEventInternalIdForClickEvent(i))
                {
                    return GenerateFilterOptionClickEvent();
                }
            }
            return base.GetMethod(method);
        }
		
		
        // Returns null for every method, so this node gives none of its generated events or
        // subroutines a parameter list.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Emits code that moves row values into the children's own variables. First every child's
        // own variable is reset: to False when it is based on a Boolean, otherwise with SetEmpty.
        // A child chosen in no row therefore keeps an empty value. Then, for each row i, a Do Case
        // on that row's option copies the row's copy of the chosen child into the child's own
        // variable.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendGridRefreshCode(StringBuilder sb)
        {
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode filter = optionalFilters[i];
                // A child with no BasedOn is treated as non-Boolean and reset with SetEmpty.
                if (filter.BasedOn != null && filter.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean)
                    sb.AppendLine("&" + filter.GetEffectiveVariableName() + " = False");
                else
                    sb.AppendLine("&" + filter.GetEffectiveVariableName() + ".SetEmpty()");
            }
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                sb.AppendLine("Do Case");
                for (int f = 0; f < optionalFilters.Length; f++)
                {
                    VariableNode var = optionalFilters[f];
                    // Example with children A and B: if row 2's option is 2, the Case "= 2" of row
                    // 2 copies B's row-2 variable into B's own variable. Option 0 matches no Case,
                    // so an unused row copies nothing.
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), f + 1));
                    sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)));
                }
                sb.AppendLine("EndCase");
            }
        }
        

        // Emits start-up code, and only when the node has children. No rows are enabled,
        // ShowEnabledFilters hides every row, and every row option is reset to 0. If collapsible
        // filters are on and the start state is anything but Expanded, the inner table is also
        // hidden and the header gets the closed classes. This is the same state that ToggleSection
        // produces when it collapses the section.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
        {
            if (this.Children.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

                WebPanelDesignerSettings settings = ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();
                if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
                {
                    sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
                    sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetClosedHeaderSectionClass());
                    sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetClosedHeaderTextblockClass());
                }

                for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
                {
                    // Row options start at 0, the empty item, so no child variable is shown in any
                    // row.
                    sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
                }
            }
        }


        // Emits code that runs after the filter values have been set. For every child whose own
        // variable is not empty, SelectedOption is set to its 1-based position and
        // AddSavedAdvancedFilter adds a row for it, in children order. Example with children A, B
        // and C where only A and C hold values: row 1 gets option 1, row 2 gets option 3, and
        // EnabledFilters becomes 2.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
        {
            sb.AppendLine();
            VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

            for (int i = 0; i < optionalFilters.Length; i++)
            {
                VariableNode filter = optionalFilters[i];
                sb.AppendLine("If not &" + filter.GetEffectiveVariableName() + ".IsEmpty()");
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
                sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter")); 
                sb.AppendLine("EndIf");
            }
        }
        
        // Body of the ShowEnabledFilters subroutine, which every add, delete, option click and
        // restore calls. Returns null when there are no children. The generated code runs in this
        // order: rebuild each row's option list, set row visibility from EnabledFilters, then show
        // only the chosen variable in each row.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
        public string GenerateShowEnabledFiltersSubroutine()
        {
            VariableNode[] optionalFilters;
            StringBuilder sb;
            
            if (this.Children.Count > 0)
            {
                optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
                sb = new StringBuilder();
    
                AppendFilterOptionVariableInitialization(sb, optionalFilters);
    			AppendFilterRowVisibilityInitialization(sb);
    			AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
                return sb.ToString();
            }
            
            return null;
        }
        
        // For each row k, the current choice is saved in SelectedOption and the combo is cleared.
        // The combo is then refilled with item 0, carrying the empty text from settings, plus one
        // item per child valued by its 1-based position. From row 2 on, a child's item is added
        // only when no earlier row holds that child, so each child can be picked in at most one
        // row.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
			var settings = ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();
            string selectedOption = this.GetVariableNameFromId("SelectedOption");
            
		    for (int optionalFilterPosition = 1; optionalFilterPosition <= this.GetOptionalFilterCount(); optionalFilterPosition++)
	        {
	            string varName = this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(optionalFilterPosition));
	            // SelectedOption is used as scratch here. After the subroutine it holds the last
	            // row's saved choice.
	            sb.AppendLine("&" + selectedOption + " = &" + varName);
	            sb.AppendLine("&" + varName + ".Clear()");
	            sb.AppendLine("&" + varName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

	            //select filter available options
	            for (int filterPosition = 0; filterPosition < optionalFilters.Length; filterPosition++)
	            {
	                if (optionalFilterPosition != 1)
	                {
	                    string[] previousCondition = new string[optionalFilterPosition - 1];
	                    for (int i = 1; i < optionalFilterPosition; i++)
	                        previousCondition[i - 1] = String.Format("&{0} <> {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), filterPosition + 1);
	                    sb.AppendLine("If " + String.Join(" and ", previousCondition));
	                }
	                sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", varName, filterPosition + 1, optionalFilters[filterPosition].GetDescriptionValue()));
	                if (optionalFilterPosition != 1)
	                {
	                    sb.AppendLine("EndIf");
	                }
	            }
	                
                //reinitialize already selected
                if (optionalFilterPosition != 1)
                {
                    // The saved choice is put back. From row 2 on this happens only if no earlier
                    // row holds it; otherwise the row falls back to 0. Example with two rows where
                    // row 1 holds 2: row 2's list now offers only 0 and 1, and if row 2 had also
                    // held 2 it becomes 0.
                    string[] previousCondition = new string[optionalFilterPosition - 1];
                    for (int i = 1; i < optionalFilterPosition; i++) //process previous conditions in order to negate them
                    	previousCondition[i - 1] = "&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " <> &" + selectedOption;
                    sb.AppendLine("If " + String.Join(" and ", previousCondition));
                }
                sb.AppendLine("&" + varName + " = &" + selectedOption);
                if (optionalFilterPosition != 1)
                {
                    sb.AppendLine("Else");
                    sb.AppendLine("&" + varName + " = 0");
					sb.AppendLine("EndIf");
                }
	    	} 
        }
        
        // Generates a Do Case on EnabledFilters with one Case for every value from 0 to the row
        // count. Row j is visible when j <= EnabledFilters, the add action only while not all rows
        // are enabled, and the empty-state text only at 0. Example with 3 rows and EnabledFilters
        // = 2: rows 1 and 2 are shown, row 3 is hidden, and the add action is shown. Boolean
        // ToString gives the "True"/"False" literals.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
        {
	        sb.AppendLine("Do Case");
		    for (int i = 0; i <= this.GetOptionalFilterCount(); i++)
		    {
		        sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
		        if (this.HasEmptyStateText())
		        {
		            sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
		        }
		        for (int j = 1; j <= this.GetOptionalFilterCount(); j++)
		        {
		            sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
		        }
		        sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (this.GetOptionalFilterCount() != i).ToString()));
		    }
		    sb.AppendLine("EndCase"); 
        }

        // For each row, every child's row variable is first hidden. A Do Case on that row's option
        // then refreshes the chosen child's combo items and shows only its variable. Option 0
        // matches no Case, so the row shows just its combo and delete action.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
        {
	        for (int i = 1; i <= this.GetOptionalFilterCount(); i++) //for each filter row
	        {
		        for (int j = 0; j < optionalFilters.Length; j++) //for each filter variable
		        {
		            VariableNode var = optionalFilters[j];
		            sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
		        }
                sb.AppendLine("Do Case");                                
	            for (int j = 0; j < optionalFilters.Length; j++) //for each filter variable
	            {
	                VariableNode var = optionalFilters[j];
	                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
	                this.AppendRefreshFilterDynamicContent(var, i, sb);
	                sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
	            }
	            sb.AppendLine("EndCase");                
	        }
        }

        // Acts only for children whose ControlInfoNode is a Combobox or DynamicCombobox. The row's
        // current value is parked in the child's own variable while the row variable's items are
        // cleared and reloaded, then copied back so the choice survives the reload. As a side
        // effect, the child's own variable ends up holding the row value.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
        {
            // fill data for combo boxes with datasource
            ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
            if (controlInfo != null && (controlInfo.ControlType == LanviRaControlType_Enum.DynamicCombobox || controlInfo.ControlType == LanviRaControlType_Enum.Combobox))
            {
                string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
                sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
                sb.AppendLine("&" + filterVariableName + ".Clear()");
                if (controlInfo.EmptyItem)
                {
                    // The optional empty item takes the variable's null value and the configured
                    // empty-item text.
                    sb.AppendLine("&" + filterVariableName + ".AddItem(nullvalue(&" + filterVariableName + "), \"" + controlInfo.EmptyItemText + "\")");
                }

                Jalnora.SELDAZO.Common.ControlDataSourceFrom_Enum dataSource = controlInfo.DataSourceFrom;
	
                // Attribute source: generates a For Each over the value and description
                // attributes, ordered by description when SortDescriptions is set. Conditions are
                // split on ';', trimmed, and blank parts dropped, with one where line each. For
                // example, "X > 1; ;Y = 2" yields two where lines.
                if (dataSource == Jalnora.SELDAZO.Common.ControlDataSourceFrom_Enum.Attributes)
                {
                    Jalnora.Genexus.Common.Objects.Attribute stringItemValueDataSource = controlInfo.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    Jalnora.Genexus.Common.Objects.Attribute stringItemDescriptionDataSource = controlInfo.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    sb.AppendLine("For Each");
                    if (controlInfo.SortDescriptions)
                    {
                        sb.AppendLine("order " + stringItemDescriptionDataSource.Name);
                    }
                    if (controlInfo.Conditions != null && ((ParseableString)controlInfo.Conditions).Data != null)
                    {
                        IEnumerable<string> valuesSeparatedBySemicolon = ((ParseableString)controlInfo.Conditions).Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
                        foreach (string condition in valuesSeparatedBySemicolon)
                        {
                            sb.AppendLine("where " + condition);
                        }
                    }
                    // Descriptions whose attribute type is not a string are converted with
                    // ToString() in the generated AddItem.
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(stringItemDescriptionDataSource.Type))
                        sb.AppendLine("&" + filterVariableName + ".AddItem(" + stringItemValueDataSource.Name + "," + stringItemDescriptionDataSource.Name + ")");
                    else
                        sb.AppendLine("&" + filterVariableName + ".AddItem(" + stringItemValueDataSource.Name + "," + stringItemDescriptionDataSource.Name + ".ToString())");
                    sb.AppendLine("EndFor");
                }
                else if (dataSource == Jalnora.SELDAZO.Common.ControlDataSourceFrom_Enum.DataProvider)
                {
                    // Data-provider source: generates a loop over the provider's output through a
                    // temporary item variable, with the arguments from GetDataProviderParameters.
                    // The description field's type is looked up in the provider's OutputSDT
                    // structure to decide whether ToString() is needed. Other source kinds get
                    // only the clear, the optional empty item and the restore.
                    DataProvider dp = (DataProvider)var.GetValuesDataProvider();
                    string temporaryVariable = var.GetVariableNameFromId("ControlInfoDataProviderItem");
                    String stringItemDescriptionVariableName = var.GetDataProviderItemDescription();
                    String stringItemValueVariableName = var.GetDataProviderItemValue();
                    Jalnora.Genexus.Common.Objects.SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                    Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)outputSdt.SDTStructure.Root.GetItem(stringItemDescriptionVariableName);
                    sb.AppendLine(String.Format("For &{0} in {1}({2})", temporaryVariable, dp.QualifiedName, var.GetDataProviderParameters()));
                    if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(item.Type))
                        sb.AppendLine("&" + filterVariableName + ".AddItem(&" + temporaryVariable + "." + stringItemValueVariableName + ",&" + temporaryVariable + "." + stringItemDescriptionVariableName + ")");
                    else
	                    sb.AppendLine("&" + filterVariableName + ".AddItem(&" + temporaryVariable + "." + stringItemValueVariableName + ",&" + temporaryVariable + "." + stringItemDescriptionVariableName + ".ToString())");						
                    sb.AppendLine("EndFor");
                } 

                // Restores the row value that was parked before Clear().
                sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
            }
        }
        
        // Body of the Add event; returns null without children. A Do Case on EnabledFilters
        // enables the next row: value i becomes i+1, and row i+1 is reset to option 0 with every
        // child's row variable emptied, or set to False for Boolean ones. The final Case clamps
        // any value at or above the row count back to the count, so Add on a full panel changes
        // nothing. The Cases are disjoint. Example: with 3 rows and EnabledFilters = 1, row 2 is
        // reset and EnabledFilters becomes 2.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Add")]
        public string GenerateAddFilterEvent()
        {
            int numberOfOptionalFilters;
            StringBuilder sb;
            
            if (this.Children.Count > 0)
            {
                numberOfOptionalFilters = this.GetOptionalFilterCount();
                sb = new StringBuilder();
                
                sb.AppendLine("Do Case");
                for (int i = 0; i < numberOfOptionalFilters; i++)
                {
                    sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                    sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                    sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1))));
                    foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                    {
                        if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
                            sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                        else
                            sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                    }
                }
                sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfOptionalFilters));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfOptionalFilters));
                sb.AppendLine("EndCase"); 
                // ShowEnabledFilters then shows the new row and rebuilds its option list without
                // options taken by earlier rows.
                sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
                    
                return sb.ToString();
            }
            
            return null;
        }
        
        // Body of AddSavedAdvancedFilter, which is called with SelectedOption set to a child's
        // position. It enables the next row as Add does, but sets that row's option to
        // SelectedOption. It then copies the matching child's own variable into the new row's
        // variable, so a restored value appears in the new row.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
        public string GenerateAddSavedFilterSubroutine()
        {
            var settings = ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();
            
	        int numberOfOptionalFilters = this.GetOptionalFilterCount();
	        StringBuilder sb = new StringBuilder();

			// When the collapsible section starts Closed, restoring a saved filter opens it again,
			// making the restored row visible.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
	        {
	            sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
                sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
                sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
	        }
            
            sb.AppendLine("Do Case");
            for (int i = 0; i < numberOfOptionalFilters; i++)
            {
                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
                sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
	                if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
	                	sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
	                else
	                	sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));                	
                }

	            // This inner Do Case maps SelectedOption back to a child, counting children in the
	            // same order as the combo items. For example, SelectedOption = 2 copies the second
	            // child's own variable into its variable for row i+1.
	            sb.AppendLine("Do Case");
	            int option = 1;
	            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
	            {
	                sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), option));
	                sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
	                option++;
	            }
	            sb.AppendLine("EndCase"); 
            }
            sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfOptionalFilters));
            sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), numberOfOptionalFilters));
            sb.AppendLine("EndCase");
            sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

            return sb.ToString();
        }
			
        // Body of a DeleteRow event. Rows after the deleted one move up one place, each option
        // together with every child's row variable, and then the last row is reset. Example with 3
        // rows: deleting row 1 copies row 2 into row 1 and row 3 into row 2, then clears row 3.
        // Deleting row 3 skips the loop and only clears it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateDeleteFilterRowEvent(int row)
        {
            StringBuilder sb = new StringBuilder();
            
            // EnabledFilters drops by one, so ShowEnabledFilters hides the now-unused last enabled
            // row.
            sb.AppendLine(String.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));
            int numberOfOptionalFilters = this.GetOptionalFilterCount();
            for (int i = row; i < numberOfOptionalFilters; i++)
            {
                sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1))));
                foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
                {
                    sb.AppendLine(String.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
                }
            }
            // The last row always gets option 0 and emptied variables (False for Boolean ones), so
            // a later Add finds it blank.
            sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(numberOfOptionalFilters))));
            foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
            {
	            if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.Boolean)
	                sb.AppendLine(String.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(numberOfOptionalFilters))));
	            else
	                sb.AppendLine(String.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(numberOfOptionalFilters))));
            }
            sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
            // After redrawing, the parent grid appends its call for a changed filter, because
            // removing a row changes which filter values apply.
            this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
            
            return sb.ToString();
        }
		
        // Every option click runs only ShowEnabledFilters. It hides the previous variable, shows
        // the newly chosen one, and removes that option from the lists of later rows.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateFilterOptionClickEvent()
        {
            return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
        }

        // Body of ToggleSection; returns null when collapsible filters are off. The generated code
        // tests whether the inner table is visible and flips it, switching the header section and
        // textblock between the closed and open style classes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ToggleSection")]
        public string GenerateToggleSectionEvent()
        {
			if (((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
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
	        	return null;
        }
        
        // Builds the form markup, or an empty string without children. The structure is a group
        // captioned with Title, the inner table GroupInnerTable, an optional empty-state row, one
        // row per filter, and the add row. Unlike GetAbstractWebForm, it does not read the
        // collapsible setting. Every row is emitted here; ShowEnabledFilters decides at runtime
        // which are visible.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            
			sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
	        sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));
	            
	        if (this.HasEmptyStateText())
	        {
	            sb.Append(WebForm.BeginTableRow());
	            sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
		        sb.Append(WebForm.EndTableCell());
	            sb.Append(WebForm.EndTableRow());
	        }

	        for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
	        {
	            AppendHTMLFormForFilterRow(sb, i, settings);
	        }
	            
	        AppendHTMLFormForAddButtonRow(sb, settings);        
	            
	        sb.Append(WebForm.EndTable());
	        sb.Append(WebForm.EndGroup());

            return sb.ToString();
        }
        
        // One filter row is a nested table named after that row's control. It holds the delete
        // action bound to the row's delete event, then the row's option combo, then one cell per
        // child with that child's variable for row i. Every child's variable sits in every row, so
        // any option can be shown without changing the form.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            
            sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());            
            sb.Append(WebForm.BeginTableCell());

            // Uses an image with alt text when RemoveFilterActionImage is set, otherwise a
            // captioned button.
            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, Object> varProperties = new Dictionary<string, Object>();
                varProperties["alt"] = settings.RemoveFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, varProperties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            Dictionary<string, Object> comboProperties = new Dictionary<string, Object>();
            sb.Append(WebForm.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, comboProperties));
            sb.Append(WebForm.EndTableCell());
            
            Dictionary<string, Object> varProps;
            foreach(VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                // A child's cell properties start from its attributes-section properties, with
                // abstract properties appended for label position "None", and are then passed
                // through TransformDynamicControlInfoToStatic.
                varProps = var.GetPropertiesForAttributesSectionVariable();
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

        // Uses an image with alt text when AddFilterActionImage is set, otherwise a captioned
        // button; both raise the Add event.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, Object> varProperties = new Dictionary<string, Object>();
				varProperties["alt"] = settings.AddFilterActionAlternateText;
                sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, varProperties));
            }
            else
            {
                sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }
				
		
		#region IDynamicControlsGenerator Members
        /// <summary>
        /// Obtains all the dynamic controls to generate for the node.
        /// </summary>
        /// <returns>The collection of controls to generate.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Collections.Generic.IEnumerable<ControlDefAttribute> GetDynamicControls()
        {
            // Declares two dynamic controls per row: the row table AdvancedFilterRow_i and the
            // delete action DeleteAction_i. The form builders name them through the same helpers,
            // so the ids stay in step.
            Collection<ControlDefAttribute> controlDefs;
            controlDefs = new Collection<ControlDefAttribute>();
            for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
            {
                controlDefs.Add(new ControlDefAttribute(this.GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Session, this.GetControlNamePatternForFilterRow(i), true));
                controlDefs.Add(new ControlDefAttribute(this.GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Session, this.GetControlNamePatternForDeleteAction(i), true));            
            }
            
            return controlDefs;
        }
		#endregion
		
		#region IAbstractWebFormGenerator Members
        
        // Builds the layout variant of the markup, or an empty string without children. With
        // collapsible filters on, an outer ContainerTable holds a header table in its first row
        // and the content in its second. The header textblock raises ToggleSection through its
        // "Event" property. Otherwise the content sits in a group captioned with Title. The header
        // always starts with the open classes; the start-up code applies the closed look at
        // runtime when needed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Children.Count <= 0)
            {
                return string.Empty;
            }

            WebPanelDesignerSettings settings = ((FormDesignerPart)(this.FormDesignerPart)).GetSettingsProperties<WebPanelDesignerSettings>();
            StringBuilder sb = new StringBuilder();
            
            if (settings.GenerateCollapsibleAdvancedFilters)
            {
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
	            Dictionary<string, Object> headerProperties = new Dictionary<string, Object>();
	            headerProperties["Event"] = this.GetEventNameFromId("ToggleSection");
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), this.Title, headerProperties));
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

        // Builds the content shared by both layouts. GroupInnerTable is the control that
        // ToggleSection and the start-up code show or hide, so the empty-state row, filter rows
        // and add row collapse together.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
	        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

	        if (this.HasEmptyStateText())
	        {
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
	            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
	        }

	        for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
	        {
	            AppendAbstractFormForFilterRow(sb, i, settings);
	        }

	        AppendAbstractFormForAddButtonRow(sb, settings);
	        sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
        }
        
        // Layout counterpart of AppendHTMLFormForFilterRow. Here the delete image carries its
        // event under "eventGX" along with "alt" and "title", and the option combo gets
        // labelPosition "None".
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());            
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage != null)
            {
                Dictionary<string, Object> varProperties = new Dictionary<string, Object>();
                varProperties["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
                varProperties["alt"] = settings.RemoveFilterActionAlternateText;
                varProperties["title"] = settings.RemoveFilterActionTooltip;
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), varProperties));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            Dictionary<string, Object> comboProperties = new Dictionary<string, Object>();
            comboProperties["labelPosition"] = "None";
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, comboProperties));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            
            Dictionary<string, Object> varProps;
            foreach(VariableNode var in this.GetChildrenByType<VariableNode>())
            {
                varProps = var.GetPropertiesForAttributesSectionVariable();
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
        
        // Acts only when ControlType is present and holds an int. A value of 4 is rewritten to 0
        // and 7 to 6, and in either case every listed key is removed. Other values, non-int values
        // or a missing key leave the dictionary unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType")) 
            {
                bool flagControlType = false;
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 4) 
                {
                    flagControlType = true;
                    varProps["ControlType"] = 0;
                }
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 7) 
                {
                    flagControlType = true;
                    varProps["ControlType"] = 6;
                }
                
                if (flagControlType)
                {
	                // Delete other properties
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
		                "ControlSortDescription" 
		            }; 
		            // The matching keys are copied to an array first, because a Dictionary cannot
		            // be modified while its key collection is being enumerated.
		            foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray()) {
		            	varProps.Remove(key);
		            }
	            }
	            
            }
        }

        // Layout counterpart of AppendHTMLFormForAddButtonRow. The image variant passes alt, title
        // and the Add event name, the last under "eventGX".
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage != null)
            {
                Dictionary<string, Object> varProperties = new Dictionary<string, Object>();
                varProperties["alt"] = settings.AddFilterActionAlternateText;
                varProperties["title"] = settings.AddFilterActionTooltip;
                varProperties["eventGX"] = this.GetEventNameFromId("Add");
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), varProperties));
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
        }

        #endregion

        
		// Four style class names, for the header section and textblock in the closed and open
		// states. ToggleSection, the start-up code, AddSavedAdvancedFilter and the initial header
		// markup all use them, so changing a name here changes it in every place.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetClosedHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorClose";
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetClosedHeaderSectionClass()
		{
			return "Section_LineSeparatorClose";
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetOpenHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorOpen";
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetOpenHeaderSectionClass()
		{
			return "Section_LineSeparatorOpen";
		}		
		
		// Both form builders and the row-visibility code call this, so the empty-state textblock
		// is only referenced when it was also emitted.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Boolean HasEmptyStateText()
        {
	        return !String.IsNullOrEmpty(this.EmptyStateText);
        }
        
		// These helpers return the internal ids and name patterns of the per-row members, with i
		// as the 1-based row. For example, row 2 gives control id "AdvancedFilterRow_2" with name
		// pattern "{InternalName}_AdvancedFilterRow2". Declarations, markup, name lookups and
		// GetMethod's id comparison all go through them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetControlInternalIdForFilterRow(int i)
		{
			return"AdvancedFilterRow_" + i;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetControlNamePatternForFilterRow(int i)
		{
			return"{InternalName}_AdvancedFilterRow"+i+"";
		}		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetControlInternalIdForDeleteAction(int i)
		{
			return"DeleteAction_" + i;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetControlNamePatternForDeleteAction(int i)
		{
			return"{InternalName}_DeleteAction"+i+"";
		}
		
		
		// Row i's option variable; its value is 0 for none or the 1-based position of the chosen
		// child.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetVariableInternalIdForFilterOption(int i)
		{
			return"FilterOption_" + i;
		}	
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetVariableNamePatternForFilterOption(int i)
		{
			return"{InternalName}_FilterOption"+i+"";
		}
		
		
		// The click event of row i's option combo, which GetMethod maps to a ShowEnabledFilters
		// call.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetEventInternalIdForClickEvent(int i)
		{
			return"FilterOption"+i+"_Click";
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetEventNamePatternForClickEvent(int i)
		{
			return"&{InternalName}_FilterOption"+i+".Click";
		}
		
		
		// The delete event of row i, which GetMethod maps to GenerateDeleteFilterRowEvent(i).
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetEventInternalIdForDeleteEvent(int i)
		{
			return"DeleteRow_" + i;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetEventNamePatternForDeleteEvent(int i)
		{		
			return"'E_{InternalName}_DeleteRow"+i+"'";
		}
		
		// Number of filter rows, taken as the number of children. Every per-row loop runs from 1
		// to this value, while the EnabledFilters cases in ShowEnabledFilters cover 0 to this
		// value.
		[MethodImpl(MethodImplOptions.NoInlining)]		
		internal int GetOptionalFilterCount()
		{
			return this.Children.Count;
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Int32 GetHelpPageId()
        {
            return 20593;
        }
		#endregion
	}
}
