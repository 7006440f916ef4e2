/*
 * Generates the advanced-filters section of a grid as a set of numbered filter rows. Each row
 * holds a combo that picks one of the child variables and one input per child, and only the input
 * for the picked child is shown. The row count equals the number of children, and the dynamic
 * controls, variables and events are all named from that count through the private id and
 * name-pattern helpers. At runtime the generated code keeps an enabled-row counter and a per-row
 * option value. The shared ShowEnabledFilters subroutine rebuilds the combos and visibility from
 * them, and the Add, Delete, click and initialization code all end by calling it. The grid builds
 * each child's effective variable from the per-row values through AppendGridRefreshCode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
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
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// This node generates an advanced filters section for a grid. Each filter row lets the user choose
	/// one of the optional filters (the child variables) and enter its value; rows can be added and
	/// removed, and the section can optionally be collapsed.
	/// 
	/// Technical details: the node is only supported with the smooth UX and not in SDT grids.
	/// </summary>
		[ControlDefAttribute("Group", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_ContainerGroup", true)]
		[VariableDefAttribute("EnabledFilters", VariableVisibilityType_Enum.Hidden, "{InternalName}_EnabledFilters", true)]
		[VariableDefAttribute("SelectedOption", VariableVisibilityType_Enum.Hidden, "{InternalName}_SelectedOption", true)]

		[MethodDefAttribute("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}_AddSavedFilter'", true)]
		[MethodDefAttribute("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}_ToggleSection'", true)]
		[MethodDefAttribute("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}_ShowEnabledFilters'", true)]

		[ControlDefAttribute("HeaderTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_HeaderTextblock", true)]

		[MethodDefAttribute("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}_AddFilter'", true)]

		[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
		[ControlDefAttribute("HeaderSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_HeaderSection", true)]

		[ControlDefAttribute("AddAction", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_AddAction", true)]

		[ControlDefAttribute("GroupInnerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_GroupInnerTable", true)]

		[ControlDefAttribute("EmptyStateTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_EmptyStateTextblock", true)]

		[ControlDefAttribute("ContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}_ContainerTable", true)]

	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue
		, IAbstractWebFormGenerator
		, IDynamicMethodsGenerator
		, IMethodsGenerator
		, IDynamicControlsGenerator
		, IDynamicVariablesGenerator
		, IVariablesGenerator
		, IWebFormGenerator

	{
		#region Properties

		/// <summary>
		/// Gets the title to display in the header.
		/// </summary>
		/// <value>The title to display in the header.</value>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public string Title
		{
			// GetDefaultValue supplies the fallback for this property from the designer settings'
			// AdvancedFiltersTitle. Both form generators use it as the group caption or the header
			// text-block text.
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// Gets the text to display when no filters are active.
		/// </summary>
		/// <value>The text to display when no filters are active.</value>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public string EmptyStateText
		{
			// GetDefaultValue falls back to the settings' AdvancedFiltersEmptyStateText. When the
			// value is null or empty, HasEmptyStateText is false, so neither form emits the
			// empty-state text block and the generated visibility code never refers to it.
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		#endregion

		#region INodeGetDefaultValue Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only the two text properties have settings-based defaults, and both are read from
			// the same WebPanelDesignerSettings object of the form designer part.
			if ( propertyName == "Title" )
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			}
			else if ( propertyName == "EmptyStateText" )
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
			}
			else
			{
				value = null;
			}

			// Returns true only when a non-null value was found. A null setting, or any other
			// property name, reports no default.
			return value != null;
		}

		#endregion

		#region Validation

		protected override bool InternalValidateData(OutputMessages output)
		{
			// The smooth-UX check runs first, so a node that fails both rules reports only this
			// error. The null-conditional with "!= true" treats a root that is not a WebFormNode
			// as lacking smooth UX.
			if ( (FormDesignerPart.RootElement as WebFormNode)?.HasSmoothUX() != true )
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			else if ( GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid )
			{
				// Rejects placement inside a parent grid whose GridType is SDTGrid. Any other grid
				// type falls through and validates successfully.
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		#endregion

		#region IDynamicVariablesGenerator Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// Declares one hidden per-row option variable for each row, from 1 to the child count.
			// Its internal id and name pattern come from the same helpers that GetVariables and
			// the generated code use, so the three must stay in step.
			Collection<VariableDefAttribute> vars = new Collection<VariableDefAttribute>();
			for ( int i = 1; i <= GetOptionalFilterCount(); i++ )
			{
				vars.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Hidden, GetVariableNamePatternForFilterOption(i), true));
			}

			return vars;
		}

		#endregion

		#region IVariablesGenerator Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// With no children nothing is yielded, matching the empty forms and the null
			// subroutines elsewhere. Otherwise it yields the EnabledFilters counter, the
			// SelectedOption scratch value and one option variable per row, all numeric.
			if ( GetOptionalFilterCount() > 0 )
			{
				{
					Variable var = new Variable(varPart);
					var.Type = eDBType.NUMERIC;
					yield return new FormVariable(var, "EnabledFilters");
				}

				{
					Variable var = new Variable(varPart);
					var.Type = eDBType.NUMERIC;
					yield return new FormVariable(var, "SelectedOption");
				}

				// The internal ids here must equal those declared in GetDynamicVariables. For
				// example, row 2 yields "FilterOption_2", which the pattern
				// "{InternalName}_FilterOption2" names.
				for ( int i = 1; i <= GetOptionalFilterCount(); i++ )
				{
					Variable var = new Variable(varPart);
					var.Type = eDBType.NUMERIC;
					var.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(var, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		#endregion

		#region IDynamicMethodsGenerator Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			// We need multiple click event handlers, one for each optional filter.
			Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();
			// Each row gets a delete event and a click event for its option combo. With 3 children
			// this returns 6 definitions, in the order DeleteRow_1, FilterOption1_Click,
			// DeleteRow_2, and so on.
			for ( int i = 1; i <= GetOptionalFilterCount(); i++ )
			{
				methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, GetEventNamePatternForDeleteEvent(i), true));
				methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, GetEventNamePatternForClickEvent(i), true));
			}
			return methods;
		}

		#endregion

		#region IMethodsGenerator Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			// Maps the per-row dynamic ids back to generated code by scanning rows 1 to the child
			// count. For example, id "DeleteRow_2" produces the delete code for row 2.
			foreach ( var i in Enumerable.Range(start: 1, count: GetOptionalFilterCount()) )
			{
				if ( method.InternalId == GetEventInternalIdForDeleteEvent(i) )
				{
					return GenerateDeleteFilterRowEvent(row: i);
				}

				if ( method.InternalId == GetEventInternalIdForClickEvent(i) )
				{
					// Every row's click event produces the same body, because ShowEnabledFilters
					// recomputes all rows at once regardless of which combo changed.
					return GenerateFilterOptionClickEvent();
				}
			}

			// Ids that are not per-row dynamic events, such as the statically declared Add or
			// ToggleSection methods, are left to the base class.
			return base.GetMethod(method);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// The generated events and subroutines take no parameters.
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Appends the code required to keep the grid up to date with selections made in the group.
		/// </summary>
		/// <param name="sb">The sb.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			// Emits the code that turns the per-row selections into values of the children's own
			// variables. First every child's effective variable is cleared, then each row writes
			// its value into the child it selected.
			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

			foreach ( VariableNode var in optionalFilters )
			{
				if ( var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean )
				{
					// Boolean-based variables are reset with an assignment to False. All other
					// types, including variables with no BasedOn, use SetEmpty().
					sb.AppendLine($"&{var.GetEffectiveVariableName()} = False");
				}
				else
				{
					sb.AppendLine($"&{var.GetEffectiveVariableName()}.SetEmpty()");
				}
			}

			// One Do Case block is emitted per row. A row whose option is 0, or no child, matches
			// no case and assigns nothing, so only rows with a chosen filter feed the grid.
			for ( int i = 1; i <= GetOptionalFilterCount(); i++ )
			{
				sb.AppendLine("Do Case");

				for ( int j = 0; j < optionalFilters.Length; j++ )
				{
					VariableNode var = optionalFilters[j];
					// Options are numbered from 1 in child order. For example, with children A, B
					// and C, when row 2's option is 3, C's effective variable receives C's row-2
					// value.
					sb.AppendLine($"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
					sb.AppendLine($"&{var.GetEffectiveVariableName()} = &{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))}");
				}

				sb.AppendLine("EndCase");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			// Without children no variables were declared, so no code may refer to them.
			if ( GetOptionalFilterCount() <= 0 )
			{
				return;
			}

			sb.AppendLine();
			// Resets the section to zero visible rows before ShowEnabledFilters runs. That call
			// then shows only the empty-state text and the add action.
			sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = 0");
			sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");

			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// Starts the section collapsed when collapsing is enabled and the start state is
			// anything other than Expanded. It hides the inner table and applies the closed header
			// classes that ToggleSection also uses.
			if ( settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded )
			{
				sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = False");
				sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetClosedHeaderSectionClass()}");
				sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetClosedHeaderTextblockClass()}");
			}

			// Clears every row's option, so a later AddSavedAdvancedFilter call or an Add event
			// starts from empty rows.
			for ( int i = 1; i <= GetOptionalFilterCount(); i++ )
			{
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = 0");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			// Runs after the Before code has reset the rows. For each child with a non-empty
			// effective variable it sets SelectedOption to that child's 1-based position and calls
			// AddSavedAdvancedFilter, which appends a row holding that child and its value.
			sb.AppendLine();

			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
			for ( int i = 0; i < optionalFilters.Length; i++ )
			{
				// The check uses IsEmpty(). Under this test a child whose saved value is empty
				// does not get a row.
				sb.AppendLine($"If not &{optionalFilters[i].GetEffectiveVariableName()}.IsEmpty()");
				sb.AppendLine($"&{GetVariableNameFromId("SelectedOption")} = {i + 1}");
				sb.AppendLine($"Do {GetEventNameFromId("AddSavedAdvancedFilter")}");
				sb.AppendLine("EndIf");
			}
		}

		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			// Returns no body when there are no children, matching the absent variables and forms.
			if ( GetOptionalFilterCount() <= 0 )
			{
				return null;
			}

			VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
			StringBuilder sb = new StringBuilder();
			// The steps run in this order. The combos are rebuilt and the selections are settled
			// first, then row visibility follows EnabledFilters, and finally each row's input
			// visibility and items follow the settled selections.
			AppendFilterOptionVariableInitialization(sb, optionalFilters);
			AppendFilterRowVisibilityInitialization(sb);
			AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
			return sb.ToString();
		}

		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// SelectedOption serves here as a temporary holder for each row's current selection
			// while that row's combo is cleared and refilled.
			string selectedOption = GetVariableNameFromId("SelectedOption");

			for ( int i = 1; i <= GetOptionalFilterCount(); i++ )
			{
				string filterOption = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

				sb.AppendLine($"&{selectedOption} = &{filterOption}");
				sb.AppendLine($"&{filterOption}.Clear()");
				// Item 0 is the empty entry, with text from the settings. Options 1 to n are the
				// children in child order.
				sb.AppendLine($"&{filterOption}.AddItem(0, \"{settings.AdvancedFilterComboEmptyItemText}\")");

				for ( int j = 0; j < optionalFilters.Length; j++ )
				{
					// Row 1 offers every child without any condition.
					if ( i == 1 )
					{
						sb.AppendLine($"&{filterOption}.AddItem({j + 1}, \"{optionalFilters[j].GetDescriptionValue()}\")");
					}
					else
					{
						// Later rows offer a child only if no earlier row already chose it. For
						// example, for row 3 and child 2 the emitted test is "&opt1 <> 2 and &opt2
						// <> 2".
						string[] array = new string[i - 1];
						for ( int k = 1; k < i; k++ )
						{
							array[k - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> {j + 1}";
						}
						sb.AppendLine($"If {string.Join(" and ", array)}");
						sb.AppendLine($"&{filterOption}.AddItem({j + 1}, \"{optionalFilters[j].GetDescriptionValue()}\")");
						sb.AppendLine("EndIf");
					}
				}

				// Row 1 always gets its saved selection back.
				if ( i == 1 )
				{
					sb.AppendLine($"&{filterOption} = &{selectedOption}");
				}
				else
				{
					// A later row keeps its saved selection only if no earlier row chose the same
					// option, and otherwise it falls back to 0. For example, if rows 1 and 2 both
					// held 2, row 2 is reset to 0, so no child is ever selected twice.
					string[] array = new string[i - 1];
					for ( int k = 1; k < i; k++ )
					{
						array[k - 1] = $"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(k))} <> &{selectedOption}";
					}
					sb.AppendLine($"If {string.Join(" and ", array)}");
					sb.AppendLine($"&{filterOption} = &{selectedOption}");
					sb.AppendLine("Else");
					sb.AppendLine($"&{filterOption} = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			// Emits one case for every possible EnabledFilters value from 0 to the row count
			// inclusive, which is count+1 cases in all.
			int count = GetOptionalFilterCount();

			sb.AppendLine("Do Case");

			for ( int i = 0; i <= count; i++ )
			{
				sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");

				if ( HasEmptyStateText() )
				{
					// The empty-state text is visible only in case 0. Boolean ToString gives
					// "True" or "False", which is emitted as the literal.
					sb.AppendLine($"{GetControlNameFromId("EmptyStateTextblock")}.Visible = {(i == 0).ToString()}");
				}

				for ( int row = 1; row <= count; row++ )
				{
					// Rows 1 to i are shown and the rest hidden. For example, with 3 rows and
					// EnabledFilters = 2, rows 1 and 2 are visible and row 3 is hidden.
					sb.AppendLine($"{GetControlNameFromId(GetControlInternalIdForFilterRow(row))}.Visible = {(row <= i).ToString()}");
				}

				// The add action is hidden only when every row is in use. A counter value above
				// the row count matches no case and changes nothing, which is why the Add code
				// clamps the counter to the row count.
				sb.AppendLine($"{GetControlNameFromId("AddAction")}.Visible = {(count != i).ToString()}");
			}

			sb.AppendLine("EndCase");
		}

		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			// For each row, all of its per-child inputs are hidden first. Then only the input of
			// the selected child is shown, so an option of 0 leaves the row with just its combo.
			for ( int i = 1; i <= GetOptionalFilterCount(); i++ )
			{
				foreach ( VariableNode filter in optionalFilters )
				{
					sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i))}.Visible = False");
				}

				sb.AppendLine("Do Case");
				for ( int j = 0; j < optionalFilters.Length; j++ )
				{
					VariableNode filter = optionalFilters[j];
					sb.AppendLine($"Case &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = {j + 1}");
					// Dynamic inputs have their items reloaded before they are shown, because the
					// form emits them as static controls without a data source.
					AppendRefreshFilterDynamicContent(filter, i, sb);
					sb.AppendLine($"&{filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i))}.Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			// A child without a ControlInfoNode has no item list to load.
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
			if ( controlInfo == null )
			{
				return;
			}

			// Only dynamic controls need their items to be loaded.
			if ( controlInfo.ControlType != LanviRaControlType_Enum.Dynamic_Combo && controlInfo.ControlType != LanviRaControlType_Enum.Dynamic_Grid_RadioButton )
			{
				return;
			}

			// This is the per-row input of this child in the given row, as declared by the child
			// node.
			string filterVariable = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			// The child's effective variable temporarily holds the row's current value while the
			// item list is cleared and rebuilt. The value is restored at the end.
			sb.AppendLine($"&{var.GetEffectiveVariableName()} = &{filterVariable}");
			sb.AppendLine($"&{filterVariable}.Clear()");

			if ( controlInfo.EmptyItem )
			{
				// The empty item uses nullvalue of the variable itself as its key, so it matches
				// whatever empty value that type has.
				sb.AppendLine($"&{filterVariable}.AddItem(nullvalue(&{filterVariable}), \"{controlInfo.EmptyItemText}\")");
			}

			ControlDataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
			// Items are loaded either by a For Each over the configured value and description
			// attributes or by iterating a data provider. Any other DataSourceFrom value adds no
			// items, and only the value restore is emitted.
			if ( dataSourceFrom == ControlDataSourceFrom_Enum.Attributes )
			{
				Jalnora.Genexus.Common.Objects.Attribute itemValue = controlInfo.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute itemDescription = controlInfo.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");
				if ( controlInfo.SortDescriptions )
				{
					// Ordering by the description attribute is added only when SortDescriptions is
					// set.
					sb.AppendLine("order " + itemDescription.Name);
				}

				if ( controlInfo.Conditions != null && controlInfo.Conditions.Data != null )
				{
					// Conditions are split on ';', and blank parts are dropped. For example, "A >
					// 1; ;B = 2" emits two where lines.
					foreach ( string condition in controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)) )
					{
						sb.AppendLine("where " + condition);
					}
				}

				// Non-string descriptions are converted with ToString() because AddItem receives
				// the description as text.
				if ( Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescription.Type) )
				{
					sb.AppendLine($"&{filterVariable}.AddItem({itemValue.Name},{itemDescription.Name})");
				}
				else
				{
					sb.AppendLine($"&{filterVariable}.AddItem({itemValue.Name},{itemDescription.Name}.ToString())");
				}
				sb.AppendLine("EndFor");
			}
			else if ( dataSourceFrom == ControlDataSourceFrom_Enum.DataProvider )
			{
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = var.GetValuesDataProvider().GetKBObject(Model) as Jalnora.Genexus.Common.Objects.DataProvider;
				string dataProviderVarName = var.GetVariableNameFromId("ControlInfoDataProviderItem");
				string dataProviderItemDescription = var.GetDataProviderItemDescription();
				string dataProviderItemValue = var.GetDataProviderItemValue();
				Jalnora.Genexus.Common.Objects.SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				// The description field is looked up in the output SDT of the data provider, so
				// that the same string-or-ToString choice can be made as for attributes.
				SDTItem sdtItem = (SDTItem)outputSDT.SDTStructure.Root.GetItem(dataProviderItemDescription);

				// Iterates the provider's result with the child's ControlInfoDataProviderItem
				// variable, passing the parameters configured on the child.
				sb.AppendLine($"For &{dataProviderVarName} in {dataProvider.QualifiedName}({var.GetDataProviderParameters()})");
				if ( Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtItem.Type) )
				{
					sb.AppendLine($"&{filterVariable}.AddItem(&{dataProviderVarName}.{dataProviderItemValue},&{dataProviderVarName}.{dataProviderItemDescription})");
				}
				else
				{
					sb.AppendLine($"&{filterVariable}.AddItem(&{dataProviderVarName}.{dataProviderItemValue},&{dataProviderVarName}.{dataProviderItemDescription}.ToString())");
				}
				sb.AppendLine("EndFor");
			}

			// Restores the value saved above. It stays selected only if it is among the reloaded
			// items.
			sb.AppendLine($"&{filterVariable} = &{var.GetEffectiveVariableName()}");
		}

		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			// Children.Count is the same figure that GetOptionalFilterCount returns, so no body is
			// produced when there are no rows.
			if ( Children.Count <= 0 )
			{
				return null;
			}

			int count = GetOptionalFilterCount();
			var sb = new StringBuilder();
			sb.AppendLine("Do Case");
			// Each case i, for 0 to count-1, enables row i+1 and clears it. For example, with
			// EnabledFilters = 1 the counter becomes 2, row 2's option becomes 0 and all of row
			// 2's inputs are emptied.
			for ( int i = 0; i < count; i++ )
			{
				sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
				sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {i + 1}");
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = 0");
				foreach ( VariableNode var in GetChildrenByType<VariableNode>() )
				{
					if ( var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean )
					{
						// Booleans are reset to False and all other types to empty, the same rule
						// as in the grid refresh code.
						sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
					}
					else
					{
						sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
					}
				}
			}
			// When the counter is already at or above the row count, it is pinned to the count
			// instead of growing further.
			sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} >= {count}");
			sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {count}");
			sb.AppendLine("EndCase");
			// The visibility and the combos are recomputed after every Add.
			sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			// This subroutine appends one row. It reads the option from SelectedOption and the
			// value from the chosen child's effective variable, so callers must set both first, as
			// AppendAfterFilterValueChangeInitializationCode does.
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			int count = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			// ensure that the section is open
			if ( settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed )
			{
				// The section is reopened only for the Collapsed start state, so that a restored
				// filter is visible.
				sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetOpenHeaderTextblockClass()}");
			}

			sb.AppendLine("Do Case");
			// As in the Add event, case i fills row i+1. Here the option is taken from
			// SelectedOption instead of being reset to 0.
			for ( int i = 0; i < count; i++ )
			{
				sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} = {i}");
				sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {i + 1}");
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = &{GetVariableNameFromId("SelectedOption")}");

				foreach ( VariableNode var in GetChildrenByType<VariableNode>() )
				{
					if ( var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean )
					{
						// The row's inputs are cleared before the selected child's value is copied
						// in, so the other children's inputs in that row stay empty.
						sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
					}
					else
					{
						sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
					}
				}

				// The nested case copies only the selected child's effective variable into its
				// input for the new row. For example, with SelectedOption = 2 and the new row 1,
				// the second child's row-1 input receives that child's current value.
				sb.AppendLine("Do Case");
				int j = 1;
				foreach ( VariableNode child in GetChildrenByType<VariableNode>() )
				{
					sb.AppendLine($"Case &{GetVariableNameFromId("SelectedOption")} = {j}");
					sb.AppendLine($"&{child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))} = &{child.GetEffectiveVariableName()}");
					j++;
				}
				sb.AppendLine("EndCase");
			}
			// When all rows are in use, the counter is clamped and no row is written, so the saved
			// filter is not added.
			sb.AppendLine($"Case &{GetVariableNameFromId("EnabledFilters")} >= {count}");
			sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} = {count}");
			sb.AppendLine("EndCase");
			sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateDeleteFilterRowEvent(int row)
		{
			var sb = new StringBuilder();

			// The enabled count drops first, then the rows below the deleted one move up by one.
			sb.AppendLine($"&{GetVariableNameFromId("EnabledFilters")} -= 1");

			int count = GetOptionalFilterCount();
			// Each later row is copied into the row above it, option and all inputs. For example,
			// with 3 rows and deleting row 1, row 2 goes to 1 and row 3 goes to 2. Deleting the
			// last row copies nothing.
			for ( int i = row; i < count; i++ )
			{
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i))} = &{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))}");
				foreach ( VariableNode var in GetChildrenByType<VariableNode>() )
				{
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))} = &{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))}");
				}
			}

			// The last row is always cleared after the shift, because its contents now sit one row
			// higher or were the ones deleted.
			sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(count))} = 0");
			foreach ( VariableNode var in GetChildrenByType<VariableNode>() )
			{
				if ( var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean )
				{
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count))} = False");
				}
				else
				{
					sb.AppendLine($"&{var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(count))}.SetEmpty()");
				}
			}
			// Refreshes the combos and visibility, then appends the parent grid's refresh call so
			// that the grid reflects the removed filter.
			sb.AppendLine($"Do {GetEventNameFromId("ShowEnabledFilters")}");

			(base.GetParent<BaseGridNode>()).AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateFilterOptionClickEvent()
		{
			// A combo change only needs the shared recomputation, which also drops the new choice
			// from later rows' combos.
			return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// Produces no body when collapsing is disabled. In that case the header text block
			// that raises this event is not emitted either.
			if ( settings.GenerateCollapsibleAdvancedFilters )
			{
				var sb = new StringBuilder();

				// The current visibility of the inner table decides the direction. The open and
				// closed class pairs must match those used by the initialization code and
				// AddSavedAdvancedFilter.
				sb.AppendLine($"If {GetControlNameFromId("GroupInnerTable")}.Visible = True");
				{
					sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = False");
					sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetClosedHeaderSectionClass()}");
					sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetClosedHeaderTextblockClass()}");
				}
				sb.AppendLine("Else");
				{
					sb.AppendLine($"{GetControlNameFromId("GroupInnerTable")}.Visible = True");
					sb.AppendLine($"{GetControlNameFromId("HeaderSection")}.Class = StyleClass:{GetOpenHeaderSectionClass()}");
					sb.AppendLine($"{GetControlNameFromId("HeaderTextblock")}.Class = StyleClass:{GetOpenHeaderTextblockClass()}");
				}
				sb.AppendLine("EndIf");

				return sb.ToString();
			}
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Without children the section contributes no markup, which matches the empty
			// variable, control and method lists.
			if ( GetOptionalFilterCount() <= 0 )
			{
				return string.Empty;
			}

			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder sb = new StringBuilder();

			// This form has no collapsible header, and the title is the group caption.
			sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
			sb.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));

			// The empty-state row comes first and only when text is configured. Its visibility is
			// driven at runtime by ShowEnabledFilters.
			if ( HasEmptyStateText() )
			{
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
			}

			// All rows are always emitted, and the generated code shows only the first
			// EnabledFilters of them.
			foreach ( int i in Enumerable.Range(start: 1, count: GetOptionalFilterCount()) )
			{
				AppendHTMLFormForFilterRow(sb, i, settings);
			}
			{
				// The add row is always last. The generated code hides it once every row is
				// enabled.
				AppendHTMLFormForAddButtonRow(sb, settings);
			}

			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndGroup());

			return sb.ToString();
		}

		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			// Each row is a nested table named from the row's control id, so the visibility code
			// can hide the whole row at once.
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());

			{
				sb.Append(WebForm.BeginTableCell());
				// A configured image becomes a clickable image that fires the row's delete event.
				// Otherwise a caption button fires the same event.
				if ( settings.RemoveFilterActionImage != null )
				{
					Dictionary<string, object> attributes = new Dictionary<string, object>();
					attributes["alt"] = settings.RemoveFilterActionAlternateText;
					sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, attributes));
				}
				else
				{
					sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
				}
				sb.Append(WebForm.EndTableCell());
			}
			{
				sb.Append(WebForm.BeginTableCell());
				Dictionary<string, object> properties = new Dictionary<string, object>();
				// This is the row's option combo. Its items are filled at runtime by
				// AppendFilterOptionVariableInitialization.
				sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, properties));
				sb.Append(WebForm.EndTableCell());
			}

			foreach ( VariableNode var in GetChildrenByType<VariableNode>() )
			{
				// Each child gets an input in every row, starting from the child's own
				// attribute-section properties. It is placed with label position "None", and
				// dynamic control types are turned into static ones.
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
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

		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			// The add action is a button when no image is set. Otherwise it is an image raising
			// the same Add event.
			if ( settings.AddFilterActionImage == null )
			{
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				attributes["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, attributes));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		#region IDynamicControlsGenerator Members

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();
			// Declares the row table and the delete action for each row, with ids that must match
			// those used by both form generators and the visibility code.
			for ( int i = 1; i <= GetOptionalFilterCount(); i++ )
			{
				controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Block, ControlVisibilityType_Enum.Hidden, GetControlNamePatternForFilterRow(i), true));
				controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Block, ControlVisibilityType_Enum.Hidden, GetControlNamePatternForDeleteAction(i), true));
			}
			return controls;
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if ( GetOptionalFilterCount() <= 0 )
			{
				return string.Empty;
			}

			WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();

			// In collapsible mode a container table holds a header section whose text block raises
			// ToggleSection, and the content follows in a second row. Otherwise a plain group with
			// the title is used.
			if ( settings.GenerateCollapsibleAdvancedFilters )
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				// The header is emitted with the open classes. The Before initialization code
				// switches it to the closed classes when the section starts collapsed.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				{
					var properties = new Dictionary<string, object>();
					properties["Event"] = GetEventNameFromId("ToggleSection");
					sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, properties));
				}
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
				// The non-collapsible layout puts the same content in a titled group.
				sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
				AppendAdvancedFiltersContent(settings, sb);
				sb.Append(WebLayoutHelper.EndGroup());
			}

			return sb.ToString();
		}

		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			// The inner table is the element that ToggleSection hides and shows, so every row and
			// the add action live inside it.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GroupInnerTable"), null));

			if ( HasEmptyStateText() )
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}

			foreach ( int i in Enumerable.Range(start: 1, count: GetOptionalFilterCount()) )
			{
				AppendAbstractFormForFilterRow(sb, i, settings);
			}
			AppendAbstractFormForAddButtonRow(sb, settings);

			sb.Append(WebLayoutHelper.EndTable());
		}

		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());

			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				if ( settings.RemoveFilterActionImage != null )
				{
					Dictionary<string, object> attributes = new Dictionary<string, object>();
					// The abstract layout carries the delete event, alternate text and tooltip as
					// attributes of the image, while the button variant takes the event directly.
					attributes["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
					attributes["alt"] = settings.RemoveFilterActionAlternateText;
					attributes["title"] = settings.RemoveFilterActionTooltip;
					sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), attributes));
				}
				else
				{
					sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
				}
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> varProps = new Dictionary<string, object>();
				// The combo is emitted without a label, so the row shows only its controls.
				varProps["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			foreach ( VariableNode var in GetChildrenByType<VariableNode>() )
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

		// Dynamic controls are turned into their static counterparts, and their data-source
		// properties are removed. The item lists for these inputs are filled by the code from
		// AppendRefreshFilterDynamicContent instead. Properties whose ControlType is absent or not
		// an int are left unchanged.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			// Dynamic Combo = Combo Box
			// Dynamic Grid RadioButton = Rating
			if ( !varProps.ContainsKey("ControlType") )
				return;

			bool changesApplied = false;
			// Each check reads the current value again. Because the first mapping produces
			// Combo_Box, the second check cannot match a value the first one already changed.
			if ( varProps["ControlType"] is int && ((int)varProps["ControlType"]) == (int)LanviRaControlType_Enum.Dynamic_Combo )
			{
				changesApplied = true;
				varProps["ControlType"] = (int)LanviRaControlType_Enum.Combo_Box;
			}

			if ( varProps["ControlType"] is int && ((int)varProps["ControlType"]) == (int)LanviRaControlType_Enum.Dynamic_Grid_RadioButton )
			{
				changesApplied = true;
				varProps["ControlType"] = (int)LanviRaControlType_Enum.Rating;
			}

			// Cleanup
			if ( changesApplied )
			{
				// These keys are removed only when a mapping was applied, and a key that is not
				// present is ignored.
				string[] toDelete = new[]
				{
					"DataSourceFrom", "DataProvider", "DataProviderParameters",
					"ControlItemValues", "ControlItemDescription",
					"DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier",
					"ControlWhere", "ControlRestrictedBy", "FilterOperator",
					"ControlSortDescription"
				};

				// ToArray takes a copy of the matching keys first, because removing entries while
				// enumerating the dictionary's own Keys would fail.
				foreach ( string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray() )
				{
					varProps.Remove(k);
				}
			}
		}

		// This matches the classic add row, except that the image takes its event, alternate text
		// and tooltip as attributes.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if ( settings.AddFilterActionImage == null )
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();
				attributes["alt"] = settings.AddFilterActionAlternateText;
				attributes["title"] = settings.AddFilterActionTooltip;
				attributes["eventGX"] = GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), attributes));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		#endregion

		// The closed and open class-name pairs are applied by the initialization, toggle and
		// saved-filter code to the header section and the text block, and must stay consistent
		// across them.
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

		// Both forms and the visibility code test this helper, so the empty-state text block
		// exists exactly when this returns true.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		private string GetControlInternalIdForFilterRow(int i)
		{
			// Per-row internal ids are suffixed with the 1-based row number. For example, row 2
			// gives "AdvancedFilterRow_2".
			return string.Format("AdvancedFilterRow_{0}", i);
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			// Doubled braces produce a literal "{InternalName}" placeholder. For example, row 2
			// gives "{InternalName}_AdvancedFilterRow2".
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
			// This id is shared by GetDynamicVariables, GetVariables and every piece of generated
			// code that reads a row's option.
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
			// The click event pattern attaches to the row's option combo variable, so changing
			// that combo raises this event.
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			// The quoted name pattern gives a user event per row, which GetMethod recognizes by
			// its internal id "DeleteRow_n".
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		internal int GetOptionalFilterCount()
		{
			// Every child counts as a row and as an option, so adding a child adds one row, one
			// option and its variables, controls and events.
			return Children.Count;
		}

		public override int GetHelpPageId()
		{
			return 20593;
		}
		#endregion


	}
}
