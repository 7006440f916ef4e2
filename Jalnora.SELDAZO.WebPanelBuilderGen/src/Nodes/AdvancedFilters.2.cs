/*
 * Generates the code for an advanced-filters panel inside a grid: web form markup, numeric
 * variables, and event and subroutine bodies. Each child VariableNode is a selectable filter, and
 * there is one row slot per child. At runtime, EnabledFilters counts the visible rows.
 * FilterOption_i holds the 1-based child index chosen in row i, or 0 for none, and SelectedOption
 * is a scratch value. The Add, AddSaved and Delete bodies change these counters and slots and then
 * run ShowEnabledFilters. That subroutine rebuilds each row's combo, shows the first
 * EnabledFilters rows, and shows only the chosen filter's slot variable. The internal Append
 * methods emit the reset, restore and grid-refresh code that reads the same slots.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Json;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.InformationFlow;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Output;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.BehaviorRules;
using Artech.Udm.Framework.Helpers;
using Artech.Udm.Framework.Linq;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>AdvancedFilters</summary>
	[NodeDefinition("AdvancedFilters", false, "AdvancedFilters", InternalNameVisible = false)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.NotVisible, "{InternalName}_SelectedOption")]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.NotVisible, "{InternalName}_EnabledFilters")]
	[ControlDef("Group", ControlType_Enum.ISControl, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ContainerGroup")]
	[ControlDef("ContainerTable", ControlType_Enum.ISControl, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ContainerTable")]
	[ControlDef("HeaderSection", ControlType_Enum.ISControl, ControlVisibilityType_Enum.NotVisible, "{InternalName}_HeaderSection")]
	[ControlDef("HeaderTextblock", ControlType_Enum.ISControl, ControlVisibilityType_Enum.NotVisible, "{InternalName}_HeaderTextblock")]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.ISControl, ControlVisibilityType_Enum.NotVisible, "{InternalName}_EmptyStateTextblock")]
	[ControlDef("GroupInnerTable", ControlType_Enum.ISControl, ControlVisibilityType_Enum.NotVisible, "{InternalName}_GroupInnerTable")]
	[ControlDef("AddAction", ControlType_Enum.ISControl, ControlVisibilityType_Enum.NotVisible, "{InternalName}_AddAction")]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'E_{InternalName}_ToggleSection'")]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotVisible, "'E_{InternalName}_AddSavedFilter'")]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotVisible, "'E_{InternalName}_ShowEnabledFilters'")]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, "'E_{InternalName}_AddFilter'")]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IWebFormGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IAbstractWebFormGenerator, IDynamicControlsGenerator, IDynamicMethodsGenerator, IMethodsGenerator
	{
		#region Properties

		// Read from the node's property bag. When unset, GetDefaultValue supplies the
		// AdvancedFiltersTitle value from the web panel designer settings.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver()]
		public string Title
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
			get { return GetPropertyValue<string>("Title"); }
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
			set { SetPropertyValue("Title", value); }
		}

		// When null or empty, HasEmptyStateText is false. The empty-state textblock row is then
		// left out of both forms, and ShowEnabledFilters emits no visibility lines for it.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver()]
		public string EmptyStateText
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
			get { return GetPropertyValue<string>("EmptyStateText"); }
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
			set { SetPropertyValue("EmptyStateText", value); }
		}
		#endregion
		#region Overrides
		// Returns true only when a non-null default was found. Title and EmptyStateText read the
		// matching designer settings. Any other name, or a setting that is null, yields null and
		// false.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					{
						value = (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle);
						break;
					}
				case "EmptyStateText":
					{
						value = (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText);
						break;
					}
				default:
					{
						value = null;
						break;
					}
			}

			return value != null;
		}
		// The checks run in order and stop at the first failure. A non-smooth panel therefore
		// reports only that error, not the SDT-grid one. The root element is cast with as and used
		// at once, so this relies on a WebFormNode root and a BaseGridNode ancestor.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!((this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX()))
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


		// Declares one hidden combo variable per row slot. For example, with 3 children it
		// declares ids FilterOption_1 to FilterOption_3, with name patterns
		// {InternalName}_FilterOption1 to 3.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public System.Collections.Generic.IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			var result = new System.Collections.ObjectModel.Collection<VariableDefAttribute>();

			// The loop is 1-based and runs up to the child count inclusive, matching every other
			// slot loop in this class.
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				result.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.NotVisible, this.GetVariableNamePatternForFilterOption(i)));
			}
			return result;
		}

		// Iterator method, so variables are built only as the caller enumerates. With no children
		// it yields nothing. Otherwise it yields the two static numeric variables and then one
		// numeric per slot, keyed by the same ids GetDynamicVariables declares.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Children.Count > 0)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				yield return new FormVariable(variable, "EnabledFilters");

				variable = new Jalnora.Genexus.Common.Variable(varPart);
				variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				yield return new FormVariable(variable, "SelectedOption");

				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					variable = new Jalnora.Genexus.Common.Variable(varPart);
					variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
					// Only the per-slot option variables get ControlType set to 0. EnabledFilters
					// and SelectedOption keep their defaults.
					variable.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(variable, this.GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Each slot gets two events: a user event named 'E_{InternalName}_DeleteRowN' and the
		// Click event of &{InternalName}_FilterOptionN. Their internal ids are the keys GetMethod
		// matches on.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			var result = new System.Collections.ObjectModel.Collection<MethodDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				result.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, this.GetEventNamePatternForDeleteEvent(i)));
				result.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.NotVisible, this.GetEventNamePatternForClickEvent(i)));
			}
			return result;
		}

		// Scans the slots for a match on internal id. Every slot's click event gets the same body,
		// while a delete event gets a body built for its row. Ids not matched here, such as the
		// static methods, go to the base class.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				if (string.Equals(method.InternalId, this.GetEventInternalIdForClickEvent(i)))
				{
					return this.GenerateFilterOptionClickEvent();
				}
				if (string.Equals(method.InternalId, this.GetEventInternalIdForDeleteEvent(i)))
				{
					return this.GenerateDeleteFilterRowEvent(i);
				}
			}
			return base.GetMethod(method);
		}
		// None of this node's methods take parameters.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Emits code that loads each filter's own variable from whichever row has it selected. All
		// filter variables are reset first: False for boolean types, SetEmpty otherwise. A filter
		// chosen in no row therefore ends up empty. Example with children A and B: if
		// FilterOption_2 = 1, then &A takes the value of A's slot-2 variable.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] variables = this.GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode var in variables)
			{
				// BasedOn is checked for null before its type is read. A filter with no BasedOn
				// falls through to SetEmpty.
				if (var.BasedOn != null && var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
				{
					sb.AppendLine($"&{var.GetEffectiveVariableName()} = False");
				}
				else
				{
					sb.AppendLine($"&{var.GetEffectiveVariableName()}.SetEmpty()");
				}
			}
			// One Do Case per slot. A filter picked in several slots would keep the last slot's
			// value, but the combo rebuild stops a later slot from offering options already chosen
			// earlier.
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int row = 0; row < variables.Length; row++)
				{
					VariableNode var = variables[row];
					// Case values are child positions plus one, matching the item values that
					// AppendFilterOptionVariableInitialization adds to the combos.
					sb.AppendLine($"Case &{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {(row + 1)}");
					sb.AppendLine($"&{var.GetEffectiveVariableName()} = &{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}");
				}
				sb.AppendLine("EndCase");
			}
		}
		// Emits the reset run before filter values change. It sets the row count to 0, runs
		// ShowEnabledFilters, and then zeroes every slot's option. With no children it emits
		// nothing.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (this.Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
				// With EnabledFilters at 0, the visibility pass hides every row, shows the
				// empty-state text if present, and shows the add action.
				sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The collapsed look is applied only when collapsible filters are on and the start
				// state is not Open. Both layouts begin with the open classes, so the closed state
				// is set here at runtime.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = False");
					sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetClosedHeaderSectionClass()}");
					sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetClosedHeaderTextblockClass()}");
				}
				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					// The slots are zeroed after the subroutine call in the emitted text, so that
					// call still sees the slot values from before.
					sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
				}
			}
		}

		// Re-adds a row for each filter whose own variable already has a value. SelectedOption is
		// set to the filter's 1-based position before AddSavedAdvancedFilter runs. Example with
		// children A, B, C where only B and C are filled: row 1 gets option 2 and row 2 gets
		// option 3.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] filters = this.GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < filters.Length; i++)
			{
				VariableNode var = filters[i];
				sb.AppendLine($"If not &{var.GetEffectiveVariableName()}.IsEmpty()");
				sb.AppendLine($"&{this.GetVariableNameFromId("SelectedOption")} = {(i + 1)}");
				sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Returns null when there are no children. Otherwise three passes are emitted in order:
		// rebuild the combos, set row visibility from EnabledFilters, then show each row's chosen
		// filter variable.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (this.Children.Count > 0)
			{
				var optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

				StringBuilder sb = new StringBuilder();

				this.AppendFilterOptionVariableInitialization(sb, optionalFilters);
				this.AppendFilterRowVisibilityInitialization(sb);
				this.AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
				return sb.ToString();
			}
			return null;
		}

		// For each slot i, the body saves the current choice in SelectedOption, clears the combo,
		// and adds item 0 with the configured empty text. It then adds every filter not already
		// chosen in slots 1 to i-1. Finally it restores the saved choice only if no earlier slot
		// holds it; otherwise the slot becomes 0.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			for (var i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine($"&{GetVariableNameFromId("SelectedOption")} = &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}");
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}.Clear()");
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}.AddItem(0, \"{settings.AdvancedFilterComboEmptyItemText}\")");
				for (var row = 0; row < optionalFilters.Length; row++)
				{
					// Slot 1 has no earlier slots, so its items are added unconditionally, and no
					// If/EndIf is written.
					if (i != 1)
					{
						var orConditions = new string[i - 1];
						for (var k = 1; k < i; k++)
						{
							// Example with 3 filters at slot 3: filter 2 is added only if
							// FilterOption_1 <> 2 and FilterOption_2 <> 2.
							orConditions[k - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> {(row + 1)}";
						}
						sb.AppendLine($"If {string.Join(" and ", orConditions)}");
					}
					sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))}.AddItem({(row + 1)}, \"{optionalFilters[row].GetDescriptionValue()}\")");
					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}
				if (i != 1)
				{
					var andConditions = new string[i - 1];
					for (var k = 1; k < i; k++)
					{
						andConditions[k - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> &{GetVariableNameFromId("SelectedOption")}";
					}
					// Example: FilterOption_1 = 2 and slot 2's saved choice is also 2. The
					// condition fails, so FilterOption_2 is set to 0 and row 2 shows no filter.
					sb.AppendLine($"If {string.Join(" and ", andConditions)}");
				}
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{GetVariableNameFromId("SelectedOption")}");
				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each possible row count from 0 to N. Row i is visible when i <=
		// count, and the empty-state text only when the count is 0. The add action is visible
		// unless all N rows are shown. Example with N = 3 and EnabledFilters = 2: rows 1 and 2
		// show, row 3 hides, and AddAction shows.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (var enabledFilters = 0; enabledFilters <= this.GetOptionalFilterCount(); enabledFilters++)
			{
				sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {enabledFilters}");
				if (this.HasEmptyStateText())
				{
					// bool.ToString yields True or False, which is written directly as the
					// generated value.
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (enabledFilters == 0).ToString()));
				}
				for (var i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(i)), (i <= enabledFilters).ToString()));
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (this.GetOptionalFilterCount() != enabledFilters).ToString()));
			}
			sb.AppendLine("EndCase");
		}

		// For each slot, every filter's slot variable is hidden first. A Do Case on that slot's
		// option then shows just the chosen one. An option of 0 matches no case, so the row shows
		// only its combo and delete action.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (var i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode var in optionalFilters)
				{
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}.Visible = False");
				}
				sb.AppendLine("Do Case");
				for (var j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode var = optionalFilters[j];
					sb.AppendLine($"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {(j + 1)}");
					// The dynamic item list is refreshed before the variable is made visible, so
					// the control appears with current items.
					this.AppendRefreshFilterDynamicContent(var, i, sb);
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}.Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Only filters whose ControlInfoNode is a dynamic combo box or dynamic radio button get
		// code. The filter's own variable temporarily holds the slot value while the slot's items
		// are cleared and reloaded, and the value is copied back at the end. The row parameter is
		// the slot number.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return;
			}
			if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicRadioButton)
			{
				return;
			}
			string variableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			// This overwrites the filter's main variable with the slot value.
			// AppendGridRefreshCode resets and reloads those main variables later.
			sb.AppendLine($"&{var.GetEffectiveVariableName()} = &{variableName}");
			sb.AppendLine($"&{variableName}.Clear()");
			if (controlInfo.EmptyItem)
			{
				// The empty item's value is nullvalue() of the slot variable, so it matches the
				// variable's empty state.
				sb.AppendLine($"&{variableName}.AddItem(nullvalue(&{variableName}), \"{controlInfo.EmptyItemText}\")");
			}
			switch (controlInfo.DataSourceFrom)
			{
				case ControlDataSourceFrom_Enum.Attributes:
					// Both the item value and the description are attributes resolved from the
					// model. The generated For Each loads one item per record, filtered by the
					// control's conditions.
					Jalnora.Genexus.Common.Objects.Attribute value = controlInfo.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Jalnora.Genexus.Common.Objects.Attribute description = controlInfo.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					sb.AppendLine("For Each");
					// Ordering is by the description attribute only when SortDescriptions is set.
					// Otherwise no order clause is written.
					if (controlInfo.SortDescriptions)
					{
						sb.AppendLine($"order {description.Name}");
					}
					Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AppendConditionsInForEach(sb, Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.GetConditionList(controlInfo.Conditions?.Data));
					// Non-string descriptions get ToString() appended so that AddItem receives
					// text.
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(description.Type))
					{
						sb.AppendLine($"&{variableName}.AddItem({value.Name},{description.Name})");
					}
					else
					{
						sb.AppendLine($"&{variableName}.AddItem({value.Name},{description.Name}.ToString())");
					}
					sb.AppendLine("EndFor");
					break;
				case ControlDataSourceFrom_Enum.DataProvider:
					// Iterates the data provider's output collection with the control's
					// parameters. The description field's SDT item type is looked up in the
					// provider's OutputSDT structure to decide whether ToString() is needed.
					Jalnora.Genexus.Common.Objects.DataProvider dataProvider = var.GetValuesDataProvider().GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
					string itemName = var.GetVariableNameFromId("ControlInfoDataProviderItem");
					string itemDescription = var.GetDataProviderItemDescription();
					string itemValue = var.GetDataProviderItemValue();

					SDTItem dataItem = (SDTItem)(dataProvider
						.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT)
						.SDTStructure.Root
						.GetItem(itemDescription);

					sb.AppendLine($"For &{itemName} in {dataProvider.QualifiedName}({var.GetDataProviderParameters()})");
					if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(dataItem.Type))
					{
						sb.AppendLine($"&{variableName}.AddItem(&{itemName}.{itemValue},&{itemName}.{itemDescription})");
					}
					else
					{
						sb.AppendLine($"&{variableName}.AddItem(&{itemName}.{itemValue},&{itemName}.{itemDescription}.ToString())");
					}
					sb.AppendLine("EndFor");
					break;
			}
			sb.AppendLine($"&{variableName} = &{var.GetEffectiveVariableName()}");
		}

		// Returns null with no children. Otherwise it emits a Do Case on the current row count i,
		// from 0 to N-1. Each case opens row i+1 with option 0 and clears every filter's slot
		// variable. A count of N or more is clamped to N, and ShowEnabledFilters then runs.
		// Example with N = 2 and EnabledFilters = 1: the count becomes 2 and FilterOption_2
		// becomes 0.
		[BaseDesignerNodeMethodImplementer("Add")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public string GenerateAddFilterEvent()
		{
			if (this.Children.Count > 0)
			{
				int count = GetOptionalFilterCount();
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");
				for (int i = 0; i < count; i++)
				{
					sb.AppendLine($"Case &{this.GetVariableNameFromId("EnabledFilters")} = {i}");
					sb.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} = {(i + 1)}");
					sb.AppendLine($"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = 0");
					foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
					{
						// Boolean filters are cleared to False because the other types are cleared
						// with SetEmpty.
						if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
						{
							sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
							continue;
						}

						sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
					}
				}
				sb.AppendLine($"Case &{this.GetVariableNameFromId("EnabledFilters")} >= {count}");
				sb.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} = {count}");
				sb.AppendLine("EndCase");
				sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");
				return sb.ToString();
			}
			return null;
		}

		// Same row-opening logic as the Add event, but the new row takes SelectedOption as its
		// choice. The chosen filter's slot variable is also loaded from the filter's own variable.
		// With no children, only the clamp case is emitted.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public string GenerateAddSavedFilterSubroutine()
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int count = GetOptionalFilterCount();

			StringBuilder sb = new StringBuilder();
			// Only the Dynamic start state expands the section when a saved filter is restored.
			// The Closed state stays collapsed.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Dynamic)
			{
				sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetOpenHeaderTextblockClass()}");
			}
			sb.AppendLine("Do Case");
			for (var i = 0; i < count; i++)
			{
				sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
				sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {(i + 1)}");
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = &{GetVariableNameFromId("SelectedOption")}");
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
					{
						sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
						continue;
					}

					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
				}
				sb.AppendLine("Do Case");
				// Child order gives positions 1, 2, 3 and so on, the same numbering used for combo
				// item values.
				int option = 1;
				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine($"Case &{GetVariableNameFromId("SelectedOption")} = {option}");
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))} = &{var.GetEffectiveVariableName()}");
					option++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} >= {count}");
			sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {count}");
			sb.AppendLine("EndCase");
			sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");
			return sb.ToString();
		}

		// Emits the delete event for one row. It decrements the count, then shifts every later row
		// up one place, moving both the option and each filter's slot variable. The last slot is
		// then cleared, visibility is refreshed, and the grid is asked to refresh. Example with N
		// = 3 deleting row 1: slot 1 takes slot 2, slot 2 takes slot 3, and slot 3 is cleared.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} -= 1");
			int count = GetOptionalFilterCount();
			// When row equals N the loop body never runs, and only the last slot is cleared.
			for (int i = row; i < count; i++)
			{
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))}");
				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))} = &{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))}");
				}
			}
			sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(count))} = 0");
			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				if (var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
				{
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count))}.SetEmpty()");
					continue;
				}

				sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count))} = False");
			}
			sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");
			// The grid node appends its own forced-refresh code. Removing a row changes which
			// filter values apply.
			this.GetParent<BaseGridNode>().AppendForceRefreshAfterFilterValueChange(sb);
			return sb.ToString();
		}

		// A new choice in any row's combo reruns ShowEnabledFilters. This reshows the matching
		// filter variable and rebuilds later rows' combos without that option.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters"));
		}

		// Returns null when collapsible filters are off, so the event has no body. Otherwise it
		// flips the inner table's visibility and swaps the header section and textblock between
		// the open and closed class pairs.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			var isDynamic = settings.GenerateCollapsibleAdvancedFilters;
			var content = new StringBuilder();

			if (isDynamic)
			{
				content.AppendLine($"If {GetControlNameFromId("GroupInnerTable")}.Visible = True");
				content.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = False");
				content.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetClosedHeaderSectionClass()}");				
				content.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetClosedHeaderTextblockClass()}");
				content.AppendLine("Else");
				content.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = True");
				content.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetOpenHeaderSectionClass()}");
				content.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetOpenHeaderTextblockClass()}");
				content.AppendLine("EndIf");
				return content.ToString();
			}
			return null;
		}		
		#endregion 
		#region IWebFormGenerator Methods
		// Returns an empty string when there are no children. Otherwise it writes a titled group
		// holding the inner table, the optional empty-state row, one row per slot and the add row.
		// Control names come from GetControlNameFromId, so they must use the ids declared in the
		// class attributes and GetDynamicControls.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder sb = new StringBuilder();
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

				for(var i = 1; i <= GetOptionalFilterCount(); i++)
				{
					AppendHTMLFormForFilterRow(sb, i, settings);
				}
				AppendHTMLFormForAddButtonRow(sb, settings);
				sb.Append(WebForm.EndTable());				
				sb.Append(WebForm.EndGroup());
				return sb.ToString();
			}
			return string.Empty;
		}

		// Every filter's slot variable is written into each row. The ShowEnabledFilters visibility
		// pass decides at runtime which one is shown.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			// An image is used when RemoveFilterActionImage is set, with its alt text and tooltip.
			// Otherwise a captioned button is used; both fire the row's delete event.
			if (settings.RemoveFilterActionImage != null)
			{
				var removeFilterImageProps = new Dictionary<string, object>();
				removeFilterImageProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, removeFilterImageProps));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());

			var attributeValueFilter = new Dictionary<string, object>();
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, attributeValueFilter));
			sb.Append(WebForm.EndTableCell());

			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps, "None", null);
				// Dynamic combo and radio settings are turned into static controls on the form.
				// The generated ShowEnabledFilters code loads their items instead.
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

		// The add action is an image when AddFilterActionImage is set, or a captioned button
		// otherwise. Either one fires the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			var addFilterImageProps = new Dictionary<string, object>();
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				addFilterImageProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, addFilterImageProps));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}
		#endregion

		#region IDynamicControlsGenerator
		// Each slot adds a row table and a delete action. The ids and name patterns match those
		// used by the forms and the visibility code.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			var result = new System.Collections.ObjectModel.Collection<ControlDefAttribute>();
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				result.Add(new ControlDefAttribute(this.GetControlInternalIdForFilterRow(i), ControlType_Enum.ISTable, ControlVisibilityType_Enum.NotVisible, this.GetControlNamePatternForFilterRow(i)));
				result.Add(new ControlDefAttribute(this.GetControlInternalIdForDeleteAction(i), ControlType_Enum.ISTable, ControlVisibilityType_Enum.NotVisible, this.GetControlNamePatternForDeleteAction(i)));
			}
			return result;
		}
		#endregion
		#region IAbstractWebFormGenerator
		// With collapsible filters on, it writes a container table. The header section holds a
		// textblock that fires ToggleSection, followed by the filter content; both start with the
		// open classes. Otherwise it writes a group titled with Title. It returns an empty string
		// with no children.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					var eventProperties = new Dictionary<string, object>();

					eventProperties["Event"] = this.GetEventNameFromId("ToggleSection");
					// This branch takes its header text from the AdvancedFiltersTitle setting, not
					// from the node's Title property.
					sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, eventProperties));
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
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
					AppendAdvancedFiltersContent(settings, sb);
					sb.Append(WebLayoutHelper.EndGroup());
				}
				return sb.ToString();
			}
			return string.Empty;
		}

		// Same structure as GetWebForm, written with WebLayoutHelper for the abstract layout.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));
			if (HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			for (var i = 1; i <= GetOptionalFilterCount(); i++)
			{
				AppendAbstractFormForFilterRow(sb, i, settings);
			}
			AppendAbstractFormForAddButtonRow(sb, settings);

			sb.Append(WebLayoutHelper.EndTable());
		}
		// Only int ControlType values are changed: 4 becomes 0 and 7 becomes 6. Those two cases
		// also drop every data-source key listed below. Other values and non-int entries leave the
		// dictionary unchanged.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool forceStatic = false;
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 4)
				{
					forceStatic = true;
					varProps["ControlType"] = 0;
				}
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == 7)
				{
					forceStatic = true;
					varProps["ControlType"] = 6;
				}
				if (forceStatic)
				{
					var toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
					// The matching keys are copied to an array first, because removing entries
					// while enumerating a Dictionary throws.
					foreach (var k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(k);
					}
				}
			}
		}

		// Same row as AppendHTMLFormForFilterRow. Here the image's event, alt text and tooltip go
		// in through the properties dictionary, and the combo gets labelPosition None.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				var removeFilterImageProps = new Dictionary<string, object>();
				removeFilterImageProps["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				removeFilterImageProps["alt"] = settings.RemoveFilterActionAlternateText;
				removeFilterImageProps["title"] = settings.RemoveFilterActionTooltip;

				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), removeFilterImageProps));

			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.BeginTableCell());
			var attributeValueFilter = new Dictionary<string, object>();
			attributeValueFilter["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, attributeValueFilter));
			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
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

		// Same add row as the HTML version, with the event, alt text and tooltip passed as image
		// properties.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			var addFilterImageProps = new Dictionary<string, object>();
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				addFilterImageProps["alt"] = settings.AddFilterActionAlternateText;
				addFilterImageProps["title"] = settings.AddFilterActionTooltip;
				addFilterImageProps["eventGX"] = this.GetEventNameFromId("Add");

				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), addFilterImageProps));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// The two closed classes are applied when the section collapses, and the two open classes
		// when it expands or in the initial layout.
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

		#endregion
		#region Helpers

		// Gates both the empty-state row in the forms and its visibility lines in
		// ShowEnabledFilters.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(this.EmptyStateText);
		}
		// Internal ids are the lookup keys for the name helpers. The patterns use doubled braces
		// so that string.Format writes a literal {InternalName}; for example, i = 2 gives
		// {InternalName}_AdvancedFilterRow2.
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

		private string GetEventInternalIdForClickEvent(int i)
		{
			return string.Format("FilterOption{0}_Click", i);
		}

		// The pattern names the Click event of the slot's combo variable, which
		// GetVariableNamePatternForFilterOption names with the same index.
		private string GetEventNamePatternForClickEvent(int i)
		{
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

		// The slot count is the number of child nodes of any type. Every loop, id set and Case
		// range in this class is sized by it.
		internal int GetOptionalFilterCount()
		{
			return this.Children.Count;
		}
		#endregion
#region Help

		// Returns a fixed help page id for this node.
		public override int GetHelpPageId()
		{
			return 20593;
		}
		#endregion
	}
}
