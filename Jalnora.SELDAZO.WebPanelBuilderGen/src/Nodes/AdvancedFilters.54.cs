/*
 * Builds an "advanced filters" panel node for the web panel designer. At design time it emits the
 * form markup and the event and subroutine source text that let the user add, choose, refill and
 * delete filter rows at runtime. The node's child count N sets how many rows exist, and each row
 * has its own set of variables and controls. Every row holds a numeric option combo (value 0 for
 * none, k for the k-th child filter variable) plus one slot variable per child filter. At runtime,
 * EnabledFilters counts the visible rows and SelectedOption carries a scratch value between the
 * generated routines. Nearly every generated routine finishes by calling ShowEnabledFilters, which
 * rebuilds the combos and sets row visibility, and the grid code copies each row's slot back into
 * the filter's own variable before refreshing.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common.Extensions;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Diagnostics;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Properties;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Text;

	// Designer node for the advanced filters panel inside a grid. The fixed controls, the
	// variables and the four methods declared here are resolved by internal id through the
	// GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId lookups, and each name
	// pattern gets the node's internal name substituted in. The per-row controls, variables and
	// events are added dynamically, numbered 1..N.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef(InternalId = "GroupInnerTable", ControlVisibility = ControlVisibilityType_Enum.Protected, NamePattern = "{InternalName}_GroupInnerTable")]
	[ControlDef(InternalId = "Group", ControlVisibility = ControlVisibilityType_Enum.Protected, NamePattern = "{InternalName}_ContainerGroup")]
	[ControlDef(InternalId = "ContainerTable", ControlVisibility = ControlVisibilityType_Enum.Protected, NamePattern = "{InternalName}_ContainerTable")]
	[ControlDef(InternalId = "HeaderSection", ControlVisibility = ControlVisibilityType_Enum.Protected, NamePattern = "{InternalName}_HeaderSection")]
	[ControlDef(InternalId = "EmptyStateTextblock", ControlVisibility = ControlVisibilityType_Enum.Protected, NamePattern = "{InternalName}_EmptyStateTextblock")]
	[ControlDef(InternalId = "AddAction", ControlVisibility = ControlVisibilityType_Enum.Protected, NamePattern = "{InternalName}_AddAction")]
	[ControlDef(InternalId = "HeaderTextblock", ControlVisibility = ControlVisibilityType_Enum.Protected, NamePattern = "{InternalName}_HeaderTextblock")]
	[VariableDef(InternalId = "SelectedOption", VariableVisibility = VariableVisibilityType_Enum.Protected, NamePattern = "{InternalName}_SelectedOption")]
	[VariableDef(InternalId = "EnabledFilters", VariableVisibility = VariableVisibilityType_Enum.Protected, NamePattern = "{InternalName}_EnabledFilters")]
	[MethodDef(InternalId = "ShowEnabledFilters", MethodType = MethodType_Enum.Subroutine, MethodVisibility = MethodVisibilityType_Enum.Protected, NamePattern = "'E_{InternalName}_ShowEnabledFilters'")]
	[MethodDef(InternalId = "AddSavedAdvancedFilter", MethodType = MethodType_Enum.Subroutine, MethodVisibility = MethodVisibilityType_Enum.Protected, NamePattern = "'E_{InternalName}_AddSavedFilter'")]
	[MethodDef(InternalId = "ToggleSection", MethodType = MethodType_Enum.Event, MethodVisibility = MethodVisibilityType_Enum.Protected, NamePattern = "'E_{InternalName}_ToggleSection'")]
	[MethodDef(InternalId = "Add", MethodType = MethodType_Enum.Event, MethodVisibility = MethodVisibilityType_Enum.Protected, NamePattern = "'E_{InternalName}_AddFilter'")]
	internal class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		#region Properties and Fields
		// Numeric ControlType values that TransformDynamicControlInfoToStatic uses to turn a
		// dynamic combo or list box into its static form; the option combos are also created with
		// ComboBoxControlType.
		private const int ComboBoxControlType = 0;
		private const int DynamicComboBoxControlType = 4;
		private const int ListBoxControlType = 6;
		private const int DynamicListBoxControlType = 7;

		// Caption of the filters group. When unset, GetDefaultValue supplies AdvancedFiltersTitle
		// from the designer settings.
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public string Title
		{
			get
			{
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}
		// Text shown while no filter row is enabled. An empty or null value suppresses the
		// empty-state text block everywhere, through HasEmptyStateText.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get
			{
				return GetPropertyValue<string>("EmptyStateText");
			}
			set
			{
				SetPropertyValue("EmptyStateText", value);
			}
		}
		#endregion

		#region INodeGetDefaultValue Members
		// Supplies the designer-settings defaults for Title and EmptyStateText. It returns true
		// only when a non-null value was found, so a setting that is null counts as no default,
		// the same as any other property name.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
					}
					break;
				case "EmptyStateText":
					{
						value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
					}
					break;
				default:
					{
						value = null;
					}
					break;
			}

			return value != null;
		}
		#endregion

		#region Protected Methods
		// Emits a warning and fails validation when the root web form lacks the smooth UX, or when
		// the enclosing grid is an SDT grid. The checks run in that order, so only the first
		// problem found is reported.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!((WebFormNode)FormDesignerPart.RootElement).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}
		#endregion

		#region IDynamicVariablesGenerator Members
		// Declares one FilterOption_k combo variable per row, with k running from 1 to N, marked
		// for transfer to the generated object. With N = 3 the ids are
		// FilterOption_1..FilterOption_3. The loop does not run when there are no children.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> result = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new VariableDefAttribute(internalId: GetVariableInternalIdForFilterOption(i),
					variableVisibility: VariableVisibilityType_Enum.Protected,
					namePattern: GetVariableNamePatternForFilterOption(i),
					transferToGeneratedObject: true));
			}

			return result;
		}
		#endregion

		#region IVariablesGenerator Members
		// Creates the actual variable definitions. EnabledFilters and SelectedOption are created
		// only when at least one filter exists. Every FilterOption_k is numeric and rendered as a
		// static combo, because ShowEnabledFilters fills its items at runtime.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				Variable enabledFiltersVar = new Variable(varPart);
				enabledFiltersVar.Type = eDBType.NUMERIC;
				yield return new FormVariable(enabledFiltersVar, variableID: "EnabledFilters");

				Variable selectedAttrVar = new Variable(varPart);
				selectedAttrVar.Type = eDBType.NUMERIC;
				yield return new FormVariable(selectedAttrVar, variableID: "SelectedOption");

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					Variable filterVar = new Variable(varPart);
					filterVar.Type = eDBType.NUMERIC;
					filterVar.SetPropertyValue("ControlType", ComboBoxControlType);
					yield return new FormVariable(filterVar, variableID: GetVariableInternalIdForFilterOption(i));
				}
			}
		}
		#endregion

		#region IDynamicMethodsGenerator Members
		// Registers two events per row: a delete event named 'E_{InternalName}_DeleteRowk', and a
		// Click event on the row's option combo. GetMethod maps these ids back to their
		// generators.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> result = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new MethodDefAttribute(
					internalId: GetEventInternalIdForDeleteEvent(i),
					methodType: MethodType_Enum.Event,
					methodVisibility: MethodVisibilityType_Enum.Protected,
					namePattern: GetEventNamePatternForDeleteEvent(i)));
				result.Add(new MethodDefAttribute(
					internalId: GetEventInternalIdForClickEvent(i),
					methodType: MethodType_Enum.Event,
					methodVisibility: MethodVisibilityType_Enum.Protected,
					namePattern: GetEventNamePatternForClickEvent(i)));
			}
			return result;
		}
		#endregion

		#region IMethodsGenerator Members
		// Finds the row whose delete or click id matches the requested method, scanning rows 1..N.
		// Any other id falls through to the base implementation, which covers the
		// attribute-declared methods bound by BaseDesignerNodeMethodImplementer.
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

		// The dynamic events take no parameters, and user-edited parameters are never kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region Shared between grids

		// Emits the code that rebuilds each filter's own variable from the rows just before the
		// grid refreshes. Boolean-based filters are reset to False and the others are emptied.
		// Then, for each row, the row's slot is copied when the row's combo selects that filter.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			// Each filter's position j in this array gives the value j + 1 that a combo stores
			// when the filter is chosen. Every other routine uses the same child order, so
			// reordering the children changes what stored combo values mean.
			VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode @var in optionalFilters)
			{
				if (@var.BasedOn != null && @var.BasedOn.GeteDBType(((KBObjectPart)FormDesignerPart).Model) == eDBType.BOOLEAN)
				{
					sb.AppendLine("&" + @var.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + @var.GetEffectiveVariableName() + ".SetEmpty()");
				}
			}
			// A row whose combo is 0 matches no Case and contributes nothing. For example, row 2
			// with combo value 3 copies row 2's slot of the third filter into that filter's
			// variable.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode optionalFilter = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = &" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Runtime setup before the saved grid state is loaded. It starts with zero enabled rows
		// and refreshes the combos and visibility. When collapsible filters are on and the start
		// state is anything other than Opened, it also closes the section.
		internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
		{
			if (GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Opened)
				{
					sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
				}
			}
		}

		// Runtime setup after the grid state is loaded. Each filter whose own variable came back
		// non-empty gets a row through AddSavedAdvancedFilter, with SelectedOption set to that
		// filter's 1-based position. Rows are therefore restored in child order, not in the order
		// the user originally picked them.
		internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < optionalFilters.Length; i++)
			{
				VariableNode @var = optionalFilters[i];
				sb.AppendLine("If not &" + @var.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}
		#endregion

		#region ShowEnabledFilters Subroutine
		// Body of the ShowEnabledFilters subroutine. It rebuilds the option combos, then row
		// visibility, then which slot variable is visible in each row, and the order matters
		// because each later step reads the combo values the first step may have reset. It returns
		// null when there are no filters.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (GetOptionalFilterCount() > 0)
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

		// Rebuilds each row's combo so that a filter picked in an earlier row is not offered
		// again. The current value is saved in SelectedOption first, because Clear() would lose
		// it.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOptionVarName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOptionVarName);
				sb.AppendLine("&" + filterOptionVarName + ".Clear()");
				// Item 0 is the empty choice, and its caption comes from
				// AdvancedFilterComboEmptyItemText.
				sb.AppendLine("&" + filterOptionVarName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int optionalFilterIdx = 0; optionalFilterIdx < optionalFilters.Length; optionalFilterIdx++)
				{
					// Row 1 offers every filter. Row k > 1 wraps each AddItem in a check that none
					// of rows 1..k-1 holds that filter. For example, row 3 adds filter 2 only if
					// &FilterOption1 <> 2 and &FilterOption2 <> 2.
					if (i != 1)
					{
						string[] notSelectedConditions = new string[i - 1];
						for (int previousRow = 1; previousRow < i; previousRow++)
						{
							notSelectedConditions[previousRow - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(previousRow)), optionalFilterIdx + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", notSelectedConditions));
					}

					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionVarName, optionalFilterIdx + 1, optionalFilters[optionalFilterIdx].Description));

					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				// The saved value is restored only if no earlier row now holds it; otherwise the
				// row falls back to 0. If row 1 and row 2 both held 3, row 2 becomes 0.
				if (i != 1)
				{
					string[] notEmptyConditions = new string[i - 1];
					for (int previousRow = 1; previousRow < i; previousRow++)
					{
						notEmptyConditions[previousRow - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(previousRow)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", notEmptyConditions));
				}

				sb.AppendLine("&" + filterOptionVarName + " = &" + GetVariableNameFromId("SelectedOption"));

				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + filterOptionVarName + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each value of EnabledFilters from 0 to N inclusive. In case k, rows
		// 1..k are visible and the rest hidden, the empty-state text (if any) shows only for k =
		// 0, and the add action hides once k = N. For example, with N = 2 and k = 1, row 1 is
		// shown, row 2 is hidden and the add action stays visible.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			// The inclusive bound is intended here, since there are N + 1 possible counts.
			for (int i = 0; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				if (HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
				}

				for (int rowIdx = 1; rowIdx <= GetOptionalFilterCount(); rowIdx++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(rowIdx)), (rowIdx <= i).ToString()));
				}

				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, first hides every filter slot, then shows only the slot that matches the
		// row's combo value. For dynamic combos and list boxes, it refills that slot's items
		// first. A row with combo 0 ends with every slot hidden.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode optionalFilter in optionalFilters)
				{
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int optionalFilterIdx = 0; optionalFilterIdx < optionalFilters.Length; optionalFilterIdx++)
				{
					VariableNode optionalFilter = optionalFilters[optionalFilterIdx];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), optionalFilterIdx + 1));
					AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}
		#endregion

		// Emits code that refills a row slot's items when the filter's control info is a dynamic
		// combo or dynamic list box; any other control type, or no control info, emits nothing.
		// The filter's own variable holds the slot's value while the list is cleared and rebuilt,
		// so that variable is overwritten at this point in the generated code.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
			if (ci == null)
			{
				return;
			}

			if (ci.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox && ci.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
			{
				return;
			}

			string optionalFilterVarName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalFilterVarName);
			sb.AppendLine("&" + optionalFilterVarName + ".Clear()");

			// The optional empty item uses the slot variable's null value as its key.
			if (ci.EmptyItem)
			{
				sb.AppendLine("&" + optionalFilterVarName + ".AddItem(nullvalue(&" + optionalFilterVarName + "), \"" + ci.EmptyItemText + "\")");
			}

			ATT.DataSourceFrom_Enum dataSourceFrom = ci.DataSourceFrom;
			// Attribute source: emits a For Each that adds value/description pairs. It orders by
			// the description attribute when SortDescriptions is set, and adds one where clause
			// per non-blank ';'-separated condition. For example, "A > 1; ;B = 2" yields two where
			// lines.
			if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute itemValueAttribute = ci.ItemValues.GetTypedObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute itemDescriptionAttribute = ci.ItemDescriptions.GetTypedObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");
				if (ci.SortDescriptions)
				{
					sb.AppendLine("order " + itemDescriptionAttribute.Name);
				}
				if (ci.Conditions != null && ci.Conditions.Data != null)
				{
					foreach (string condition in ci.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine("where " + condition);
					}
				}

				// Descriptions that are not string-typed get ToString() so that AddItem receives
				// text.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescriptionAttribute.Type))
				{
					sb.AppendLine("&" + optionalFilterVarName + ".AddItem(" + itemValueAttribute.Name + "," + itemDescriptionAttribute.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + optionalFilterVarName + ".AddItem(" + itemValueAttribute.Name + "," + itemDescriptionAttribute.Name + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				DataProvider dp = (DataProvider)ci.DataProvider.GetKBObject(((KBObjectPart)FormDesignerPart).Model);
				string dpName = ci.GetVariableNameFromId("DataProviderSdtItem");
				SDT dpOutputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((KBObjectPart)FormDesignerPart).Model) as SDT;
				SDTItem dpDescriptionItem = (SDTItem)dpOutputSdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());

				if (ci.Parameters == null || ci.Parameters.Data == null)
				{
					sb.AppendLine("For &" + dpName + " in " + dp.Name + "()");
				}
				else
				{
					sb.AppendLine("For &" + dpName + " in " + dp.Name + "(" + ci.Parameters.Data.Trim() + ")");
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(dpDescriptionItem.Type))
				{
					sb.AppendLine("&" + optionalFilterVarName + ".AddItem(&" + dpName + "." + ci.DataProviderItemValues + ",&" + dpName + "." + ci.DataProviderItemDescriptions + ")");
				}
				else
				{
					sb.AppendLine("&" + optionalFilterVarName + ".AddItem(&" + dpName + "." + ci.DataProviderItemValues + ",&" + dpName + "." + ci.DataProviderItemDescriptions + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}

			// Puts back the value saved before Clear(). If the value is no longer among the new
			// items, the slot keeps it as is.
			sb.AppendLine("&" + optionalFilterVarName + " = &" + var.GetEffectiveVariableName());
		}

		#region Add (event)
		// Body of the Add event. For the current count k below N, it moves to k + 1, resets the
		// new row's combo to 0, and empties every slot of that row. Boolean filters are set to
		// False instead. When the count is already N or more it is clamped to N, and
		// ShowEnabledFilters then refreshes the view.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (GetOptionalFilterCount() <= 0)
			{
				return null;
			}

			int optionalFilterCount = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Do Case");
			for (int i = 0; i < optionalFilterCount; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
				foreach (VariableNode @var in base.GetChildrenByType<VariableNode>())
				{
					if (@var.BasedOn != null && @var.BasedOn.GeteDBType(((KBObjectPart)FormDesignerPart).Model) == eDBType.BOOLEAN)
					{
						sb.AppendLine(string.Format("&{0} = False", @var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", @var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}
			}
			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}
		#endregion

		#region AddSavedFilter Subroutine

		// Subroutine that restores one saved filter into the next free row. The caller must set
		// SelectedOption to the filter's 1-based position first. Like Add, it increments
		// EnabledFilters and clears the new row's slots, but it sets the combo to SelectedOption
		// and copies the filter's own variable into the matching slot.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int optionalFilterCount = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			// When the section is collapsible with the OpenedIfFiltersApplied start state,
			// restoring any filter opens it. This undoes the closed state set by the before-load
			// code.
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				if (settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenedIfFiltersApplied)
				{
					sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
					sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
				}
			}

			sb.AppendLine("Do Case");
			for (int i = 0; i < optionalFilterCount; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

				foreach (VariableNode @var in base.GetChildrenByType<VariableNode>())
				{
					if (@var.BasedOn != null && @var.BasedOn.GeteDBType(((KBObjectPart)FormDesignerPart).Model) == eDBType.BOOLEAN)
					{
						sb.AppendLine(string.Format("&{0} = False", @var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", @var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				// This inner Case numbers the filters 1, 2, … in child order, the same numbering
				// the combos use.
				sb.AppendLine("Do Case");
				int idx = 1;
				foreach (VariableNode @var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), idx));
					sb.AppendLine("&" + @var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + @var.GetEffectiveVariableName());
					idx++;
				}
				sb.AppendLine("EndCase");
			}

			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}
		#endregion

		#region DeleteFilterRow_i (event)
		// Delete event for row r. It decrements the count and shifts rows r+1..N up by one,
		// copying the combo and every slot. It then clears row N, refreshes the view and asks the
		// parent grid to refresh after the filter change. For example, with N = 3 and r = 1,
		// row1←row2 and row2←row3, then row 3 is cleared.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

			int optionalFilterCount = GetOptionalFilterCount();

			for (int varRow = row; varRow < optionalFilterCount; varRow++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(varRow)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(varRow + 1))));
				foreach (VariableNode @var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", @var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(varRow)), @var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(varRow + 1))));
				}
			}

			// After the shift, the last row is a duplicate of the row above it, so it is reset
			// even when it was already empty.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));
			foreach (VariableNode @var in base.GetChildrenByType<VariableNode>())
			{
				if (@var.BasedOn != null && @var.BasedOn.GeteDBType(((KBObjectPart)FormDesignerPart).Model) == eDBType.BOOLEAN)
				{
					sb.AppendLine(string.Format("&{0} = False", @var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", @var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
				}
			}

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}
		#endregion

		#region FilterOptionClick (event)

		// Changing a row's option only needs the combos and visible slots recomputed, so every
		// row's Click event emits the same single call.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}
		#endregion

		#region Toggle Section event
		// Body of the ToggleSection event, raised by the header text block. It flips
		// GroupInnerTable's visibility and swaps the header section and text block between the
		// open and closed theme classes. It returns null when collapsible filters are off.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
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

		#region IWebFormGenerator Members
		// Classic web form markup: a titled group that holds an inner table. The table contains
		// the optional empty-state row, one row per filter and the add-action row. All rows are
		// always present in the markup, and their runtime visibility comes from
		// ShowEnabledFilters. With no filters it returns an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() <= 0)
			{
				return string.Empty;
			}

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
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

			AppendHTMLFormForAddButtonRow(sb, settings);

			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndGroup());

			return sb.ToString();
		}

		// One filter row: a delete action (an image when RemoveFilterActionImage is set, otherwise
		// a button, both raising DeleteRow_k), then the option combo, then one cell per filter
		// slot. Every slot is placed side by side; only one is made visible at runtime.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			{
				sb.Append(WebForm.BeginTableCell());

				if (settings.RemoveFilterActionImage != null)
				{
					Dictionary<string, object> imageActionProps = new Dictionary<string, object>();
					imageActionProps["alt"] = settings.RemoveFilterActionAlternateText;
					sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageActionProps));
				}
				else
				{
					sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
				}

				sb.Append(WebForm.EndTableCell());

				sb.Append(WebForm.BeginTableCell());

				Dictionary<string, object> attrProps = new Dictionary<string, object>();
				sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, attrProps));

				sb.Append(WebForm.EndTableCell());

				foreach (VariableNode @var in base.GetChildrenByType<VariableNode>())
				{
					// Slot cells take the filter variable's own attribute-section properties, with
					// the label hidden and any dynamic data source removed.
					Dictionary<string, object> varProps = @var.GetPropertiesForAttributesSectionVariable();
					@var.AppendAbstractSpecificProperties(varProps);
					varProps["labelPosition"] = "None";
					TransformDynamicControlInfoToStatic(varProps);

					sb.Append(WebForm.BeginTableCell());
					sb.Append(WebForm.Variable(@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
					sb.Append(WebForm.EndTableCell());
				}
			}
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Add-action row: a button unless AddFilterActionImage is set, in which case an image.
		// Both raise the Add event.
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
				Dictionary<string, object> imageActionProps = new Dictionary<string, object>();
				imageActionProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageActionProps));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}
		#endregion

		#region IAbstractWebFormGenerator Members
		// Declares the per-row data containers AdvancedFilterRow_k and DeleteAction_k for k =
		// 1..N, so the names used in the markup and the visibility code resolve.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> result = new Collection<ControlDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new ControlDefAttribute(
					internalId: GetControlInternalIdForFilterRow(i),
					controlType: ControlType_Enum.DataContainer,
					controlVisibility: ControlVisibilityType_Enum.Protected,
					namePattern: GetControlNamePatternForFilterRow(i)));
				result.Add(new ControlDefAttribute(
					internalId: GetControlInternalIdForDeleteAction(i),
					controlType: ControlType_Enum.DataContainer,
					controlVisibility: ControlVisibilityType_Enum.Protected,
					namePattern: GetControlNamePatternForDeleteAction(i)));
			}			

			return result;
		}

		// Responsive layout version of the form. When collapsible filters are on, a container
		// table puts a clickable header above the content. The header starts with the open
		// classes, and the closed state is applied at runtime. Otherwise a titled group wraps the
		// same content. With no filters it returns an empty string.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() <= 0)
			{
				return string.Empty;
			}

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> headerTextBlockAttrs = new Dictionary<string, object>();
				headerTextBlockAttrs["Event"] = GetEventNameFromId("ToggleSection");
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, headerTextBlockAttrs));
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

		// Shared body for both layout variants: the GroupInnerTable (the part that the toggle and
		// the start state hide) with the optional empty-state row, one row per filter and the add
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

		// Responsive counterpart of AppendHTMLFormForFilterRow. Images carry their event through
		// the "eventGX" property, and the alternate text and tooltip go in as "alt" and "title".
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			{
				sb.Append(WebLayoutHelper.BeginTableCell());

				if (settings.RemoveFilterActionImage != null)
				{
					Dictionary<string, object> imageActionProps = new Dictionary<string, object>();
					imageActionProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
					imageActionProps["alt"] = settings.RemoveFilterActionAlternateText;
					imageActionProps["title"] = settings.RemoveFilterActionTooltip;

					sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageActionProps));
				}
				else
				{
					sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
				}

				sb.Append(WebLayoutHelper.EndTableCell());

				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> attrProps = new Dictionary<string, object>();
				attrProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, attrProps));

				sb.Append(WebLayoutHelper.EndTableCell());

				foreach (VariableNode @var in base.GetChildrenByType<VariableNode>())
				{
					Dictionary<string, object> varProps = @var.GetPropertiesForAttributesSectionVariable();
					@var.AppendAbstractSpecificProperties(varProps);
					varProps["labelPosition"] = "None";
					TransformDynamicControlInfoToStatic(varProps);

					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.Variable(@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Turns a dynamic combo or list box into its static counterpart and strips the data-source
		// keys. A slot's items are filled by the code from AppendRefreshFilterDynamicContent
		// rather than by the control itself. Properties without a ControlType, or with a
		// non-dynamic one, are left untouched.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool wasDynamic = false;
				if ((int)varProps["ControlType"] == DynamicComboBoxControlType)
				{
					wasDynamic = true;
					varProps["ControlType"] = ComboBoxControlType;
				}
				// Runs after the combo check; a value just rewritten to ComboBoxControlType cannot
				// match here, so at most one mapping applies.
				if ((int)varProps["ControlType"] == DynamicListBoxControlType)
				{
					wasDynamic = true;
					varProps["ControlType"] = ListBoxControlType;
				}

				if (wasDynamic)
				{
					string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
					foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(key);
					}
				}
			}
		}

		// Responsive add-action row. An image gets the Add event, alternate text and tooltip
		// through its property dictionary, while a button takes the event directly.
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
				Dictionary<string, object> imageActionProps = new Dictionary<string, object>();
				imageActionProps["alt"] = settings.AddFilterActionAlternateText;
				imageActionProps["title"] = settings.AddFilterActionTooltip;
				imageActionProps["eventGX"] = GetEventNameFromId("Add");

				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imageActionProps));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}
		#endregion

		#region private methods
		// Theme class names used by the toggle and the initialization code to style the
		// collapsible header in its open and closed states.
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

		// True when EmptyStateText is neither null nor empty; the form builders and the visibility
		// code both use it, so the text block and the code that sets its visibility always appear
		// together.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		// The id and name-pattern helpers build the per-row names. The doubled braces escape
		// string.Format, so a pattern keeps its {InternalName} placeholder; for example,
		// GetControlNamePatternForFilterRow(2) gives "{InternalName}_AdvancedFilterRow2". The
		// internal ids have to stay in step with the ids that GetMethod and the Get...NameFromId
		// lookups compare against.
		private string GetControlInternalIdForFilterRow(int i)
		{
			return "AdvancedFilterRow_" + i;
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
		}

		private string GetControlInternalIdForDeleteAction(int i)
		{
			return "DeleteAction_" + i;
		}

		private string GetControlNamePatternForDeleteAction(int i)
		{
			return string.Format("{{InternalName}}_DeleteAction{0}", i);
		}

		private string GetVariableInternalIdForFilterOption(int i)
		{
			return "FilterOption_" + i;
		}

		private string GetVariableNamePatternForFilterOption(int i)
		{
			return string.Format("{{InternalName}}_FilterOption{0}", i);
		}

		private string GetEventInternalIdForClickEvent(int i)
		{
			return "FilterOption" + i + "_Click";
		}

		private string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return "DeleteRow_" + i;
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// Number of filter rows, taken as the count of all the node's children. Every row loop in
		// this class runs from 1 to this value, and the row contents iterate the VariableNode
		// children.
		internal int GetOptionalFilterCount()
		{
			return Children.Count;
		}

		public override int GetHelpPageId()
		{
			return 20593;
		}
		#endregion
	}
}
