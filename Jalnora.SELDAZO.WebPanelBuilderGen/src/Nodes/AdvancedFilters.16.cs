/*
 * Generates an advanced-filters section for a web panel, where the end user adds filter rows,
 * picks which filter each row applies, and deletes rows. The number of rows is the node's child
 * count; each child variable node is one selectable filter, and each row has its own copy of every
 * filter variable. The generated event code shares two variables: EnabledFilters counts the
 * visible rows and SelectedOption holds a scratch option value. Add, AddSavedAdvancedFilter, the
 * row click events and the row delete events update these and then call ShowEnabledFilters, which
 * rebuilds the combos and the row visibility. Two emitters, a classic web form and an abstract
 * responsive layout, render the same rows, add action and optional empty-state text.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Text;

	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Diagnostics;
	using Jalnora.Genexus.Common;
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

	// Static definitions shared by all rows, each with an {InternalName} name pattern. The per-row
	// controls, variables and events are added separately by GetDynamicControls,
	// GetDynamicVariables and GetDynamicMethods, one set for each row from 1 to the child count.
	[ControlDef("ContainerTable", ControlType_Enum.StaticLabel, ControlVisibilityType_Enum.LoginDialogForm, "{InternalName}_ContainerTable", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.StaticLabel, ControlVisibilityType_Enum.LoginDialogForm, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("AddAction", ControlType_Enum.StaticLabel, ControlVisibilityType_Enum.LoginDialogForm, "{InternalName}_AddAction", true)]
	[ControlDef("HeaderSection", ControlType_Enum.StaticLabel, ControlVisibilityType_Enum.LoginDialogForm, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.StaticLabel, ControlVisibilityType_Enum.LoginDialogForm, "{InternalName}_HeaderTextblock", true)]
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("Group", ControlType_Enum.StaticLabel, ControlVisibilityType_Enum.LoginDialogForm, "{InternalName}_ContainerGroup", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.LoginDialogForm, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.LoginDialogForm, "{InternalName}_EnabledFilters", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.StaticLabel, ControlVisibilityType_Enum.LoginDialogForm, "{InternalName}_EmptyStateTextblock", true)]
	[MethodDef("Add", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.LoginDialogForm, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Event, MethodVisibilityType_Enum.LoginDialogForm, "'E_{InternalName}_AddSavedFilter'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Event, MethodVisibilityType_Enum.LoginDialogForm, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.LoginDialogForm, "'E_{InternalName}_ToggleSection'", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		#region Node Properties
		// Caption of the group that wraps the filters in the non-collapsible layouts. The
		// collapsible header reads settings.AdvancedFiltersTitle instead. Its default comes from
		// GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// When non-empty, both layouts add a textblock row, and ShowEnabledFilters makes it
		// visible only while zero rows are enabled.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		#endregion

		#region Default properties
		// Supplies defaults only for Title and EmptyStateText, read from the web panel designer
		// settings. Any other property name leaves value null and returns false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Title")
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;

			else if (propertyName == "EmptyStateText")
				value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;

			// A setting that is itself null also reports no default.
			return value != null;
		}
		#endregion

		#region InternalValidateData

		// Rejects the node in two cases: when the root web form is not in smooth UX mode, and when
		// the parent grid is an SDT grid. It returns on the first failure, so at most one error is
		// added per validation.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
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

		#region IDynamicVariablesGenerator

		// Declares one combo variable per row. For example, three children give FilterOption_1 to
		// FilterOption_3, with the name patterns {InternalName}_FilterOption1 to
		// {InternalName}_FilterOption3.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> varCollection = new Collection<VariableDefAttribute>();

			for(int i = 1; i <=  this.GetOptionalFilterCount();++i)
				varCollection.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.LoginDialogForm, this.GetVariableNamePatternForFilterOption(i), true));

			return varCollection;
		}
		#endregion

		#region IVariablesGenerator
		// Lazy iterator that yields nothing when the node has no children. Otherwise it yields
		// EnabledFilters and SelectedOption as integers, then one integer combo per row. The ids
		// it yields match those declared by the VariableDef attributes and by GetDynamicVariables.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				// A new Variable is created before each yield, so every FormVariable wraps its own
				// object even though the local is reused.
				Variable var = new Variable(varPart);
				var.Type = eDBType.INT;
				yield return new FormVariable(var, "EnabledFilters");

				var = new Variable(varPart);
				var.Type = eDBType.INT;
				yield return new FormVariable(var, "SelectedOption");

				for(int i =  1; i <= this.GetOptionalFilterCount();++i)
				{
					var = new Variable(varPart);
					var.Type = eDBType.INT;
					// The row option renders as a combo whose items are rebuilt at run time by the
					// ShowEnabledFilters code.
					var.SetPropertyValue("ControlType", (int)LanviRaControlType_Enum.ComboBox);
					yield return new FormVariable(var, this.GetVariableInternalIdForFilterOption(i));
				}
			}
		}
		#endregion

		#region IDynamicMethodsGenerator

		// Declares two subroutines per row, so two children give DeleteRow_1, FilterOption1_Click,
		// DeleteRow_2 and FilterOption2_Click. Their bodies come from GetMethod.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> methodCollection = new Collection<MethodDefAttribute>();

			for (int i = 1;i <= this.GetOptionalFilterCount();++i)
			{
				methodCollection.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.LoginDialogForm, this.GetEventNamePatternForDeleteEvent(i), true));
				methodCollection.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(i), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.LoginDialogForm, this.GetEventNamePatternForClickEvent(i), true));
			}

			return methodCollection;
		}

		// Matches the requested id against every row's delete and click ids. A delete event gets
		// code specific to its row. Every click event gets the same body. Any id that is not
		// per-row, such as the static Add or ShowEnabledFilters, goes to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1;i <= this.GetOptionalFilterCount();++i)
			{
				if (method.InternalId == this.GetEventInternalIdForDeleteEvent(i))
					return this.GenerateDeleteFilterRowEvent(i);

				else if (method.InternalId == this.GetEventInternalIdForClickEvent(i))
					return this.GenerateFilterOptionClickEvent();
			}

			return base.GetMethod(method);
		}

		// Dynamic methods take no parameters, and user-edited parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region Auxiliar methods

		// Emits code that turns the row values into the filters' effective variables. First it
		// resets every effective variable: Boolean-based ones to False, all others with SetEmpty.
		// Then it adds a Do Case for each row that copies the row's value into the filter its
		// option selects. For example, with filters A and B, if row 2 has option 2, B's effective
		// variable receives B's row-2 value. A filter chosen in no row stays empty. Option 0
		// matches no case.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] variables = this.GetChildrenByType<VariableNode>().ToArray();
			VariableNode[] @params = variables;

			for (int j = 0;j < @params.Length;++j)
			{
				VariableNode @var = @params[j];

				// A variable with no BasedOn takes the SetEmpty branch.
				if (@var.BasedOn != null && @var.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.BOOLEAN)
					sb.AppendLine($"&{@var.GetEffectiveVariableName()} = False");
				else
					sb.AppendLine($"&{@var.GetEffectiveVariableName()}.SetEmpty()");
			}

			for (int i = 1;i <= this.GetOptionalFilterCount();++i)
			{
				sb.AppendLine("Do Case");

				for (int j = 0;j < variables.Length;++j)
				{
					VariableNode @var = variables[j];
					// Case values are j + 1 so that they match the item values that
					// AppendFilterOptionVariableInitialization gives the filters in the combo.
					sb.AppendLine($"Case &{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i))} = {j + 1}");
					sb.AppendLine($"&{@var.GetEffectiveVariableName()} = &{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i))}");
				}

				sb.AppendLine("EndCase");
			}
		}

		// Emits startup code, but only when there are rows. It sets EnabledFilters to 0, runs
		// ShowEnabledFilters, optionally collapses the section, and then zeroes every row option.
		// AppendAfterFilterValueChangeInitializationCode later refills rows from saved values.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} = 0");
				sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The section starts collapsed for every start state other than Opened, including
				// OpenedIfFiltersApplied. In that state, AddSavedAdvancedFilter reopens the
				// section once a saved filter is restored.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Opened)
				{
					sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = False");
					sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetClosedHeaderSectionClass()}");
					sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetClosedHeaderTextblockClass()}");
				}

				for (int j = 1;j <= this.GetOptionalFilterCount();++j)
					sb.AppendLine($"&{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(j))} = 0");
			}
		}

		// For each filter whose effective variable holds a value, emits code that sets
		// SelectedOption to the filter's 1-based position and calls AddSavedAdvancedFilter, which
		// places the filter in the next free row. For example, with filters A, B and C where only
		// C has a value, SelectedOption becomes 3 and one row is enabled with C. Rows fill in
		// child order.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] variables = this.GetChildrenByType<VariableNode>().ToArray();
			VariableNode[] @params = variables;

			for (int i = 0;i < @params.Length;++i)
			{
				VariableNode @var = @params[i];
				sb.AppendLine($"If not &{@var.GetEffectiveVariableName()}.IsEmpty()");
				sb.AppendLine($"&{this.GetVariableNameFromId("SelectedOption")} = {i + 1}");
				sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}


		#endregion

		#region Events Code

		// Returns null when there are no rows. The order of the three steps matters: the combos
		// are rebuilt first, so that options already taken by earlier rows are reset to 0 before
		// the visibility cases read them.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
            if (this.GetOptionalFilterCount() > 0)
            {
	            VariableNode[] variables = this.GetChildrenByType<VariableNode>().ToArray();

	            StringBuilder sb = new StringBuilder();

	            this.AppendFilterOptionVariableInitialization(sb, variables);
	            this.AppendFilterRowVisibilityInitialization(sb);
	            this.AppendFilterVariableVisibilityInitialization(sb, variables);

	            return sb.ToString();
            }

			return null;
		}

		// For each row i, emits code that does four things: saves the row's current option in
		// SelectedOption, clears the combo, adds item 0 for "no filter", and adds filter j + 1
		// only if no earlier row k < i already uses it. It then restores the saved option only if
		// no earlier row holds it; otherwise the option becomes 0. Example with filters A and B,
		// where rows 1 and 2 both hold 2: row 1 keeps B, row 2 gets only A, and row 2 is reset to
		// 0.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string selectedOption = this.GetVariableNameFromId("SelectedOption");

			for (int i = 1; i <= this.GetOptionalFilterCount(); ++i)
			{
				string filterOption = this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i));

				// SelectedOption keeps the row's value across the Clear that follows.
				sb.AppendLine($"&{selectedOption} = &{filterOption}");
				sb.AppendLine($"&{filterOption}.Clear()");
				sb.AppendLine($"&{filterOption}.AddItem(0, \"{settings.AdvancedFilterComboEmptyItemText}\")");

				for (int j = 0; j < optionalFilters.Length; ++j)
				{
					if (i != 1)
					{
						// Row 1 has no earlier rows, so this condition is skipped and row 1 always
						// lists every filter.
						string[] usedOptions = new string[i - 1];
						for (int k = 1; k < i; ++k)
							usedOptions[k - 1] = $"&{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k))} <> {j + 1}";

						sb.AppendLine($"If {string.Join(" and ", usedOptions)}");
					}

					sb.AppendLine($"&{filterOption}.AddItem({j + 1}, \"{optionalFilters[j].GetDescriptionValue()}\")");

					if (i != 1)
						sb.AppendLine("EndIf");
				}

				if (i != 1)
				{
					// This check compares the saved value against the earlier rows, unlike
					// usedOptions, which compares each candidate item.
					string[] oldOptions = new string[i - 1];
					for (int k = 1; k < i; ++k)
						oldOptions[k - 1] = $"&{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k))} <> &{selectedOption}";

					sb.AppendLine($"If {string.Join(" and ", oldOptions)}");
				}

				sb.AppendLine($"&{filterOption} = &{selectedOption}");

				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine($"&{filterOption} = 0");
					sb.AppendLine("EndIf");
				}
			}

		}
		// Emits one Case for every possible EnabledFilters value from 0 to the row count, which
		// makes N + 1 cases for N rows. Row i is visible when i is at most the count. The
		// empty-state text is visible only at 0. The add action is hidden once the count equals
		// the row count. For example, with three rows and a count of 2, rows 1 and 2 are shown,
		// row 3 is hidden, and add stays visible.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			int numberOfVisibleFilters;
			sb.AppendLine("Do Case");

			for (numberOfVisibleFilters = 0;numberOfVisibleFilters <= this.GetOptionalFilterCount();++numberOfVisibleFilters)
			{
				sb.AppendLine($"Case &{this.GetVariableNameFromId("EnabledFilters")} = {numberOfVisibleFilters}");

				if (this.HasEmptyStateText())
					sb.AppendLine($"{this.GetControlNameFromId("EmptyStateTextblock")}.Visible = {(numberOfVisibleFilters == 0 ? "True" : "False")}");

				for (int i = 1;i <= this.GetOptionalFilterCount();++i)
				{
					sb.AppendLine($"{this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i))}.Visible = {(i <= numberOfVisibleFilters ? "True" : "False")}");
				}

				sb.AppendLine($"{this.GetControlNameFromId("AddAction")}.Visible = {(this.GetOptionalFilterCount() != numberOfVisibleFilters ? "True" : "False")}");
			}

			sb.AppendLine("EndCase");
		}

		// For each row, emits code that hides that row's copy of every filter variable, then uses
		// a Case on the row option to show only the chosen one. Option 0 matches no case, so a row
		// with no choice shows no filter input.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			int row,j;

			for (row = 1;row <= this.GetOptionalFilterCount();++row)
			{
				VariableNode var = null;
				VariableNode[] @params = optionalFilters;

				for (j = 0;j < @params.Length;++j)
				{
					var = @params[j];
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row))}.Visible = False");
				}

				sb.AppendLine("Do Case");

				for (j = 0;j < optionalFilters.Length;++j)
				{
					var = optionalFilters[j];
					sb.AppendLine($"Case &{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(row))} = {j + 1}");
					// A dynamic list is refilled before its variable is shown, so the row displays
					// current data.
					this.AppendRefreshFilterDynamicContent(var, row, sb);
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row))}.Visible = True");
				}

                sb.AppendLine("EndCase");
			}
		}

		// Emits code only for filters whose ControlInfoNode is a DynamicComboBox or DynamicTable;
		// any other filter gets nothing. The emitted code saves the row value in the filter's
		// effective variable, clears the list, optionally adds an empty item with a null value,
		// refills the list from attributes or from a data provider, and finally restores the saved
		// value.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfoNode = var.GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return;

			if (controlInfoNode.ControlType != LanviRaControlType_Enum.DynamicComboBox && controlInfoNode.ControlType != LanviRaControlType_Enum.DynamicTable)
				return;

			string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			// The effective variable holds the row's value while Clear empties the list.
			sb.AppendLine($"&{var.GetEffectiveVariableName()} = &{filterVariableName}");
			sb.AppendLine($"&{filterVariableName}.Clear()");

			if (controlInfoNode.EmptyItem)
				sb.AppendLine($"&{filterVariableName}.AddItem(nullvalue(&{filterVariableName}), \"{controlInfoNode.EmptyItemText}\")");

			ControlDataSourceFrom_Enum from = controlInfoNode.DataSourceFrom;

			Jalnora.Genexus.Common.Objects.Attribute attr, attrDescr;

			if (from == ControlDataSourceFrom_Enum.Attributes)
			{
				attr = controlInfoNode.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				attrDescr = controlInfoNode.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");

				if (controlInfoNode.SortDescriptions)
					sb.AppendLine("order " + attrDescr.Name);

				if (controlInfoNode.Conditions != null && controlInfoNode.Conditions.Data != null)
				{
					// Conditions are split on semicolons, trimmed, and empty pieces dropped. For
					// example, "X > 1; ;Y = 2" yields "where X > 1" and "where Y = 2".
					foreach (string s in controlInfoNode.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
						sb.AppendLine($"where {s}");
				}

				// A non-string description is converted with ToString, so every item gets a text
				// description.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attrDescr.Type))
					sb.AppendLine($"&{filterVariableName}.AddItem({attr.Name},{attrDescr.Name})");
				else
					sb.AppendLine($"&{filterVariableName}.AddItem({attr.Name},{attrDescr.Name}.ToString())");

				sb.AppendLine("EndFor");
			}
			else if (from == ControlDataSourceFrom_Enum.DataProvider)
			{
				// The data provider's output SDT is loaded only to learn the type of the
				// description item, which decides below whether ToString is needed.
				DataProvider dataProvider = (DataProvider)var.GetValuesDataProvider();
				string dataProviderItem = var.GetVariableNameFromId("ControlInfoDataProviderItem");
				string dataProviderSDTDescr = var.GetDataProviderItemDescription();
				string dataProviderSDTVal = var.GetDataProviderItemValue();

				SDT sdtStr = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
				SDTItem item = sdtStr.SDTStructure.Root.GetItem(dataProviderSDTDescr) as SDTItem;

				sb.AppendLine($"For &{dataProviderItem} in {dataProvider.QualifiedName}({var.GetDataProviderParameters()})");
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(item.Type))
					sb.AppendLine($"&{filterVariableName}.AddItem(&{dataProviderItem}.{dataProviderSDTVal},&{dataProviderItem}.{dataProviderSDTDescr})");
				else
					sb.AppendLine($"&{filterVariableName}.AddItem(&{dataProviderItem}.{dataProviderSDTVal},&{dataProviderItem}.{dataProviderSDTDescr}.ToString())");
				sb.AppendLine("EndFor");
			}

			sb.AppendLine($"&{filterVariableName} = &{var.GetEffectiveVariableName()}");
        }

        // Returns null when there are no rows. For each possible current count i below the row
        // count, the emitted Case raises EnabledFilters to i + 1, sets the new row's option to 0,
        // and resets that row's copy of every filter. For example, with two rows and a count of 1,
        // the count becomes 2 and row 2 starts empty. After the Case, ShowEnabledFilters is run.
        [BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				int totalFilters = this.GetOptionalFilterCount();
				StringBuilder sb = new StringBuilder();
				string enabledFilters = this.GetVariableNameFromId("EnabledFilters");

				sb.AppendLine("Do Case");
				for (int i = 0; i < totalFilters; ++i)
				{
					sb.AppendLine($"Case &{enabledFilters} = {i}");
					sb.AppendLine($"&{enabledFilters} = {i + 1}");
					sb.AppendLine($"&{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1))} = 0");

					foreach (VariableNode @var in this.GetChildrenByType<VariableNode>())
					{
						// Boolean-based filters are reset to False rather than with SetEmpty. The
						// same rule is applied in every reset in this class.
						if (@var.BasedOn == null || @var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
							sb.AppendLine($"&{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
						else
							sb.AppendLine($"&{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
					}
				}

				// A count already at or above the row count is clamped to the row count, so Add
				// never enables more rows than exist.
				sb.AppendLine($"Case &{enabledFilters} >= {totalFilters}");
				sb.AppendLine($"&{enabledFilters} = {totalFilters}");
				sb.AppendLine("EndCase");

				sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");

				return sb.ToString();
			}

			return null;
		}

		// Works like Add, except that the new row's option is set to SelectedOption and the chosen
		// filter's effective value is copied into the row. When the start state is
		// OpenedIfFiltersApplied, the collapsed section is reopened first. There is no row-count
		// guard here: with no children, only the clamp case is emitted and EnabledFilters ends at
		// 0.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int totalFilters = this.GetOptionalFilterCount();
			string enabledFilters = this.GetVariableNameFromId("EnabledFilters");
			string selectedOption = this.GetVariableNameFromId("SelectedOption");

			StringBuilder sb = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenedIfFiltersApplied)
			{
				sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetOpenHeaderTextblockClass()}");
			}

			sb.AppendLine("Do Case");

			for (int filter = 0;filter < totalFilters; ++filter)
			{
				sb.AppendLine($"Case &{enabledFilters} = {filter}");
				sb.AppendLine($"&{enabledFilters} = {filter + 1}");
				sb.AppendLine($"&{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(filter + 1))} = &{selectedOption}");

				foreach (VariableNode @var in this.GetChildrenByType<VariableNode>())
				{
					if (@var.BasedOn == null || @var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
						sb.AppendLine($"&{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(filter + 1))}.SetEmpty()");
					else
						sb.AppendLine($"&{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(filter + 1))} = False");
				}

				// k counts children in the same order as the combo item values, so SelectedOption
				// = k selects the k-th filter.
				sb.AppendLine("Do Case");

				int k = 1;

				foreach (VariableNode @var in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine($"Case &{selectedOption} = {k}");
					sb.AppendLine($"&{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(filter + 1))} = &{@var.GetEffectiveVariableName()}");

					++k;
				}

				sb.AppendLine("EndCase");
			}

			sb.AppendLine($"Case &{enabledFilters} >= {totalFilters}");
			sb.AppendLine($"&{enabledFilters} = {totalFilters}");
			sb.AppendLine("EndCase");

			sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");

			return sb.ToString();

		}

		// Emits code for deleting one row. It decrements EnabledFilters, shifts every later row up
		// by one, clears the last row, and then runs ShowEnabledFilters. For example, deleting row
		// 1 of three copies row 2 into row 1 and row 3 into row 2, then clears row 3. Deleting the
		// last row only clears it.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine($"&{this.GetVariableNameFromId("EnabledFilters")} -= 1");

			int totalFilters = this.GetOptionalFilterCount();

			// The copy runs in ascending order, so each row k + 1 is read before it is overwritten
			// in the next step. Running in descending order would repeat a single value down the
			// rows.
			for (int k = row;k < totalFilters;++k)
			{
				sb.AppendLine($"&{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k))} = &{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(k + 1))}");

				foreach (VariableNode @var in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine($"&{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(k))} = &{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(k + 1))}");
				}
			}

			// The last physical row is always cleared, whatever EnabledFilters held.
			sb.AppendLine($"&{this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(totalFilters))} = 0");

			foreach (VariableNode @var in this.GetChildrenByType<VariableNode>())
			{
				if (@var.BasedOn == null || @var.BasedOn.GeteDBType(this.FormDesignerPart.Model) != eDBType.BOOLEAN)
					sb.AppendLine($"&{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(totalFilters))}.SetEmpty()");
				else
					sb.AppendLine($"&{@var.GetVariableNameFromId(@var.GetVariableInternalIdForOptionalFilter(totalFilters))} = False");
			}

			sb.AppendLine($"Do {this.GetEventNameFromId("ShowEnabledFilters")}");

			// After a delete, the row values that feed the grid have changed, so the parent grid's
			// refresh call is appended after the visibility update.
			this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		// Choosing an option reruns ShowEnabledFilters. This drops the choice from later rows'
		// combos and shows the matching filter input.
		private string GenerateFilterOptionClickEvent()
		{
			return $"Do {this.GetEventNameFromId("ShowEnabledFilters")}";
		}

		// Returns null when collapsible advanced filters are disabled. Otherwise it emits an
		// If/Else that hides or shows GroupInnerTable and swaps the header section and textblock
		// between their closed and open classes.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine($"If {this.GetControlNameFromId("GroupInnerTable")}.Visible = True");

				sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = False");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetClosedHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetClosedHeaderTextblockClass()}");

				sb.AppendLine("Else");

				sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = StyleClass:{this.GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{this.GetOpenHeaderTextblockClass()}");

				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		#endregion

		#region IWebFormGenerator

		// Classic web form layout. It builds a group captioned with Title, an inner
		// GroupInnerTable, the optional empty-state row, one row per child, and the add row. It
		// returns an empty string when there are no children. The control names used here must
		// match the ids that the generated event code sets visible or hidden.
		public string GetWebForm(WebFormPart webFormPart)
		{
            StringBuilder sb;

            if (this.GetOptionalFilterCount() > 0)
            {
	            WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

	            sb = new StringBuilder();
	            sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
	            sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

                if (this.HasEmptyStateText())
			    {
                    sb.Append(WebForm.BeginTableRow());
		            sb.Append(WebForm.BeginTableCell());

		            sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));

		            sb.Append(WebForm.EndTableCell());
		            sb.Append(WebForm.EndTableRow());
                }

	            for (int i = 1;i <= this.GetOptionalFilterCount();++i)
				    AppendHTMLFormForFilterRow(sb, i, settings);

	            AppendHTMLFormForAddButtonRow(sb, settings);

	            sb.Append(WebForm.EndTable());
			    sb.Append(WebForm.EndGroup());
			    return sb.ToString();
            }
            return string.Empty;
        }

        // Each row is a nested table containing three parts: the delete action, the option combo,
        // and one cell per filter for this row. All filter cells are emitted, and the
        // ShowEnabledFilters code decides which one is visible.
        private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> attributesPropsDict, imagePropsDict;

            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            sb.Append(WebForm.BeginTable(
                                        this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)),
                                        settings.AdvancedFilterRowClass));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            // A caption button is used when no remove image is configured; otherwise an image with
            // alt text is used. Both bind to this row's delete event.
            if (settings.RemoveFilterActionImage == null)
            {
                sb.Append(WebForm.Button(
                                        this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)),
                                        settings.RemoveFilterActionClass,
                                        settings.RemoveFilterActionCaption,
                                        this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            else
            {
                imagePropsDict = new Dictionary<string, object>();
                imagePropsDict["alt"] = settings.RemoveFilterActionAlternateText;

                sb.Append(WebForm.Image(
                                        this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)),
                                        settings.RemoveFilterActionClass,
                                        settings.RemoveFilterActionImage.EntityKey.ToString(),
                                        this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)),
                                        settings.RemoveFilterActionTooltip,
                                        imagePropsDict));
            }


            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());

            attributesPropsDict = new Dictionary<string, object>();

            sb.Append(WebForm.Variable(
                                        this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)),
                                        settings.AdvancedFilterComboClass,
                                        null,
                                        attributesPropsDict));

            sb.Append(WebForm.EndTableCell());

            foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = varNode.GetPropertiesForAttributesSectionVariable();
                varNode.AppendAbstractSpecificProperties(varProps, "None", null);
                // Dynamic list types are turned into static ones. The emitted event code fills
                // these lists itself in AppendRefreshFilterDynamicContent.
                this.TransformDynamicControlInfoToStatic(varProps);

                sb.Append(WebForm.BeginTableCell());

                sb.Append(WebForm.Variable(
                                            varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i)),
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

        // The add action is a caption button when no add image is configured; otherwise it is an
        // image with alt text. Either way it triggers the Add event.
        private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());

            if (settings.AddFilterActionImage == null)
            {
                 sb.Append(WebForm.Button(
                                        this.GetControlNameFromId("AddAction"),
                                        settings.AddFilterActionClass,
                                        settings.AddFilterActionCaption,
                                        this.GetEventNameFromId("Add"), null));
            }
            else
            {
                Dictionary<string, object> imagePropsDict = new Dictionary<string, object>();
                imagePropsDict["alt"] = settings.AddFilterActionAlternateText;

                sb.Append(WebForm.Image(
                                        this.GetControlNameFromId("AddAction"),
                                        settings.AddFilterActionClass,
                                        settings.AddFilterActionImage.EntityKey.ToString(),
                                        this.GetEventNameFromId("Add"),
                                        settings.AddFilterActionTooltip,
                                        imagePropsDict));
            }

            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
        }
        #endregion

        #region IDynamicControlsGenerator

        // Declares two controls per row, the row table and the delete action. Their ids and name
        // patterns come from the helper methods at the end of the class.
        public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controlCollection = new Collection<ControlDefAttribute>();
			for (int i = 1;i <= this.GetOptionalFilterCount();++i)
			{
				controlCollection.Add(new ControlDefAttribute(this.GetControlInternalIdForFilterRow(i), ControlType_Enum.Table, ControlVisibilityType_Enum.LoginDialogForm, this.GetControlNamePatternForFilterRow(i), true));
				controlCollection.Add(new ControlDefAttribute(this.GetControlInternalIdForDeleteAction(i), ControlType_Enum.Table, ControlVisibilityType_Enum.LoginDialogForm, this.GetControlNamePatternForDeleteAction(i), true));
			}

			return controlCollection;
		}
		#endregion

		#region IAbstractWebFormGenerator

		// Responsive layout, which returns an empty string when there are no children. In
		// collapsible mode it builds a ContainerTable whose header textblock fires ToggleSection,
		// followed by the content row. The header uses the open classes and
		// settings.AdvancedFiltersTitle, and the startup code closes it when needed. Otherwise the
		// content sits in a group captioned with Title.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			if (this.GetOptionalFilterCount() > 0)
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				sb = new StringBuilder();

				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(
											null,
											this.GetControlNameFromId("ContainerTable"),
											null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

					sb.Append(WebLayoutHelper.BeginResponsiveTable(
											null,
											this.GetControlNameFromId("HeaderSection"),
											this.GetOpenHeaderSectionClass()));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

					// The textblock receives the ToggleSection event through this property bag, so
					// clicking the header toggles the section.
					Dictionary<string, object> atributesPropsDict = new Dictionary<string, object>();
					atributesPropsDict["Event"] = this.GetEventNameFromId("ToggleSection");

					sb.Append(WebLayoutHelper.TextBlock(
											this.GetControlNameFromId("HeaderTextblock"),
											this.GetOpenHeaderTextblockClass(),
											settings.AdvancedFiltersTitle,
											atributesPropsDict));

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
					sb.Append(WebLayoutHelper.BeginGroup(
											this.GetControlNameFromId("Group"),
											settings.AdvancedFilterGroupClass,
											this.Title));

					this.AppendAdvancedFiltersContent(settings, sb);
					sb.Append(WebLayoutHelper.EndGroup());
				}

                return sb.ToString();
            }
            return string.Empty;
        }

        // Both responsive modes share this GroupInnerTable, which is the control that
        // ToggleSection and the startup code hide or show. It holds the empty-state row, one row
        // per child, and the add row.
        private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
        {
            sb.Append(WebLayoutHelper.BeginResponsiveTable(
                                            null,
                                            this.GetControlNameFromId("GroupInnerTable"),
                                            null));

            if (this.HasEmptyStateText())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.TextBlock(
                                                    GetControlNameFromId("EmptyStateTextblock"),
                                                    settings.AdvancedFiltersEmptyStateClass,
                                                    EmptyStateText));

                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            for (int i = 1; i <= this.GetOptionalFilterCount(); ++i)
            {
                AppendAbstractFormForFilterRow(sb, i, settings);
            }

            this.AppendAbstractFormForAddButtonRow(sb, settings);

            sb.Append(WebLayoutHelper.EndTable());
        }

        // Builds the responsive version of a filter row. When the delete action is an image, the
        // event binding, alt text and tooltip travel in the property bag under eventGX, alt and
        // title. The option combo has no label.
        private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
        {
            Dictionary<string, object> props;

            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            sb.Append(WebLayoutHelper.BeginTable(
                                            this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)),
                                            settings.AdvancedFilterRowClass));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.RemoveFilterActionImage == null)
            {
                sb.Append(WebLayoutHelper.Button(
                                            this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)),
                                            settings.RemoveFilterActionClass,
                                            settings.RemoveFilterActionCaption,
                                            this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
            }
            else
            {
                props = new Dictionary<string, object>();
                props["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
                props["alt"] = settings.RemoveFilterActionAlternateText;
                props["title"] = settings.RemoveFilterActionTooltip;

                sb.Append(WebLayoutHelper.Image(
                                            this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)),
                                            settings.RemoveFilterActionClass,
                                            settings.RemoveFilterActionImage.EntityKey.ToString(),
                                            props));
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());

            Dictionary<string, object> attributesPropsDict = new Dictionary<string, object>
            {
                ["labelPosition"] = "None"
            };

            sb.Append(WebLayoutHelper.Variable(
                                        this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)),
                                        settings.AdvancedFilterComboClass,
                                        string.Empty,
                                        null,
                                        attributesPropsDict));

            sb.Append(WebLayoutHelper.EndTableCell());

            foreach (VariableNode varNode in this.GetChildrenByType<VariableNode>())
            {
                Dictionary<string, object> varProps = varNode.GetPropertiesForAttributesSectionVariable();
                varNode.AppendAbstractSpecificProperties(varProps, "None", null);
                this.TransformDynamicControlInfoToStatic(varProps);

                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.Variable(
                                        varNode.GetVariableNameFromId(varNode.GetVariableInternalIdForOptionalFilter(i)),
                                        null,
                                        string.Empty,
                                        null,
                                        varProps));

                sb.Append(WebLayoutHelper.EndTableCell());
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }

        // Converts DynamicComboBox to ComboBox and DynamicTable to Table, then removes the
        // data-source keys so the layout carries no data binding. A missing ControlType, or one
        // that is not an int, leaves the dictionary unchanged.
        private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
            if (varProps.ContainsKey("ControlType"))
            {
                bool transform = false;

                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicComboBox)
                {
                    transform = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
                }

                // A value that was just converted to ComboBox cannot match DynamicTable, so at
                // most one conversion happens.
                if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicTable)
                {
                    transform = true;
                    varProps["ControlType"] = (int)LanviRaControlType_Enum.Table;
                }

                if (transform)
                {
                    string[] toDelete = new[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription",
                        "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"};

                    // The matching keys are copied with ToArray before any removal, so the
                    // dictionary is not modified while it is being enumerated.
                    foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
                        varProps.Remove(k);
                    }
                }
            }
        }

        // Builds the responsive add action. An image carries the Add event, alt text and tooltip
        // in its property bag; a button takes the event directly.
        private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
        {
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            if (settings.AddFilterActionImage == null)
            {
                sb.Append(WebLayoutHelper.Button(
                                        this.GetControlNameFromId("AddAction"),
                                        settings.AddFilterActionClass,
                                        settings.AddFilterActionCaption,
                                        this.GetEventNameFromId("Add"), null));
            }
            else
            {
                Dictionary<string, object> imageProps = new Dictionary<string, object>();
                imageProps["alt"] = settings.AddFilterActionAlternateText;
                imageProps["title"] = settings.AddFilterActionTooltip;
                imageProps["eventGX"] = this.GetEventNameFromId("Add");

                sb.Append(WebLayoutHelper.Image(
                                        this.GetControlNameFromId("AddAction"),
                                        settings.AddFilterActionClass,
                                        settings.AddFilterActionImage.EntityKey.ToString(),
                                        imageProps));
            }
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
        }
        #endregion

        #region Helper methods
        // Style classes for the collapsible header. The closed pair is applied by the startup code
        // and the collapse branch of ToggleSection; the open pair is applied by the layout,
        // ToggleSection and AddSavedAdvancedFilter.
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

        // Both layouts and the row visibility code all check this, so the empty-state textblock is
        // referenced only when it was emitted.
        private bool HasEmptyStateText()
	{
			return !string.IsNullOrEmpty(this.EmptyStateText);
		}

		// Per-row ids and name patterns. The doubled braces in each format string produce a
		// literal placeholder. For example, row 3 gives the id AdvancedFilterRow_3 and the pattern
		// {InternalName}_AdvancedFilterRow3.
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

		// The click pattern names the click event of the row's own combo variable. For example,
		// row 2 gives &{InternalName}_FilterOption2.Click.
		private string GetEventInternalIdForClickEvent(int i)
		{
			return string.Format("FilterOption{0}_Click", i);
		}

		private string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		// Delete events are user events; for example, row 2 gives 'E_{InternalName}_DeleteRow2'.
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// Counts every child node, not only variable nodes. Every per-row loop in the class runs
		// from 1 to this value.
		internal int GetOptionalFilterCount()
		{
			return this.Children.Count;
		}
		#endregion

		#region Override Methods

		public override int GetHelpPageId()
		{
			return 20593;
		}

		#endregion
	}
}
