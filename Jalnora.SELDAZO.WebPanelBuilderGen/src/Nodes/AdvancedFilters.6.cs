/*
 * Turns this node's variable children into a set of removable filter rows for a web panel grid,
 * and generates both the form layout and the event code behind it. There is one row per child,
 * numbered from 1. Each row has a combo variable FilterOption_i, which holds the 1-based index of
 * the chosen child (0 means none), and one input variable per child. EnabledFilters counts how
 * many rows are shown. The Add, AddSavedAdvancedFilter, DeleteRow_i and FilterOption_i.Click code
 * changes those values and then always runs ShowEnabledFilters, which rebuilds the combos and sets
 * visibility. The parent grid node calls the internal Append methods to weave row values into its
 * initialization and refresh code.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Text;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.WebForms;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using LanviRa.Resources;
	// These attributes declare the controls, variables and methods that exist once per node, named
	// from patterns with {InternalName}. The per-row items are produced by GetDynamicControls,
	// GetDynamicVariables and GetDynamicMethods.
	[ControlDef("HeaderTextblock", ControlType_Enum.Text, ControlVisibilityType_Enum.PrivateControl, @"{InternalName}_HeaderTextblock", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Text, ControlVisibilityType_Enum.PrivateControl, @"{InternalName}_HeaderSection", true)]
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Text, ControlVisibilityType_Enum.PrivateControl, @"{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Text, ControlVisibilityType_Enum.PrivateControl, @"{InternalName}_GroupInnerTable", true)]
	[ControlDef("Group", ControlType_Enum.Text, ControlVisibilityType_Enum.PrivateControl, @"{InternalName}_ContainerGroup", true)]
	[ControlDef("ContainerTable", ControlType_Enum.Text, ControlVisibilityType_Enum.PrivateControl, @"{InternalName}_ContainerTable", true)]
	[ControlDef("AddAction", ControlType_Enum.Text, ControlVisibilityType_Enum.PrivateControl, @"{InternalName}_AddAction", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateMethod, @"'E_{InternalName}_AddSavedFilter'", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.PrivateStructure, @"{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.PrivateStructure, @"{InternalName}_EnabledFilters", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, @"'E_{InternalName}_AddFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateMethod, @"'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, @"'E_{InternalName}_ToggleSection'", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Caption of the filter group or of the collapsible header. When no value is set,
		// GetDefaultValue takes it from the web panel designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Title"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Title", value); }
		}

		// Text shown when no row is enabled. When it is null or empty, the empty-state row, its
		// textblock and its visibility lines are all left out of the generated output.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("EmptyStateText"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("EmptyStateText", value); }
		}

		// Supplies defaults from the designer settings for the two properties above. For any other
		// property name, value stays null and the result is false. A settings value of null also
		// gives false, so the caller falls back to its own default.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Title":
					value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
					break;
				case "EmptyStateText":
					value = (FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
					break;
			}

			return value != null;
		}

		// Stops at the first failing check with a warning: the root form must use Smooth UX, and
		// the enclosing grid must not be an SDT grid.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			if ((FormDesignerPart.RootElement as WebFormNode).HasSmoothUX() == false)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		// Declares one combo variable per row. For example, three children give the ids
		// FilterOption_1 to FilterOption_3 with the patterns {InternalName}_FilterOption1 to
		// {InternalName}_FilterOption3.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> def = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
				def.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.PrivateStructure, GetVariableNamePatternForFilterOption(i), true));
			return def;
		}

		// This is an iterator, so the variables are created lazily as the caller enumerates. With
		// no children it yields nothing, which keeps the form from declaring unused state.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// EnabledFilters and SelectedOption are both integers: a row count, and a 1-based
			// child index used as scratch by the generated code.
			if (GetOptionalFilterCount() > 0)
			{
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "EnabledFilters");

				variable = new Variable(varPart);
				variable.Type = eDBType.INT;
				yield return new FormVariable(variable, "SelectedOption");

				// The per-row option variables are created with the ControlType property set to 0
				// explicitly. The two shared variables above are not given that property.
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					variable = new Variable(varPart);
					variable.Type = eDBType.INT;
					variable.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(variable, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Declares two events per row: a user event that deletes row i, and the Click event of row
		// i's combo variable.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> def = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				def.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, GetEventNamePatternForDeleteEvent(i), true));
				def.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateMethod, GetEventNamePatternForClickEvent(i), true));
			}

			return def;
		}

		// Maps each dynamic event id back to its row number to build its body. Every Click event
		// gets the same body, so the row index is not needed there. Ids that match no row go to
		// the base implementation.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
				{
					return GenerateDeleteFilterRowEvent(i);
				}
				else if (method.InternalId == GetEventInternalIdForClickEvent(i))
				{
					return GenerateFilterOptionClickEvent();
				}
			}

			return base.GetMethod(method);
		}

		// Generated events take no parameters, and user-edited parameters are not kept.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Emits grid refresh code that moves row values into each child's own (effective)
		// variable. First every child variable is reset: False for booleans, SetEmpty otherwise.
		// This way options that no row has chosen end up empty. Then each row gets a Do Case on
		// its option. For example, if row 2 has option 1, then &A = &A's row-2 variable, where A
		// is the first child.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] vars = this.GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode var in vars)
			{
				if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
				{
					sb.AppendLine($@"&{var.GetEffectiveVariableName()} = False");
				}
				else
				{
					sb.AppendLine($@"&{var.GetEffectiveVariableName()}.SetEmpty()");
				}
			}

			// Rows that are not in use hold option 0, because Add and Delete set it. So they match
			// no Case and contribute nothing. If two rows hold the same option, the later row
			// would win, but ShowEnabledFilters keeps each option to one row.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < vars.Length; j++)
				{
					VariableNode var = vars[j];
					sb.AppendLine($@"Case &{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
					sb.AppendLine($@"&{var.GetEffectiveVariableName()} = &{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}");
				}

				sb.AppendLine("EndCase");
			}
		}

		// Emits the code that runs before saved filter values are applied. It sets the row count
		// to 0, shows that state, optionally collapses the section, then zeroes every row option.
		// With no children it emits nothing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine($@"&{this.GetVariableNameFromId("EnabledFilters")} = 0");
				sb.AppendLine($@"Do {this.GetEventNameFromId("ShowEnabledFilters")}");

				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The section starts collapsed for every start state except Expanded, including
				// ExpandedWithAppliedFilters. In that state, AddSavedAdvancedFilter opens the
				// section again once a saved value is found.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
				{
					sb.AppendLine($@"{GetControlNameFromId("GroupInnerTable")}.Visible = False");
					sb.AppendLine($@"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetClosedHeaderSectionClass()}");
					sb.AppendLine($@"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetClosedHeaderTextblockClass()}");
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
					sb.AppendLine($@"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = 0");
			}
		}

		// Emits code that restores rows from saved values. For each child whose effective variable
		// is not empty, it sets SelectedOption to that child's 1-based index and adds a row. For
		// example, with children A and B and only B set, SelectedOption = 2 and one row is added.
		// Child order therefore decides row order.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] vars = this.GetChildrenByType<VariableNode>().ToArray();
			for (int j = 0; j < vars.Length; j++)
			{
				VariableNode var = vars[j];
				sb.AppendLine($@"If not &{var.GetEffectiveVariableName()}.IsEmpty()");
				sb.AppendLine($@"&{this.GetVariableNameFromId("SelectedOption")} = {j + 1}");
				sb.AppendLine($@"Do {this.GetEventNameFromId("AddSavedAdvancedFilter")}");
				sb.AppendLine("EndIf");
			}
		}

		// Builds the ShowEnabledFilters body in three fixed steps. First the combos are rebuilt
		// and the selections fixed; then rows are shown or hidden from EnabledFilters; then each
		// row's input variables are shown from the fixed selections. Visibility relies on the step
		// 1 results, so the order matters. Returns null when there are no children.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if ((this.GetOptionalFilterCount()) > 0)
			{
				VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
				StringBuilder sb = new StringBuilder();
				AppendFilterOptionVariableInitialization(sb, optionalFilters);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		// For each row, saves the current selection in SelectedOption, clears the combo and adds
		// item 0, "no option". It then adds each child only if no earlier row holds it, and
		// finally restores the saved selection unless an earlier row has taken it, in which case
		// the row is set to 0. Row 1 always lists every child.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string selectedOption = this.GetVariableNameFromId("SelectedOption");

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOption = this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				// The selection is copied out before Clear and AddItem rebuild the list, so it can
				// be assigned back once the items exist.
				sb.AppendLine($@"&{selectedOption} = &{filterOption}");
				sb.AppendLine($@"&{filterOption}.Clear()");
				// Value 0 for the empty item matches the 0 that Add, Delete and initialization put
				// in rows that have no selection.
				sb.AppendLine($"&{filterOption}.AddItem(0, \"{settings.AdvancedFilterComboEmptyItemText}\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					if (i != 1)
					{
						// Builds one test per earlier row. For example, for row 3 and child 2 this
						// gives "&FO1 <> 2 and &FO2 <> 2" (variable names shortened here), so
						// child 2 is offered only if rows 1 and 2 don't use it.
						string[] optionNotUsedInPreviousRows = new string[i - 1];
						for (int k = 1; k < i; k++)
							optionNotUsedInPreviousRows[k - 1] = $@"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> {j + 1}";
						sb.AppendLine($@"If {string.Join(" and ", optionNotUsedInPreviousRows)}");
					}

					sb.AppendLine($"&{filterOption}.AddItem({j + 1}, \"{optionalFilters[j].GetDescriptionValue()}\")");
					if (i != 1)
						sb.AppendLine("EndIf");
				}

				// Rows after the first keep their previous selection only when no earlier row
				// holds it now. This resolves a clash after an earlier row switched to the same
				// option.
				if (i != 1)
				{
					string[] selectedOptionNotUsedInPreviousRows = new string[i - 1];
					for (int k = 1; k < i; k++)
						selectedOptionNotUsedInPreviousRows[k - 1] = $@"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> &{selectedOption}";
					sb.AppendLine($@"If {string.Join(" and ", selectedOptionNotUsedInPreviousRows)}");
				}

				sb.AppendLine($@"&{filterOption} = &{selectedOption}");
				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine($@"&{filterOption} = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each possible EnabledFilters value from 0 to the row count. For
		// example, with 3 rows and EnabledFilters = 2, rows 1 and 2 are visible, row 3 is hidden
		// and the add action stays visible. The empty-state text shows only for 0, and the add
		// action hides only when every row is in use. Values outside that range match no Case and
		// change nothing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (int enabledFilters = 0; enabledFilters <= GetOptionalFilterCount(); enabledFilters++)
			{
				sb.AppendLine($@"Case &{this.GetVariableNameFromId("EnabledFilters")} = {enabledFilters}");
				if (this.HasEmptyStateText())
				{
					sb.AppendLine($@"{GetControlNameFromId("EmptyStateTextblock")}.Visible = {(enabledFilters == 0 ? "True" : "False")}");
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine($@"{GetControlNameFromId(this.GetControlInternalIdForFilterRow(i))}.Visible = {(i <= enabledFilters ? "True" : "False")}");
				}

				sb.AppendLine($@"{GetControlNameFromId("AddAction")}.Visible = {(GetOptionalFilterCount() == enabledFilters ? "False" : "True")}");
			}

			sb.AppendLine("EndCase");
		}

		// For each row, hides that row's input variable for every child, then shows only the one
		// for the chosen child. Its dynamic item list is refilled first. Option 0 matches no Case,
		// so an empty row shows no input.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode optionalFilter in optionalFilters)
				{
					sb.AppendLine($@"&{optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i))}.Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode optionalFilter = optionalFilters[j];
					sb.AppendLine($@"Case &{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
					AppendRefreshFilterDynamicContent(optionalFilter, i, sb);
					sb.AppendLine($@"&{optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i))}.Visible = True");
				}

				sb.AppendLine("EndCase");
			}
		}

		// Refills the item list of a row's input variable for children whose control is a dynamic
		// combo box or a dynamic radio button. Other control types, or a child without control
		// info, get nothing. The child's effective variable holds the row value while the list is
		// cleared and refilled, and the value is assigned back at the end. As a side effect, the
		// effective variable is left holding the row's value.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
				return;
			if (controlInfo.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfo.ControlType != LanviRaControlType_Enum.DynamicRadioButton)
				return;

			string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			sb.AppendLine($@"&{var.GetEffectiveVariableName()} = &{rowVariable}");
			sb.AppendLine($@"&{rowVariable}.Clear()");
			// The optional empty item uses the null value of the row variable's own type as its
			// value.
			if (controlInfo.EmptyItem)
			{
				sb.AppendLine($"&{rowVariable}.AddItem(nullvalue(&{rowVariable}), \"{controlInfo.EmptyItemText}\")");
			}

			ControlDataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
			if (dataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				Attribute valueAttribute = controlInfo.ItemValues.GetTypedObject(FormDesignerPart.Model) as Attribute;
				Attribute descriptionAttribute = controlInfo.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Attribute;
				// Items come from a For Each over the value and description attributes, ordered by
				// description when SortDescriptions is set.
				sb.AppendLine("For Each");
				if (controlInfo.SortDescriptions)
				{
					sb.AppendLine($@"order {descriptionAttribute.Name}");
				}

				// Conditions are separated by ';', trimmed, and blanks are dropped. For example,
				// "A > 1; ;B = 2" produces two where lines.
				if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
				{
					foreach (string condition in controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine($@"where {condition}");
					}
				}

				// Descriptions that are not strings are wrapped in ToString() before they are
				// passed to AddItem.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttribute.Type))
				{
					sb.AppendLine($@"&{rowVariable}.AddItem({valueAttribute.Name},{descriptionAttribute.Name})");
				}
				else
				{
					sb.AppendLine($@"&{rowVariable}.AddItem({valueAttribute.Name},{descriptionAttribute.Name}.ToString())");
				}

				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				// The data provider branch loops over the provider's output with the child's item
				// variable. It looks up the description item in the root of the output SDT to
				// decide between a plain value and ToString().
				DataProvider dataProvider = var.GetValuesDataProvider().GetKBObject(this.Model) as DataProvider;
				string itemVariable = var.GetVariableNameFromId("ControlInfoDataProviderItem");
				string itemDescription = var.GetDataProviderItemDescription();
				string itemValue = var.GetDataProviderItemValue();
				SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
				SDTItem descriptionItem = (SDTItem)outputSdt.SDTStructure.Root.GetItem(itemDescription);
				sb.AppendLine(string.Format("For &{0} in {1}({2})", itemVariable, dataProvider.QualifiedName, var.GetDataProviderParameters()));
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
				{
					sb.AppendLine($@"&{rowVariable}.AddItem(&{itemVariable}.{itemValue},&{itemVariable}.{itemDescription})");
				}
				else
				{
					sb.AppendLine($@"&{rowVariable}.AddItem(&{itemVariable}.{itemValue},&{itemVariable}.{itemDescription}.ToString())");
				}

				sb.AppendLine("EndFor");
			}

			sb.AppendLine($@"&{rowVariable} = &{var.GetEffectiveVariableName()}");
		}

		// Builds the Add event. It has one Case per current row count from 0 to count-1; each Case
		// moves to the next row, sets that row's option to 0 and resets its child variables (False
		// for booleans, SetEmpty otherwise). For example, with 3 rows and EnabledFilters = 1, it
		// becomes 2, row 2's option becomes 0 and row 2's inputs are emptied. Returns null when
		// there are no children.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (GetOptionalFilterCount() > 0)
			{
				int optionalFilterCount = GetOptionalFilterCount();
				string enabledFilters = this.GetVariableNameFromId("EnabledFilters");
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");
				for (int i = 0; i < optionalFilterCount; i++)
				{
					sb.AppendLine($@"Case &{enabledFilters} = {i}");
					sb.AppendLine($@"&{enabledFilters} = {i + 1}");
					sb.AppendLine($@"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = 0");
					foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
					{
						string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1));
						if (var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
						{
							sb.AppendLine($@"&{rowVariable}.SetEmpty()");
						}
						else
						{
							sb.AppendLine($@"&{rowVariable} = False");
						}
					}
				}

				// At or above the row count, the value is clamped back to the count, so extra
				// clicks add nothing.
				sb.AppendLine($@"Case &{enabledFilters} >= {optionalFilterCount}");
				sb.AppendLine($@"&{enabledFilters} = {optionalFilterCount}");
				sb.AppendLine("EndCase");
				sb.AppendLine($@"Do {this.GetEventNameFromId("ShowEnabledFilters")}");
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		// Like Add, but the new row takes its option from SelectedOption, and the chosen child's
		// effective value is copied into that row's input. In the ExpandedWithAppliedFilters start
		// state it first opens the collapsed section. With zero children, only the clamp Case
		// remains, which keeps EnabledFilters at 0.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int optionalFilterCount = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.ExpandedWithAppliedFilters)
			{
				sb.AppendLine($@"{this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($@"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetOpenHeaderSectionClass()}");
				sb.AppendLine($@"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetOpenHeaderTextblockClass()}");
			}

			string enabledFilters = this.GetVariableNameFromId("EnabledFilters");
			string selectedOption = this.GetVariableNameFromId("SelectedOption");
			sb.AppendLine("Do Case");
			for (int i = 0; i < optionalFilterCount; i++)
			{
				sb.AppendLine($@"Case &{enabledFilters} = {i}");
				sb.AppendLine($@"&{enabledFilters} = {i + 1}");
				sb.AppendLine($@"&{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1))} = &{selectedOption}");
				foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
				{
					string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1));
					if (var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
					{
						sb.AppendLine($@"&{rowVariable}.SetEmpty()");
					}
					else
					{
						sb.AppendLine($@"&{rowVariable} = False");
					}
				}

				sb.AppendLine("Do Case");
				// Numbering children from 1 here must follow the same child order as the option
				// values in ShowEnabledFilters, or a saved value would land in the wrong row
				// input.
				int j = 1;
				foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine($@"Case &{selectedOption} = {j}");
					sb.AppendLine($@"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))} = &{var.GetEffectiveVariableName()}");
					j++;
				}

				sb.AppendLine("EndCase");
			}

			sb.AppendLine($@"Case &{enabledFilters} >= {optionalFilterCount}");
			sb.AppendLine($@"&{enabledFilters} = {optionalFilterCount}");
			sb.AppendLine("EndCase");
			sb.AppendLine($@"Do {this.GetEventNameFromId("ShowEnabledFilters")}");
			return sb.ToString();
		}

		// Builds the delete event for one row. It decrements the count, shifts every later row up
		// by one (its option and each child's input), then clears the last row. For example, with
		// 3 rows, deleting row 1 gives FO1 = FO2, FO2 = FO3, FO3 = 0. Deleting the last row skips
		// the shift and only clears it.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine($@"&{this.GetVariableNameFromId("EnabledFilters")} -= 1");
			int optionalFilterCount = GetOptionalFilterCount();
			for (int i = row; i < optionalFilterCount; i++)
			{
				sb.AppendLine($@"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))}");
				foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine($@"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))} = &{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))}");
				}
			}

			// The last row is cleared the same way Add clears a new row, so it shows no option and
			// empty inputs if it is added again.
			sb.AppendLine($@"&{this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))} = 0");
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				string rowVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(optionalFilterCount));
				if (var.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
				{
					sb.AppendLine($@"&{rowVariable}.SetEmpty()");
				}
				else
				{
					sb.AppendLine($@"&{rowVariable} = False");
				}
			}

			sb.AppendLine($@"Do {this.GetEventNameFromId("ShowEnabledFilters")}");
			// Only delete appends the grid's refresh call after a filter change. Add and Click do
			// not append it.
			this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		// Choosing an option only reruns ShowEnabledFilters. This drops that option from later
		// rows' combos and switches which input the row shows.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateFilterOptionClickEvent()
		{
			return $@"Do {this.GetEventNameFromId("ShowEnabledFilters")}";
		}

		// Collapses or expands the group depending on whether the inner table is visible, and
		// swaps the header between its open and closed classes. Returns null when collapsible
		// filters are off.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if ((this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters))
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine($@"If {this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($@"{this.GetControlNameFromId("GroupInnerTable")}.Visible = False");
				sb.AppendLine($@"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetClosedHeaderSectionClass()}");
				sb.AppendLine($@"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetClosedHeaderTextblockClass()}");
				sb.AppendLine("Else");
				sb.AppendLine($@"{this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($@"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetOpenHeaderSectionClass()}");
				sb.AppendLine($@"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetOpenHeaderTextblockClass()}");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		// Builds the HTML-form layout: a titled group around an inner table, an optional
		// empty-state row, one row per child and an add row. This path uses the group even when
		// collapsible filters are on. Returns an empty string when there are no children.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();
				sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));
				if (HasEmptyStateText())
				{
					sb.Append(WebForm.BeginTableRow());
					sb.Append(WebForm.BeginTableCell());
					sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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
			else
			{
				return string.Empty;
			}
		}

		// Each row is a nested table named AdvancedFilterRow_i. Its cells are the delete action
		// (an image when the settings give one, otherwise a button), the option combo, and then
		// one cell per child input. All child inputs are laid out, and ShowEnabledFilters decides
		// which one is visible.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> varProps;
			Dictionary<string, object> imgProps;

			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				imgProps = new Dictionary<string, object>();
				imgProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imgProps));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.BeginTableCell());
			varProps = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, varProps));
			sb.Append(WebForm.EndTableCell());
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> attrsProperties = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(attrsProperties, "None", null);
				// Each child's properties are converted to a static control type, and its
				// data-source keys are removed. The items for these controls are filled by
				// AppendRefreshFilterDynamicContent code instead.
				TransformDynamicControlInfoToStatic(attrsProperties);
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, null, attrsProperties));
				sb.Append(WebForm.EndTableCell());
			}

			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// The add action calls the Add event and uses an image when the settings give one,
		// otherwise a button.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> imgProps;

			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				imgProps = new Dictionary<string, object>();
				imgProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imgProps));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Declares two controls per row: the row table and its delete action. Their names follow
		// the same numbering as the layout and the generated code.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> def = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				def.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.EditWeb, ControlVisibilityType_Enum.PrivateControl, GetControlNamePatternForFilterRow(i), true));
				def.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.EditWeb, ControlVisibilityType_Enum.PrivateControl, GetControlNamePatternForDeleteAction(i), true));
			}

			return def;
		}

		// Builds the abstract layout. With collapsible filters, a container table holds a header
		// section whose textblock fires ToggleSection, plus a content row; without them, a titled
		// group wraps the content. The header is always laid out with its open classes, and the
		// initialization code collapses it according to the start state. Returns an empty string
		// when there are no children.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			WebPanelDesignerSettings settings;
			StringBuilder sb;
			Dictionary<string, object> headerHtmlProps;

			if (GetOptionalFilterCount() > 0)
			{
				settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				sb = new StringBuilder();
				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					headerHtmlProps = new Dictionary<string, object>();
					headerHtmlProps["Event"] = this.GetEventNameFromId("ToggleSection");
					sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), this.Title, headerHtmlProps));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndTable());
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					this.AppendAdvancedFiltersContent(settings, sb);
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndTable());
				}
				else
				{
					sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
					this.AppendAdvancedFiltersContent(settings, sb);
					sb.Append(WebLayoutHelper.EndGroup());
				}

				return sb.ToString();
			}
			else
			{
				return string.Empty;
			}
		}

		// The inner table must be named GroupInnerTable, because the toggle, initialization and
		// saved-filter code hide and show it by that name.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));
			if (HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

		// Same row structure as the HTML variant. Here the event, alt text and tooltip of the
		// image are passed as properties, and the combo's label position is set to None.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> imgProps = new Dictionary<string, object>();
				imgProps["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
				imgProps["alt"] = settings.RemoveFilterActionAlternateText;
				imgProps["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imgProps));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> varProps = new Dictionary<string, object>();
			varProps["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, varProps));
			sb.Append(WebLayoutHelper.EndTableCell());
			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> attrsProperties = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(attrsProperties, "None", null);
				TransformDynamicControlInfoToStatic(attrsProperties);
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, attrsProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// If ControlType is the int 4 it becomes 0, and if it is 7 it becomes 6. Only then are the
		// data-source keys removed. For example, {ControlType=7, DataProvider=x, ControlWhere=y}
		// becomes {ControlType=6}. Values that are not ints, or other numbers, leave the
		// dictionary unchanged.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool transform = false;
				if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == 4)
				{
					transform = true;
					varProps["ControlType"] = 0;
				}

				if (varProps["ControlType"] is int && ((int)varProps["ControlType"]) == 7)
				{
					transform = true;
					varProps["ControlType"] = 6;
				}

				if (transform)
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
					// The matching keys are copied to an array first, because removing entries
					// from a Dictionary while enumerating its keys would throw.
					foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(key);
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> imgProps = new Dictionary<string, object>();
				imgProps["alt"] = settings.AddFilterActionAlternateText;
				imgProps["title"] = settings.AddFilterActionTooltip;
				imgProps["eventGX"] = this.GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imgProps));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// These four class names form open and closed pairs. Initialization, toggle and
		// saved-filter code must use matching pairs so the header looks consistent.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetClosedHeaderTextblockClass()
		{
			return $@"TextBlock_LineSeparatorClose";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetClosedHeaderSectionClass()
		{
			return $@"Section_LineSeparatorClose";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetOpenHeaderTextblockClass()
		{
			return $@"TextBlock_LineSeparatorOpen";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetOpenHeaderSectionClass()
		{
			return $@"Section_LineSeparatorOpen";
		}

		// Decides whether the empty-state row, textblock and visibility lines are generated.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasEmptyStateText()
		{
			return string.IsNullOrEmpty(this.EmptyStateText) == false;
		}

		// Internal id of row i's table control. The id and name helper pairs below must stay in
		// step with the declarations in GetDynamicControls, GetDynamicVariables and
		// GetDynamicMethods.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetControlInternalIdForFilterRow(int i)
		{
			return $@"AdvancedFilterRow_{i}";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetControlNamePatternForFilterRow(int i)
		{
			// The doubled braces produce a literal {InternalName}. For example, i = 2 gives
			// "{InternalName}_AdvancedFilterRow2".
			return $@"{{InternalName}}_AdvancedFilterRow{i}";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetControlInternalIdForDeleteAction(int i)
		{
			return $@"DeleteAction_{i}";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetControlNamePatternForDeleteAction(int i)
		{
			return $@"{{InternalName}}_DeleteAction{i}";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVariableInternalIdForFilterOption(int i)
		{
			return $@"FilterOption_{i}";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVariableNamePatternForFilterOption(int i)
		{
			return $@"{{InternalName}}_FilterOption{i}";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetEventInternalIdForClickEvent(int i)
		{
			return $@"FilterOption{i}_Click";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetEventNamePatternForClickEvent(int i)
		{
			// The click pattern targets the Click event of the row's combo variable. For example,
			// i = 2 gives "&{InternalName}_FilterOption2.Click".
			return $@"&{{InternalName}}_FilterOption{i}.Click";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return $@"DeleteRow_{i}";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetEventNamePatternForDeleteEvent(int i)
		{
			// The delete pattern is a quoted user event. For example, i = 2 gives
			// "'E_{InternalName}_DeleteRow2'".
			return $@"'E_{{InternalName}}_DeleteRow{i}'";
		}

		// The row count equals the number of all children. The option lists elsewhere iterate only
		// the VariableNode children.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal int GetOptionalFilterCount()
		{
			return Children.Count;
		}

		// Returns a fixed help page id, the same for every instance.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20593;
		}

	}
}
