/*
 * Generates an advanced-filters section for a grid: the form layout plus the event code the
 * generated panel runs to add, choose and remove optional filter rows. Each child VariableNode is
 * one filterable field, and the child count sets how many rows exist. Every row gets a combo
 * variable FilterOption_i, a delete action and its own copy of each child variable. Runtime state
 * sits in the generated EnabledFilters (rows shown) and SelectedOption variables, and the Add,
 * AddSavedAdvancedFilter, DeleteRow and combo Click events all finish by running
 * ShowEnabledFilters. That subroutine rebuilds the combos and visibility from this state.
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
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;// BasedOn
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the fixed controls, variables and methods. The per-row members
	// (FilterOption_i, AdvancedFilterRow_i, DeleteAction_i, DeleteRow_i and FilterOption{i}_Click)
	// come from the GetDynamic methods below, with i running from 1 to the child count.
	[ControlDef("ContainerTable", ControlType_Enum.Virtual, ControlVisibilityType_Enum.Always, "{InternalName}_ContainerTable")]
	[ControlDef("GroupInnerTable", ControlType_Enum.Virtual, ControlVisibilityType_Enum.Always, "{InternalName}_GroupInnerTable")]
	[ControlDef("AddAction", ControlType_Enum.Virtual, ControlVisibilityType_Enum.Always, "{InternalName}_AddAction")]
	[ControlDef("HeaderSection", ControlType_Enum.Virtual, ControlVisibilityType_Enum.Always, "{InternalName}_HeaderSection")]
	[ControlDef("HeaderTextblock", ControlType_Enum.Virtual, ControlVisibilityType_Enum.Always, "{InternalName}_HeaderTextblock")]
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible=false)]
	[ControlDef("Group", ControlType_Enum.Virtual, ControlVisibilityType_Enum.Always, "{InternalName}_ContainerGroup")]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Always, "{InternalName}_SelectedOption")]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Always, "{InternalName}_EnabledFilters")]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Virtual, ControlVisibilityType_Enum.Always, "{InternalName}_EmptyStateTextblock")]
	[MethodDef("Add", MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Always, "'E_{InternalName}_AddFilter'")]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'E_{InternalName}_AddSavedFilter'")]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'E_{InternalName}_ShowEnabledFilters'")]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "'E_{InternalName}_ToggleSection'")]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Caption of the group in GetWebForm and of the non-collapsible layout. GetDefaultValue
		// answers for this name with the AdvancedFiltersTitle setting. The collapsible header in
		// GetAbstractWebForm reads that setting directly rather than this property.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// When this is null or empty, HasEmptyStateText is false. Neither form then emits the
		// empty-state row, and the visibility Do Case sets nothing for it.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		#region INodeGetDefaultValue members
		// Returns true only for EmptyStateText or Title, and only when the matching settings value
		// is non-null. Any other property name leaves value null and returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "EmptyStateText")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
			}
			else if (propertyName == "Title")
			{
				value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			}
			return value != null;
		}
		#endregion

		#region Validation

		// Checks stop at the first failure, so a form without smooth UX reports only that error,
		// even under an SDT grid. The root must be a WebFormNode and the node must have a
		// BaseGridNode ancestor for these calls to succeed.
		protected override bool InternalValidateData(OutputMessages output)
		{
			var isInSmooth = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			if (!isInSmooth)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}
		#endregion

		// Declares one combo variable per row. For example, with three children this yields
		// FilterOption_1 to FilterOption_3, named {InternalName}_FilterOption1 to
		// {InternalName}_FilterOption3.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> vars = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				vars.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Always, GetVariableNamePatternForFilterOption(i)));
			}
			return vars;
		}

		// Lazily yields numeric EnabledFilters and SelectedOption, then one numeric FilterOption_i
		// per child. ControlType 0 is set only on those per-row variables. Yields nothing when the
		// node has no children.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (base.Children.Count > 0)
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
					var.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(var, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Declares two events per row: DeleteRow_i, named 'E_{InternalName}_DeleteRowi', and the
		// combo's own FilterOption{i}_Click. GetMethod maps both back by InternalId.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Always, GetEventNamePatternForDeleteEvent(i)));
				methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Always, GetEventNamePatternForClickEvent(i)));
			}
			return methods;
		}

		// Scans rows 1 to count for a matching id. A delete id passes its row number so the shift
		// starts at that row, while every click id gets the same body. Ids that match no row fall
		// through to base.GetMethod.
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

		// No generated method here takes parameters, and KeepUserParameters below returns false.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Writes code that first clears every child's main variable, then copies each row's value
		// into the main variable of the option that row's combo holds. Rows run in ascending
		// order, so if two rows held the same option, the later row would win. A row at option 0
		// matches no Case and copies nothing. Example with children A and B: if FilterOption_2 =
		// 2, then &B takes B's row-2 copy.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			var vars = base.GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < vars.Length; i++)
			{
				var lVar = vars[i];

				// Only a BasedOn whose type is BOOLEAN gets False, since those are reset to False
				// rather than made empty. A variable with no BasedOn falls through to SetEmpty.
				if (lVar.BasedOn != null)
				{
					if (lVar.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.BOOLEAN)
					{
						sb.AppendLine(String.Concat("&", lVar.GetEffectiveVariableName(), " = False"));
						continue;
					}
				}

				sb.AppendLine(String.Concat("&", lVar.GetEffectiveVariableName(), ".SetEmpty()"));
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < vars.Length; j++)
				{
					var lVar = vars[j];
					// Option numbers are 1-based positions in the child list (j + 1). This is the
					// same numbering the combo items use in
					// AppendFilterOptionVariableInitialization.
					sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine(String.Concat("&", lVar.GetEffectiveVariableName(), " = &", lVar.GetVariableNameFromId(lVar.GetVariableInternalIdForOptionalFilter(i))));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits start-up code: no rows enabled, ShowEnabledFilters run, then every row combo reset
		// to 0. The section starts collapsed when collapsible filters are on and the start state
		// is anything other than Open. Nothing is emitted when the node has no children.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (base.Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine(String.Concat("&", GetVariableNameFromId("EnabledFilters"), " = 0"));
				sb.AppendLine(String.Concat("Do ", GetEventNameFromId("ShowEnabledFilters")));

				var settings = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					sb.AppendLine(String.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
					sb.AppendLine(String.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetClosedHeaderSectionClass()));
					sb.AppendLine(String.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetClosedHeaderTextblockClass()));
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(String.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), " = 0"));
				}
			}
		}
		// For each child whose main variable is not empty, sets SelectedOption to its 1-based
		// position and runs AddSavedAdvancedFilter, which opens a row holding that value. Example:
		// with children A, B and C where only B and C are set, row 1 gets option 2 and row 2 gets
		// option 3.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			var optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < optionalFilters.Length; i++)
			{
				var var = optionalFilters[i];
				sb.AppendLine(String.Concat("If not &", var.GetEffectiveVariableName(), ".IsEmpty()"));
				sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine(String.Concat("Do ", GetEventNameFromId("AddSavedAdvancedFilter")));
				sb.AppendLine("EndIf");
			}
		}

		// Builds the ShowEnabledFilters body in three passes. The order matters: the first pass
		// may reset a row's option to 0, the second shows rows from EnabledFilters, and the third
		// reads the options left by the first pass to decide which variable copy each row shows.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (base.Children.Count > 0)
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

		// For each row, SelectedOption is used as scratch. It saves the row's current option, the
		// combo is cleared and refilled, and the option is then restored. As a result,
		// SelectedOption ends up holding the last row's previous option. Item 0 is always present
		// with AdvancedFilterComboEmptyItemText as its text.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string selectedOption = GetVariableNameFromId("SelectedOption");

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				sb.AppendLine(String.Concat("&", selectedOption, " = &", filterOption));
				sb.AppendLine(String.Concat("&", filterOption, ".Clear()"));
				sb.AppendLine(String.Concat("&", filterOption, ".AddItem(0, \"", settings.AdvancedFilterComboEmptyItemText, "\")"));
				for (int k = 0; k < optionalFilters.Length; k++)
				{
					// Options already chosen in previous rows are not offered again
					if (i != 1)
					{
						// Example: for row 3 and option 2, this emits If &…FilterOption1 <> 2 and
						// &…FilterOption2 <> 2. The item is therefore added only when neither
						// earlier row holds option 2.
						string[] previousOptionConditions = new string[i - 1];
						for (int j = 1; j < i; j++)
						{
							previousOptionConditions[j - 1] = String.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), k + 1);
						}
						sb.AppendLine(String.Concat("If ", String.Join(" and ", previousOptionConditions)));
					}
					sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", filterOption, k + 1, optionalFilters[k].GetDescriptionValue()));
					if (i != 1)
						sb.AppendLine("EndIf");
				}
				// Row 1 always gets its previous option back. A later row keeps its option only if
				// no earlier row now holds it; otherwise it falls back to 0, the empty item.
				// Example: if rows 1 and 2 both held 2, row 2 becomes 0.
				if (i == 1)
					sb.AppendLine(String.Concat("&", filterOption, " = &", selectedOption));
				else
				{
					string[] previusOptions = new string[i - 1];
					for (int j = 1; j < i; j++)
					{
						previusOptions[j - 1] = String.Concat("&", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), " <> &", selectedOption);
					}
					sb.AppendLine(String.Concat("If ", String.Join(" and ", previusOptions)));
					sb.AppendLine(String.Concat("&", filterOption, " = &", selectedOption));
					sb.AppendLine("Else");
					sb.AppendLine(String.Concat("&", filterOption, " = 0"));
					sb.AppendLine("EndIf");
				}
			}
		}
		// Emits one Case for each EnabledFilters value from 0 to count. Rows 1 to i are shown, the
		// empty-state text shows only at 0, and AddAction hides once every row is shown. Example
		// with three children and EnabledFilters = 2: rows 1 and 2 show, row 3 hides and AddAction
		// shows. bool.ToString writes True or False.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (int i = 0; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				if (HasEmptyStateText())
					sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
				for (int j = 1; j <= GetOptionalFilterCount(); j++)
					sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
				sb.AppendLine(String.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
			}
			sb.AppendLine("EndCase");
		}
		// For each row, every child's copy is hidden first. A Do Case on the row's option then
		// refreshes and shows only the matching copy, so a row at option 0 keeps all copies
		// hidden. vars and optionalFilters are the same array.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				VariableNode[] vars = optionalFilters;
				for (int var = 0; var < vars.Length; var++)
				{
					VariableNode lVar = vars[var];
					sb.AppendLine(String.Concat("&", lVar.GetVariableNameFromId(lVar.GetVariableInternalIdForOptionalFilter(i)), ".Visible = False"));
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode lvar = optionalFilters[j];
					sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					AppendRefreshFilterDynamicContent(lvar, i, sb);
					sb.AppendLine(String.Concat("&", lvar.GetVariableNameFromId(lvar.GetVariableInternalIdForOptionalFilter(i)), ".Visible = True"));
				}
				sb.AppendLine("EndCase");
			}
		}
		// Emits code only for children whose ControlInfo is a dynamic combo or list box. The row
		// copy's value is parked in the child's main variable while items are cleared and
		// refilled, then written back, so the main variable is overwritten in the process.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();

			if (controlInfo == null)
				return;
			if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicListBox)
				return;

			string optionalFilterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			sb.AppendLine(String.Concat("&", var.GetEffectiveVariableName(), " = &", optionalFilterVariable));
			sb.AppendLine(String.Concat("&", optionalFilterVariable, ".Clear()"));
			if (controlInfo.EmptyItem)
			{
				// The empty item uses nullvalue of the row copy as its value and EmptyItemText as
				// its text.
				sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(nullvalue(&", optionalFilterVariable, "), \"", (string)controlInfo.EmptyItemText, "\")"));
			}

			Jalnora.SELDAZO.Common.ControlDataSourceFrom_Enum controlDataSourceFrom = controlInfo.DataSourceFrom;

			// Any other DataSourceFrom value adds no items beyond the optional empty item before
			// the value is restored.
			switch (controlDataSourceFrom)
			{
				// Emits a For Each over the value and description attributes. When
				// SortDescriptions is on, it adds an order by the description. It writes one where
				// clause per non-blank ';'-separated entry of Conditions.Data, and uses ToString
				// on the description when its type is not a string. Example: 'A > 1; ;B = 2' gives
				// two where lines.
				case ControlDataSourceFrom_Enum.Attributes:
					Jalnora.Genexus.Common.Objects.Attribute controlOptions = controlInfo.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Jalnora.Genexus.Common.Objects.Attribute controlDescriptions = controlInfo.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					sb.AppendLine("For Each");
					if (controlInfo.SortDescriptions)
					{
						sb.AppendLine(String.Concat("order ", controlDescriptions.Name));
					}
					if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
					{
						var parmVariables = controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
						foreach (String s in parmVariables)
						{
							sb.AppendLine(String.Concat("where ", s));
						}
					}
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(controlDescriptions.Type))
					{
						sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(", controlOptions.Name, ",", controlDescriptions.Name, ")"));
					}
					else
					{
						sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(", controlOptions.Name, ",", controlDescriptions.Name, ".ToString())"));
					}
					sb.AppendLine("EndFor");
					break;
				// Loops over the data provider's output with the child's
				// ControlInfoDataProviderItem variable, reading the value and description fields
				// by name. The description field's type, looked up in the output SDT root, decides
				// whether ToString is added.
				case ControlDataSourceFrom_Enum.DataProvider:
					Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)var.GetValuesDataProvider();
					String dataProviderItem = var.GetVariableNameFromId("ControlInfoDataProviderItem");
					String dataProviderItemDescription = (string)var.GetDataProviderItemDescription();
					String dataProviderItemValue = (string)var.GetDataProviderItemValue();
					Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
					SDTItem descriptionItem = (SDTItem)outputSdt.SDTStructure.Root.GetItem(dataProviderItemDescription);
					sb.AppendLine(String.Format("For &{0} in {1}({2})", dataProviderItem, dataProvider.QualifiedName, var.GetDataProviderParameters()));
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
					{
						sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(&", dataProviderItem, ".", dataProviderItemValue, ",&", dataProviderItem, ".", dataProviderItemDescription, ")"));
					}
					else
					{
						sb.AppendLine(String.Concat("&", optionalFilterVariable, ".AddItem(&", dataProviderItem, ".", dataProviderItemValue, ",&", dataProviderItem, ".", dataProviderItemDescription, ".ToString())"));
					}
					sb.AppendLine("EndFor");
					break;
			}
			sb.AppendLine(String.Concat("&", optionalFilterVariable, " = &", var.GetEffectiveVariableName()));
		}

		// Builds the Add event body. For EnabledFilters = i below the maximum, it raises the count
		// to i + 1, sets the new row's combo to 0 and resets that row's copies. At or above the
		// maximum, it clamps the count to the maximum. Example with two children: 1 becomes 2 with
		// an empty row 2, and 2 stays 2. Negative values match no Case.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (base.Children.Count > 0)
			{
				int maxFilters = GetOptionalFilterCount();
				var sb = new StringBuilder();
				string enabledFilters = GetVariableNameFromId("EnabledFilters");
				sb.AppendLine("Do Case");
				for (int i = 0; i < maxFilters; i++)
				{
					sb.AppendLine(String.Format("Case &{0} = {1}", enabledFilters, i));
					sb.AppendLine(String.Format("&{0} = {1}", enabledFilters, i + 1));
					sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
					foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
					{
						string optionalFilterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1));
						if (var.BasedOn != null && var.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.BOOLEAN)
						{
							sb.AppendLine(String.Format("&{0} = False", optionalFilterVariable));
							continue;
						}
						sb.AppendLine(String.Format("&{0}.SetEmpty()", optionalFilterVariable));
					}
				}
				sb.AppendLine(String.Format("Case &{0} >= {1}", enabledFilters, maxFilters));
				sb.AppendLine(String.Format("&{0} = {1}", enabledFilters, maxFilters));
				sb.AppendLine("EndCase");
				sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

				return sb.ToString();
			}
			return null;
		}
		// Uses the same row-opening Do Case as the Add event, but the new row's combo takes
		// SelectedOption, and a nested Do Case copies that child's main variable into its copy for
		// the new row. The section is opened first only when collapsible filters start exactly
		// Closed. There is no child-count check.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int maxFilters = GetOptionalFilterCount();
			var sb = new StringBuilder();
			string enabledFilters = GetVariableNameFromId("EnabledFilters");
			string selectedOption = GetVariableNameFromId("SelectedOption");
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
			{
				sb.AppendLine(String.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
				sb.AppendLine(String.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetOpenHeaderSectionClass()));
				sb.AppendLine(String.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetOpenHeaderTextblockClass()));
			}
			sb.AppendLine("Do Case");
			for (int i = 0; i < maxFilters; i++)
			{
				sb.AppendLine(String.Format("Case &{0} = {1}", enabledFilters, i));
				sb.AppendLine(String.Format("&{0} = {1}", enabledFilters, i + 1));
				sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), selectedOption));
				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					string optionalFilterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1));
					if (var.BasedOn != null && var.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.BOOLEAN)
					{
						sb.AppendLine(String.Format("&{0} = False", optionalFilterVariable));
						continue;
					}
					sb.AppendLine(String.Format("&{0}.SetEmpty()", optionalFilterVariable));
				}
				sb.AppendLine("Do Case");
				// Option counts from 1 in child order, matching the i + 1 that
				// AppendAfterFilterValueChangeInitializationCode puts in SelectedOption.
				int option = 1;
				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(String.Format("Case &{0} = {1}", selectedOption, option));
					sb.AppendLine(String.Concat("&", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)), " = &", var.GetEffectiveVariableName()));
					option++;
				}
				sb.AppendLine("EndCase");   // Filter Case Statement
			}
			sb.AppendLine(String.Format("Case &{0} >= {1}", enabledFilters, maxFilters));
			sb.AppendLine(String.Format("&{0} = {1}", enabledFilters, maxFilters));
			sb.AppendLine("EndCase");
			sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			return sb.ToString();
		}
		// The last row is cleared whatever EnabledFilters was, and the parent grid's refresh call
		// is appended at the end. Example with three rows, deleting row 1: row 1 takes row 2, row
		// 2 takes row 3, and row 3 becomes option 0 with empty copies. Deleting the last row skips
		// the shift.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			// Move each successive filter value one row up, then clear the last row
			StringBuilder sb = new StringBuilder();
			//Decrement Added Enabled Filter Variable
			sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));
			int totalFilters = GetOptionalFilterCount();

			for (int i = row; i < totalFilters; i++)
			{
				sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(String.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(totalFilters))));
			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				string optionalFilterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(totalFilters));
				if (var.BasedOn != null && var.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.BOOLEAN)
				{
					sb.AppendLine(String.Format("&{0} = False", optionalFilterVariable));
				}
				else
				{
					sb.AppendLine(String.Format("&{0}.SetEmpty()", optionalFilterVariable));
				}
			}
			sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			base.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		// Every row's combo Click uses this body. Because ShowEnabledFilters rebuilds all the
		// combos, the other rows' lists drop or regain the option just picked.
		private string GenerateFilterOptionClickEvent()
		{
			return String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		// Flips GroupInnerTable visibility and swaps both header classes between the open and
		// closed pairs. Returns null when collapsible filters are off.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(String.Concat("If ", GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
				sb.AppendLine(String.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = False"));
				sb.AppendLine(String.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetClosedHeaderSectionClass()));
				sb.AppendLine(String.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetClosedHeaderTextblockClass()));
				sb.AppendLine("Else");
				sb.AppendLine(String.Concat(GetControlNameFromId("GroupInnerTable"), ".Visible = True"));
				sb.AppendLine(String.Concat(GetControlNameFromId("HeaderSection"), ".Class = StyleClass:", GetOpenHeaderSectionClass()));
				sb.AppendLine(String.Concat(GetControlNameFromId("HeaderTextblock"), ".Class = StyleClass:", GetOpenHeaderTextblockClass()));
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			return null;
		}

		// HTML form variant: a group captioned with Title, holding GroupInnerTable with the
		// optional empty-state row, one nested table per filter row, and the add row. It has no
		// collapsible header even when that setting is on. Returns an empty string when the node
		// has no children.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (base.Children.Count > 0)
			{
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
			return string.Empty;
		}

		// Each row is a nested table named for AdvancedFilterRow_i. It holds the delete action,
		// which is an image when RemoveFilterActionImage is set and a button otherwise, both bound
		// to DeleteRow_i. It also holds the row combo and one cell per child copy. Every child's
		// copy sits in every row, and ShowEnabledFilters hides all but the selected one.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<String, Object> buttonProp = new Dictionary<String, Object>();
				buttonProp["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, buttonProp));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			Dictionary<String, Object> filterOptionProps = new Dictionary<String, Object>();
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, filterOptionProps));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				// Dynamic Controls are already configured as Static Controls when generating form design time.  However, we need to generate dynamic ControlInfo elements at Form runtime.
				var varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps, "None", null);
				// The child's own attribute-section properties, with label position None, are
				// reused for each row copy, with dynamic control types turned into static ones.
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

		// Only an Int32 ControlType of 4 or 7 is rewritten, to 0 or 6, and the data-source keys
		// below are then dropped. A missing or non-integer ControlType, or any other value, leaves
		// the dictionary unchanged.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				if (varProps["ControlType"] is Int32)
				{
					bool isDynamicControlInfo = false;
					if ((int)varProps["ControlType"] == 4)
					{
						isDynamicControlInfo = true;
						varProps["ControlType"] = 0;
					}
					else if ((int)varProps["ControlType"] == 7)
					{
						isDynamicControlInfo = true;
						varProps["ControlType"] = 6;
					}

					//If transformed to static ControlInfo, remove attributes not used for static ControlInfo
					if (isDynamicControlInfo)
					{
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
											  "ControlSortDescription"};
						// ToArray snapshots the matching keys before any of them are removed from
						// the dictionary.
						foreach (String k in varProps.Keys.Where(key => toDelete.Contains(key)).ToArray())
						{
							varProps.Remove(k);
						}
					}
				}
			}
		}

		// The add row holds AddAction bound to the Add event. It is an image when
		// AddFilterActionImage is set and a button otherwise. Its visibility is later set by
		// ShowEnabledFilters.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				Dictionary<String, Object> buttonProp = new Dictionary<String, Object>();
				buttonProp["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, buttonProp));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}

		#region IDynamicControlsGenerator Members

		// Per-row controls named the same way the forms use them: AdvancedFilterRow_i for the row
		// table and DeleteAction_i for the delete action, for i from 1 to the child count.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controlDefs = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				controlDefs.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.HTMLFormControl, ControlVisibilityType_Enum.Always, GetControlNamePatternForFilterRow(i)));
				controlDefs.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.HTMLFormControl, ControlVisibilityType_Enum.Always, GetControlNamePatternForDeleteAction(i)));
			}
			return controlDefs;
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// Layout variant. With collapsible filters, it builds ContainerTable with a header section
		// whose textblock fires ToggleSection, both starting in their open classes, and the
		// filters below. The start-up code closes them when the start state is not Open. Otherwise
		// it wraps the filters in a group captioned with Title.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (base.Children.Count > 0)
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					Dictionary<String, Object> textblockProp = new Dictionary<String, Object>();
					textblockProp["Event"] = GetEventNameFromId("ToggleSection");
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, textblockProp));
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
			return string.Empty;
		}

		// Shared by both layout branches, so GroupInnerTable, the empty-state row, the rows and
		// the add row are the same with or without the collapsible header.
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
		// Mirrors AppendHTMLFormForFilterRow with layout helpers. The image variant passes the
		// delete event, alt and title through a property bag, with the event under eventGX, and
		// the combo gets labelPosition None.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<String, Object> imageProp = new Dictionary<String, Object>();
				imageProp["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				imageProp["alt"] = settings.RemoveFilterActionAlternateText;
				imageProp["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageProp));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			Dictionary<String, Object> filterOptionProps = new Dictionary<String, Object>();
			filterOptionProps["labelPosition"] = "None";
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, filterOptionProps));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				// Dynamic Controls are already configured as Static Controls when generating form design time.  However, we need to generate dynamic ControlInfo elements at Form runtime.
				var varProps = var.GetPropertiesForAttributesSectionVariable();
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
		// Mirrors AppendHTMLFormForAddButtonRow, passing the Add event, alt and title for the
		// image variant through a property bag.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				Dictionary<String, Object> imageProp = new Dictionary<String, Object>();
				imageProp["alt"] = settings.AddFilterActionAlternateText;
				imageProp["title"] = settings.AddFilterActionTooltip;
				imageProp["eventGX"] = GetEventNameFromId("Add");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imageProp));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}
		// These four style classes form open and closed pairs. ToggleSection,
		// AddSavedAdvancedFilter and the start-up code switch between them, and the layout starts
		// with the open pair.
		private String GetClosedHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorClose";
		}
		private String GetClosedHeaderSectionClass()
		{
			return "Section_LineSeparatorClose";
		}
		private String GetOpenHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorOpen";
		}
		private String GetOpenHeaderSectionClass()
		{
			return "Section_LineSeparatorOpen";
		}

		#endregion

		#region Internal IDs management
		private bool HasEmptyStateText()
		{
			return !String.IsNullOrEmpty(EmptyStateText);
		}
		// Each per-row item has an internal id and a name pattern. Ids put an underscore before
		// the row number, while patterns append it right after {InternalName}_. Example: row 2
		// gives DeleteAction_2 and {InternalName}_DeleteAction2. Double braces in Format write
		// single braces.
		private String GetControlInternalIdForFilterRow(int i)
		{
			return String.Format("AdvancedFilterRow_{0}", i);
		}

		private String GetControlNamePatternForFilterRow(int i)
		{
			return String.Format("{{InternalName}}_AdvancedFilterRow{0}", i.ToString());
		}

		private String GetControlInternalIdForDeleteAction(int i)
		{
			return String.Format("DeleteAction_{0}", i);
		}

		private String GetControlNamePatternForDeleteAction(int i)
		{
			return String.Format("{{InternalName}}_DeleteAction{0}", i.ToString());
		}

		private String GetVariableInternalIdForFilterOption(int i)
		{
			return String.Format("FilterOption_{0}", i);
		}

		private String GetVariableNamePatternForFilterOption(int i)
		{
			return String.Format("{{InternalName}}_FilterOption{0}", i.ToString());
		}

		private String GetEventInternalIdForClickEvent(int i)
		{
			return String.Format("FilterOption{0}_Click", i);
		}

		// This pattern starts with & and ends in .Click, so it names the combo variable's own
		// Click event rather than a quoted user event.
		private String GetEventNamePatternForClickEvent(int i)
		{
			return String.Format("&{{InternalName}}_FilterOption{0}.Click", i.ToString());
		}

		private String GetEventInternalIdForDeleteEvent(int i)
		{
			return String.Format("DeleteRow_{0}", i);
		}

		private String GetEventNamePatternForDeleteEvent(int i)
		{
			return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i.ToString());
		}
		#endregion

		// Counts every child, while option numbering enumerates only VariableNode children. The
		// row and option counts therefore match only when every child is a VariableNode.
		internal int GetOptionalFilterCount()
		{
			return base.Children.Count;
		}

		#region Overrides
		public override int GetHelpPageId()
		{
			return 20593;
		}
		#endregion
	}
}
