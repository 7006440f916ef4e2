/*
 * Generates the code, variables, controls and two form layouts for an advanced-filter panel, with
 * one filter row per child node. The child variable nodes are the filters that can be chosen. Each
 * row n owns a numeric option variable that picks the filter it shows, a delete action, and a row
 * copy of every child variable. A shared counter variable holds how many rows are visible, and a
 * scratch option variable passes a chosen option between generated routines. The add, delete,
 * saved-filter and option-click code all end by running the generated ShowEnabledFilters
 * subroutine, which rebuilds the option combos and row visibility from that state. Option number k
 * always means the child at 1-based position k in GetChildrenByType order, so every generator
 * below relies on the same child order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers.ToolBox;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Properties.PropertiesUIControls;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common;
using System.ComponentModel;
using Jalnora.Genexus.Common.Properties.UIControls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The node attributes declare the fixed events, subroutines, hidden variables and controls,
	// each with a name pattern carrying the {InternalName} placeholder. The per-row members are
	// added by the GetDynamic* methods. Code for these ids comes from the methods marked
	// BaseDesignerNodeMethodImplementer and from GetMethod.
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}_ToggleSection'")]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Hidden, "{InternalName}_SelectedOption")]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Hidden, "{InternalName}_EnabledFilters")]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_{InternalName}_ShowEnabledFilters'")]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}_AddFilter'")]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_{InternalName}_AddSavedFilter'")]
	[ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Hidden, "{InternalName}_ContainerGroup")]
	[ControlDef("ContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Hidden, "{InternalName}_ContainerTable")]
	[ControlDef("HeaderSection", ControlType_Enum.Group, ControlVisibilityType_Enum.Hidden, "{InternalName}_HeaderSection")]
	[ControlDef("HeaderTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Hidden, "{InternalName}_HeaderTextblock")]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Hidden, "{InternalName}_EmptyStateTextblock")]
	[ControlDef("GroupInnerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Hidden, "{InternalName}_GroupInnerTable")]
	[ControlDef("AddAction", ControlType_Enum.Group, ControlVisibilityType_Enum.Hidden, "{InternalName}_AddAction")]
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
#region Properties
		// Used as the group caption in the HTML form and in both abstract layouts. GetDefaultValue
		// supplies a value for this name from the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}
	
		// When this is null or empty, HasEmptyStateText is false, so no empty-state textblock is
		// rendered in either form and none is toggled by the generated code.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		// Returns true only when the settings hold a non-null value for Title or EmptyStateText.
		// Any other property name leaves value null and returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Title")
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			else if(propertyName == "EmptyStateText")
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
			return value != null;
		}
#endregion

#region Validation
		// Stops at the first failure. The node is rejected when the root web form lacks Smooth UX,
		// and after that when the parent grid is an SDT grid. The second check reads
		// GetParent<BaseGridNode>, so it needs a grid ancestor.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}
#endregion

#region Dynamic variables generation
		// Declares one hidden option variable per row, with ids FilterOption_1 to FilterOption_n
		// and name patterns such as {InternalName}_FilterOption2 for row 2. Since n is the child
		// count, zero children yield an empty collection.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Hidden, GetVariableNamePatternForFilterOption(i)));
				
			}
			return variables;
		}

		// Yields the counter, the scratch option variable and one option variable per row, all
		// numeric, and only when the node has children. The option variables get their combo items
		// at runtime from the generated ShowEnabledFilters code. The iterator is lazy, so Children
		// is read when the caller enumerates it, not when this method is called.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Children.Count > 0)
			{
				Variable var = new Variable(varPart);
				var.Type = eDBType.NUMERIC;
				yield return new FormVariable(var, "EnabledFilters");
				var = new Variable(varPart);
				var.Type = eDBType.NUMERIC;
				yield return new FormVariable(var, "SelectedOption");
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					var = new Variable(varPart);
					var.Type = eDBType.NUMERIC;
					var.SetPropertyValue("ControlType", (int)ControlInfoNode.ControlType_Enm.None);
					yield return new FormVariable(var, GetVariableInternalIdForFilterOption(i));
				}
			}
		}
#endregion

#region Dynamic events generation

		// Adds two events per row: a delete event and a click event on that row's option variable.
		// For example, row 3 gives DeleteRow_3 named 'E_{InternalName}_DeleteRow3' and
		// FilterOption3_Click named &{InternalName}_FilterOption3.Click.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Public, GetEventNamePatternForDeleteEvent(i)));
				methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Public, GetEventNamePatternForClickEvent(i)));
			}
			return methods;			
		}
        // Resolves dynamic ids by scanning rows 1 to n. Delete events get row-specific shifting
        // code. Every option click just reruns ShowEnabledFilters, so the other rows' combos drop
        // or regain the chosen filter. Ids that match no row go to the base implementation.
        public override string GetMethod(MethodDefAttribute method)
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

        // No parameters are generated for any method of this node.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are never kept for this node's methods.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
#endregion

#region Grid refresh code generation

		// Emits grid-refresh code in two passes. First every child's base variable is reset,
		// booleans to False and the rest with SetEmpty. Then, for each row, a Do Case copies the
		// row's copy of the k-th child into that child's base variable when the row's option
		// equals k. With children A and B and row 2 set to 2, the row-2 block assigns B's row-2
		// copy to B. An option of 0 matches no case, so a row left on the empty item contributes
		// nothing.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] variableNodes = GetChildrenByType<VariableNode>().ToArray();
			//1. Make sure all db fields are empty
			foreach (VariableNode var in variableNodes)
			{
				// BasedOn can be null; only a non-null base whose model type is Boolean gets the
				// False literal instead of SetEmpty.
				if(var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					sb.AppendLine("&"+var.GetEffectiveVariableName() + " = False");
				else
					sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
			}
			//2. Fill corresponding field
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				// The case value cnt+1 must match the item number given to the same child in
				// AppendFilterOptionVariableInitialization, which also counts positions in
				// GetChildrenByType order.
				sb.AppendLine("Do Case");
				int cnt = 0;
				foreach (VariableNode var in variableNodes)
				{
					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (cnt + 1));
					sb.AppendLine("&"+var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)));
					cnt++;
				}
				sb.AppendLine("EndCase");
			}
		}
		// Emits the state reset that runs before saved grid state is loaded. The counter goes to 0
		// and ShowEnabledFilters runs, which with a zero counter hides every filter row. When
		// collapsible filters are on and the start state is anything but Open, the inner table is
		// hidden and the header gets the closed classes. GenerateAddSavedFilterSubroutine reopens
		// it for OpenWhenFiltered once a saved filter is added. Nothing is emitted when there are
		// no children.
		internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
		{
			if (Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					if (settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
					{
						sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
						sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
						sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
					}
				}
			}
		}
		// For each child whose base variable is not empty, sets the scratch option to that child's
		// 1-based position and runs the saved-filter subroutine, which appends one row for it.
		// Filters are therefore restored in child order, not in the order the user added them.
		// With no children only a blank line is emitted.
		internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] variableNodes = GetChildrenByType<VariableNode>().ToArray();
			int count = 0;
			foreach (VariableNode var in variableNodes)
			{
				sb.AppendLine("If not &" + var.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = " + (count + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
				count++;
			}
		}
		
		// Returns null when there are no children. The combo rebuild runs first because it can
		// reset a row's option to 0, and the variable-visibility pass branches on those corrected
		// option values.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			VariableNode[] variableNodes = null;
			if (Children.Count > 0)
			{
				variableNodes = GetChildrenByType<VariableNode>().ToArray();
				StringBuilder sb = new StringBuilder();
				AppendFilterOptionVariableInitialization(sb, variableNodes);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, variableNodes);
				return sb.ToString();
			}
			return null;
		}

		// For each row i, the current option is parked in the scratch variable and the combo is
		// cleared. It is then refilled with item 0 plus one item per child, and the parked value
		// is restored. Rows after the first only offer child j when no earlier row already holds
		// j, and a parked value already taken by an earlier row becomes 0. With two children and
		// row 1 on 2, row 2 is offered 0 and 1, and if it held 2 it is reset to 0.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOption);
				sb.AppendLine("&" + filterOption + ".Clear()");
				// Item 0 carries the settings' empty-item text and is the "no filter chosen" value
				// that the other routines treat as an unused row.
				sb.AppendLine("&" + filterOption + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// Row 1 has no earlier rows, so its items and its restored value are
					// unconditional.
					if (i != 1)
					{
						string[] prev = new string[i - 1];
						for (int k = 1; k < i; k++)
						{
							prev[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> " + (j + 1);
						}
						// For row 3 and item 2 this yields a condition of the form "If &<row1
						// option> <> 2 and &<row2 option> <> 2".
						sb.AppendLine("If " + String.Join(" and ", prev));
					}
					sb.AppendLine("&" + filterOption + ".AddItem(" + (j + 1) + ", \"" + optionalFilters[j].Description + "\")");
					if (i != 1)
						sb.AppendLine("EndIf");
				}
				// The restore is guarded by the same uniqueness test, applied to the parked value.
				// When the parked value is 0 and an earlier row is also 0, the Else branch writes
				// 0, so the outcome is unchanged.
				if (i != 1)
				{
					string[] curr = new string[i - 1];
					for (int k = 1; k < i; k++)
					{
						curr[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + String.Join(" and ", curr));
				}
				sb.AppendLine("&" + filterOption + " = &" + GetVariableNameFromId("SelectedOption"));
				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + filterOption + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one case per counter value s from 0 to n. Row i is visible when i <= s, the
		// empty-state text only when s is 0, and the add action whenever s is below n. With n=3
		// and s=2, rows 1 and 2 show, row 3 hides, and the add action stays visible. C# bool
		// concatenation writes True or False, the same literals the generated code uses elsewhere.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (int selectedOptionState = 0; selectedOptionState <= GetOptionalFilterCount(); selectedOptionState++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + selectedOptionState);
				if (HasEmptyStateText())
				{
					sb.AppendLine(GetControlNameFromId("EmptyStateTextblock") + ".Visible = " + (0 == selectedOptionState));
				}
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(GetControlNameFromId(GetControlInternalIdForFilterRow(i)) + ".Visible = " + (i <= selectedOptionState));
				}
				sb.AppendLine(GetControlNameFromId("AddAction") + ".Visible = " + (GetOptionalFilterCount() != selectedOptionState));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, hides every child's row copy first. It then shows only the copy for the
		// child that the row's option names, refreshing that copy's dynamic items beforehand. An
		// option of 0 leaves all of the row's copies hidden, so at most one copy per row is
		// visible.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode current in optionalFilters)
				{
					sb.AppendLine("&" + current.GetVariableNameFromId(current.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}
				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					sb.AppendLine("Case &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = " + (j + 1));
					AppendRefreshFilterDynamicContent(optionalFilters[j], i, sb);
					sb.AppendLine("&" + optionalFilters[j].GetVariableNameFromId(optionalFilters[j].GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Acts only on children whose control info is a dynamic combo box or dynamic list box; any
		// other child returns with no output. The row copy's value is parked in the child's base
		// variable, the copy's items are cleared and reloaded, and the parked value is written
		// back so the user's choice survives the reload. The base variable is left holding that
		// value; the grid refresh code resets base variables before filling them.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
			if (ci == null)
				return;
			if (ci.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox
				&& ci.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
				return;
			string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + rowVariable);
			sb.AppendLine("&" + rowVariable + ".Clear()");
			// The optional empty item uses the null value of the row copy's own type as its key.
			if (ci.EmptyItem)
			{
				sb.AppendLine("&" + rowVariable + ".AddItem(nullvalue(&" + rowVariable + "), \"" + ci.EmptyItemText + "\")");
			}
			switch (ci.DataSourceFrom)
			{
				case ATT.DataSourceFrom_Enum.Attributes:
					Jalnora.Genexus.Common.Objects.Attribute attValues = ci.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Jalnora.Genexus.Common.Objects.Attribute attDescriptions = ci.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					// For the attribute source, emits a For Each over the value and description
					// attributes, ordered by description when SortDescriptions is set.
					sb.AppendLine("For Each");
					if (ci.SortDescriptions)
					{
						sb.AppendLine("order " + attDescriptions.Name);
					}
					if (ci.Conditions != null && ci.Conditions.Data != null)
					{
						// Conditions are separated by semicolons. Each piece is trimmed and empty
						// pieces are skipped, so "A > 1; ;B = 2" gives two where lines.
						foreach (string condition in ci.Conditions.Data.Split(';').Select(s => { return s.Trim(); }).Where(s => { return !String.IsNullOrEmpty(s); }))
						{
							sb.AppendLine("where " + condition);
						}
					}
					// Descriptions of a non-string type get ToString() appended; string
					// descriptions are passed as they are.
					if (Helpers.IsStringDataType(attDescriptions.Type))
						sb.AppendLine("&" + rowVariable + ".AddItem(" + attValues.Name + "," + attDescriptions.Name + ")");
					else
						sb.AppendLine("&" + rowVariable + ".AddItem(" + attValues.Name + "," + attDescriptions.Name + ".ToString())");
					sb.AppendLine("EndFor");
					break;
				case ATT.DataSourceFrom_Enum.DataProvider:
					// For the data provider source, the description item is found by
					// case-insensitive name among the root items of the provider's output SDT. Its
					// type decides the same ToString() choice as above. Parameters are trimmed and
					// passed in parentheses; without them the provider is called with empty
					// parentheses.
					DataProvider dp = (DataProvider)ci.DataProvider.GetKBObject(FormDesignerPart.Model);
					string sdtItem = ci.GetVariableNameFromId("DataProviderSdtItem");
					SDTItem descriptionItem = (SDTItem)(dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.Items
						.FirstOrDefault(i => { return i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower(); });
					if (ci.Parameters == null || ci.Parameters.Data == null)
						sb.AppendLine("For &" + sdtItem + " in " + dp.Name + "()");
					else
						sb.AppendLine("For &" + sdtItem + " in " + dp.Name + "(" + ci.Parameters.Data.Trim() + ")");
					if (Helpers.IsStringDataType(descriptionItem.Type))
						sb.AppendLine("&" + rowVariable + ".AddItem(&" + sdtItem + "." + ci.DataProviderItemValues + ",&" + sdtItem + "." + ci.DataProviderItemDescriptions + ")");
					else
						sb.AppendLine("&" + rowVariable + ".AddItem(&" + sdtItem + "." + ci.DataProviderItemValues + ",&" + sdtItem + "." + ci.DataProviderItemDescriptions + ".ToString())");
					sb.AppendLine("EndFor");
					break;
				default:
					break;
			}
			sb.AppendLine("&" + rowVariable + " = &" + var.GetEffectiveVariableName());
		}
#endregion

#region Event generation
		// Builds the add event: the case for counter value i (0 to n-1) moves the counter to i+1,
		// sets the newly shown row's option to 0 and empties its row copies, with booleans set to
		// False. With n=2 and the counter at 1, the counter becomes 2, row 2's option becomes 0
		// and its copies are emptied. The final case clamps a counter at or above n to n, so extra
		// clicks add no rows. Returns null when there are no children.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (Children.Count <= 0)
				return null;
			int optionalFilters = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do Case");
			for (int i = 0; i < optionalFilters; i++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)) + " = 0");
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					if (var.BasedOn == null || var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
					{
						sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
					}
					else
					{
						sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
					}
				}
			}
			// Clamp case: a counter already at n stays at n.
			sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + optionalFilters);
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + optionalFilters);
			sb.AppendLine("EndCase");
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			return sb.ToString();
		}
		// Works like the add event, except that the new row takes its option from the scratch
		// variable. A nested Do Case then copies the matching child's base variable into that
		// row's copy. The after-load code sets the scratch option before each call. When
		// collapsible filters start as OpenWhenFiltered, the section is opened before any row is
		// added. With no children the output holds only the clamp case and the ShowEnabledFilters
		// call.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int optionalFilters = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenWhenFiltered)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}
			sb.AppendLine("Do Case");
			for (int i = 0; i < optionalFilters; i++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + i);
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = " + (i + 1));
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)) + " = &" + GetVariableNameFromId("SelectedOption"));
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					if (var.BasedOn == null || var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
					{
						sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + ".SetEmpty()");
					}
					else
					{
						sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = False");
					}
				}
				sb.AppendLine("Do Case");
				int selectedOption = 1;
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine("Case &" + GetVariableNameFromId("SelectedOption") + " = " + selectedOption);
					// Copies the child's saved base value into the new row's copy. selectedOption
					// counts child positions from 1, which matches item k of the option combos.
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
					selectedOption++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " >= " + optionalFilters);
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = "+optionalFilters);
			sb.AppendLine("EndCase");
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			return sb.ToString();
		}

		// Builds the delete event for one row. The counter drops by one, and every row after the
		// deleted one shifts up one place, carrying its option and every child's row copy. The
		// last row is then cleared to option 0 with empty copies, booleans set to False. With n=3,
		// deleting row 1 makes row 1 take row 2, row 2 take row 3, and clears row 3. Deleting row
		// n skips the shift entirely.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " -= 1");
			int optionalFilters = GetOptionalFilterCount();
			for (int i = row; i < optionalFilters; i++)
			{
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)));
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i+1)));
				}
			}
			sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilters)) + " = 0");
			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				if (var.BasedOn == null || var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
				{
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilters)) + ".SetEmpty()");
				}
				else
				{
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilters)) + " = False");
				}
			}
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
			// The parent grid node appends its after-filter-change code last, after the visibility
			// refresh.
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		// Shared body of every row's option click event.
		private string GenerateFilterOptionClickEvent()
		{
			return "Do " + GetEventNameFromId("ShowEnabledFilters");
		}
		// Emits open/close toggling for the collapsible section. The inner table's visibility
		// decides the branch, and the header section and textblock classes switch to the matching
		// closed or open pair. Returns null when collapsible filters are off.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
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
#endregion

#region WebForm generation
		// Builds the HTML form: a group captioned with Title, holding the inner table with the
		// optional empty-state row, one row per child and the add row. This form has no
		// collapsible header, unlike the abstract layout. Returns an empty string when there are
		// no children.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (Children.Count <= 0)
				return string.Empty;

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder sb = new StringBuilder();

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));
			if (HasEmptyStateText())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
			}
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				AppendHTMLFormForFilterRow(sb, i, settings);
			}
			AppendHTMLFormForAddButtonRow(sb, settings);
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
			return sb.ToString();
		}
		// Each row is a nested table named for the row, holding the delete action, the row's
		// option combo, and one cell per child. Each child cell holds the child's row copy with
		// the child's properties, no label, and converted control types. All copies are rendered;
		// the generated visibility code shows at most one per row.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				imageProperties["alt"] = settings.RemoveFilterActionAlternateText;
				// The image source is the settings image's entity key as text. The delete event
				// name is passed directly to the helper here.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProperties));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			Dictionary<string, object> comboProperties = new Dictionary<string, object>();
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, comboProperties));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}
		// Builds the add action row: a button with the settings caption when no image is set,
		// otherwise an image with alt text and tooltip. Both variants raise the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				imageProperties["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageProperties));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}
#endregion

#region Abstract Form generation

		// Declares two controls per row, with ids AdvancedFilterRow_i and DeleteAction_i and name
		// patterns such as {InternalName}_AdvancedFilterRow2 and {InternalName}_DeleteAction2. The
		// visibility code and the form rows resolve the same ids.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, GetControlNamePatternForFilterRow(i)));
				controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, GetControlNamePatternForDeleteAction(i)));
			}
			return controls;			
		}

		// Builds the abstract layout. With collapsible filters on, an outer container holds a
		// header section, whose textblock shows Title, followed by the filter content. The header
		// starts with the open classes, and the before-load code closes it when the start state
		// requires. Otherwise the content sits in a plain group captioned with Title. Returns an
		// empty string when there are no children.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Children.Count <= 0)
				return string.Empty;
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				Dictionary<string, object> headerProps = new Dictionary<string, object>();
				headerProps["Event"] = GetEventNameFromId("ToggleSection");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				// The header textblock carries the ToggleSection event, so clicking the title
				// opens or closes the inner table.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, headerProps));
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
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
				AppendAdvancedFiltersContent(settings, sb);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
			}
			return sb.ToString();
		}

		// Holds the content shared by both abstract variants. The inner table's name is the one
		// that the toggle, start-state and saved-filter code show and hide.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));
			if (HasEmptyStateText())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

		// Builds the same row structure as the HTML row, using the layout helper. Here the image's
		// event, alt text and tooltip travel in the property dictionary under eventGX, alt and
		// title.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> props = new Dictionary<string, object>();
				props["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				props["alt"] = settings.RemoveFilterActionAlternateText;
				props["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), props));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> comboProperties = new Dictionary<string, object>();
			comboProperties["labelPosition"] = "None";
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, comboProperties));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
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

		// Rewrites two control types in a child's copied properties: CheckBoxLiteral becomes
		// CheckBox and ListView becomes ListBox. Only when one of them was rewritten are the data
		// source, provider, item, condition, filter-operator and sort keys removed; other types
		// keep every key. The ControlType value is unboxed with an int cast, so it must be stored
		// as an int. The first rewrite yields CheckBox, so the second check cannot also fire.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool transformed = false;
				if
					((int)varProps["ControlType"] == (int)ControlInfoNode.ControlType_Enm.CheckBoxLiteral)
				{
					transformed = true;
					varProps["ControlType"] = (int)ControlInfoNode.ControlType_Enm.CheckBox;
				}
				if
					((int)varProps["ControlType"] == (int)ControlInfoNode.ControlType_Enm.ListView)
				{
					transformed = true;
					varProps["ControlType"] = (int)ControlInfoNode.ControlType_Enm.ListBox;
				}
				if (transformed)
				{
					string[] toDelete = new string[]{"DataSourceFrom","DataProvider","DataProviderParameters","ControlItemValues","ControlItemDescription",
												"DPItemValuesFieldSpecifier","DPItemDescriptionFieldSpecifier",
												"ControlWhere","ControlRestrictedBy","FilterOperator","ControlSortDescription"};
					// Keys are copied to an array before removal because a dictionary cannot be
					// modified while its key collection is being enumerated.
					foreach (string key in varProps.Keys.Where(k => {return toDelete.Contains(k);}).ToArray())
					{
						varProps.Remove(key);
					}
				}
			}
		}
		// Layout-helper version of the add row. The image variant passes the Add event under
		// eventGX, together with alt and title.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> props = new Dictionary<string, object>();
				props["alt"] = settings.AddFilterActionAlternateText;
				props["title"] = settings.AddFilterActionTooltip;
				props["eventGX"] = GetEventNameFromId("Add");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), props));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}
#endregion

#region Util methods
		// Theme class names for the collapsible header. The closed pair is used by the toggle and
		// start-state code; the open pair by the toggle, the saved-filter code and the initial
		// abstract layout. These helpers are the only source of the four names.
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
		// True for any non-empty text, including text that is only whitespace.
		private bool HasEmptyStateText()
		{
			return !String.IsNullOrEmpty(EmptyStateText);
		}
		// Internal ids put an underscore before the row number, while name patterns do not: row 2
		// gives AdvancedFilterRow_2 and {InternalName}_AdvancedFilterRow2. The doubled braces in
		// the format strings produce literal braces around InternalName.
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
		// The click event is attached to the row's option variable itself, so its pattern starts
		// with & and ends in .Click.
		private string GetEventInternalIdForClickEvent(int i)
		{
			return string.Format("FilterOption{0}_Click", i);
		}
		private string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}
		// GetDynamicMethods, GetMethod and both form builders all call these delete-event helpers,
		// so they always agree on each row's id and name.
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}
		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}
		// Counts all children, while the per-filter loops iterate only VariableNode children. Row
		// numbers and option numbers line up when every child is a variable node.
		internal int GetOptionalFilterCount()
		{
			return Children.Count;
		}
#endregion

#region Help Pages
		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20593;
		}
#endregion
	}

}
