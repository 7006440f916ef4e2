/*
 * Generates a web panel's "advanced filters" section and the event code that drives it. The
 * section has one filter row per child node, and each row's combo chooses which child filter
 * variable that row shows. The generated code keeps a count of enabled rows in the EnabledFilters
 * variable. Add, AddSavedAdvancedFilter and the per-row delete events change that count and shift
 * row values, then all call ShowEnabledFilters. That subroutine rebuilds each row's combo so it
 * excludes options picked in earlier rows, sets row visibility and shows only the chosen filter's
 * variable. The internal Append methods emit snippets that other generated code embeds, such as
 * resetting filters and copying row values into each filter's effective variable.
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
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Static controls, variables and methods declared here have fixed internal ids whose generated
	// names are built from the node's internal name; per-row items (row tables, delete actions,
	// FilterOption variables, delete and click events) are added by the GetDynamic methods below
	// with ids that carry the 1-based row number.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.InvisibleButCanBeReferenced, "{InternalName}_ContainerTable", true)]
	[ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.InvisibleButCanBeReferenced, "{InternalName}_ContainerGroup", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.InvisibleButCanBeReferenced, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.InvisibleButCanBeReferenced, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.InvisibleButCanBeReferenced, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.InvisibleButCanBeReferenced, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.InvisibleButCanBeReferenced, "{InternalName}_AddAction", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.InvisibleButCanBeReferenced, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.InvisibleButCanBeReferenced, "{InternalName}_EnabledFilters", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.InvisibleButCanBeReferenced, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InvisibleButCanBeReferenced, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.InvisibleButCanBeReferenced, "'E_{InternalName}_ToggleSection'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InvisibleButCanBeReferenced, "'E_{InternalName}_AddSavedFilter'", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue
	, IWebFormGenerator, IAbstractWebFormGenerator, IDynamicControlsGenerator, IMethodsGenerator, IDynamicMethodsGenerator, IDynamicVariablesGenerator, IVariablesGenerator
	{
		#region Properties
		// Stored in the node's property bag under "Title"; GetDefaultValue supplies the default
		// for this key from the web panel designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// When null or empty, HasEmptyStateText is false, and neither form nor ShowEnabledFilters
		// emits the empty-state textblock or its visibility lines.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		#endregion

		#region INodeGetDefaultValue Members

		// Returns true only when a non-null default was found; unknown property names, and
		// settings values that are null, give false with value set to null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
					break;

				case "EmptyStateText":
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
					break;

				default:
					value = null;
					break;
			}

			return value != null;
		}
		#endregion

		// Stops at the first failing rule and reports it as a yellow-level message positioned on
		// this node; both checks must pass for the node to be valid.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Yellow, new FormDesignerPosition(this)));
				return false;
			}

			// The node must sit below a BaseGridNode, because the grid type is read here and the
			// delete event later asks the same parent for its refresh call.
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Yellow, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		#region Dynamic Variables

		// Adds one FilterOption variable per row; with three children this yields FilterOption_1
		// to FilterOption_3, named "{InternalName}_FilterOption1" and so on.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> result = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
				result.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.InvisibleButCanBeReferenced, GetVariableNamePatternForFilterOption(i), true));

			return result;
		}

		// Yields nothing when the node has no children, which matches the generators below that
		// return null or an empty form in that case.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Children.Count > 0)
			{
				// Both counters are integers: EnabledFilters holds how many rows are shown (0 up
				// to the row count) and SelectedOption holds a 1-based filter position or 0 for
				// none.
				Variable currentVar = new Variable(varPart);
				currentVar.Type = eDBType.INT;
				yield return new FormVariable(currentVar, "EnabledFilters");

				currentVar = new Variable(varPart);
				currentVar.Type = eDBType.INT;
				yield return new FormVariable(currentVar, "SelectedOption");

				// Each row's FilterOption variable holds the chosen option: 0 is the empty combo
				// item and j+1 is the j-th child filter.
				for (int row = 1; row <= GetOptionalFilterCount(); row++)
				{
					currentVar = new Variable(varPart);
					currentVar.Type = eDBType.INT;
					// ControlType is set to 0 on these row variables only; the two counters above
					// are yielded without it.
					currentVar.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(currentVar, GetVariableInternalIdForFilterOption(row));
				}
			}
		}

		#endregion

		#region Dynamic Methods

		// Two events per row: a delete event and the FilterOption variable's Click event; with two
		// rows this gives DeleteRow_1, FilterOption1_Click, DeleteRow_2 and FilterOption2_Click.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> result = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.InvisibleButCanBeReferenced, GetEventNamePatternForDeleteEvent(i), true));
				result.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.InvisibleButCanBeReferenced, GetEventNamePatternForClickEvent(i), true));
			}

			return result;
		}

		// Maps the dynamic ids from GetDynamicMethods back to their generators by scanning every
		// row number; any other id, including the attribute-declared methods, goes to the base
		// implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
					return GenerateDeleteFilterRowEvent(i);

				// All click events share one body, so the row number is not passed on.
				if (method.InternalId == GetEventInternalIdForClickEvent(i))
					return GenerateFilterOptionClickEvent();
			}

			return base.GetMethod(method);
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters needed, for any method.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region GetWebForm

		// Resets every filter's effective variable first, so a filter not chosen in any row ends
		// up empty or False; then, for each row, copies the chosen filter's row variable into its
		// effective variable.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

			foreach (VariableNode optionalFilter in optionalFilters)
			{
				// A filter with no BasedOn is treated as non-Boolean and cleared with SetEmpty;
				// Boolean-based filters are set to False instead.
				if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = False");
				else
					sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + ".SetEmpty()");
			}

			// One Do Case per row keyed on that row's option; for example, if row 2 has option 3,
			// the third filter's effective variable gets its row-2 variable. Options with no
			// matching case, such as 0, copy nothing.
			for (int row = 1; row <= GetOptionalFilterCount(); row++)
			{
				sb.AppendLine("Do Case");
				for (int i = 0; i < optionalFilters.Length; i++)
				{
					VariableNode optionalFilter = optionalFilters[i];
					// Case values are 1-based positions in the VariableNode children list, the
					// same numbering used for the combo items in
					// AppendFilterOptionVariableInitialization.
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row)), i + 1));
					sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = &" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(row)));
				}

				sb.AppendLine("EndCase");
			}
		}

		// Emits nothing without children. Otherwise it resets the enabled count to 0, calls
		// ShowEnabledFilters, may collapse the section, then zeroes every row's option.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				// Any start state other than Open collapses the section here, by hiding the inner
				// table and switching both header controls to the closed style classes.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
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

		// For each filter whose effective variable is not empty, sets SelectedOption to its
		// 1-based position and calls AddSavedAdvancedFilter, so each such filter gets its own row
		// in child order. With filters A, B and C where B and C hold values, row 1 shows option 2
		// and row 2 shows option 3.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] advFilters = GetChildrenByType<VariableNode>().ToArray();

			for (int i = 0; i < advFilters.Length; i++)
			{
				VariableNode advFilter = advFilters[i];

				sb.AppendLine("If not &" + advFilter.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// The three passes must run in this order: combos are rebuilt first, because the
		// row-visibility and filter-variable passes read the row options they settle. Returns null
		// when there are no children.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (Children.Count <= 0)
				return null;

			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

			System.Text.StringBuilder sb = new StringBuilder();
			AppendFilterOptionVariableInitialization(sb, optionalFilters);
			AppendFilterRowVisibilityInitialization(sb);
			AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

			return sb.ToString();
		}

		// For each row, in order from 1, emits code that saves the row's current option in
		// SelectedOption, clears the combo, adds the empty item 0, adds one item per filter, then
		// puts the saved option back.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings properties = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOptionName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

				// SelectedOption is used as scratch space here, so callers must not expect it to
				// keep its value across ShowEnabledFilters.
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOptionName);
				sb.AppendLine("&" + filterOptionName + ".Clear()");
				sb.AppendLine("&" + filterOptionName + ".AddItem(0, \"" + properties.AdvancedFilterComboEmptyItemText + "\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// From row 2 on, each item is wrapped in an If that excludes options chosen in
					// earlier rows; for row 3 and filter 2 this yields "If &<FilterOption1> <> 2
					// and &<FilterOption2> <> 2". Earlier rows were already processed above, so
					// their values are final when this runs.
					if (i != 1)
					{
						string[] notSelectedInPreviousRows = new string[i - 1];
						for (int k = 1; k < i; k++)
						{
							notSelectedInPreviousRows[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
						}

						sb.AppendLine("If " + string.Join(" and ", notSelectedInPreviousRows));
					}

					// The item value is the filter's 1-based position and the text is the filter's
					// description value.
					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, j + 1, optionalFilters[j].GetDescriptionValue()));

					if (i != 1)
						sb.AppendLine("EndIf");
				}

				// The saved option is restored only if no earlier row holds it; otherwise the row
				// falls back to 0. For example, if rows 1 and 2 both held 2, row 2 is reset to the
				// empty item.
				if (i != 1)
				{
					string[] selectedOptionsLessThanCurrent = new string[i - 1];
					for (int k = 1; k < i; k++)
					{
						selectedOptionsLessThanCurrent[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}

					sb.AppendLine("If " + string.Join(" and ", selectedOptionsLessThanCurrent));
				}

				sb.AppendLine("&" + filterOptionName + " = &" + GetVariableNameFromId("SelectedOption"));

				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + filterOptionName + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// One case for each enabled count from 0 to the row count. In case n, rows 1 to n are
		// visible and the rest hidden, the empty-state text shows only for 0, and the add action
		// is hidden only when n equals the row count.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");

			for (int i = 0; i <= GetOptionalFilterCount(); i++)
			{
				// With three rows and EnabledFilters = 2, rows 1 and 2 become visible, row 3 is
				// hidden and the add action stays visible. No Otherwise is emitted, so a count
				// outside 0..rows changes nothing.
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				if (HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (i == 0) ? "True" : "False"));
				}

				for (int j = 1; j <= GetOptionalFilterCount(); j++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i) ? "True" : "False"));
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() == i) ? "False" : "True"));
			}

			sb.AppendLine("EndCase");
		}

		// For each row, first hides every filter's variable in that row, then shows only the one
		// picked by the row's option. Option 0 matches no case, so that row shows just its combo
		// and delete action.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					sb.AppendLine("&" + optionalFilters[j].GetVariableNameFromId(optionalFilters[j].GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode optionalFilter = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					// Dynamic list contents are refreshed before the chosen variable is made
					// visible, so the list is filled when it appears.
					AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}

				sb.AppendLine("EndCase");
			}
		}

		// Applies only to filters whose ControlInfoNode is a dynamic combobox or listbox; other
		// filters add nothing to the generated code.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfoNode = var.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null
				&& (controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicCombobox || controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicListbox))
			{
				// Emits code that parks the row's current value in the filter's effective
				// variable, clears and refills the row's list, then copies the value back, so the
				// selection survives the refill.
				string rowVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

				sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + rowVariableName);
				sb.AppendLine("&" + rowVariableName + ".Clear()");

				// The optional empty item uses nullvalue of the row variable as its value and the
				// configured empty item text as its caption.
				if (controlInfoNode.EmptyItem)
				{
					sb.AppendLine("&" + rowVariableName + ".AddItem(nullvalue(&" + rowVariableName + "), \"" + controlInfoNode.EmptyItemText + "\")");
				}

				ControlDataSourceFrom_Enum dataSource = controlInfoNode.DataSourceFrom;

				// Attribute source: a For Each over the value and description attributes, ordered
				// by the description when SortDescriptions is set. A data source that is neither
				// attributes nor a data provider only clears and restores the list.
				if (dataSource == ControlDataSourceFrom_Enum.Attributes)
				{
					Genexus.Common.Objects.Attribute itemValues = controlInfoNode.ItemValues.GetTypedObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
					Genexus.Common.Objects.Attribute itemDescriptions = controlInfoNode.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;

					sb.AppendLine("For Each");
					if (controlInfoNode.SortDescriptions)
						sb.AppendLine("order " + itemDescriptions.Name);

					if (controlInfoNode.Conditions != null && controlInfoNode.Conditions.Data != null)
					{
						// Conditions are split on ';', trimmed, and empty parts are dropped; "A >
						// 1; B = 2;" yields two where lines.
						foreach (string condition in controlInfoNode.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
						{
							sb.AppendLine("where " + condition);
						}
					}

					// Non-string descriptions are converted with ToString() in the generated
					// AddItem call; string descriptions are passed as they are.
					if (itemDescriptions.Type.IsStringDataType())
						sb.AppendLine("&" + rowVariableName + ".AddItem(" + itemValues.Name + "," + itemDescriptions.Name + ")");
					else
						sb.AppendLine("&" + rowVariableName + ".AddItem(" + itemValues.Name + "," + itemDescriptions.Name + ".ToString())");

					sb.AppendLine("EndFor");
				}
				else if (dataSource == ControlDataSourceFrom_Enum.DataProvider)
				{
					// Data provider source: iterates the provider's output with the node's
					// ControlInfoDataProviderItem variable, passing the configured parameters, and
					// reads the value and description fields by name.
					Genexus.Common.Objects.DataProvider dataProvider = (Genexus.Common.Objects.DataProvider)var.GetValuesDataProvider();
					string itemVariableName = var.GetVariableNameFromId("ControlInfoDataProviderItem");
					string itemDescription = var.GetDataProviderItemDescription();
					string itemValue = var.GetDataProviderItemValue();

					// The description field's type comes from the provider's OutputSDT structure
					// and decides whether ToString() is appended, as in the attribute branch.
					Genexus.Common.Objects.SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.SDT;
					Genexus.Common.Parts.SDT.SDTItem descriptionItem = (Genexus.Common.Parts.SDT.SDTItem)outputSDT.SDTStructure.Root.GetItem(itemDescription);

					sb.AppendLine(string.Format("For &{0} in {1}({2})", itemVariableName, dataProvider.QualifiedName, var.GetDataProviderParameters()));
					if (descriptionItem.Type.IsStringDataType())
						sb.AppendLine("&" + rowVariableName + ".AddItem(&" + itemVariableName + "." + itemValue + ",&" + itemVariableName + "." + itemDescription + ")");
					else
						sb.AppendLine("&" + rowVariableName + ".AddItem(&" + itemVariableName + "." + itemValue + ",&" + itemVariableName + "." + itemDescription + ".ToString())");

					sb.AppendLine("EndFor");
				}

				sb.AppendLine("&" + rowVariableName + " = &" + var.GetEffectiveVariableName());
			}
		}

		// Emits a Do Case on the enabled count. For counts 0 to rows-1 it enables the next row,
		// sets that row's option to 0 and clears every filter's variable in it; with 3 rows and
		// EnabledFilters = 1, the count becomes 2 and row 2 is reset.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (Children.Count <= 0)
				return null;

			int optionalFilterCount = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("Do Case");
			// Clearing the newly enabled row means values left in that row by earlier adds or
			// delete shifts do not reappear.
			for (int row = 0; row < optionalFilterCount; row++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), row));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), row + 1));
				sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(row + 1))));
				foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
				{
					// Like the refresh code, a filter without BasedOn is treated as non-Boolean.
					if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
						sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row + 1))));
					else
						sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row + 1))));
				}
			}

			// When all rows are already enabled, the count is clamped to the row count and no row
			// is reset.
			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Works like the Add event, except the new row's option is taken from SelectedOption and
		// the chosen filter's effective variable is copied into that row's variable.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			int optionalFilterCount = GetOptionalFilterCount();
			System.Text.StringBuilder sb = new StringBuilder();
			// Reopens the section only when collapsible filters start Closed, so restored filters
			// are visible.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
			}

			sb.AppendLine("Do Case");
			for (int i = 0; i < optionalFilterCount; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				// Uses SelectedOption as set by the after-initialization code; values outside
				// 1..filter count leave the row with no matching option case below.
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
						sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
					else
						sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
				}

				// Nested case on SelectedOption uses the same 1-based child order as the combo
				// items; for example, option 2 copies the second filter's effective value into row
				// i+1.
				sb.AppendLine("Do Case");
				int option = 1;
				foreach (VariableNode optionalFilter in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + optionalFilter.GetEffectiveVariableName());
					option++;
				}

				sb.AppendLine("EndCase");
			}

			// When every row is already in use, no saved filter is placed and the count is clamped
			// to the row count.
			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Deleting row r decrements the count and shifts each later row's option and filter values
		// up one row, then clears the last row and reruns ShowEnabledFilters.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

			int optionalFilterCount = GetOptionalFilterCount();
			// The shift runs up to the row count, not the enabled count; with 3 rows, deleting row
			// 1 copies row 2 into 1 and row 3 into 2. Deleting the last row skips the loop and
			// only clears it.
			for (int i = row; i < optionalFilterCount; i++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			// The last row is cleared with the same Boolean/non-Boolean rule as the Add event, so
			// the now-unused row starts clean.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));
			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
				else
					sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
			}

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			// The parent grid appends its refresh call after the visibility update, so the removed
			// filter no longer affects the grid.
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// Choosing an option in any row only reruns ShowEnabledFilters, which re-filters later
		// rows' combos and shows the matching filter variable.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		// Returns null unless collapsible filters are enabled. The generated code flips the inner
		// table's visibility and swaps both header classes to match.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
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

		// Returns an empty form with no children. Control names come from the same ids that the
		// generated events reference, so events and form stay in step.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (Children.Count <= 0)
				return string.Empty;

			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder sb = new StringBuilder();
			// The group caption is the node's Title property, which falls back to the settings'
			// title through GetDefaultValue.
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

			// Every row is rendered up front; the runtime code in ShowEnabledFilters decides which
			// rows are visible.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
				AppendHTMLFormForFilterRow(sb, i, settings);

			AppendHTMLFormForAddButtonRow(sb, settings);

			sb.Append(WebForm.EndTable());

			sb.Append(WebForm.EndGroup());
			return sb.ToString();
		}

		// Builds one row as a nested table named after the row: a delete action wired to that
		// row's delete event, the row's option combo, then one cell per filter variable for the
		// row.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			// Control
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			// Remove Filter Row ActionImage
			if (settings.RemoveFilterActionImage != null)
			{
				// An image is used when a remove-filter image is configured, carrying its
				// alternate text; otherwise a captioned button is emitted.
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				imageProperties["alt"] = settings.RemoveFilterActionAlternateText;

				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageProperties));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.BeginTableCell());

			Dictionary<string, object> variableProperties = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, variableProperties));

			sb.Append(WebForm.EndTableCell());

			// Each filter's row variable gets the filter's own display properties, with its label
			// hidden.
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();

				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";

				// List contents for dynamic controls are filled by the code from
				// AppendRefreshFilterDynamicContent, so the row copy is rendered as a plain
				// combobox or listbox.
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

		// Converts only an int ControlType equal to DynamicCombobox or DynamicListbox, then
		// removes the data-source keys listed below. Any other value leaves the dictionary
		// unchanged.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool toTransform = false;
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicCombobox)
				{
					toTransform = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.Combobox;
				}

				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicListbox)
				{
					toTransform = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.Listbox;
				}

				if (toTransform)
				{
					string[] toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters",
						"ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier",
						"DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"
					};

					// The matching keys are copied with ToArray first, because removing entries
					// from a Dictionary while enumerating its Keys would throw.
					foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(k);
					}
				}
			}
		}

		// Uses a captioned button when no add-filter image is configured, otherwise an image with
		// alternate text and tooltip; both fire the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, properties));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		#region Abstract Web Form

		// With collapsible filters on, wraps the content in a container table whose header
		// textblock fires ToggleSection; otherwise it uses a titled group, as in GetWebForm.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Children.Count <= 0)
				return string.Empty;

			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder sb = new StringBuilder();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				// The header starts with the open classes; the before-initialization code switches
				// it to closed at runtime when the start state is not Open.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> headerProperties = new Dictionary<string, object>();
				headerProperties["Event"] = GetEventNameFromId("ToggleSection");
				// The header caption reads the settings' AdvancedFiltersTitle directly, while the
				// group branch uses the Title property.
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, headerProperties));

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

		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			// Same content as GetWebForm, built with WebLayoutHelper: optional empty-state row,
			// one row per filter slot, and the add row, all inside the GroupInnerTable that
			// ToggleSection shows and hides.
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
				AppendAbstractFormForFilterRow(sb, i, settings);

			AppendAbstractFormForAddButtonRow(sb, settings);

			sb.Append(WebLayoutHelper.EndTable());
		}

		// The abstract-form twin of AppendHTMLFormForFilterRow. Here the image delete action
		// carries its event, alternate text and tooltip as the "eventGX", "alt" and "title"
		// properties instead of as arguments.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				imageProperties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				imageProperties["alt"] = settings.RemoveFilterActionAlternateText;
				imageProperties["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageProperties));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> variableProperties = new Dictionary<string, object>();
			// The option combo is emitted without a label, matching the filter variables next to
			// it.
			variableProperties["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, variableProperties));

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

		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				// In the abstract form, the image's event and tooltip are passed through the
				// properties dictionary, as with the remove-filter image.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = settings.AddFilterActionAlternateText;
				properties["title"] = settings.AddFilterActionTooltip;
				properties["eventGX"] = GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), properties));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// The open and closed class names must stay paired with the ones used by the
		// initialization, saved-filter and toggle code, which swap them at runtime.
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
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		#endregion

		#region Dynamic Controls

		// Adds a row table and a delete action for each row, matching the controls built by the
		// form methods; with two rows this yields AdvancedFilterRow_1, DeleteAction_1,
		// AdvancedFilterRow_2 and DeleteAction_2.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> result = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.InvisibleButCanBeReferenced, GetControlNamePatternForFilterRow(i), true));
				result.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.InvisibleButCanBeReferenced, GetControlNamePatternForDeleteAction(i), true));
			}

			return result;
		}

		private string GetControlInternalIdForFilterRow(int i)
		{
			return String.Format("AdvancedFilterRow_{0}", i);
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			// Doubled braces give a literal placeholder: for i = 2 this returns
			// "{InternalName}_AdvancedFilterRow2".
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

		#endregion

		#region Private methods

		// Internal ids are used for lookup in this class; name patterns keep the {InternalName}
		// placeholder. For row 3 these give "FilterOption_3" and "{InternalName}_FilterOption3".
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
			// The click event is the row variable's own Click event; for row 3 this gives
			// "&{InternalName}_FilterOption3.Click".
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

		// The row count is the number of all child nodes, while the option and per-filter loops
		// enumerate only VariableNode children.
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
