/*
 * Generates the runtime code and form markup for an advanced filters panel. The panel has one row
 * for each child node. Each row holds a delete action, a dropdown that chooses which child filter
 * the row shows, and one row-specific variable per child. The generated code shares three kinds of
 * state: EnabledFilters (the number of rows shown), FilterOption_i (the option chosen in row i,
 * with 0 meaning none) and SelectedOption (a scratch value). The BeforeStart code resets these and
 * redraws the panel. The Start code then adds a row for each child that already holds a value. The
 * add, delete and click events change the counters and then call ShowEnabledFilters, which refills
 * the combos and sets visibility. The grid refresh code copies the row values back into the
 * children's own variables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Controls ids

	// Each ControlDef, VariableDef and MethodDef attribute pairs a fixed id with a name pattern
	// that contains {InternalName}. The generator methods below look up the declared names by id
	// through GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId. Per-row items
	// are declared separately by the dynamic generators.
	[ControlDef(HeaderTextblockDesignerControlId, ControlType_Enum.Static,
		ControlVisibilityType_Enum.IdOnly, HeaderTextblockDesignerControlNamePattern, true)]
	[ControlDef(HeaderSectionDesignerControlId, ControlType_Enum.Static,
		ControlVisibilityType_Enum.IdOnly, HeaderSectionDesignerControlNamePattern, true)]
	#endregion

	#region Variables ids

	[VariableDef(EnabledFiltersDesignerVariableId,
		VariableVisibilityType_Enum.IdOnly, EnabledFiltersDesignerVariableNamePattern, true)]

	#endregion

	#region NodeDefinition

	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(Icons),
		InternalNameVisible = false)]
	#endregion

	#region Controls ids

	[ControlDef(EmptyStateTextblockDesignerControlId, ControlType_Enum.Static,
		ControlVisibilityType_Enum.IdOnly, EmptyStateTextblockDesignerControlNamePattern, true)]
	#endregion

	#region Methods ids

	[MethodDef(ToggleSectionDesignerMethodId, MethodType_Enum.Event,
		MethodVisibilityType_Enum.IdOnly, ToggleSectionDesignerMethodNamePattern, true)]
	[MethodDef(ShowEnabledFiltersDesignerMethodId, MethodType_Enum.Subroutine,
		MethodVisibilityType_Enum.IdOnly, ShowEnabledFiltersDesignerMethodNamePattern, true)]
	#endregion

	#region Variables ids

	[VariableDef(SelectedOptionDesignerVariableId,
		VariableVisibilityType_Enum.IdOnly, SelectedOptionDesignerVariableNamePattern, true)]

	#endregion

	#region Methods ids

	[MethodDef(AddFilterDesignerMethodId, MethodType_Enum.Event,
		MethodVisibilityType_Enum.IdOnly, AddFilterDesignerMethodNamePattern, true)]
	[MethodDef(AddSavedAdvancedFilterDesignerMethodId, MethodType_Enum.Subroutine,
		MethodVisibilityType_Enum.IdOnly, AddSavedAdvancedFilterDesignerMethodNamePattern, true)]
	#endregion

	#region Controls ids

	[ControlDef(AddActionDesignerControlId, ControlType_Enum.Static,
		ControlVisibilityType_Enum.IdOnly, AddActionDesignerControlNamePattern, true)]
	[ControlDef(ContainerTableDesignerControlId, ControlType_Enum.Static,
		ControlVisibilityType_Enum.IdOnly, ContainerTableDesignerControlNamePattern, true)]
	[ControlDef(GroupDesignerControlId, ControlType_Enum.Static, ControlVisibilityType_Enum.IdOnly,
		GroupDesignerControlNamePattern, true)]
	[ControlDef(GroupInnerTableDesignerControlId, ControlType_Enum.Static,
		ControlVisibilityType_Enum.IdOnly,
		GroupInnerTableDesignerControlNamePattern, true)]
	#endregion
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator,
		IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		#region Designer ids

		// These id and pattern pairs back the attributes above. Event patterns are quoted 'E_...'
		// names, while control and variable patterns are bare names. AddFilterDesignerMethodId is
		// "Add" even though its pattern ends in AddFilter, so callers must look it up through the
		// constant and not through a spelled-out name.
		public const string HeaderTextblockDesignerControlId = "HeaderTextblock";
		public const string HeaderTextblockDesignerControlNamePattern = "{InternalName}_HeaderTextblock";
		public const string HeaderSectionDesignerControlId = "HeaderSection";
		public const string HeaderSectionDesignerControlNamePattern = "{InternalName}_HeaderSection";
		public const string EnabledFiltersDesignerVariableId = "EnabledFilters";
		public const string EnabledFiltersDesignerVariableNamePattern = "{InternalName}_EnabledFilters";
		public const string EmptyStateTextblockDesignerControlId = "EmptyStateTextblock";
		public const string EmptyStateTextblockDesignerControlNamePattern = "{InternalName}_EmptyStateTextblock";
		public const string ToggleSectionDesignerMethodId = "ToggleSection";
		public const string ToggleSectionDesignerMethodNamePattern = "'E_{InternalName}_ToggleSection'";
		public const string ShowEnabledFiltersDesignerMethodId = "ShowEnabledFilters";
		public const string ShowEnabledFiltersDesignerMethodNamePattern = "'E_{InternalName}_ShowEnabledFilters'";
		public const string SelectedOptionDesignerVariableId = "SelectedOption";
		public const string SelectedOptionDesignerVariableNamePattern = "{InternalName}_SelectedOption";
		public const string AddFilterDesignerMethodId = "Add";
		public const string AddFilterDesignerMethodNamePattern = "'E_{InternalName}_AddFilter'";
		public const string AddSavedAdvancedFilterDesignerMethodId = "AddSavedAdvancedFilter";
		public const string AddSavedAdvancedFilterDesignerMethodNamePattern = "'E_{InternalName}_AddSavedFilter'";
		public const string AddActionDesignerControlId = "AddAction";
		public const string AddActionDesignerControlNamePattern = "{InternalName}_AddAction";
		public const string ContainerTableDesignerControlId = "ContainerTable";
		public const string ContainerTableDesignerControlNamePattern = "{InternalName}_ContainerTable";
		public const string GroupDesignerControlId = "Group";
		public const string GroupDesignerControlNamePattern = "{InternalName}_ContainerGroup";
		public const string GroupInnerTableDesignerControlId = "GroupInnerTable";
		public const string GroupInnerTableDesignerControlNamePattern = "{InternalName}_GroupInnerTable";

		#endregion

		#region Properties

		/// <summary>
		/// Title of the filters group.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		public string Title
		{
			get
			{
				// Read from the node's property bag. GetDefaultValue below supplies a default for
				// this name from the designer settings.
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}

		/// <summary>
		/// Text to be displayed when there are no filters.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		public string EmptyStateText
		{
			get
			{
				// A null or empty value removes the empty-state textblock from both forms and from
				// the visibility code, through HasEmptyStateText.
				return GetPropertyValue<string>("EmptyStateText");
			}
			set
			{
				SetPropertyValue("EmptyStateText", value);
			}
		}
		#endregion

		#region INodeGetDefaultValue members

		/// <summary>
		/// See <see cref="INodeGetDefaultValue"/> class.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="properties"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only EmptyStateText and Title have defaults, and each is read from
			// WebPanelDesignerSettings. The method reports success only when the setting is not
			// null, so a null setting leaves the property without a default. Any other name gives
			// value null and returns false.
			if (propertyName == "EmptyStateText")
			{
				value = ((WebPanelDesignerSettings)(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()))
						.AdvancedFiltersEmptyStateText;
				return value != null;
			}
			else
				if (propertyName == "Title")
				{
					value = ((WebPanelDesignerSettings)(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()))
						.AdvancedFiltersTitle;
					return value != null;
				}
			value = null;
			return false;
		}
		#endregion

		#region BaseDesignerNode Overriden Methods

		/// <summary>
		/// See <see cref="BaseDesignerNode"/> class.
		/// </summary>
		/// <param name="output"></param>
		/// <returns></returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The node is valid only on a form with Smooth UX and only outside an SDT grid. Each
			// failure adds a warning positioned at this node and returns false at once, so the
			// grid check runs only after the first check passes.
			if ((!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX()))
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning,
					new FormDesignerPosition(this)));
				return false;
			}
			// This check assumes the node sits under a BaseGridNode. The delete event also relies
			// on that same parent.
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}
		#endregion

		#region IDynamicVariablesGenerator members

		/// <summary>
		/// See <see cref="IDynamicVariablesGenerator"/> class.
		/// </summary>
		/// <returns></returns>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// Declares one option variable per row, for rows 1 to the child count. With 3 children
			// this gives ids FilterOption_1 to FilterOption_3 with names
			// {InternalName}_FilterOption1 to 3. These are the dropdowns that record which child
			// each row shows.
			var variablesInfo = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				variablesInfo.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i),
					VariableVisibilityType_Enum.IdOnly, GetVariableNamePatternForFilterOption(i), true));
			}
			return variablesInfo;
		}

		/// <summary>
		/// See <see cref="IVariablesGenerator"/> class.
		/// </summary>
		/// <param name="varPart"></param>
		/// <returns></returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// A node with no children yields no variables, which matches the other generators that
			// emit nothing when the node is empty.
			if (this.Children.Count <= 0)
				yield break;

			// EnabledFilters counts the visible rows. SelectedOption carries a chosen option into
			// AddSavedAdvancedFilter and keeps a row's choice while its combo is refilled.
			yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC },
				EnabledFiltersDesignerVariableId);

			yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC },
				SelectedOptionDesignerVariableId);

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				// Each row's option is numeric and shown as a dropdown. Value 0 means no filter is
				// chosen, and value j+1 selects the child at position j.
				Variable filterOption = new Variable(varPart) { Type = eDBType.NUMERIC };
				filterOption.SetPropertyValue("ControlType", (int)LanviRaControlType_Enum.DropDown);
				yield return new FormVariable(filterOption, GetVariableInternalIdForFilterOption(i));
			}
		}
		#endregion

		#region IDynamicMethodsGenerator members

		/// <summary>
		/// See <see cref="IDynamicMethodsGenerator"/> class.
		/// </summary>
		/// <returns></returns>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			// Row i gets two events: a quoted delete event 'E_{InternalName}_DeleteRow{i}' and the
			// Click event of that row's option variable. GetMethod below maps their ids back to
			// code.
			var methodsInfo = new Collection<MethodDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				methodsInfo.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event,
					MethodVisibilityType_Enum.IdOnly, GetEventNamePatternForDeleteEvent(i), true));
				methodsInfo.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event,
					MethodVisibilityType_Enum.IdOnly, GetEventNamePatternForClickEvent(i), true));
			}

			return methodsInfo;
		}

		/// <summary>
		/// See <see cref="IMethodsGenerator"/> class.
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		public override string GetMethod(MethodDefAttribute method)
		{
			// Dynamic ids are matched by scanning every row. A delete event needs its row number,
			// but every click event produces the same body. Ids that match no row, such as the
			// static methods declared by attribute, go to the base implementation.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
					return GenerateDeleteFilterRowEvent(i);

				if (method.InternalId == GetEventInternalIdForClickEvent(i))
					return GenerateFilterOptionClickEvent();
			}
			return base.GetMethod(method);
		}

		/// <summary>
		/// See <see cref="IMethodsGenerator"/> class.
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		public string GetMethodParameters(MethodDefAttribute method) => null;

		/// <summary>
		/// See <see cref="IMethodsGenerator"/> class.
		/// </summary>
		/// <param name="methodDef"></param>
		/// <returns></returns>
		public bool KeepUserParameters(MethodDefAttribute methodDef) => false;
		#endregion

		#region Events generation

		/// <summary>
		/// Generates the code to be included in CustRefresh Grid event
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			// First clears every child's own variable: booleans become False and all other types
			// get SetEmpty(). A child with no BasedOn counts as non-boolean. Then, for each row, a
			// Do Case on that row's option copies the row's variable into the child it selects.
			// Example: with children A and B and row 2 set to 2, B takes the value of its row-2
			// variable. A row whose option is 0 matches no case and copies nothing.
			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
			VariableNode[] varsToReset = optionalFilters;

			foreach (VariableNode varToReset in varsToReset)
			{
				if (varToReset.BasedOn != null && varToReset.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
				{
					sb.AppendLine("&" + varToReset.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + varToReset.GetEffectiveVariableName() + ".SetEmpty()");
				}
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode filter = optionalFilters[j];
					// Option values are 1-based positions in child order. Every generator here
					// numbers children in the order GetChildrenByType returns them, so that order
					// must stay the same across all of them.
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + filter.GetEffectiveVariableName() + " = &" +
						filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		/// <summary>
		/// Generates the code to be included in the BeforeStart event
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			// Starts with zero visible rows and runs ShowEnabledFilters to build the combos and
			// visibility. Then it zeroes every FilterOption_i. With no children it emits nothing.
			if (this.Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId(AdvancedFilters.EnabledFiltersDesignerVariableId) + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId(AdvancedFilters.ShowEnabledFiltersDesignerMethodId));

				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The panel starts collapsed unless the start state is Expanded. Collapsing hides
				// the inner table and switches the header section and textblock to the closed
				// theme classes. Without collapsible filters the markup has no header section, so
				// these lines are skipped.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState !=
					CollapsibleAdvancedFiltersStartState_Enum.Expanded)
				{
					sb.AppendLine(GetControlNameFromId(AdvancedFilters.GroupInnerTableDesignerControlId) + ".Visible = False");
					sb.AppendLine(GetControlNameFromId(AdvancedFilters.HeaderSectionDesignerControlId) + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId(AdvancedFilters.HeaderTextblockDesignerControlId) + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
				}
			}
		}

		/// <summary>
		/// Generates the code to be included in the Start event
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			// For each child whose variable is not empty when this code runs, it sets
			// SelectedOption to that child's 1-based position and calls AddSavedAdvancedFilter,
			// which adds a row preset to that child. Rows therefore appear in child order. Unlike
			// the BeforeStart code, this runs with no children too, but then it emits only a blank
			// line.
			sb.AppendLine();
			VariableNode[] children = GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < children.Length; i++)
			{
				VariableNode child = children[i];
				sb.AppendLine("If not &" + child.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(AdvancedFilters.SelectedOptionDesignerVariableId), i + 1));
				sb.AppendLine("Do " + GetEventNameFromId(AdvancedFilters.AddSavedAdvancedFilterDesignerMethodId));
				sb.AppendLine("EndIf");
			}
		}

		/// <summary>
		/// See <see cref="IMethodsGenerator"/> class.
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer(AdvancedFilters.ShowEnabledFiltersDesignerMethodId)]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			// Rebuilds the panel from EnabledFilters and the FilterOption_i values in three
			// passes, and the order of the passes matters. First each row's combo is refilled.
			// Next the right number of rows is shown. Last, each row shows only the variable its
			// option selects. Returns null when the node has no children.
			if (this.Children.Count > 0)
			{
				VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
				StringBuilder sb = new StringBuilder();
				AppendFilterOptionVariableInitialization(sb, optionalFilters);

				AppendFilterRowVisibilityInitialization(sb);
				
				AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
				return sb.ToString();
			}
			return null;
		}

		// For row i, the combo is cleared and refilled with an empty item 0 plus every child not
		// already chosen in rows 1 to i-1, so no filter can be picked twice. The row's current
		// choice is saved into SelectedOption before Clear() removes it. It is written back
		// afterwards, unless an earlier row now holds the same option, in which case the row
		// resets to 0.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOptionName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				string selectedOptionName = GetVariableNameFromId(SelectedOptionDesignerVariableId);

				sb.AppendLine("&" + selectedOptionName + " = &" + filterOptionName);
				sb.AppendLine("&" + filterOptionName + ".Clear()");
				// The empty item has key 0 and uses the configured empty text, matching the 0 that
				// the add, delete and init code put in a row that has no choice.
				sb.AppendLine("&" + filterOptionName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// Row 1 has no earlier rows, so it lists every child with no condition. Later
					// rows guard each item.
					if (i != 1)
					{
						string[] optionNotUsedInPreviousRows = new string[i - 1];
						for (int k = 1; k < i; k++)
						{
							// Example for row 3 and child position 0: this emits "If &<row 1
							// option> <> 1 and &<row 2 option> <> 1" around AddItem(1, ...).
							optionNotUsedInPreviousRows[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", optionNotUsedInPreviousRows));
					}

					// Item value j+1 is paired with the child's Description as its display text.
					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, j + 1, optionalFilters[j].Description));

					if (i != 1)
						sb.AppendLine("EndIf");
				}

				if (i != 1)
				{
					string[] selectedOptionIsFree = new string[i - 1];
					for (int k = 1; k < i; k++)
					{
						// The restored choice must differ from every earlier row's option.
						// Otherwise the Else branch below sets the row to 0.
						selectedOptionIsFree[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + selectedOptionName;
					}
					sb.AppendLine("If " + string.Join(" and ", selectedOptionIsFree));
				}

				sb.AppendLine("&" + filterOptionName + " = &" + selectedOptionName);

				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + filterOptionName + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one case for each possible EnabledFilters value from 0 through the count,
		// inclusive. Case i shows rows 1 to i, shows the empty-state text only when i is 0, and
		// hides the add action once i equals the count. Example with 2 children and EnabledFilters
		// 1: row 1 is visible, row 2 is hidden, the empty text is hidden and the add action is
		// visible.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");

			for (int i = 0; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(AdvancedFilters.EnabledFiltersDesignerVariableId), i));
				if (HasEmptyStateText())
				{
					// bool.ToString() yields True or False, which the generated code reads as its
					// boolean literals.
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(AdvancedFilters.EmptyStateTextblockDesignerControlId), (i == 0).ToString()));
				}
				for (int j = 1; j <= GetOptionalFilterCount(); j++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(AdvancedFilters.AddActionDesignerControlId),
					(GetOptionalFilterCount() != i).ToString()));
			}
			sb.AppendLine("EndCase");
		}

		// For each row, this hides every child's variable for that row. A Do Case on the row's
		// option then reloads items for the chosen child and shows only that child's variable.
		// Option 0 matches no case, so the row shows only its combo.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				VariableNode[] variables = optionalFilters;
				foreach (VariableNode var in variables)
				{
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode var = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					AppendRefreshFilterDynamicContent(var, i, sb);
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		// Only children whose ControlInfoNode is a ComboBox or TextBlock get their item list
		// rebuilt for each row. Other children return here with no output.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode ci = var.GetChildByType<ControlInfoNode>();
			if (ci == null)
				return;

			if (ci.ControlType != LanviRaControlType_Enum.ComboBox && ci.ControlType != LanviRaControlType_Enum.TextBlock)
				return;

			// The emitted code saves the row value into the child's own variable, refills the row
			// variable's items, and then restores the value from the child's variable. The child's
			// variable is overwritten along the way.
			string optionalFilterName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalFilterName);
			sb.AppendLine("&" + optionalFilterName + ".Clear()");
			if (ci.EmptyItem)
			{
				// The empty item's key is nullvalue of the row variable, so it matches that
				// variable's own empty value.
				sb.AppendLine("&" + optionalFilterName + ".AddItem(nullvalue(&" + optionalFilterName + "), \"" + ci.EmptyItemText + "\")");
			}

			Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = ci.DataSourceFrom;
			if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute valuesAttribute = ci.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descriptionsAttribute = ci.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				// The attributes source becomes a For Each over the descriptions attribute. It is
				// ordered by description when SortDescriptions is set, and gets one where line for
				// each non-blank, semicolon-separated condition. Example: "A > 1; ; B = 2" yields
				// two where lines.
				sb.AppendLine("For Each");
				if (ci.SortDescriptions)
				{
					sb.AppendLine("order " + descriptionsAttribute.Name);
				}
				if (ci.Conditions != null && ci.Conditions.Data != null)
				{
					foreach (string condition in ci.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine("where " + condition);
					}
				}

				// A non-string description is wrapped in ToString(), so the text passed to AddItem
				// is always a string.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAttribute.Type))
				{
					sb.AppendLine("&" + optionalFilterName + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + optionalFilterName + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Provider)
			{
				// The provider source loads the data provider and its output SDT. It finds the
				// top-level SDT item whose name matches DataProviderItemDescriptions, ignoring
				// case, but only to learn its type for the same ToString() choice.
				DataProvider dp = (DataProvider)ci.DataProvider.GetKBObject(FormDesignerPart.Model);
				string dataProviderItemVariableName = ci.GetVariableNameFromId("DataProviderSdtItem");

				SDT outputSdt = ((PropertiesObject)dp).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)((IEnumerable<IStructureItem>)outputSdt.SDTStructure.Root.Items)
					.FirstOrDefault(i => i.Name.ToLower() == ci.DataProviderItemDescriptions.ToLower());

				if (ci.Parameters != null && ci.Parameters.Data != null)
				{
					// The loop variable is the one the ControlInfoNode declares under id
					// DataProviderSdtItem. The parameter text is passed trimmed when it is
					// present; otherwise the call has empty parentheses.
					sb.AppendLine("For &" + dataProviderItemVariableName + " in " + dp.Name + "(" + ci.Parameters.Data.Trim() + ")");
				}
				else
				{
					sb.AppendLine("For &" + dataProviderItemVariableName + " in " + dp.Name + "()");
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtItem.Type))
				{
					sb.AppendLine("&" + optionalFilterName + ".AddItem(&" + dataProviderItemVariableName + "." + ci.DataProviderItemValues + ",&" + dataProviderItemVariableName + "." + ci.DataProviderItemDescriptions + ")");
				}
				else
				{
					sb.AppendLine("&" + optionalFilterName + ".AddItem(&" + dataProviderItemVariableName + "." + ci.DataProviderItemValues + ",&" + dataProviderItemVariableName + "." + ci.DataProviderItemDescriptions + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}

			sb.AppendLine("&" + optionalFilterName + " = &" + var.GetEffectiveVariableName());
		}

		/// <summary>
		/// See <see cref="IMethodsGenerator"/> class.
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer(AdvancedFilters.AddFilterDesignerMethodId)]
		public string GenerateAddFilterEvent()
		{
			// Case i, for 0 to count-1, means i rows are shown. It shows one more row, sets that
			// row's option to 0, and clears every child's variable for the new row (False for
			// booleans, SetEmpty otherwise). Example with 3 children and EnabledFilters 1: it
			// becomes 2, row 2's option becomes 0 and each child's row-2 variable is cleared. A
			// redraw follows.
			if (this.Children.Count <= 0)
				return null;

			int optFiltersCount = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			
			sb.AppendLine("Do Case");
			for (int i = 0; i < optFiltersCount; i++)
			{
				sb.AppendLine($"Case &{GetVariableNameFromId(EnabledFiltersDesignerVariableId)} = {i}");
				sb.AppendLine($"&{GetVariableNameFromId(EnabledFiltersDesignerVariableId)} = {i + 1}");
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = 0");
				foreach (VariableNode v in GetChildrenByType<VariableNode>())
				{
					if (v.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
					{
						sb.AppendLine($"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
						continue;
					}

					sb.AppendLine($"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
				}
			}
			// When all rows are already shown, EnabledFilters stays pinned at the count and no row
			// is reset.
			sb.AppendLine($"Case &{GetVariableNameFromId(EnabledFiltersDesignerVariableId)} >= {optFiltersCount}");
			sb.AppendLine($"&{GetVariableNameFromId(EnabledFiltersDesignerVariableId)} = {optFiltersCount}");
			sb.AppendLine("EndCase");

			sb.AppendLine("Do " + GetEventNameFromId(AdvancedFilters.ShowEnabledFiltersDesignerMethodId));
			
			return sb.ToString();
		}

		/// <summary>
		/// See <see cref="IMethodsGenerator"/> class.
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer(AdvancedFilters.AddSavedAdvancedFilterDesignerMethodId)]
		public string GenerateAddSavedFilterSubroutine()
		{
			// Has the same shape as the add event, but sets the new row's option from
			// SelectedOption. A nested Do Case then copies the chosen child's current value into
			// that child's variable for the new row. The Start code sets SelectedOption before
			// each call.
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int optFiltersCount = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();

			// Expands the panel when the start state is Collapsed, so a row added from an existing
			// value is visible.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState ==
				CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
			{
				sb.AppendLine(GetControlNameFromId(AdvancedFilters.GroupInnerTableDesignerControlId) + ".Visible = True");
				sb.AppendLine(GetControlNameFromId(AdvancedFilters.HeaderSectionDesignerControlId) + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId(AdvancedFilters.HeaderTextblockDesignerControlId) + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}

			sb.AppendLine("Do Case");
			for (int i = 0; i < optFiltersCount; i++)
			{
				sb.AppendLine($"Case &{GetVariableNameFromId(EnabledFiltersDesignerVariableId)} = {i}");
				sb.AppendLine($"&{GetVariableNameFromId(EnabledFiltersDesignerVariableId)} = {i + 1}");
				sb.AppendLine($"&{GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))} = &{GetVariableNameFromId(SelectedOptionDesignerVariableId)}");
				foreach (VariableNode v in GetChildrenByType<VariableNode>())
				{
					if (v.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.BOOLEAN)
					{
						sb.AppendLine($"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))}.SetEmpty()");
						continue;
					}

					sb.AppendLine($"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))} = False");
				}

				sb.AppendLine("Do Case");
				// The option counter starts at 1 in child order, the same numbering the combos
				// use.
				int option = 1;
				foreach (VariableNode v in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine($"Case &{GetVariableNameFromId(SelectedOptionDesignerVariableId)} = {option}");
					sb.AppendLine($"&{v.GetVariableNameFromId(v.GetVariableInternalIdForOptionalFilter(i + 1))} = &{v.GetEffectiveVariableName()}");
					option++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine($"Case &{GetVariableNameFromId(EnabledFiltersDesignerVariableId)} >= {optFiltersCount}");
			sb.AppendLine($"&{GetVariableNameFromId(EnabledFiltersDesignerVariableId)} = {optFiltersCount}");
			sb.AppendLine("EndCase");

			sb.AppendLine("Do " + GetEventNameFromId(AdvancedFilters.ShowEnabledFiltersDesignerMethodId));

			return sb.ToString();
		}

		/// <summary>
		/// Generates the method that removes the filter line if the 'delete filter' action is clicked.
		/// </summary>
		/// <param name="row">Row of the action that was clicked.</param>
		/// <returns></returns>
		private string GenerateDeleteFilterRowEvent(int row)
		{
			// Deleting row r shifts every later row up by one. For i from r to count-1, row i
			// takes row i+1's option and every child's row-(i+1) value. The last row is then
			// cleared: option 0, and False or empty for each variable. Example with 3 rows and r =
			// 2: row 2 takes row 3, then row 3 is cleared. Deleting the last row skips the loop
			// and only clears it.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("&" + GetVariableNameFromId(EnabledFiltersDesignerVariableId) + " -= 1");
			int optFiltersCount = GetOptionalFilterCount();
			for (int i = row; i < optFiltersCount; i++)
			{
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" +
					GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)));

				foreach (VariableNode child in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine("&" + child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i)) + " = &" +
						child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1)));
				}
			}
			sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(optFiltersCount)) + " = 0");

			foreach (VariableNode curVar in GetChildrenByType<VariableNode>())
			{
				if (curVar.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.BOOLEAN)
					sb.AppendLine("&" + curVar.GetVariableNameFromId(curVar.GetVariableInternalIdForOptionalFilter(optFiltersCount)) + " = False");
				else
					sb.AppendLine("&" + curVar.GetVariableNameFromId(curVar.GetVariableInternalIdForOptionalFilter(optFiltersCount)) + ".SetEmpty()");
			}

			// The redraw runs after the shift. Then the builder goes to the parent grid's
			// AppendGridRefreshCallAfterFilterChange so the grid can append its own code.
			sb.AppendLine("Do " + GetEventNameFromId(AdvancedFilters.ShowEnabledFiltersDesignerMethodId));
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		/// <summary>
		/// Generates the event that toggles the filters type.
		/// </summary>
		/// <returns></returns>
		private string GenerateFilterOptionClickEvent()
		{
			// A change in a row's combo needs only a redraw. ShowEnabledFilters refills the later
			// rows' combos and shows the variable for the new choice.
			return "Do " + GetEventNameFromId(AdvancedFilters.ShowEnabledFiltersDesignerMethodId);
		}

		/// <summary>
		/// Generates the event that toggles the panel that contains the filters.
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer(AdvancedFilters.ToggleSectionDesignerMethodId)]
		public string GenerateToggleSectionEvent()
		{
			// Flips the inner table's visibility and switches the header section and textblock
			// between the open and closed theme classes. Returns null when collapsible filters are
			// off, because the markup then has no clickable header.
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();

				sb.AppendLine("If " + GetControlNameFromId(AdvancedFilters.GroupInnerTableDesignerControlId) + ".Visible = True");

				sb.AppendLine(GetControlNameFromId(AdvancedFilters.GroupInnerTableDesignerControlId) + ".Visible = False");
				sb.AppendLine(GetControlNameFromId(AdvancedFilters.HeaderSectionDesignerControlId) + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId(AdvancedFilters.HeaderTextblockDesignerControlId) + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());

				sb.AppendLine("Else");

				sb.AppendLine(GetControlNameFromId(AdvancedFilters.GroupInnerTableDesignerControlId) + ".Visible = True");
				sb.AppendLine(GetControlNameFromId(AdvancedFilters.HeaderSectionDesignerControlId) + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId(AdvancedFilters.HeaderTextblockDesignerControlId) + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());

				sb.AppendLine("EndIf");

				return sb.ToString();
			}
			return null;
		}
		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// See <see cref="IWebFormGenerator"/> class.
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns></returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Emits a group titled with Title that holds the inner table. The table has an
			// optional empty-state row, one row per child and the add action row. Every row is
			// always rendered, and the ShowEnabledFilters code hides the extra rows at runtime.
			// This form has no collapsible header. Nothing is emitted when the node has no
			// children.
			if (this.Children.Count <= 0)
				return string.Empty;

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();

			sb.Append(WebForm.BeginGroup(GetControlNameFromId(GroupDesignerControlId), settings.AdvancedFilterGroupClass, Title));
			sb.Append(WebForm.BeginTable(GetControlNameFromId(AdvancedFilters.GroupInnerTableDesignerControlId), null));

			if (HasEmptyStateText())
			{
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());

				sb.Append(WebForm.TextBlock(GetControlNameFromId(AdvancedFilters.EmptyStateTextblockDesignerControlId),
					settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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
		#endregion


		#region Html form generation

		// Each row is a nested table named by its row number. It holds a delete action wired to
		// row i's delete event, then the row's option combo, then one cell per child with that
		// child's row-i variable and its label hidden.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)),
				settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());

			sb.Append(WebForm.BeginTableCell());
			// An image is used when one is configured, with its alternate text passed as the alt
			// property. Otherwise a captioned button is used.
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(),
					GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, properties));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption,
					GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.BeginTableCell());
			Dictionary<string, object> comboProperties = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
				settings.AdvancedFilterComboClass, null, comboProperties));
			sb.Append(WebForm.EndTableCell());

			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				// Combo and textblock children are declared as plain controls here, because the
				// generated code fills their items for each row.
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)),
					null, null, varProps));
				sb.Append(WebForm.EndTableCell());
			}

			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Uses the same image-or-button choice, wired to the add event. The visibility code hides
		// this control once every row is shown.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = settings.AddFilterActionAlternateText;
				
				sb.Append(WebForm.Image(GetControlNameFromId(AdvancedFilters.AddActionDesignerControlId),
					settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(),
					GetEventNameFromId(AdvancedFilters.AddFilterDesignerMethodId), settings.AddFilterActionTooltip, properties));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(AdvancedFilters.AddActionDesignerControlId),
					settings.AddFilterActionClass, settings.AddFilterActionCaption,
					GetEventNameFromId(AdvancedFilters.AddFilterDesignerMethodId), null));
			}
			
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}


		#endregion

		#region IDynamicControlsGenerator members

		/// <summary>
		/// See <see cref="IDynamicControlsGenerator"/> class.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			// For each row, declares the row table AdvancedFilterRow_i and its delete action
			// DeleteAction_i. These names must match what the form builders and the visibility
			// code use.
			var controlsInfo = new Collection<ControlDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				controlsInfo.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.IdOnly,
					GetControlNamePatternForFilterRow(i), true));
				controlsInfo.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.IdOnly,
					GetControlNamePatternForDeleteAction(i), true));
			}

			return controlsInfo;
		}
		#endregion

		#region IAbstractWebFormGenerator
		/// <summary>
		/// See <see cref="IAbstractWebFormGenerator"/> class.
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns></returns>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// With collapsible filters, the content sits in a container table whose first row
			// holds a header section. That section contains a textblock wired to ToggleSection,
			// with its text taken from the settings' AdvancedFiltersTitle rather than from Title.
			// The header starts in the open classes, and the BeforeStart code closes it when
			// needed. Without collapsible filters the content goes into a group titled with Title.
			if (this.Children.Count <= 0)
				return string.Empty;

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder sb = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(AdvancedFilters.ContainerTableDesignerControlId), null));

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(AdvancedFilters.HeaderSectionDesignerControlId), GetOpenHeaderSectionClass()));

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> linkProps = new Dictionary<string, object>();
				linkProps["Event"] = GetEventNameFromId(ToggleSectionDesignerMethodId);

				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(AdvancedFilters.HeaderTextblockDesignerControlId), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, linkProps));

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
				sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId(GroupDesignerControlId), settings.AdvancedFilterGroupClass, Title));

				AppendAdvancedFiltersContent(settings, sb);

				sb.Append(WebLayoutHelper.EndGroup());
			}

			return sb.ToString();
		}

		// The inner table's name is the control that the toggle, start and saved-filter code show
		// and hide. Its rows match those of GetWebForm.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(AdvancedFilters.GroupInnerTableDesignerControlId), null));

			if (HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(AdvancedFilters.EmptyStateTextblockDesignerControlId),
					settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

		// Builds the same row as the HTML builder. Here the image's event and tooltip travel in
		// the property bag under eventGX and title, and the combo also gets labelPosition None.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)),
				settings.AdvancedFilterRowClass));

			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));

				properties["alt"] = settings.RemoveFilterActionAlternateText;
				properties["title"] = settings.RemoveFilterActionTooltip;
		
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), properties));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption,
					GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			
			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> labelPosition = new Dictionary<string, object>();
			labelPosition["labelPosition"] = "None";

			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)),
				settings.AdvancedFilterComboClass, string.Empty, null, labelPosition));
			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";

				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)),
					null, String.Empty, null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Rewrites the child's properties so its row variable becomes a plain control. ComboBox
		// becomes DropDown, TextBlock becomes Edit, and the data-source keys are removed. Other
		// control types pass through unchanged.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool modified = false;
				if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.ComboBox)
				{
					modified = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.DropDown;
				}
				if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.TextBlock)
				{
					modified = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.Edit;
				}

				if (modified)
				{
					string[] toDelete = new string[] 
					{ "DataSourceFrom", "DataProvider", "DataProviderParameters",
						"ControlItemValues", "ControlItemDescription",
						"DPItemValuesFieldSpecifier",
						"DPItemDescriptionFieldSpecifier",
						"ControlWhere", "ControlRestrictedBy",
						"FilterOperator", "ControlSortDescription" };
					// The matching keys are collected with ToArray before any are removed, because
					// a Dictionary cannot change while it is being enumerated.
					foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray()) {
						varProps.Remove(k);
					}
				}

			}
		}



		// Builds the same add row as the HTML builder. For the image, the alt text, tooltip and
		// event all travel in the property bag.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = settings.AddFilterActionAlternateText;
				properties["title"] = settings.AddFilterActionTooltip;
				properties["eventGX"] = GetEventNameFromId(AdvancedFilters.AddFilterDesignerMethodId);

				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(AdvancedFilters.AddActionDesignerControlId),
					settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), properties));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(AdvancedFilters.AddActionDesignerControlId),
					settings.AddFilterActionClass, settings.AddFilterActionCaption,
					GetEventNameFromId(AdvancedFilters.AddFilterDesignerMethodId), null));
			}
			
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		#endregion

		#region Helper methods

		private string GetClosedHeaderTextblockClass()
		{
			// The open and closed class pairs are applied by the toggle, start and saved-filter
			// code. The abstract markup starts with the open pair.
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
			// Decides both whether the empty-state row is rendered and whether visibility code is
			// emitted for it. Both uses go through this method so that they stay in step.
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		/// <summary>
		/// Gets the internal id for a filter row I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetControlInternalIdForFilterRow(int i)
		{
			// Per-row ids and patterns take a 1-based row number. Row 2 gives id
			// AdvancedFilterRow_2.
			return string.Format("AdvancedFilterRow_{0}", i);
		}

		/// <summary>
		/// Gets the name pattern for a filter row I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetControlNamePatternForFilterRow(int i)
		{
			// The doubled braces are string.Format escapes, so row 2 yields the pattern
			// {InternalName}_AdvancedFilterRow2 with a literal {InternalName}.
			return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
		}

		/// <summary>
		/// Gets the internal id for delete action I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetControlInternalIdForDeleteAction(int i)
		{
			return string.Format("DeleteAction_{0}", i);
		}

		/// <summary>
		/// Gets the name pattern for delete action I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetControlNamePatternForDeleteAction(int i)
		{
			return string.Format("{{InternalName}}_DeleteAction{0}", i);
		}

		/// <summary>
		/// Gets the internal id for a variable option I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetVariableInternalIdForFilterOption(int i)
		{
			return string.Format("FilterOption_{0}", i);
		}

		/// <summary>
		/// Gets the name pattern for a variable option I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetVariableNamePatternForFilterOption(int i)
		{
			return string.Format("{{InternalName}}_FilterOption{0}", i);
		}

		/// <summary>
		/// Gets the internal id for a click event of filter option I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetEventInternalIdForClickEvent(int i)
		{
			return string.Format("FilterOption{0}_Click", i);
		}

		/// <summary>
		/// Gets the name pattern for a click event of filter option I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetEventNamePatternForClickEvent(int i)
		{
			// Unlike the quoted 'E_...' events, this is the Click event of the row's option
			// variable, written with the & variable prefix.
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		/// <summary>
		/// Gets the internal id for a delete event of row I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		/// <summary>
		/// Gets the name pattern for a delete event of row I (I starts from 1)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetEventNamePatternForDeleteEvent(int i)
		{
			// Delete events use the same quoted 'E_...' form as the static events, with the row
			// number appended.
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		/// <summary>
		/// Retrieves the number of options to show for this filter
		/// </summary>
		/// <returns></returns>
		internal int GetOptionalFilterCount()
		{
			// The row count is the number of children of any type, but options are numbered over
			// the VariableNode children only. Row numbers and option numbers line up only when
			// every child is a VariableNode.
			return this.Children.Count;
		}

		/// <summary>
		/// See <see cref="BaseDesignerNode"/> class.
		/// </summary>
		/// <returns></returns>
		public override int GetHelpPageId()
		{
			return 20593;
		}
		#endregion
	}
}
