/*
 * Generates an advanced-filters section for a web panel. The user can add up to N rows, where N is
 * the node's child count. Each row picks one child VariableNode filter in an option combo and
 * edits that filter's per-row variable. The attribute and dynamic definitions declare one combo,
 * one row table, one delete action, one delete event and one click event for each row index. The
 * generated event code keeps shared state in three places: &EnabledFilters (how many rows are
 * shown), each row's option variable (0 for none, otherwise the filter's 1-based position), and
 * &SelectedOption (a scratch value). The add, saved-add, delete and click handlers all end by
 * calling the ShowEnabledFilters subroutine. That subroutine rebuilds the combos and the
 * visibility of every row and input, while the grid-refresh code copies the row values into each
 * filter's own variable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Helpers = Jalnora.SELDAZO.Common.Helpers.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Static controls, methods and variables of the node; their ids ("EnabledFilters",
	// "ShowEnabledFilters", "AddAction", "GroupInnerTable" and so on) are the strings later passed
	// to GetVariableNameFromId, GetEventNameFromId and GetControlNameFromId, so renaming one here
	// needs the matching lookup renamed too.
	[ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderSection", true)]
	[NodeDefinition("AdvancedFilters", false, @"LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerGroup", true)]
	[ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerTable", true)]
	[ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Internal, "{InternalName}_AddAction", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddSavedFilter'", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Internal, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Internal, "{InternalName}_EnabledFilters", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_{InternalName}_ToggleSection'", true)]
	public class AdvancedFilters : BaseDesignerNode,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		IDynamicMethodsGenerator, IMethodsGenerator,
		IDynamicControlsGenerator,
		IDynamicVariablesGenerator, IVariablesGenerator,
		IWebFormGenerator
	{

		#region Properties
		// Group caption for the plain web form and the non-collapsible layout; the collapsible
		// layout shows the settings title instead.
		[NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}
		// When null or empty, no empty-state textblock is emitted and no visibility line for it is
		// generated (see HasEmptyStateText).
		[NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}
		#endregion
		#region Design time Methods

		// Supplies defaults from the web panel designer settings for Title and EmptyStateText
		// only; any other name, or a null setting, yields false with value null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Title")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			}
			else if (propertyName == "EmptyStateText")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
			}
			return (value != null);
		}

		#endregion
		#region Validation Methods
		// Stops at the first failure, so at most one error is added: the panel must use smooth UX,
		// and the parent grid must not be an SDT grid.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX()))
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// GetParent<BaseGridNode> expects the node to sit inside a grid; the delete event also
			// relies on this parent to append its refresh call.
			if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}
		#endregion

		#region GENERATOR - typed variables

		// Declares one option variable per row; with three children this gives ids
		// FilterOption_1..FilterOption_3 and patterns
		// "{InternalName}_FilterOption1".."{InternalName}_FilterOption3", where the doubled braces
		// in the format string become literal braces.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				variables.Add(new VariableDefAttribute(
						GetVariableInternalIdForFilterOption(i),
						VariableVisibilityType_Enum.Internal,
						GetVariableNamePatternForFilterOption(i),
						true
					));
			}
			return variables;
		}

		// Creates the real integer variables behind the declarations: EnabledFilters,
		// SelectedOption, then one option variable per row whose id matches GetDynamicVariables.
		// Being an iterator, nothing is built until enumerated, and nothing at all is yielded when
		// the node has no children.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				Variable enabledFilters = new Variable(varPart);
				enabledFilters.Type = eDBType.INTEGER;

				yield return new FormVariable(enabledFilters, "EnabledFilters");

				Variable selectedOption = new Variable(varPart);
				selectedOption.Type = eDBType.INTEGER;

				yield return new FormVariable(selectedOption, "SelectedOption");

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					Variable variable = new Variable(varPart);
					variable.Type = eDBType.INTEGER;
					variable.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		#endregion

		#region GENERATOR - dynamic methods

		// Two events per row: a delete event ("'E_{InternalName}_DeleteRow2'" for row 2) and a
		// click event on that row's option combo ("&{InternalName}_FilterOption2.Click").
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, GetEventNamePatternForDeleteEvent(i), true));
				methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, GetEventNamePatternForClickEvent(i), true));
			}
			return methods;
		}

		// Maps a dynamic method id back to its body by scanning rows 1..N; every row's click event
		// gets the same body, while delete events get a row-specific shift. Ids not matched here
		// go to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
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

		// The generated methods take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters of these methods are not kept.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region GENERATOR - dynamic controls

		// Two dynamic controls per row: the row's inner table, whose visibility ShowEnabledFilters
		// toggles, and its delete action; both names are referenced by the web form builders
		// below.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, GetControlNamePatternForFilterRow(i), true));
				controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Internal, GetControlNamePatternForDeleteAction(i), true));
			}
			return controls;
		}

		#endregion

		#region Code Generation

		// Emits code that first resets every filter's own variable (boolean ones to False, others
		// SetEmpty), then for each row copies the row's value into the filter chosen in that row.
		// Example: filters A and B with row 1 set to 2 gives "Case &<option1> = 2" then "&B =
		// &B_row1", so A stays empty. A filter whose BasedOn is null takes the SetEmpty branch.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();

			foreach (VariableNode var in optionalFilters)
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
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode var = optionalFilters[j];
					// Case values are 1-based positions among the child filters; option value 0
					// (no filter chosen) matches no case, so that row contributes nothing.
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits start-up code, only when there are children: zero rows shown, then
		// ShowEnabledFilters, which with &EnabledFilters = 0 hides every row and shows the add
		// action. When the section is collapsible and its start state is not Expanded, the inner
		// table is hidden and the header switched to the closed classes. Finally every row's
		// option is set to 0.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
				{
					sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
				}
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
				}
			}
		}

		// Re-creates a row for every filter whose own variable already holds a value. Example:
		// filters A, B, C with only B non-empty sets &SelectedOption = 2 and calls
		// AddSavedAdvancedFilter once, which puts B in the next free row with its value. Positions
		// here must match the 1-based numbering used in the combos.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();

			for (int i = 0; i < optionalFilters.Length; i++)
			{
				VariableNode var = optionalFilters[i];

				sb.AppendLine("If not &" + var.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Body of the ShowEnabledFilters subroutine, built in three passes in this order: rebuild
		// each row's option combo, set row visibility from &EnabledFilters, then show the selected
		// filter's input per row and reload dynamic items. Returns null when there are no
		// children.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
				StringBuilder sb = new StringBuilder();
				AppendFilterOptionVariableInitialization(sb, optionalFilters);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

				return sb.ToString();
			}
			return null;
		}

		// For each row in ascending order: save the current choice in &SelectedOption, clear the
		// combo, add item 0 (no filter), then add each filter that no earlier row has chosen.
		// Last, restore the saved choice, or reset it to 0 if an earlier row already uses it.
		// Example with three filters, row 1 = 2 and row 2 = 2: row 2 is offered 1 and 3 and its
		// value becomes 0. Each row's test reads the already-restored values of earlier rows, so
		// the order matters.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string optionVariable = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + optionVariable);
				sb.AppendLine("&" + optionVariable + ".Clear()");
				// Item value 0 is the "nothing selected" entry that the other generated code
				// treats as an unused row.
				sb.AppendLine("&" + optionVariable + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// Row 1 has no earlier rows, so every filter is offered to it unconditionally.
					if (i != 1)
					{
						string[] conditions = new string[i - 1];
						for (int l = 1; l < i; l++)
						{
							conditions[l - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(l)), j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", conditions));
					}
					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", optionVariable, j + 1, optionalFilters[j].GetDescriptionValue()));
					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				// Row 1 always keeps its previous choice; later rows keep theirs only if it
				// differs from every earlier row's option.
				if (i == 1)
				{
					sb.AppendLine("&" + optionVariable + " = &" + GetVariableNameFromId("SelectedOption"));
				}
				else
				{
					string[] conditions = new string[i - 1];
					for (int h = 1; h < i; h++)
					{
						conditions[h - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(h)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", conditions));
					sb.AppendLine("&" + optionVariable + " = &" + GetVariableNameFromId("SelectedOption"));
					sb.AppendLine("Else");
					sb.AppendLine("&" + optionVariable + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case per possible count k of shown rows (0..N). In each case the empty-state
		// text is visible only when k is 0, rows 1..k are visible and the rest hidden, and the add
		// action is hidden only when k equals N. Example N = 3, k = 2: rows 1 and 2 True, row 3
		// False, add action True. bool.ToString yields "True" and "False" for the generated code.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (int cantFiltersSelected = 0; cantFiltersSelected <= GetOptionalFilterCount(); cantFiltersSelected++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), cantFiltersSelected));
				if (this.HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (cantFiltersSelected == 0).ToString()));
				}
				for (int filterRow = 1; filterRow <= GetOptionalFilterCount(); filterRow++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(filterRow)), (filterRow <= cantFiltersSelected).ToString()));
				}
				// Add row visibility
				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != cantFiltersSelected).ToString()));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, first hides that row's input of every filter, then uses a Do Case on the
		// row's option to reload the chosen filter's dynamic items and show only its input. A row
		// with option 0 ends with no input visible.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode optionalFilter in optionalFilters)
				{
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode optionalFilter = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Only filters whose control info is a dynamic combo box or dynamic list box get code
		// here; any other filter, or one without a ControlInfoNode, gets nothing. The row's value
		// is parked in the filter's own variable while the row variable's items are cleared and
		// reloaded, then copied back. This is needed because the form emits these inputs with
		// their data-source properties removed (see TransformDynamicControlInfoToStatic). The
		// filter's own variable is overwritten as a side effect.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode control = var.GetChildByType<ControlInfoNode>();

			if (control == null)
				return;

			if (control.ControlType != LanviRaControlType_Enum.DynamicComboBox && control.ControlType != LanviRaControlType_Enum.DynamicListBox)
				return;

			string filterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariable);
			sb.AppendLine("&" + filterVariable + ".Clear()");

			// The optional empty item uses the null value of the row variable's type as its value.
			if (control.EmptyItem)
				sb.AppendLine("&" + filterVariable + ".AddItem(nullvalue(&" + filterVariable + "), \"" + control.EmptyItemText + "\")");

			// Attribute source: a For Each loop, optionally ordered by the description attribute
			// and restricted by the control's conditions, adds one item per record.
			if (control.DataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute itemValueAttribute = control.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute itemDescriptionAttribute = control.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");
				if (control.SortDescriptions)
					sb.AppendLine("order " + itemDescriptionAttribute.Name);

				if (control.Conditions != null && control.Conditions.Data != null)
				{
					// Conditions are split on ';', trimmed, and blanks dropped, so "a = 1; ; b >
					// 2" yields two where lines.
					foreach (string condition in
						control.Conditions.Data.Split(new[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine("where " + condition);
					}
				}

				// Non-string descriptions are converted with ToString() so every item gets a text
				// description.
				if (Helpers.IsStringDataType(itemDescriptionAttribute.Type))
					sb.AppendLine("&" + filterVariable + ".AddItem(" + itemValueAttribute.Name + "," + itemDescriptionAttribute.Name + ")");
				else
					sb.AppendLine("&" + filterVariable + ".AddItem(" + itemValueAttribute.Name + "," + itemDescriptionAttribute.Name + ".ToString())");
				sb.AppendLine("EndFor");
			}
			else if (control.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				// Data provider source: loops over the provider's output items with its
				// parameters; the type of the description member inside the provider's output SDT
				// decides whether ToString() is appended.
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = var.GetValuesDataProvider().GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
				string itemVariable = var.GetVariableNameFromId("ControlInfoDataProviderItem");
				string itemDescription = var.GetDataProviderItemDescription();
				string itemValue = var.GetDataProviderItemValue();

				SDTItem sdtItem = (SDTItem)(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(itemDescription);

				sb.AppendLine(string.Format("For &{0} in {1}({2})", itemVariable, dataProvider.QualifiedName, var.GetDataProviderParameters()));
				if (Helpers.IsStringDataType(sdtItem.Type))
					sb.AppendLine("&" + filterVariable + ".AddItem(&" + itemVariable + "." + itemValue + ",&" + itemVariable + "." + itemDescription + ")");
				else
					sb.AppendLine("&" + filterVariable + ".AddItem(&" + itemVariable + "." + itemValue + ",&" + itemVariable + "." + itemDescription + ".ToString())");
				sb.AppendLine("EndFor");
			}

			// Puts the parked value back so the row keeps its selection after its items were
			// rebuilt.
			sb.AppendLine("&" + filterVariable + " = &" + var.GetEffectiveVariableName());
		}
		#endregion

		#region Auxiliar Generation Events

		// Add event body, only when there are children. For each current count k below N it raises
		// &EnabledFilters to k + 1, sets the new row's option to 0, and resets the new row's input
		// of every filter (booleans to False, others SetEmpty). Counts at or above N are clamped
		// to N. Example N = 3, &EnabledFilters = 1: it becomes 2 and row 2 starts blank. It ends
		// with ShowEnabledFilters.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (GetOptionalFilterCount() > 0)
			{
				int total = this.GetOptionalFilterCount();
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("Do Case");
				for (int i = 0; i < total; i++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
					sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

					foreach (VariableNode filterNode in base.GetChildrenByType<VariableNode>())
					{
						if (filterNode.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
						{
							sb.AppendLine(string.Format("&{0}.SetEmpty()", filterNode.GetVariableNameFromId(filterNode.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
						else
						{
							sb.AppendLine(string.Format("&{0} = False", filterNode.GetVariableNameFromId(filterNode.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
					}
				}
				sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), total));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), total));
				sb.AppendLine("EndCase");
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
				return sb.ToString();
			}
			return null;
		}

		// Same row-adding steps as the Add event, but the new row's option is set to
		// &SelectedOption and the chosen filter's current value is copied from its own variable
		// into that row. When the section is collapsible with start state
		// ExpandedWhenFiltersApplied, it is expanded first. With no children the body holds only
		// the clamp case and the ShowEnabledFilters call.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			int cantFilters = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.ExpandedWhenFiltersApplied)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
			}
			sb.AppendLine("Do Case");
			for (int i = 0; i < cantFilters; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));
				foreach (VariableNode filterNode in base.GetChildrenByType<VariableNode>())
				{
					if (filterNode.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", filterNode.GetVariableNameFromId(filterNode.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0} = False", filterNode.GetVariableNameFromId(filterNode.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}
				sb.AppendLine("Do Case");
				// j counts filters from 1 in child order, matching the positions set in
				// AppendAfterFilterValueChangeInitializationCode and used as combo item values.
				int j = 1;
				foreach (VariableNode filterNode in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), j));
					sb.AppendLine("&" + filterNode.GetVariableNameFromId(filterNode.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + filterNode.GetEffectiveVariableName());
					j++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), cantFilters));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), cantFilters));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}
		
		// Delete event for one row: decreases &EnabledFilters, then shifts every later row up by
		// one, copying its option and every filter's row value. The last row is then cleared
		// (option 0, booleans False, others SetEmpty). Example N = 3, deleting row 1: row 1 takes
		// row 2, row 2 takes row 3, row 3 is cleared. Deleting row N skips the shift and only
		// clears it. It then reruns ShowEnabledFilters.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));
			int total = this.GetOptionalFilterCount();
			for (int i = row; i < total; i++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
				foreach (VariableNode filterNode in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", filterNode.GetVariableNameFromId(filterNode.GetVariableInternalIdForOptionalFilter(i)), filterNode.GetVariableNameFromId(filterNode.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(total))));
			foreach (VariableNode filterNode in base.GetChildrenByType<VariableNode>())
			{
				if (filterNode.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", filterNode.GetVariableNameFromId(filterNode.GetVariableInternalIdForOptionalFilter(total))));
				}
				else
				{
					sb.AppendLine(string.Format("&{0} = False", filterNode.GetVariableNameFromId(filterNode.GetVariableInternalIdForOptionalFilter(total))));
				}
			}
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			// Lets the parent grid append its own refresh call after the filter set changed.
			base.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		// Choosing a filter in any row only needs the subroutine rerun, which rebuilds the other
		// rows' combos and shows the matching input.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		// Toggle event, only when collapsible advanced filters are enabled (otherwise null): flips
		// the inner table's visibility and swaps the header section and textblock between the open
		// and closed style classes.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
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

		#endregion

		#region Webform Generation

		// Plain web form: a group titled with Title containing the inner table, an optional
		// empty-state row, all N filter rows and the add row. All rows are always emitted; which
		// ones show is decided at run time by ShowEnabledFilters. Returns an empty string with no
		// children.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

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
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					AppendHTMLFormForFilterRow(sb, i, settings);
				}
				//Fila del boton add
				AppendHTMLFormForAddButtonRow(sb, settings);

				sb.Append(WebForm.EndTable());
				sb.Append(WebForm.EndGroup());
				return (sb.ToString());
			}
			return string.Empty;
		}

		// One filter row: a nested table named after the row control holding the delete action,
		// the row's option combo, then one cell per child filter with that filter's row variable.
		// Every filter's input is present in every row, and generated code shows only the selected
		// one.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());

			sb.Append(WebForm.BeginTableCell());

			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));

			sb.Append(WebForm.BeginTableRow());

			sb.Append(WebForm.BeginTableCell());

			// A configured remove image is rendered as an image with alt text and tooltip;
			// otherwise a button with the configured caption, both bound to this row's delete
			// event.
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> actionProps = new Dictionary<string, object>();
				actionProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass,
					settings.RemoveFilterActionImage.EntityKey.ToString(),
					GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)),
					settings.RemoveFilterActionTooltip,
					actionProps));
			}
			else
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass,
					settings.RemoveFilterActionCaption,
					GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));

			sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.BeginTableCell());

			Dictionary<string, object> dependencies = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
				settings.AdvancedFilterComboClass, null,
				dependencies));

			sb.Append(WebForm.EndTableCell());

			foreach (VariableNode optionalFilter in base.GetChildrenByType<VariableNode>())
			{
				// Each row input copies the filter's own variable properties and is then switched
				// from dynamic to static data loading.
				Dictionary<string, object> varProps = optionalFilter.GetPropertiesForAttributesSectionVariable();

				optionalFilter.AppendAbstractSpecificProperties(varProps, "None", null);
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebForm.BeginTableCell());

				sb.Append(WebForm.Variable(optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)),
				                           null, 
				                           null,
				                           varProps));

				sb.Append(WebForm.EndTableCell());
			}

			sb.Append(WebForm.EndTableRow());

			sb.Append(WebForm.EndTable());

			sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.EndTableRow());
		}

		// When ControlType is the int 4 it becomes 0, and when it is 7 it becomes 6. Only if one
		// of these changes happens are the listed data-source keys removed; other values, or a
		// non-int ControlType, leave the dictionary untouched. The second check runs after the
		// first, so a value changed to 0 is not changed again.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool isChanged = false;
				if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == 4)
				{
					isChanged = true;
					varProps["ControlType"] = 0;
				}
			
				if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == 7)
				{
					isChanged = true;
					varProps["ControlType"] = 6;
				}
			
				if (isChanged)
				{
					string[] toDelete = {"DataSourceFrom" ,
						"DataProvider" ,
						"DataProviderParameters",
						"ControlItemValues",
						"ControlItemDescription",
						"DPItemValuesFieldSpecifier", 
						"DPItemDescriptionFieldSpecifier", 
						"ControlWhere",
						"ControlRestrictedBy",
						"FilterOperator", 
						"ControlSortDescription"};
			
					// ToArray takes the matching keys first, because removing entries while
					// enumerating Keys would throw an InvalidOperationException.
					foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(key);
					}
			
				}
			}
		}

		// The add row holds one action bound to the Add event: an image with alt text and tooltip
		// when an image is configured, otherwise a captioned button.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			//Add Filter action
			{
				if (settings.AddFilterActionImage != null)
				{
					Dictionary<string, object> actionProps = new Dictionary<string, object>();
					actionProps["alt"] = settings.AddFilterActionAlternateText;
					sb.Append(WebForm.Image(GetControlNameFromId("AddAction"),
											settings.AddFilterActionClass,
											settings.AddFilterActionImage.EntityKey.ToString(),
											GetEventNameFromId("Add"),
											settings.AddFilterActionTooltip,
											actionProps));
				}
				else
				{
					sb.Append(WebForm.Button(GetControlNameFromId("AddAction"),
											settings.AddFilterActionClass,
											settings.AddFilterActionCaption,
											GetEventNameFromId("Add"),
											null));
				}
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		#endregion

		#region Abstract Webform Generation

		// Layout form, only when there are children. With collapsible filters it builds a
		// container table with a header section and a textblock that fires ToggleSection and shows
		// the settings title, followed by the content. Otherwise it builds a group titled with
		// Title. The header starts in the open classes, and the start-up code closes it when the
		// start state requires that.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder sb = new StringBuilder();

				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
					// FilterGroup title
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> groupProps = new Dictionary<string, object>();
					groupProps["Event"] = GetEventNameFromId("ToggleSection");
					sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, groupProps));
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

		// Shared content for both layouts; its table carries the GroupInnerTable name that the
		// toggle and start-up code hide and show.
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
			//Fila del boton add
			AppendAbstractFormForAddButtonRow(sb, settings);
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Layout counterpart of AppendHTMLFormForFilterRow. For an image action the event, alt
		// text and tooltip go in properties under "eventGX", "alt" and "title". The option combo
		// is given labelPosition "None".
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());

			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));

			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> actionProps = new Dictionary<string, object>();
				actionProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				actionProps["alt"] = settings.RemoveFilterActionAlternateText;
				actionProps["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass,
					settings.RemoveFilterActionImage.EntityKey.ToString(),
					actionProps));
			}
			else
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass,
					settings.RemoveFilterActionCaption,
					GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));

			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> dependencies = new Dictionary<string, object>();
			dependencies["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
				settings.AdvancedFilterComboClass, string.Empty, null,
				dependencies));

			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (VariableNode optionalFilter in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = optionalFilter.GetPropertiesForAttributesSectionVariable();
				optionalFilter.AppendAbstractSpecificProperties(varProps, "None", null);
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.Variable(optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null,
				                                   varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());

			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Layout counterpart of the add row; the image variant carries its event under "eventGX"
		// together with alt and title.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			//Add Filter action
			{
				if (settings.AddFilterActionImage != null)
				{
					Dictionary<string, object> actionProps = new Dictionary<string, object>();
					actionProps["alt"] = settings.AddFilterActionAlternateText;
					actionProps["title"] = settings.AddFilterActionTooltip;
					actionProps["eventGX"] = GetEventNameFromId("Add");
					sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"),
												settings.AddFilterActionClass,
												settings.AddFilterActionImage.EntityKey.ToString(),
												actionProps));
				}
				else
				{
					sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"),
													settings.AddFilterActionClass,
													settings.AddFilterActionCaption,
													GetEventNameFromId("Add"),
													null));
				}
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		#endregion

		#region Auxiliary Methods

		// The four class helpers come in open/closed pairs; the Section ones go on the header
		// section and the TextBlock ones on the header textblock, and every place that switches
		// state sets both.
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

        // Controls whether the empty-state row and its visibility lines are generated.
        private bool HasEmptyStateText()
        {
            return !String.IsNullOrEmpty(this.EmptyStateText);
        }

        // Each id helper is paired with a name pattern. The id is what the declarations and the
        // generation code look up, so both sides must build it the same way (row 2 gives
        // "AdvancedFilterRow_2").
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

		// Row option variable id; the same string is used to declare, create and reference that
		// row's combo.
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

		private string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		// Delete event id; GetMethod compares incoming ids with this to pick
		// GenerateDeleteFilterRowEvent for the right row.
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// The child count serves both as the number of rows and as the number of selectable
		// filters, so each filter can be placed in at most one row. Zero disables most generation.
		internal int GetOptionalFilterCount()
		{
			return Children.Count;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20593;
		}
	}
}
