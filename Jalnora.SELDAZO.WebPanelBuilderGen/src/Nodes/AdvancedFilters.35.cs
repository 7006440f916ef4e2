/*
 * Generates everything an advanced-filters node contributes to a grid's web panel: the form
 * layout, its variables, controls and events, and the procedural code behind them. Each child
 * VariableNode is one selectable filter, and the child count N is the number of filter rows. Row i
 * has a numeric combo FilterOption_i and its own copy of every filter variable, and only the
 * chosen filter's copy is shown. EnabledFilters counts the shown rows and SelectedOption is a
 * shared scratch value. The Add, saved-filter, delete and click events change these values and
 * then run ShowEnabledFilters, which rebuilds the combos and visibility. AppendGridRefreshCode
 * copies row values back into each filter's own variable.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Utilities;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers.WBP;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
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
	// Designer node for a grid's advanced-filters section. The attributes declare its fixed
	// controls, variables and events, each named from a pattern with the node's internal name, for
	// example HeaderTextblock becomes {InternalName}_HeaderTextblock. The per-row variables,
	// controls and events are added by GetDynamicVariables, GetDynamicControls and
	// GetDynamicMethods, so both lists must stay in step with the id helpers at the end of the
	// class.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.VisibleInAll, "{InternalName}_HeaderTextblock", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.VisibleInAll, "{InternalName}_HeaderSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("EnabledFilters", VariableVisibilityType_Enum.VisibleInAll, "{InternalName}_EnabledFilters", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible=false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.VisibleInAll, "{InternalName}_EmptyStateTextblock", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInAll, "'E_{InternalName}_ToggleSection'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.VisibleInAll, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedOption", VariableVisibilityType_Enum.VisibleInAll, "{InternalName}_SelectedOption", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInAll, "'E_{InternalName}_AddFilter'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.VisibleInAll, "'E_{InternalName}_AddSavedFilter'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.VisibleInAll, "{InternalName}_AddAction", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.VisibleInAll, "{InternalName}_ContainerTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.VisibleInAll, "{InternalName}_ContainerGroup", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.VisibleInAll, "{InternalName}_GroupInnerTable", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Caption of the group that wraps the filters in the non-collapsible layouts. When unset,
		// GetDefaultValue supplies it from the designer settings.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get
			{
				return base.GetPropertyValue<string>("Title");
			}
			set
			{
				this.SetPropertyValue("Title", value);
			}
		}

		// Message shown while no filter row is enabled. A null or empty value means neither the
		// empty-state row nor its visibility code is generated, because HasEmptyStateText checks
		// it.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get
			{
				return base.GetPropertyValue<string>("EmptyStateText");
			}
			set
			{
				this.SetPropertyValue("EmptyStateText", value);
			}
		}

		// Supplies defaults for the two node properties from the WebPanelDesignerSettings of the
		// form. It returns true only when a non-null value was found, so an unknown property name,
		// or a setting that is null, reports no default.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Title")
			{
				value = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			}
			else if (propertyName == "EmptyStateText")
			{
				value = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
			}
			else
			{
				value = null;
			}
			return value != null;
		}

		// Fails validation with an error positioned on this node in two cases: the root web form
		// does not use the smooth UX, or the parent grid is an SDT grid. The smooth-UX check runs
		// first and returns at once, so at most one of the two errors is reported per call.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			if (!(base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				return false;
			}
			if (base.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				return false;
			}
			return true;
		}

		// Declares one FilterOption variable per filter row, numbered from 1. Row 2, for example,
		// gets internal id FilterOption_2 and name pattern {InternalName}_FilterOption2.
		// GetVariables must yield a variable for each of these ids.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> collection = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				collection.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.VisibleInAll, this.GetVariableNamePatternForFilterOption(i), true));
			}
			return collection;
		}

		// Lazy iterator, so nothing is built until the result is enumerated. With no children it
		// yields nothing. Otherwise it yields the numeric EnabledFilters and SelectedOption
		// variables, then one numeric option variable per row, keyed by the same ids that
		// GetDynamicVariables declares.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Children.Count > 0)
			{
				yield return new FormVariable(new Variable(varPart)
				{
					Type = eDBType.NUMERIC
				}, "EnabledFilters");
				yield return new FormVariable(new Variable(varPart)
				{
					Type = eDBType.NUMERIC
				}, "SelectedOption");
				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					Variable optionVariable = new Variable(varPart)
					{
						Type = eDBType.NUMERIC
					};
					// Sets the ControlType property of each option variable to 0.
					optionVariable.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(optionVariable, this.GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Adds two events for each row, numbered from 1: a delete event named like
		// 'E_{InternalName}_DeleteRow2' and a click event on the option variable named like
		// &{InternalName}_FilterOption2.Click. GetMethod resolves both ids back to their generated
		// code.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> collection = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				collection.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInAll, this.GetEventNamePatternForDeleteEvent(i), true));
				collection.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.VisibleInAll, this.GetEventNamePatternForClickEvent(i), true));
			}
			return collection;
		}

		// Scans rows 1..N for a delete or click id that matches the requested method. A delete id
		// gives the shifting code for that row. Every click id gives the same ShowEnabledFilters
		// call. Any other id, including the fixed events declared on the class, falls through to
		// the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == this.GetEventInternalIdForDeleteEvent(i))
				{
					return this.GenerateDeleteFilterRowEvent(i);
				}
				if (method.InternalId == this.GetEventInternalIdForClickEvent(i))
				{
					return this.GenerateFilterOptionClickEvent();
				}
			}
			return base.GetMethod(method);
		}

		// Returns null for every method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method definition.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Emits code that rebuilds each filter's own variable from the filter rows before the grid
		// refreshes. All filter variables are reset first, so a filter that no row selects ends up
		// empty or False. Then each row's option decides which filter its row value is copied
		// into. With filters A and B and FilterOption_1 = 2, for example, &B receives row 1's copy
		// of B. Filter numbers are 1-based positions in GetChildrenByType<VariableNode> order, the
		// same order used to fill the combos.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] array = base.GetChildrenByType<VariableNode>().ToArray<VariableNode>();
			for (int i = 0; i < array.Length; i++)
			{
				VariableNode variableNode = array[i];
				// Boolean filters are reset by assigning False. All other filters are reset with
				// SetEmpty(). A filter whose BasedOn is null takes the SetEmpty branch.
				if (variableNode.BasedOn != null && variableNode.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.BOOLEAN)
				{
					sb.AppendLine("&" + variableNode.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + variableNode.GetEffectiveVariableName() + ".SetEmpty()");
				}
			}
			// One Do Case per row. If two rows held the same option, the later row would overwrite
			// the earlier one. The combo filling in AppendFilterOptionVariableInitialization keeps
			// each filter selectable in only one row.
			for (int j = 1; j <= this.GetOptionalFilterCount(); j++)
			{
				sb.AppendLine("Do Case");
				for (int k = 0; k < array.Length; k++)
				{
					VariableNode variableNode2 = array[k];
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(j)), k + 1));
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						variableNode2.GetEffectiveVariableName(),
						" = &",
						variableNode2.GetVariableNameFromId(variableNode2.GetVariableInternalIdForOptionalFilter(j))
					}));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits start-up code for the filter section, and only when filters exist. It sets zero
		// enabled rows and runs ShowEnabledFilters. When the section is collapsible and does not
		// start expanded, it hides the inner table and applies the closed header classes. It
		// finishes by zeroing every row's option.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (this.Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));
				WebPanelDesignerSettings settingsProperties = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				if (settingsProperties.GenerateCollapsibleAdvancedFilters && settingsProperties.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
				{
					sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
					sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
				}
				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
				}
			}
		}

		// Emits code that turns each filter holding a non-empty own variable back into a filter
		// row. For the filter at 0-based position i it sets SelectedOption to i+1 and runs
		// AddSavedAdvancedFilter, which adds the next row and copies the value into it. Filters
		// are added in child order, so the first non-empty filter lands in row 1.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] array = base.GetChildrenByType<VariableNode>().ToArray<VariableNode>();
			for (int i = 0; i < array.Length; i++)
			{
				VariableNode variableNode = array[i];
				sb.AppendLine("If not &" + variableNode.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Body of the ShowEnabledFilters subroutine, which every filter event calls after it
		// changes state. The three steps run in a fixed order: combos are rebuilt and their
		// selections checked first, because the row and variable visibility that follow read the
		// option values. Returns null when there are no filters.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (this.Children.Count > 0)
			{
				VariableNode[] array = base.GetChildrenByType<VariableNode>().ToArray<VariableNode>();
				StringBuilder stringBuilder = new StringBuilder();
				this.AppendFilterOptionVariableInitialization(stringBuilder, array);
				this.AppendFilterRowVisibilityInitialization(stringBuilder);
				this.AppendFilterVariableVisibilityInitialization(stringBuilder, array);
				return stringBuilder.ToString();
			}
			return null;
		}

		// For each row it rebuilds the option combo and keeps the row's selection only if it is
		// still allowed. The current value is parked in SelectedOption before Clear(), and
		// SelectedOption is overwritten, so callers must not rely on it after ShowEnabledFilters.
		// Item 0 is the empty entry from the settings, and items 1..M are the filters by position.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settingsProperties = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			for (int row = 1; row <= this.GetOptionalFilterCount(); row++)
			{
				string optionVariableName = this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row));
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + optionVariableName);
				sb.AppendLine("&" + optionVariableName + ".Clear()");
				sb.AppendLine("&" + optionVariableName + ".AddItem(0, \"" + settingsProperties.AdvancedFilterComboEmptyItemText + "\")");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// From row 2 on, a filter is offered only if no earlier row has selected it,
					// so earlier rows take precedence. With filters A and B and FilterOption_1 =
					// 1, for example, row 2 is offered only the empty item and B.
					if (row != 1)
					{
						string[] conditions = new string[row - 1];
						for (int k = 1; k < row; k++)
						{
							conditions[k - 1] = string.Format("&{0} <> {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k)), j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", conditions));
					}
					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", optionVariableName, j + 1, optionalFilters[j].Description));
					if (row != 1)
					{
						sb.AppendLine("EndIf");
					}
				}
				// The parked selection is restored only when no earlier row holds the same value.
				// Otherwise the row falls back to 0. Row 2 that had selected A while row 1 also
				// holds A is reset to 0. Row 1 is always restored unchanged.
				if (row != 1)
				{
					string[] array = new string[row - 1];
					for (int i = 1; i < row; i++)
					{
						array[i - 1] = "&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
					}
					sb.AppendLine("If " + string.Join(" and ", array));
				}
				sb.AppendLine("&" + optionVariableName + " = &" + this.GetVariableNameFromId("SelectedOption"));
				if (row != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + optionVariableName + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each possible EnabledFilters value from 0 to N. For value n, rows
		// 1..n are visible and the rest are hidden, and the empty-state text shows only at 0. The
		// add action is hidden only when n equals N. With N = 3 and n = 2, for example, rows 1 and
		// 2 show, row 3 hides and Add stays visible. bool.ToString() writes True or False into the
		// code.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			int num = 0;
			while (num <= this.GetOptionalFilterCount())
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), num));
				if (this.HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (num == 0).ToString()));
				}
				int num2 = 1;
				while (num2 <= this.GetOptionalFilterCount())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(num2)), (num2 <= num).ToString()));
					num2++;
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (this.GetOptionalFilterCount() != num).ToString()));
				num++;
			}
			sb.AppendLine("EndCase");
		}

		// For each row it first hides that row's copy of every filter. The Do Case on the row's
		// option then shows only the selected filter's copy, refilling its items first when
		// needed. Option 0 matches no Case, so the row shows just the combo.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int row = 1; row <= this.GetOptionalFilterCount(); row++)
			{
				foreach (VariableNode variableNode in optionalFilters)
				{
					sb.AppendLine("&" + variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = False");
				}
				sb.AppendLine("Do Case");
				for (int num = 0; num < optionalFilters.Length; num++)
				{
					VariableNode var = optionalFilters[num];
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row)), num + 1));
					this.AppendRefreshFilterDynamicContent(var, row, sb);
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits code that reloads the item list of a filter row's copy, but only when the filter
		// has a ControlInfoNode whose control type is DynamicComboBox or DynamicListBox. The
		// current row value is parked in the filter's own variable while the list is cleared and
		// refilled, then written back. The own variable is left holding the row's value.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return;
			}
			if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicListBox)
			{
				return;
			}
			string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
			sb.AppendLine("&" + filterVariableName + ".Clear()");
			// When EmptyItem is set, the first item gets the null value of the variable with
			// EmptyItemText as its text.
			if (controlInfo.EmptyItem)
			{
				sb.AppendLine(string.Concat(new string[]
				{
					"&",
					filterVariableName,
					".AddItem(nullvalue(&",
					filterVariableName,
					"), \"",
					controlInfo.EmptyItemText,
					"\")"
				}));
			}
			DataSourceFrom_Enum dataSourceFrom_Enum = controlInfo.DataSourceFrom;
			// Attribute-based lists become a For Each over the value and description attributes.
			// Items are ordered by the description attribute when SortDescriptions is set.
			if (dataSourceFrom_Enum == DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute valueAttribute = controlInfo.ItemValues.GetTypedObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = controlInfo.ItemDescriptions.GetTypedObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				sb.AppendLine("For Each");
				if (controlInfo.SortDescriptions)
				{
					sb.AppendLine("order " + descriptionAttribute.Name);
				}
				// Conditions is a semicolon-separated list. Each trimmed, non-empty part becomes
				// its own where clause, so "A > 1; ; B = 2" produces two clauses.
				if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
				{
					foreach (string text in from s in controlInfo.Conditions.Data.Split(new char[]
					{
						';'
					})
					select s.Trim() into s
					where !string.IsNullOrEmpty(s)
					select s)
					{
						sb.AppendLine("where " + text);
					}
				}
				// A description attribute that is not a string type is converted with ToString()
				// before it is used as item text.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttribute.Type))
				{
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						filterVariableName,
						".AddItem(",
						valueAttribute.Name,
						",",
						descriptionAttribute.Name,
						")"
					}));
				}
				else
				{
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						filterVariableName,
						".AddItem(",
						valueAttribute.Name,
						",",
						descriptionAttribute.Name,
						".ToString())"
					}));
				}
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom_Enum == DataSourceFrom_Enum.DataProvider)
			{
				DataProvider dataProvider = (DataProvider)controlInfo.DataProvider.GetKBObject(base.FormDesignerPart.Model);
				string text2 = controlInfo.GetVariableNameFromId("DataProviderSdtItem");
				Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				// The description field's type is looked up among the top-level items of the
				// provider's output SDT, matching names case-insensitively. It decides below
				// whether ToString() is added. Other data-source kinds skip filling, so only the
				// clear, the optional empty item and the restore are emitted.
				SDTItem sdtitem = (SDTItem)((StructureItem<SDTLevelEntity>)outputSdt.SDTStructure.Root).Items.FirstOrDefault((IStructureItem i) => i.Name.ToLower() == controlInfo.DataProviderItemDescriptions.ToLower());
				if (controlInfo.Parameters == null || controlInfo.Parameters.Data == null)
				{
					sb.AppendLine(string.Concat(new string[]
					{
						"For &",
						text2,
						" in ",
						dataProvider.Name,
						"()"
					}));
				}
				else
				{
					sb.AppendLine(string.Concat(new string[]
					{
						"For &",
						text2,
						" in ",
						dataProvider.Name,
						"(",
						controlInfo.Parameters.Data.Trim(),
						")"
					}));
				}
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtitem.Type))
				{
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						filterVariableName,
						".AddItem(&",
						text2,
						".",
						controlInfo.DataProviderItemValues,
						",&",
						text2,
						".",
						controlInfo.DataProviderItemDescriptions,
						")"
					}));
				}
				else
				{
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						filterVariableName,
						".AddItem(&",
						text2,
						".",
						controlInfo.DataProviderItemValues,
						",&",
						text2,
						".",
						controlInfo.DataProviderItemDescriptions,
						".ToString())"
					}));
				}
				sb.AppendLine("EndFor");
			}
			sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
		}

		// Body of the Add event, generated only when filters exist. Each Case for EnabledFilters =
		// i raises the count to i+1 and clears the newly enabled row: its option becomes 0 and
		// each filter copy is reset to False or empty. With N = 2 and EnabledFilters = 1, for
		// example, it becomes 2 and row 2 is cleared. A count already at N or above is set to N.
		// ShowEnabledFilters then rebuilds the display.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (this.Children.Count > 0)
			{
				int optionalFilterCount = this.GetOptionalFilterCount();
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("Do Case");
				for (int i = 0; i < optionalFilterCount; i++)
				{
					stringBuilder.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
					stringBuilder.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
					stringBuilder.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1))));
					foreach (VariableNode variableNode in base.GetChildrenByType<VariableNode>())
					{
						if (variableNode.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.BOOLEAN)
						{
							stringBuilder.AppendLine(string.Format("&{0} = False", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
						else
						{
							stringBuilder.AppendLine(string.Format("&{0}.SetEmpty()", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
					}
				}
				stringBuilder.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
				stringBuilder.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
				stringBuilder.AppendLine("EndCase");
				stringBuilder.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
				return stringBuilder.ToString();
			}
			return null;
		}

		// Body of the AddSavedAdvancedFilter subroutine. It enables the next row the same way Add
		// does, but sets that row's option to SelectedOption rather than 0. The inner Do Case then
		// copies the selected filter's own variable into the new row's copy. Callers set
		// SelectedOption to the 1-based filter position first.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settingsProperties = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int optionalFilterCount = this.GetOptionalFilterCount();
			StringBuilder stringBuilder = new StringBuilder();
			// The collapsed section is opened only when the start state is exactly Collapsed, so a
			// restored filter is visible.
			if (settingsProperties.GenerateCollapsibleAdvancedFilters && settingsProperties.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
			{
				stringBuilder.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				stringBuilder.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
				stringBuilder.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
			}
			stringBuilder.AppendLine("Do Case");
			for (int i = 0; i < optionalFilterCount; i++)
			{
				stringBuilder.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
				stringBuilder.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
				stringBuilder.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));
				foreach (VariableNode variableNode in base.GetChildrenByType<VariableNode>())
				{
					if (variableNode.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.BOOLEAN)
					{
						stringBuilder.AppendLine(string.Format("&{0} = False", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						stringBuilder.AppendLine(string.Format("&{0}.SetEmpty()", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}
				stringBuilder.AppendLine("Do Case");
				int num = 1;
				foreach (VariableNode variableNode2 in base.GetChildrenByType<VariableNode>())
				{
					stringBuilder.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), num));
					stringBuilder.AppendLine("&" + variableNode2.GetVariableNameFromId(variableNode2.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + variableNode2.GetEffectiveVariableName());
					num++;
				}
				stringBuilder.AppendLine("EndCase");
			}
			stringBuilder.AppendLine(string.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			stringBuilder.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			stringBuilder.AppendLine("EndCase");
			stringBuilder.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
			return stringBuilder.ToString();
		}

		// Emits the delete code for a row. The enabled count drops by one, and each later row's
		// option and filter values move up a row in ascending order, so every row is read before
		// it is overwritten. With N = 3 and row 1 deleted, for example, row 1 takes row 2, row 2
		// takes row 3, and row 3 is cleared. Deleting row N skips the shift and only clears it.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));
			int optionalFilterCount = this.GetOptionalFilterCount();
			int num = row;
			while (num < optionalFilterCount)
			{
				stringBuilder.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(num)), this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(num + 1))));
				foreach (VariableNode variableNode in base.GetChildrenByType<VariableNode>())
				{
					stringBuilder.AppendLine(string.Format("&{0} = &{1}", variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(num)), variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(num + 1))));
				}
				num++;
			}
			stringBuilder.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(optionalFilterCount))));
			foreach (VariableNode variableNode2 in base.GetChildrenByType<VariableNode>())
			{
				if (variableNode2.BasedOn.GeteDBType(base.FormDesignerPart.Model) == eDBType.BOOLEAN)
				{
					stringBuilder.AppendLine(string.Format("&{0} = False", variableNode2.GetVariableNameFromId(variableNode2.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
				}
				else
				{
					stringBuilder.AppendLine(string.Format("&{0}.SetEmpty()", variableNode2.GetVariableNameFromId(variableNode2.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
				}
			}
			stringBuilder.AppendLine(string.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));
			// After the display is rebuilt, the parent grid appends its own refresh call, so the
			// removed filter stops applying.
			base.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(stringBuilder);
			return stringBuilder.ToString();
		}

		// A change in any option combo only needs the combos and visibility rebuilt, so each row's
		// click event runs ShowEnabledFilters.
		private string GenerateFilterOptionClickEvent()
		{
			return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
		}

		// Body of the ToggleSection event, generated only for collapsible sections and null
		// otherwise. It flips the inner table's visibility and swaps the header section and
		// textblock between the open and closed theme classes, the same classes the start-up and
		// saved-filter code apply.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				stringBuilder.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				stringBuilder.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetClosedHeaderSectionClass());
				stringBuilder.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetClosedHeaderTextblockClass());
				stringBuilder.AppendLine("Else");
				stringBuilder.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				stringBuilder.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + this.GetOpenHeaderSectionClass());
				stringBuilder.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + this.GetOpenHeaderTextblockClass());
				stringBuilder.AppendLine("EndIf");
				return stringBuilder.ToString();
			}
			return null;
		}

		// Builds the HTML web form for the section, or an empty string when there are no filters.
		// A group titled with Title holds the inner table with the optional empty-state row, one
		// row per filter row, and the add button row. The collapsible header appears only in
		// GetAbstractWebForm.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settingsProperties = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settingsProperties.AdvancedFilterGroupClass, this.Title));
				stringBuilder.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));
				if (this.HasEmptyStateText())
				{
					stringBuilder.Append(WebForm.BeginTableRow());
					stringBuilder.Append(WebForm.BeginTableCell());
					stringBuilder.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settingsProperties.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
					stringBuilder.Append(WebForm.EndTableCell());
					stringBuilder.Append(WebForm.EndTableRow());
				}
				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					this.AppendHTMLFormForFilterRow(stringBuilder, i, settingsProperties);
				}
				this.AppendHTMLFormForAddButtonRow(stringBuilder, settingsProperties);
				stringBuilder.Append(WebForm.EndTable());
				stringBuilder.Append(WebForm.EndGroup());
				return stringBuilder.ToString();
			}
			return string.Empty;
		}

		// One outer row per filter row, holding a nested table named after the row control. That
		// table contains the delete action, the option combo and a cell for each filter's copy for
		// this row. The cells for hidden copies are still rendered, because the generated code
		// hides or shows them at run time.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			// When the settings provide an image, the delete action is an image that raises the
			// row's delete event, with its alt text added through the property dictionary.
			// Otherwise it is a captioned button.
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, dictionary));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.BeginTableCell());
			Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, dictionary2));
			sb.Append(WebForm.EndTableCell());
			foreach (VariableNode variableNode in base.GetChildrenByType<VariableNode>())
			{
				// Each filter copy reuses the filter's own control properties, with its label
				// suppressed. Its control type is adjusted by TransformDynamicControlInfoToStatic.
				Dictionary<string, object> dictionary3 = variableNode.GetPropertiesForAttributesSectionVariable();
				variableNode.AppendAbstractSpecificProperties(dictionary3);
				dictionary3["labelPosition"] = "None";
				this.TransformDynamicControlInfoToStatic(dictionary3);
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)), null, null, dictionary3));
				sb.Append(WebForm.EndTableCell());
			}
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Renders the add action as an image or a button, following the same rule as the delete
		// action. Both forms raise the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, dictionary));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Declares two controls per row: the row table, named like
		// {InternalName}_AdvancedFilterRow2, and the delete action, named like
		// {InternalName}_DeleteAction2. The visibility and form code address them through the same
		// ids.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> collection = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				collection.Add(new ControlDefAttribute(this.GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.VisibleInAll, this.GetControlNamePatternForFilterRow(i), true));
				collection.Add(new ControlDefAttribute(this.GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.VisibleInAll, this.GetControlNamePatternForDeleteAction(i), true));
			}
			return collection;
		}

		// Builds the abstract, responsive layout, or an empty string when there are no filters. A
		// collapsible section gets a container table whose header textblock shows the settings'
		// AdvancedFiltersTitle and raises ToggleSection. A non-collapsible section gets a group
		// titled with Title instead.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settingsProperties = base.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder stringBuilder = new StringBuilder();
				if (settingsProperties.GenerateCollapsibleAdvancedFilters)
				{
					stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("ContainerTable"), null));
					stringBuilder.Append(WebLayoutHelper.BeginTableRow());
					stringBuilder.Append(WebLayoutHelper.BeginTableCell());
					// The header is always laid out with the open classes. When the section should
					// start closed, the start-up code from
					// AppendBeforeFilterValueChangeInitializationCode switches it at run time.
					stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
					stringBuilder.Append(WebLayoutHelper.BeginTableRow());
					stringBuilder.Append(WebLayoutHelper.BeginTableCell());
					stringBuilder.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settingsProperties.AdvancedFiltersTitle, new Dictionary<string, object>
					{
						{
							"Event",
							this.GetEventNameFromId("ToggleSection")
						}
					}));
					stringBuilder.Append(WebLayoutHelper.EndTableCell());
					stringBuilder.Append(WebLayoutHelper.EndTableRow());
					stringBuilder.Append(WebLayoutHelper.EndTable());
					stringBuilder.Append(WebLayoutHelper.EndTableCell());
					stringBuilder.Append(WebLayoutHelper.EndTableRow());
					stringBuilder.Append(WebLayoutHelper.BeginTableRow());
					stringBuilder.Append(WebLayoutHelper.BeginTableCell());
					this.AppendAdvancedFiltersContent(settingsProperties, stringBuilder);
					stringBuilder.Append(WebLayoutHelper.EndTableCell());
					stringBuilder.Append(WebLayoutHelper.EndTableRow());
					stringBuilder.Append(WebLayoutHelper.EndTable());
				}
				else
				{
					stringBuilder.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settingsProperties.AdvancedFilterGroupClass, this.Title));
					this.AppendAdvancedFiltersContent(settingsProperties, stringBuilder);
					stringBuilder.Append(WebLayoutHelper.EndGroup());
				}
				return stringBuilder.ToString();
			}
			return string.Empty;
		}

		// Shared body of both abstract layouts. It uses the same row sequence as GetWebForm:
		// optional empty-state row, filter rows 1..N, then the add row.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, this.GetControlNameFromId("GroupInnerTable"), null));
			if (this.HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				this.AppendAbstractFormForFilterRow(sb, i, settings);
			}
			this.AppendAbstractFormForAddButtonRow(sb, settings);
			sb.Append(WebLayoutHelper.EndTable());
		}

		// Abstract counterpart of AppendHTMLFormForFilterRow. For the image form of the delete
		// action, the event, alt text and tooltip are passed in the property dictionary under
		// eventGX, alt and title, instead of as arguments. The option combo is rendered with its
		// label hidden.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
				dictionary["alt"] = settings.RemoveFilterActionAlternateText;
				dictionary["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), dictionary));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
			dictionary2["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, dictionary2));
			sb.Append(WebLayoutHelper.EndTableCell());
			foreach (VariableNode variableNode in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> dictionary3 = variableNode.GetPropertiesForAttributesSectionVariable();
				variableNode.AppendAbstractSpecificProperties(dictionary3);
				dictionary3["labelPosition"] = "None";
				this.TransformDynamicControlInfoToStatic(dictionary3);
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(variableNode.GetVariableNameFromId(variableNode.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, dictionary3));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Changes ControlType 4 to 0 and 7 to 6. Whenever either change happens, it removes the
		// listed data-source and filtering keys from the properties. Items for DynamicComboBox and
		// DynamicListBox filters are instead loaded by the code from
		// AppendRefreshFilterDynamicContent. Properties without a ControlType key, or with any
		// other value, pass through unchanged.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool flag = false;
				if ((int)varProps["ControlType"] == 4)
				{
					flag = true;
					varProps["ControlType"] = 0;
				}
				if ((int)varProps["ControlType"] == 7)
				{
					flag = true;
					varProps["ControlType"] = 6;
				}
				if (flag)
				{
					string[] toDelete = new string[]
					{
						"DataSourceFrom",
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
					// The matching keys are copied into an array before removal, because removing
					// entries while enumerating Keys would invalidate the enumeration.
					foreach (string item in varProps.Keys.Where((string k) => toDelete.Contains(k)).ToArray<string>())
					{
						varProps.Remove(item);
					}
				}
			}
		}

		// Abstract counterpart of AppendHTMLFormForAddButtonRow. For the image form, alt text,
		// tooltip and the Add event go in the property dictionary.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["alt"] = settings.AddFilterActionAlternateText;
				dictionary["title"] = settings.AddFilterActionTooltip;
				dictionary["eventGX"] = this.GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), dictionary));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), (Dictionary<string, object>)null));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Theme class names for the closed and open header states, shared by the layout, start-up,
		// saved-filter and toggle code.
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

		// True when EmptyStateText is neither null nor empty. It gates the empty-state row in both
		// layouts and its visibility code in ShowEnabledFilters.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(this.EmptyStateText);
		}

		// Internal ids and name patterns for the per-row members, with i as the 1-based row
		// number. Doubled braces in the patterns are escaped in string.Format, so row 2 yields,
		// for example, {InternalName}_AdvancedFilterRow2.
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

		private string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		// The delete event name is quoted, like the user events declared on the class. Row 2 gives
		// 'E_{InternalName}_DeleteRow2'.
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// The row count is the number of children of any type. Every row loop, the Add clamp and
		// the delete shift use it, while filter positions count only VariableNode children.
		internal int GetOptionalFilterCount()
		{
			return base.Children.Count;
		}

		public override int GetHelpPageId()
		{
			return 20593;
		}
	}
}
