/*
 * Generates an advanced-filters panel for a grid web panel, with one row for each child node. Each
 * row has a combo that picks which filter variable the row shows and a remove action, and an add
 * action below reveals the next hidden row. Per-row controls, variables and events are named from
 * a row index, so the Get* naming helpers, the dynamic-definition methods, the layout writers and
 * the event generators must all agree on those names. At run time, EnabledFilters counts the
 * visible rows, and ShowEnabledFilters rebuilds the combos and the visibility of every row.
 * AppendGridRefreshCode then copies each row's value into the grid's real filter variable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These static definitions cover only the parts that exist once per node. Row-dependent
	// controls, variables and events are produced by GetDynamicControls, GetDynamicVariables and
	// GetDynamicMethods, which repeat them once for each row from 1 to GetOptionalFilterCount().
	[ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", true)]
	[ControlDef("ContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("AddAction", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Toggle, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
	[MethodDef("Add", MethodType_Enum.Toggle, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Setter, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Setter, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", true)]
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	internal class AdvancedFilters :
		BaseDesignerNode,
		INodeGetDefaultValue,
		IAbstractWebFormGenerator,
		IMethodsGenerator,
		IVariablesGenerator,
		IDynamicControlsGenerator,
		IDynamicVariablesGenerator,
		IDynamicMethodsGenerator,
		IWebFormGenerator
	{
		// Shown as the group caption and as the collapsible header text. When unset, its default
		// comes from the designer settings through GetDefaultValue.
		[NodePropertyDefinition][BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// When null or empty, HasEmptyStateText is false and neither the empty-state textblock nor
		// its visibility code is generated.
		[NodePropertyDefinition][BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		// Only Title and EmptyStateText get defaults, both read from WebPanelDesignerSettings. The
		// result is true only when a non-null value was found, so a settings value of null counts
		// as no default, as does any other property name.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "Title")
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			else if (propertyName == "EmptyStateText")
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
			else
				value = null;

			return (value != null);
		}

		// Rejects the node with a warning-level message and a false result. The smooth-UX check
		// runs first, so at most one message is added per call. The second check also requires the
		// node to sit under a BaseGridNode, because GetParent is dereferenced directly.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, Jalnora.Common.Diagnostics.MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, Jalnora.Common.Diagnostics.MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Adds one combo variable per row. For i = 2, the internal id is "FilterOption_2" and the
		// name pattern is "{InternalName}_FilterOption2", since doubled braces in string.Format
		// produce literal braces.
		public System.Collections.Generic.ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> res = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); ++i)
				res.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(i), true));

			return res;
		}

		// This is a lazy iterator, so the child count is read when the caller enumerates.
		// EnabledFilters and SelectedOption are plain numerics. Each per-row FilterOption variable
		// is forced to a combo box so it can list the filters. With no children, nothing is
		// yielded.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				// The same local is reassigned for each new Variable, and each instance is wrapped
				// in its own FormVariable before the next is created.
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "EnabledFilters");

				variable = new Variable(varPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "SelectedOption");

				for (int i = 1; i <= GetOptionalFilterCount(); ++i)
				{
					variable = new Variable(varPart);
					variable.Type = eDBType.NUMERIC;
					variable.SetPropertyValue("ControlType", (int)ControlInfoNode.LanviRaControlType_Enum.ComboBox);
					yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Each row gets two events: its delete action, 'E_{InternalName}_DeleteRowN', and the
		// Click of its option combo, &{InternalName}_FilterOptionN.Click. GetMethod resolves these
		// ids back to their bodies.
		public System.Collections.Generic.ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> res = new Collection<MethodDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); ++i)
			{
				res.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Toggle, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(i), true));
				res.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Toggle, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(i), true));
			}

			return res;
		}

		// Scans the rows for a matching per-row id. Delete events need their row number to know
		// which rows to shift. Every click event shares one body. Ids that match no row, such as
		// the statically declared methods, fall through to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); ++i)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
					return GenerateDeleteFilterRowEvent(i);

				if (method.InternalId == GetEventInternalIdForClickEvent(i))
					return GenerateFilterOptionClickEvent();
			}

			return base.GetMethod(method);
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Builds the code that moves row values into the grid's real filter variables before a
		// refresh. Every filter variable is first reset: Boolean-based ones to False, others with
		// SetEmpty. This means a filter that no row selects does not keep a stale value.
		internal void AppendGridRefreshCode(System.Text.StringBuilder sb)
		{
			VariableNode[] vnChildren = GetChildrenByType<VariableNode>().ToArray();

			foreach (VariableNode optionalFilter in vnChildren)
			{
				if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					sb.AppendLine(string.Concat("&", optionalFilter.GetEffectiveVariableName(), " = False"));
				else
					sb.AppendLine(string.Concat("&", optionalFilter.GetEffectiveVariableName(), ".SetEmpty()"));
			}

			// For each row, a Do Case on that row's combo copies the chosen filter's row copy into
			// the filter's own variable. For example, with options A and B, "Case
			// &..._FilterOption1 = 2" writes B's row-1 copy into &B. A combo value of 0 matches no
			// case, so an unused row contributes nothing.
			for (int filterRowIndex = 1; filterRowIndex <= GetOptionalFilterCount(); filterRowIndex++)
			{
				sb.AppendLine("Do Case");
				for (int i = 0; i < vnChildren.Length; i++)
				{
					VariableNode var = vnChildren[i];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterRowIndex)), i + 1));
					sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), " = &", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterRowIndex))));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Runs before saved grid state is loaded. It starts with zero visible rows and redraws the
		// panel. When collapsible filters are on and the start state is anything but Expanded, it
		// collapses the section using the closed CSS classes, because the layout always starts
		// with the open classes.
		internal void AppendBeforeLoadGridStateInitializationCode(System.Text.StringBuilder sb)
		{
			if (GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine(string.Concat("&", GetVariableNameFromId("EnabledFilters"), " = 0"));
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

				WebPanelDesignerSettings designerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if (designerSettings.GenerateCollapsibleAdvancedFilters && designerSettings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
				{
					sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
					sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetClosedHeaderSectionClass()));
					sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetClosedHeaderTextblockClass()));
				}
			}
		}

		// Runs after grid state is loaded. Each filter whose variable came back non-empty gets a
		// row through AddSavedAdvancedFilter, with SelectedOption set to that filter's 1-based
		// position. This relies on the before-load code having set EnabledFilters to 0, so saved
		// filters fill rows 1, 2 and onward in child order.
		internal void AppendAfterLoadGridStateInitializationCode(System.Text.StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] vnChildren = GetChildrenByType<VariableNode>().ToArray();

			for (int index = 0; index < vnChildren.Length; index++)
			{
				VariableNode var = vnChildren[index];
				sb.AppendLine(string.Concat("If not &", var.GetEffectiveVariableName(), ".IsEmpty()"));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), index + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// The order of the three steps matters. The combos are rebuilt and their values settled
		// first, because both visibility steps read EnabledFilters and those combo values. With no
		// children, this returns null.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (GetOptionalFilterCount() > 0)
			{
				VariableNode[] vnChildren = GetChildrenByType<VariableNode>().ToArray();
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				AppendFilterOptionVariableInitialization(sb, vnChildren);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, vnChildren);

				return sb.ToString();
			}
			return null;
		}

		// For each row in ascending order, the current combo value is parked in SelectedOption,
		// which is reused as scratch here. The combo is then cleared and refilled, with an empty
		// item of value 0 first. Processing rows in order means that earlier rows already hold
		// their final values when later rows test against them.
		private void AppendFilterOptionVariableInitialization(System.Text.StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			for (int filterItemsRow = 1; filterItemsRow <= GetOptionalFilterCount(); filterItemsRow++)
			{
				string filterOptionName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterItemsRow));

				sb.AppendLine(string.Concat("&", GetVariableNameFromId("SelectedOption"), " = &", filterOptionName));
				sb.AppendLine(string.Concat("&", filterOptionName, ".Clear()"));
				sb.AppendLine(string.Concat("&", filterOptionName, ".AddItem(0, \"", designerSettings.AdvancedFilterComboEmptyItemText, "\")"));

				for (int itemsIndex = 0; itemsIndex < optionalFilters.Length; itemsIndex++)
				{
					// Row 1 always lists every filter. Each later row lists a filter only if no
					// earlier row has picked it, so one filter cannot be chosen in two rows.
					if (filterItemsRow == 1)
					{
						sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, itemsIndex + 1, optionalFilters[itemsIndex].Description));
					}
					else
					{
						// For row 3 and option 2, this produces "If &X_FilterOption1 <> 2 and
						// &X_FilterOption2 <> 2", with one condition per earlier row.
						string[] conditionsToSatisfy = new string[filterItemsRow - 1];
						for (int itemsRow = 1; itemsRow < filterItemsRow; itemsRow++)
						{
							conditionsToSatisfy[itemsRow - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(itemsRow)), itemsIndex + 1);
						}

						sb.AppendLine(string.Concat("If ", string.Join(" and ", conditionsToSatisfy)));
						sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, itemsIndex + 1, optionalFilters[itemsIndex].Description));
						sb.AppendLine("EndIf");
					}
				}

				// Restores the parked value only if no earlier row now holds it; otherwise the row
				// falls back to 0. Example: if row 1 is switched to the option row 2 had, row 2
				// resets to the empty item. Row 1 has no earlier rows, so its value is always
				// restored.
				if (filterItemsRow != 1)
				{
					string[] selectedConditions = new string[filterItemsRow - 1];
					for (int itemsRow = 1; itemsRow < filterItemsRow; itemsRow++)
					{
						selectedConditions[itemsRow - 1] = string.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(itemsRow)), " <> &", GetVariableNameFromId("SelectedOption"));
					}
					sb.AppendLine(string.Concat("If ", string.Join(" and ", selectedConditions)));
				}

				sb.AppendLine(string.Concat("&", filterOptionName, " = &", GetVariableNameFromId("SelectedOption")));

				if (filterItemsRow != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine(string.Concat("&", filterOptionName, " = 0"));
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each possible EnabledFilters value from 0 to N. Row k is visible when
		// k is at most the count. The empty-state text shows only at 0. The add action hides once
		// every row is in use. For N = 2 and count 1, this gives row1 True, row2 False and Add
		// True.
		private void AppendFilterRowVisibilityInitialization(System.Text.StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (int count = 0; count <= GetOptionalFilterCount(); count++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), count));
				if (HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (count == 0).ToString()));
				}
				for (int filterRowIndex = 1; filterRowIndex <= GetOptionalFilterCount(); filterRowIndex++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(filterRowIndex)), (filterRowIndex <= count).ToString()));
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != count).ToString()));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, every filter's row copy is hidden first. A Do Case on the row's combo then
		// shows only the chosen one, so a combo at 0 leaves the row showing just the combo.
		// Dynamic list content is refreshed in the same case branch, before the variable is made
		// visible.
		private void AppendFilterVariableVisibilityInitialization(System.Text.StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int filterRowIndex = 1; filterRowIndex <= GetOptionalFilterCount(); filterRowIndex++)
			{
				foreach (VariableNode var in optionalFilters)
				{
					sb.AppendLine(string.Concat("&", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterRowIndex)), ".Visible = False"));
				}

				sb.AppendLine("Do Case");
				for (int optionalFilterIndex = 0; optionalFilterIndex < optionalFilters.Length; ++optionalFilterIndex)
				{
					VariableNode var = optionalFilters[optionalFilterIndex];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterRowIndex)), optionalFilterIndex + 1));
					this.AppendRefreshFilterDynamicContent(var, filterRowIndex, sb);
					sb.AppendLine(string.Concat("&", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterRowIndex)), ".Visible = True"));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Applies only to filters whose control info is a dynamic combo or list box; anything else
		// returns without emitting code. The filter's own variable holds the row value while the
		// row copy is cleared and refilled, and the value is copied back at the end. Without that,
		// clearing the items would lose the user's selection.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, System.Text.StringBuilder sb)
		{
			ControlInfoNode controlInformation = var.GetChildByType<ControlInfoNode>();
			if (controlInformation == null)
				return;
			if (controlInformation.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox && controlInformation.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
				return;

			KBModel model = FormDesignerPart.Model;
			string rowVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), " = &", rowVariableName));
			sb.AppendLine(string.Concat("&", rowVariableName, ".Clear()"));
			// The optional empty item uses nullvalue of the row variable as its value, so its
			// value matches the variable's type.
			if (controlInformation.EmptyItem)
				sb.AppendLine(string.Concat("&", rowVariableName, ".AddItem(nullvalue(&", rowVariableName, "), \"", controlInformation.EmptyItemText, "\")"));

			Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = controlInformation.DataSourceFrom;
			if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute valueAttribute = controlInformation.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = controlInformation.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

				// Attribute-based content becomes a For Each over the value and description
				// attributes. The items are optionally ordered by the description, and non-string
				// descriptions are converted with ToString for AddItem.
				sb.AppendLine("For Each");
				if (controlInformation.SortDescriptions)
					sb.AppendLine("order " + descriptionAttribute.Name);

				// Conditions are split on ';', trimmed, and empty entries are dropped. For
				// example, "A > 1; ;B = 2" yields two where lines.
				if (controlInformation.Conditions != null && controlInformation.Conditions.Data != null)
				{
					IEnumerable<string> conditions = controlInformation.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
					foreach (string currentWhere in conditions)
					{
						sb.AppendLine("where " + currentWhere);
					}
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttribute.Type))
					sb.AppendLine(string.Concat("&", rowVariableName, ".AddItem(", valueAttribute.Name, ",", descriptionAttribute.Name, ")"));
				else
					sb.AppendLine(string.Concat("&", rowVariableName, ".AddItem(", valueAttribute.Name, ",", descriptionAttribute.Name, ".ToString())"));
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)controlInformation.DataProvider.GetKBObject(model);
				string dataProviderSdtItemDesc = controlInformation.GetVariableNameFromId("DataProviderSdtItem");
				Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				SDTItem dpSdtItem = (SDTItem)((IEnumerable<Jalnora.Common.Helpers.Structure.IStructureItem>)outputSdt.SDTStructure.Root.Items).FirstOrDefault(item => item.Name.ToLower() == controlInformation.DataProviderItemDescriptions.ToLower());

				if (controlInformation.Parameters != null && controlInformation.Parameters.Data != null)
					sb.AppendLine(string.Concat("For &", dataProviderSdtItemDesc, " in ", dataProvider.Name, "(", controlInformation.Parameters.Data.Trim(), ")"));
				else
					sb.AppendLine(string.Concat("For &", dataProviderSdtItemDesc, " in ", dataProvider.Name, "()"));

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(dpSdtItem.Type))
					sb.AppendLine(string.Concat("&", rowVariableName, ".AddItem(&", dataProviderSdtItemDesc, ".", controlInformation.DataProviderItemValues, ",&", dataProviderSdtItemDesc, ".", controlInformation.DataProviderItemDescriptions, ")"));
				else
					sb.AppendLine(string.Concat("&", rowVariableName, ".AddItem(&", dataProviderSdtItemDesc, ".", controlInformation.DataProviderItemValues, ",&", dataProviderSdtItemDesc, ".", controlInformation.DataProviderItemDescriptions, ".ToString())"));
				sb.AppendLine("EndFor");
			}

			sb.AppendLine(string.Concat("&", rowVariableName, " = &", var.GetEffectiveVariableName()));
		}

		// Increments EnabledFilters through an explicit Case per current value. The newly revealed
		// row gets its combo set to 0 and its filter copies reset, so it never shows leftovers
		// from an earlier deleted row. Example: with N = 3 and a count of 1, the count becomes 2
		// and row 2 is reset.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (GetOptionalFilterCount() > 0)
			{
				int optionalFilterCount = GetOptionalFilterCount();
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				sb.AppendLine("Do Case");
				for (int i = 0; i < optionalFilterCount; i++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
					sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
					foreach (VariableNode optionalFilterVariable in GetChildrenByType<VariableNode>())
					{
						if (optionalFilterVariable.BasedOn != null && optionalFilterVariable.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
							sb.AppendLine(string.Format("&{0} = False", optionalFilterVariable.GetVariableNameFromId(optionalFilterVariable.GetVariableInternalIdForOptionalFilter(i + 1))));
						else
							sb.AppendLine(string.Format("&{0}.SetEmpty()", optionalFilterVariable.GetVariableNameFromId(optionalFilterVariable.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}
				// This guard case keeps EnabledFilters clamped at N when all rows are already
				// shown, so no row past the last one is addressed.
				sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
				sb.AppendLine("EndCase");
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
				return sb.ToString();
			}
			return null;
		}

		// Used while restoring saved state. When collapsible filters start Collapsed, it expands
		// the section so that restored filters are visible. Other start states are left as the
		// before-load code set them.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int filterCount = GetOptionalFilterCount();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			if (designerSettings.GenerateCollapsibleAdvancedFilters && designerSettings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
			{
				sb.AppendLine(string.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
				sb.AppendLine(string.Concat(GetControlNameFromId("HeaderSection"), ".Class = ThemeClass:", GetOpenHeaderSectionClass()));
				sb.AppendLine(string.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = ThemeClass:", GetOpenHeaderTextblockClass()));
			}

			sb.AppendLine("Do Case");
			// Like the add event, but the new row's combo takes SelectedOption. The selected
			// filter's current value is copied into its row copy. Example: with a count of 0 and
			// SelectedOption 2, the count becomes 1, FilterOption1 becomes 2, and the second
			// filter's value fills its row-1 copy.
			for (int index = 0; index < filterCount; index++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), index));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), index + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(index + 1)), GetVariableNameFromId("SelectedOption")));
				foreach (VariableNode filterVariable in GetChildrenByType<VariableNode>())
				{
					if (filterVariable.BasedOn != null && filterVariable.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
						sb.AppendLine(string.Format("&{0} = False", filterVariable.GetVariableNameFromId(filterVariable.GetVariableInternalIdForOptionalFilter(index + 1))));
					else
						sb.AppendLine(string.Format("&{0}.SetEmpty()", filterVariable.GetVariableNameFromId(filterVariable.GetVariableInternalIdForOptionalFilter(index + 1))));
				}

				sb.AppendLine("Do Case");
				int option = 1;
				foreach (VariableNode optionalFilterVariable in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), option));
					sb.AppendLine(string.Concat("&", optionalFilterVariable.GetVariableNameFromId(optionalFilterVariable.GetVariableInternalIdForOptionalFilter(index + 1)), " = &", optionalFilterVariable.GetEffectiveVariableName()));
					option++;
				}
				sb.AppendLine("EndCase");
			}
			// With no children, the loop adds no cases and only this clamp to 0 remains.
			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Removing a row shifts every later row up by one, copying both the combo and all filter
		// copies. The last row (N) is then blanked with combo 0 and reset copies. Example: with N
		// = 3 and row 1 deleted, rows 2 and 3 move to 1 and 2, and row 3 is cleared. For row = N,
		// no shifting happens.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

			int filterCount = GetOptionalFilterCount();
			for (int j = row; j < filterCount; j++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(j + 1))));
				foreach (VariableNode filterVariable in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", filterVariable.GetVariableNameFromId(filterVariable.GetVariableInternalIdForOptionalFilter(j)), filterVariable.GetVariableNameFromId(filterVariable.GetVariableInternalIdForOptionalFilter(j + 1))));
				}
			}

			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))));
			foreach (VariableNode filterVariable in GetChildrenByType<VariableNode>())
			{
				if (filterVariable.BasedOn != null && filterVariable.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					sb.AppendLine(string.Format("&{0} = False", filterVariable.GetVariableNameFromId(filterVariable.GetVariableInternalIdForOptionalFilter(filterCount))));
				else
					sb.AppendLine(string.Format("&{0}.SetEmpty()", filterVariable.GetVariableNameFromId(filterVariable.GetVariableInternalIdForOptionalFilter(filterCount))));
			}
			// The panel is redrawn before the grid refresh requested from the parent grid, so the
			// refresh sees the shifted rows.
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// A combo change only needs a full redraw. ShowEnabledFilters re-derives the later combos'
		// items and the visibility of the variables from the new value.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		// Flips the section between open and closed by testing the inner table's visibility, and
		// switches the header's CSS classes to match. It returns null when collapsible filters are
		// off, since no header with this event is laid out in that case.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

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
			else
				return null;
		}

		// Writes the group-based layout, which has no collapsible header. Rows are numbered 1 to N
		// so that their control names match GetDynamicControls and the generated visibility code.
		// With no children, it returns an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() <= 0)
				return string.Empty;

			WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), designerSettings.AdvancedFilterGroupClass, Title));
			sb.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), (string)null));
			if (HasEmptyStateText())
			{
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), designerSettings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
			}

			for (int row = 1; row <= GetOptionalFilterCount(); row++)
			{
				AppendHTMLFormForFilterRow(sb, row, designerSettings);
			}

			AppendHTMLFormForAddButtonRow(sb, designerSettings);
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndGroup());

			return sb.ToString();
		}

		// Each row is a nested table named after the row. It holds the remove action, which is an
		// image when one is configured and otherwise a captioned button, both wired to that row's
		// delete event. Next come the option combo and one cell per filter's row copy. All copies
		// are laid out, and the generated code shows at most one.
		private void AppendHTMLFormForFilterRow(System.Text.StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> removeDict = new Dictionary<string, object>();

				removeDict["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, removeDict));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());

			Dictionary<string, object> optionalFilterVariablePropsDict = new Dictionary<string, object>();
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, optionalFilterVariablePropsDict));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

			foreach (VariableNode variable in GetChildrenByType<VariableNode>())
			{
				// Copies the filter's own control properties and hides the label. Dynamic list
				// types are made static because their items are filled by
				// AppendRefreshFilterDynamicContent, not by the control itself.
				Dictionary<string, object> dict = variable.GetPropertiesForAttributesSectionVariable();
				variable.AppendAbstractSpecificProperties(dict);
				dict["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(dict);
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), null, null, dict));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}

		// The add action follows the same image-or-button choice as the remove action and is wired
		// to the Add event. Its visibility is driven by AppendFilterRowVisibilityInitialization.
		private void AppendHTMLFormForAddButtonRow(System.Text.StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();

				dict["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, dict));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}

		// Registers both per-row controls with ids and patterns from the naming helpers below. For
		// row 2, these are "AdvancedFilterRow_2" with "{InternalName}_AdvancedFilterRow2", and
		// "DeleteAction_2" with "{InternalName}_DeleteAction2".
		public System.Collections.Generic.IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			System.Collections.Generic.ICollection<ControlDefAttribute> res = new Collection<ControlDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); ++i)
			{
				res.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Table, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i), true));
				res.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Table, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i), true));
			}
			return res;
		}

		// With collapsible filters on, it builds a container table with a header section and
		// textblock that raise ToggleSection, followed by the content. Otherwise it builds a
		// titled group. The header always starts with the open classes; a collapsed start is
		// applied at run time by the before-load code.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() <= 0)
				return string.Empty;

			WebPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			if (designerSettings.GenerateCollapsibleAdvancedFilters)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> headerProps = new Dictionary<string, object>();
				headerProps["Event"] = GetEventNameFromId("ToggleSection");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, headerProps));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				AppendAdvancedFiltersContent(designerSettings, sb);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), designerSettings.AdvancedFilterGroupClass, Title));
				AppendAdvancedFiltersContent(designerSettings, sb);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
			}

			return sb.ToString();
		}

		// Shared by both abstract layouts. The inner table's name is the one that the toggle,
		// before-load and saved-filter code show and hide.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, System.Text.StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));
			if (HasEmptyStateText())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			}

			int i;
			for (i = 1; i <= GetOptionalFilterCount(); i++)
			{
				AppendAbstractFormForFilterRow(sb, i, settings);
			}

			AppendAbstractFormForAddButtonRow(sb, settings);
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
		}

		// Mirrors the HTML row writer. The image variant passes its event, alt text and tooltip
		// through the property dictionary as "eventGX", "alt" and "title", and the option combo's
		// label is suppressed.
		private void AppendAbstractFormForFilterRow(System.Text.StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();

				dict["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				dict["alt"] = settings.RemoveFilterActionAlternateText;
				dict["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), dict));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> varProps = new Dictionary<string, object>();
			varProps["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, String.Empty, null, varProps));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			foreach (VariableNode variable in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> filterProps = variable.GetPropertiesForAttributesSectionVariable();
				variable.AppendAbstractSpecificProperties(filterProps);
				filterProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(filterProps);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(i)), null, String.Empty, null, filterProps));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// Only dynamic combo and dynamic list box types are rewritten, to their static
		// counterparts. When that happens, every data-source key in the list is removed so the
		// layout keeps no dynamic-source settings. Other control types, and dictionaries without a
		// ControlType key, pass through unchanged.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool transform = false;
				if (((int)varProps["ControlType"]) == (int)ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox)
				{
					transform = true;
					varProps["ControlType"] = (int)ControlInfoNode.LanviRaControlType_Enum.ComboBox;
				}
				if (((int)varProps["ControlType"]) == (int)ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
				{
					transform = true;
					varProps["ControlType"] = (int)ControlInfoNode.LanviRaControlType_Enum.ListBox;
				}
				if (transform)
				{
					string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
					// The matching keys are copied with ToArray before removal, because removing
					// from a Dictionary while enumerating its Keys would throw.
					foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(k);
					}
				}
			}
		}

		// Abstract counterpart of the HTML add row, with the event supplied as "eventGX" for the
		// image variant.
		private void AppendAbstractFormForAddButtonRow(System.Text.StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();

				dict["alt"] = settings.AddFilterActionAlternateText;
				dict["title"] = settings.AddFilterActionTooltip;
				dict["eventGX"] = GetEventNameFromId("Add");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), dict));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// These open and closed class pairs are switched together by the toggle, before-load and
		// saved-filter code, and the header is laid out with the open pair.
		private string GetClosedHeaderTextblockClass() { return "TextBlock_LineSeparatorClose"; }
		private string GetClosedHeaderSectionClass() { return "Section_LineSeparatorClose"; }
		private string GetOpenHeaderTextblockClass() { return "TextBlock_LineSeparatorOpen"; }
		private string GetOpenHeaderSectionClass() { return "Section_LineSeparatorOpen"; }

		// Both layouts and the visibility code use this same test, so the code never references an
		// empty-state textblock that was not laid out.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		// Each row feature has an internal id and a name pattern built from the same row number.
		// Doubled braces keep {InternalName} literal. For i = 3, the delete event is "DeleteRow_3"
		// with pattern "'E_{InternalName}_DeleteRow3'".
		private string GetControlInternalIdForFilterRow(int i) { return string.Format("AdvancedFilterRow_{0}", i); }
		private string GetControlNamePatternForFilterRow(int i) { return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i); }
		private string GetControlInternalIdForDeleteAction(int i) { return string.Format("DeleteAction_{0}", i); }
		private string GetControlNamePatternForDeleteAction(int i) { return string.Format("{{InternalName}}_DeleteAction{0}", i); }
		private string GetVariableInternalIdForFilterOption(int i) { return string.Format("FilterOption_{0}", i); }
		private string GetVariableNamePatternForFilterOption(int i) { return string.Format("{{InternalName}}_FilterOption{0}", i); }
		private string GetEventInternalIdForClickEvent(int i) { return string.Format("FilterOption{0}_Click", i); }
		private string GetEventNamePatternForClickEvent(int i) { return string.Format("&{{InternalName}}_FilterOption{0}.Click", i); }
		private string GetEventInternalIdForDeleteEvent(int i) { return string.Format("DeleteRow_{0}", i); }
		private string GetEventNamePatternForDeleteEvent(int i) { return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i); }

		// Counts every child node, whatever its type, and is used as the number of rows. The
		// option lists and row copies separately enumerate the VariableNode children.
		internal int GetOptionalFilterCount()
		{
			return this.Children.Count;
		}

		// Returns a fixed help page identifier for this node.
		public override int GetHelpPageId()
		{
			return 20593;
		}
	}
}
