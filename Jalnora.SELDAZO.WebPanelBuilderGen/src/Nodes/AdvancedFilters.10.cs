/*
 * Generates the parts of a web panel for an advanced filters section. The code covers variable,
 * event and control definitions, event and subroutine source code, and both the classic and the
 * abstract web form layouts. The section shows N rows, where N is the child count. Each row has a
 * delete action, a combo of type INT that picks one of the child VariableNode filters by 1-based
 * position, and one cell per filter whose visibility follows that combo. At runtime the generated
 * code keeps its state in EnabledFilters (how many rows show), in each row's FilterOption
 * variable, and in each filter's per-row variables. The add, delete, option click and saved-filter
 * code each call ShowEnabledFilters, which rebuilds the combos and visibility from that state.
 * AppendGridRefreshCode copies the row values back into each filter's effective variable.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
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
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the fixed members. These are the Add and ToggleSection events, the
	// AddSavedAdvancedFilter and ShowEnabledFilters subroutines, seven private static controls,
	// and the EnabledFilters and SelectedOption variables. Their name patterns embed the
	// {InternalName} placeholder. The per-row members are added at runtime by GetDynamicVariables,
	// GetDynamicMethods and GetDynamicControls.
	[NodeDefinition("AdvancedFilters", false, @"LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
	[ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", true)]
	[ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Caption of the filter group in the non-collapsible layouts. With no stored value,
		// GetDefaultValue supplies AdvancedFiltersTitle from the web panel designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public String Title
		{
			get { return GetPropertyValue<String>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Text shown while no filter row is enabled. When it is null or empty, neither web form
		// emits the empty-state textblock, and the generated visibility code never touches that
		// control.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public String EmptyStateText
		{
			get { return GetPropertyValue<String>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		#region INodeGetDefaultValue Interface
		// Reads the defaults for Title and EmptyStateText from the WebPanelDesignerSettings of the
		// owning designer part. It returns false both for any other property name and when the
		// setting itself is null, and in both cases value is null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					value = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
					break;
				case "EmptyStateText":
					value = ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
					break;
				default:
					value = null;
					break;
			}

			return value != null;
		}
		#endregion

		#region BaseDesignerNode Overrides
		// The node is valid only when the root web form uses smooth UX and the parent grid is not
		// an SDT grid. Each failed check adds one error positioned at this node, and the checks
		// are exclusive, so at most one error is added. This assumes a BaseGridNode ancestor
		// exists, because its GridType is read without a null check.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!(((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
			else if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
			else
				return true;
			// Reached only after one of the two errors was added.
			return false;
		}
		#endregion

		#region IVariablesGenerator Interface
		// Declares one private variable per row, with internal id FilterOption_i and name pattern
		// {InternalName}_FilterOption{i}. For example, three children give FilterOption_1 to
		// FilterOption_3.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			var result = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
				result.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(i), true));
			return result;
		}

		// This is a lazy iterator, so the child count is read while the caller enumerates. With no
		// children it yields nothing, not even EnabledFilters or SelectedOption. That matches
		// GetWebForm and GetAbstractWebForm, which emit nothing in that case.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				var variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "EnabledFilters");

				variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "SelectedOption");

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					variable = new Variable(varPart);
					variable.Type = eDBType.INT;
					// The option variables get ControlType 0 here. Their items are not fixed at
					// design time but added by the generated ShowEnabledFilters code.
					variable.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
				}
			}
		}
		#endregion

		#region IMethodsGenerator Interface
		// Each row gets two private events. DeleteRow_i is a user event named
		// 'E_{InternalName}_DeleteRow{i}' and is wired to the row's delete action.
		// FilterOption{i}_Click is bound to the Click of that row's option variable.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			var result = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(i), true));
				result.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(i), true));
			}
			return result;
		}

		// Resolves per-row events by scanning rows 1 to N for a matching internal id. A delete
		// event needs its row number, while every click event produces the same body.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
					return GenerateDeleteFilterRowEvent(i);
				else if (method.InternalId == GetEventInternalIdForClickEvent(i))
					return GenerateFilterOptionClickEvent();
			}

			// Ids that match no row, including the four methods declared on the class, are
			// resolved by the base implementation.
			return base.GetMethod(method);
		}

		// No generated method takes parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Parameters typed by the user on these methods are not kept.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region Helpers
		// Emits code that rebuilds each filter's effective variable from the visible rows before
		// the grid refreshes.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] advancedFilters = GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode var in advancedFilters)
			{
				// Boolean-based filters are reset to False and every other filter is reset with
				// SetEmpty(). This way a filter that no row selects ends up empty.
				if (var.BasedOn != null && var.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) == eDBType.Boolean)
					sb.AppendLine($"&{var.GetEffectiveVariableName()} = False");
				else
					sb.AppendLine($"&{var.GetEffectiveVariableName()}.SetEmpty()");
			}

			// Each row gets a Do Case on its option. For example, with filters A and B and row 2
			// set to 2, the code copies B's row-2 variable into B's effective variable. Option 0
			// matches no case and copies nothing.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < advancedFilters.Length; j++)
				{
					VariableNode var = advancedFilters[j];
					sb.AppendLine($"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
					sb.AppendLine($"&{var.GetEffectiveVariableName()} = &{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits the reset of the section before filter values change. It sets EnabledFilters to 0
		// and runs ShowEnabledFilters, which hides every row and shows the empty state. Then it
		// zeroes every row's option. Nothing is emitted when there are no rows.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = 0");
				sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");

				var settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				// The collapsible section starts closed for any start state other than Open. The
				// OpenWhenFiltered case is reopened later by AddSavedAdvancedFilter once a saved
				// filter is restored.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = False");
					sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetClosedHeaderSectionClass()}");
					sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetClosedHeaderTextblockClass()}");
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
					sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = 0");
			}
		}

		// Re-creates one row for each filter whose effective variable is not empty. The rows
		// follow child order and go through AddSavedAdvancedFilter, which receives the filter's
		// 1-based position in SelectedOption.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] advancedFilters = GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < advancedFilters.Length; i++)
			{
				var var = advancedFilters[i];
				sb.AppendLine($"If not &{var.GetEffectiveVariableName()}.IsEmpty()");
				// The position i + 1 matches the counter in GenerateAddSavedFilterSubroutine and
				// the item values added to the option combos.
				sb.AppendLine($"&{GetVariableNameFromId("SelectedOption")} = {i + 1}");
				sb.AppendLine($"Do {GetEventNameFromId("AddSavedAdvancedFilter")}");
				sb.AppendLine("EndIf");
			}
		}

		// Body of the ShowEnabledFilters subroutine, or null when there are no rows. The three
		// steps must run in this order, because the visibility of the filter variables depends on
		// the option values that the first step may reset.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (GetOptionalFilterCount() > 0)
			{
				var optionalFilters = GetChildrenByType<VariableNode>().ToArray();
				var sb = new StringBuilder();

				// Reset filter options
				AppendFilterOptionVariableInitialization(sb, optionalFilters);

				// Hide individual filter rows
				AppendFilterRowVisibilityInitialization(sb);

				// Set variable visibility
				AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

				return sb.ToString();
			}

			return null;
		}

		// Rebuilds each row's option combo so that a filter already chosen in an earlier row is
		// not offered again. Row 1 always lists every filter.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			var settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string optionVariableName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				// SelectedOption is reused as a scratch slot to keep the row's current choice
				// across Clear(). This also means it holds the last row's choice once the
				// subroutine ends.
				sb.AppendLine($"&{GetVariableNameFromId("SelectedOption")} = &{optionVariableName}");
				sb.AppendLine($"&{optionVariableName}.Clear()");
				// Item 0 is the empty choice, with its text from the
				// AdvancedFilterComboEmptyItemText setting. Option 0 matches no case anywhere
				// else, so it means no filter is selected.
				sb.AppendLine($"&{optionVariableName}.AddItem(0, \"{settings.AdvancedFilterComboEmptyItemText}\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// For row i, item j + 1 is added only when no earlier row holds it. For
					// example, for row 3 and filter 2 the code emits If &FilterOption1 <> 2 and
					// &FilterOption2 <> 2, using the resolved variable names.
					if (i > 1)
					{
						string[] options = new string[i - 1];
						for (int k = 1; k < i; k++)
							options[k - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> {j + 1}";
						sb.AppendLine($"If {string.Join(" and ", options)}");
					}

					sb.AppendLine($"&{optionVariableName}.AddItem({j + 1}, \"{optionalFilters[j].GetDescriptionValue()}\")");

					if (i > 1)
						sb.AppendLine("EndIf");
				}

				// The previous choice is restored only if no earlier row now holds it. Otherwise
				// the row falls back to 0. For example, if row 1 changes to the value that row 2
				// had, row 2 becomes empty.
				if (i > 1)
				{
					string[] notSelected = new string[i - 1];
					for (int j = 1; j < i; j++)
						notSelected[j - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(j))} <> &{GetVariableNameFromId("SelectedOption")}";
					sb.AppendLine($"If {string.Join(" and ", notSelected)}");
				}

				sb.AppendLine($"&{optionVariableName} = &{GetVariableNameFromId("SelectedOption")}");

				if (i > 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine($"&{optionVariableName} = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one case per possible EnabledFilters value from 0 to N, so every count has
		// explicit visibility settings.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			// The loop starts at 0, so the zero-rows state is covered. The bools print as True or
			// False in the generated code. For example, with N = 2 and EnabledFilters = 1, row 1
			// is shown, row 2 is hidden and AddAction is shown.
			for (int i = 0; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");

				if (HasEmptyStateText())
					sb.AppendLine($"{GetControlNameFromId("EmptyStateTextblock")}.Visible = {(i == 0).ToString()}");

				for (int j = 1; j <= GetOptionalFilterCount(); j++)
					sb.AppendLine($"{GetControlNameFromId(GetControlInternalIdForFilterRow(j))}.Visible = {(j <= i).ToString()}");

				// The add action is hidden only when all N rows are already enabled.
				sb.AppendLine($"{GetControlNameFromId("AddAction")}.Visible = {(GetOptionalFilterCount() != i).ToString()}");
			}
			sb.AppendLine("EndCase");
		}

		// For each row, the code first hides that row's variable for every filter and then shows
		// only the variable of the selected filter. Option 0 matches no case, so the row shows
		// only its combo.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode var in optionalFilters)
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}.Visible = False");

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode var = optionalFilters[j];
					sb.AppendLine($"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
					AppendRefreshFilterDynamicContent(var, i, sb);
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}.Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Reloads the items of a filter with a dynamic combo or radio control for one row. The web
		// forms strip the data source from these controls, so this is where their items are
		// filled.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			var controlInfo = var.GetChildByType<ControlInfoNode>();
			// Filters without a ControlInfoNode, or with a static control type, have nothing to
			// reload.
			if (controlInfo == null || (controlInfo.ControlType != LanviRaControlType_Enum.DynamicCombo && controlInfo.ControlType != LanviRaControlType_Enum.DynamicRadio))
				return;

			string rowVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			// Keep current value + clear existing values
			sb.AppendLine($"&{var.GetEffectiveVariableName()} = &{rowVariableName}");
			// The filter's effective variable holds the row's value across the clear and is copied
			// back at the end. The clear and reload would otherwise lose the selection.
			sb.AppendLine($"&{rowVariableName}.Clear()");
			// The empty item takes the null value of the row variable's own type, with the
			// configured EmptyItemText.
			if (controlInfo.EmptyItem)
				sb.AppendLine($"&{rowVariableName}.AddItem(nullvalue(&{rowVariableName}), \"{controlInfo.EmptyItemText}\")");

			ControlDataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
			// Attribute-based items come from a For Each that reads the configured value and
			// description attributes.
			if (dataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				// Values from attributes
				var values = controlInfo.ItemValues.GetTypedObject(((FormDesignerPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;
				var descriptions = controlInfo.ItemDescriptions.GetTypedObject(((FormDesignerPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;
				sb.AppendLine("For Each");
				// Sorting is applied only by description.
				if (controlInfo.SortDescriptions)
					sb.AppendLine($"order {descriptions.Name}");
				if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
				{
					// Conditions are separated by semicolons, trimmed, and dropped when blank. For
					// example, "A > 1; ;B = 2" becomes two where lines.
					var conditions = controlInfo.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
					foreach (string condition in conditions)
						sb.AppendLine($"where {condition}");
				}
				// A description that is not a string type is converted with ToString() so that
				// AddItem receives text.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptions.Type))
					sb.AppendLine($"&{rowVariableName}.AddItem({values.Name},{descriptions.Name})");
				else
					sb.AppendLine($"&{rowVariableName}.AddItem({values.Name},{descriptions.Name}.ToString())");
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				// Values from a data provider
				var dataProvider = var.GetValuesDataProvider().GetKBObject(this.Model) as DataProvider;
				string itemVariableName = var.GetVariableNameFromId("ControlInfoDataProviderItem");
				string descriptionFieldName = var.GetDataProviderItemDescription();
				string valueFieldName = var.GetDataProviderItemValue();
				// The data provider's OutputSDT is loaded only to find the type of the description
				// field, which decides whether ToString() is appended.
				var outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((FormDesignerPart)FormDesignerPart).Model) as SDT;
				SDTItem description = (SDTItem)outputSdt.SDTStructure.Root.GetItem(descriptionFieldName);

				// Iterates the data provider's output with the filter's
				// ControlInfoDataProviderItem variable and passes the parameters configured on the
				// filter.
				sb.AppendLine($"For &{itemVariableName} in {dataProvider.QualifiedName}({var.GetDataProviderParameters()})");
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(description.Type))
					sb.AppendLine($"&{rowVariableName}.AddItem(&{itemVariableName}.{valueFieldName},&{itemVariableName}.{descriptionFieldName})");
				else
					sb.AppendLine($"&{rowVariableName}.AddItem(&{itemVariableName}.{valueFieldName},&{itemVariableName}.{descriptionFieldName}.ToString())");
				sb.AppendLine("EndFor");
			}

			sb.AppendLine($"&{rowVariableName} = &{var.GetEffectiveVariableName()}");
		}

		// Body of the Add event, or null when there are no rows. It reveals the next row with an
		// empty option and cleared filter values, then runs ShowEnabledFilters. The new row
		// selects no filter, so no grid refresh is emitted.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (GetOptionalFilterCount() > 0)
			{
				var sb = new StringBuilder();
				sb.AppendLine("Do Case");
				// The case for EnabledFilters = i prepares row i + 1. For example, with
				// EnabledFilters = 0, row 1 is cleared and the count becomes 1.
				for (int i = 0; i < GetOptionalFilterCount(); i++)
				{
					sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
					sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {i + 1}");
					sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = 0");
					foreach (var filter in GetChildrenByType<VariableNode>())
					{
						if (filter.BasedOn != null && filter.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) == eDBType.Boolean)
							sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
						else
							sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
					}
				}
				// This case clamps a count that is already at or above N, so no row beyond N is
				// addressed.
				sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} >= {GetOptionalFilterCount()}");
				sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {GetOptionalFilterCount()}");
				sb.AppendLine("EndCase");

				sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");
				return sb.ToString();
			}

			return null;
		}

		// Body of the AddSavedAdvancedFilter subroutine. It appends one row preset to the filter
		// in SelectedOption and copies that filter's effective variable into the new row. Unlike
		// Add, it is emitted even with no rows, and then contains only the clamping case.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			var settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			var sb = new StringBuilder();

			// Opens the collapsed section when it is configured to open as soon as a filter
			// applies.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenWhenFiltered)
			{
				sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetOpenHeaderTextblockClass()}");
			}

			sb.AppendLine("Do Case");
			for (int i = 0; i < GetOptionalFilterCount(); i++)
			{
				sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
				sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {i + 1}");
				// The new row's option takes SelectedOption, and
				// AppendAfterFilterValueChangeInitializationCode sets that value before the call.
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = &{GetVariableNameFromId("SelectedOption")}");
				foreach (var filter in GetChildrenByType<VariableNode>())
				{
					if (filter.BasedOn != null && filter.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) == eDBType.Boolean)
						sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
					else
						sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
				}
				sb.AppendLine("Do Case");
				// The counter is the filter's 1-based position in child order. It must match the
				// positions used by the combos and by
				// AppendAfterFilterValueChangeInitializationCode.
				int counter = 1;
				foreach (var filter in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine($"Case &{GetVariableNameFromId("SelectedOption")} = {counter}");
					sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))} = &{filter.GetEffectiveVariableName()}");
					counter++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} >= {GetOptionalFilterCount()}");
			sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {GetOptionalFilterCount()}");
			sb.AppendLine("EndCase");

			sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");

			return sb.ToString();
		}

		// Removes the given row by moving every later row up one place. The code then clears the
		// last row, refreshes the section and triggers the parent grid's refresh so the removed
		// filter stops applying.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			var sb = new StringBuilder();

			sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} -= 1");
			// For example, with N = 3 and row 1 deleted, row 1 takes row 2's option and values and
			// row 2 takes row 3's. Deleting row N skips this loop.
			for (int i = row; i < GetOptionalFilterCount(); i++)
			{
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))}");
				foreach (var filter in GetChildrenByType<VariableNode>())
					sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i))} = &{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))}");
			}
			// Row N is emptied after the shift, with option 0 and each filter reset (False for
			// Boolean, SetEmpty() otherwise). This way the hidden last row keeps no stale value.
			sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(GetOptionalFilterCount()))} = 0");
			foreach (var filter in GetChildrenByType<VariableNode>())
			{
				if (filter.BasedOn != null && filter.BasedOn.GeteDBType(((FormDesignerPart)FormDesignerPart).Model) == eDBType.Boolean)
					sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(GetOptionalFilterCount()))} = False");
				else
					sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(GetOptionalFilterCount()))}.SetEmpty()");
			}
			sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");

			// The parent grid's refresh code is appended last, after the row state and visibility
			// are consistent.
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		// Changing a row's option only re-runs ShowEnabledFilters. That updates the other rows'
		// combos and shows the newly chosen filter's variable. It emits no grid refresh.
		private string GenerateFilterOptionClickEvent()
		{
			return $"Do {GetEventNameFromId("ShowEnabledFilters")}";
		}

		// Body of the ToggleSection event, emitted only for the collapsible layout. It flips
		// GroupInnerTable's visibility and swaps the header section and textblock between the open
		// and closed classes.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			var settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				var sb = new StringBuilder();
				sb.AppendLine($"If {GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = False");
				sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetClosedHeaderSectionClass()}");
				sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetClosedHeaderTextblockClass()}");
				sb.AppendLine($"Else");
				sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetOpenHeaderTextblockClass()}");
				sb.AppendLine($"EndIf");
				return sb.ToString();
			}

			return null;
		}
		#endregion

		#region IWebFormGenerator Interface
		// Classic web form. It is empty when there are no rows, and otherwise emits a group
		// captioned with Title around an inner table named GroupInnerTable. GroupInnerTable holds
		// the optional empty-state row, one row per filter row and the add button row.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() <= 0)
				return string.Empty;

			var settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			var sb = new StringBuilder();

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
			// Every row is emitted here, whatever its runtime state. Which rows show is decided by
			// the generated ShowEnabledFilters code.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				AppendHTMLFormForFilterRow(sb, i, settings);
			}
			AppendHTMLFormForAddButtonRow(sb, settings);
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndGroup());

			return sb.ToString();
		}

		// Emits one filter row as a nested table named after the row's dynamic control. That table
		// has a delete cell, a cell for the option combo and one cell for each filter variable of
		// this row.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());

			sb.Append(WebForm.BeginTableCell());
			// An image is used when RemoveFilterActionImage is set. The image's entity key, the
			// alt text and the tooltip are passed through, and a captioned button is used
			// otherwise. Both are wired to this row's delete event.
			if (settings.RemoveFilterActionImage != null)
			{
				var buttonProps = new Dictionary<string, object>();
				buttonProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, buttonProps));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.BeginTableCell());
			var props = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, props));
			sb.Append(WebForm.EndTableCell());

			// Every filter gets a cell in every row. The properties come from the filter's
			// attributes-section settings with the label position set to None, and dynamic
			// controls are converted to static ones.
			foreach (var var in GetChildrenByType<VariableNode>())
			{
				var varProps = var.GetPropertiesForAttributesSectionVariable();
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

		// The add row uses an image when AddFilterActionImage is set and a captioned button
		// otherwise. Both trigger the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				var props = new Dictionary<string, object>();
				props["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, props));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}
		#endregion

		#region IAbstractWebFormGenerator interface
		// Declares two dynamic controls per row: the row table AdvancedFilterRow_i and the delete
		// action DeleteAction_i. Both are used by the web forms and by the generated visibility
		// code.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> result = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i), true));
				result.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i), true));
			}
			return result;
		}

		// Abstract web form, empty when there are no rows. The collapsible layout wraps the
		// content in ContainerTable under a clickable header. Otherwise it uses a group captioned
		// with Title.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() <= 0)
				return string.Empty;

			var settings = (WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			var sb = new StringBuilder();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				// The header starts with the open classes.
				// AppendBeforeFilterValueChangeInitializationCode switches it to the closed
				// classes when the configured start state is not Open.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				var events = new Dictionary<string, object>();
				events["Event"] = GetEventNameFromId("ToggleSection");
				// The header text comes from the AdvancedFiltersTitle setting, not from the node's
				// Title. A click on it runs ToggleSection.
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, events));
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

		// Shared by both abstract layouts. It emits GroupInnerTable, which the collapsible code
		// hides and shows, and inside it the empty-state row, one row per filter row and the add
		// row.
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

		// Abstract version of AppendHTMLFormForFilterRow, with the same control names and cell
		// layout.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				var buttonProps = new Dictionary<string, object>();
				// In the abstract form, an image's event, alt text and title travel in the
				// property dictionary rather than as arguments.
				buttonProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				buttonProps["alt"] = settings.RemoveFilterActionAlternateText;
				buttonProps["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), buttonProps));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.BeginTableCell());
			var props = new Dictionary<string, object>();
			// The option combo gets no label.
			props["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, props));
			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (var var in GetChildrenByType<VariableNode>())
			{
				var varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps, "None", null);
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

		// Converts DynamicCombo to Combo and DynamicRadio to Radio in a variable's form
		// properties. For converted controls it removes the data source and filtering keys, so the
		// form carries a plain control that the generated code fills.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool transform = false;

				// Only boxed int values are compared. The second check sees the value as already
				// rewritten, but Combo does not equal DynamicRadio, so at most one conversion
				// applies.
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.DynamicCombo)
				{
					transform = true;
					varProps["ControlType"] = (int)Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.Combo;
				}
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.DynamicRadio)
				{
					transform = true;
					varProps["ControlType"] = (int)Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.Radio;
				}

				if (transform)
				{
					string[] toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
					// The matching keys are copied with ToArray before removal, because removing
					// entries from a Dictionary while enumerating its Keys throws
					// InvalidOperationException.
					foreach (var k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
						varProps.Remove(k);
				}
			}
		}

		// Abstract version of the add row. The Add event goes in the eventGX property for the
		// image and as an argument for the button.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				var props = new Dictionary<string, object>();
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
		#endregion

		#region Private
		// These four class names form two pairs. The Close pair is applied when GroupInnerTable is
		// hidden and the Open pair when it is shown, by the toggle, initialization and
		// saved-filter code.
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

		// True when EmptyStateText is non-empty. It decides both whether the empty-state textblock
		// exists in the forms and whether the generated code sets its visibility.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		// Each per-row member has an internal id used for lookup and a name pattern used to build
		// the generated name. For example, i = 2 gives the id AdvancedFilterRow_2 and the pattern
		// {InternalName}_AdvancedFilterRow2.
		private string GetControlInternalIdForFilterRow(int i)
		{
			return string.Format("AdvancedFilterRow_{0}", i);
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			// The doubled braces leave a literal {InternalName} placeholder in the result of
			// string.Format.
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

		// Id of a row's click event. GetMethod compares method ids against it.
		private string GetEventInternalIdForClickEvent(int i)
		{
			return string.Format("FilterOption{0}_Click", i);
		}

		private string GetEventNamePatternForClickEvent(int i)
		{
			// The leading & and .Click bind the event to the Click of the row's option variable.
			// For example, i = 1 gives &{InternalName}_FilterOption1.Click.
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// Number of filter rows N, taken from the child count. Rows are numbered from 1 to N
		// throughout, while filter options are the 1-based positions of the VariableNode children.
		internal int GetOptionalFilterCount()
		{
			return this.Children.Count;
		}
		#endregion

		#region BasicDesignerNode Overrides
		// Fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20593;
		}
		#endregion
	}
}
