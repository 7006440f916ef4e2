/*
 * Generates a designer node for a grid's Advanced Filters panel: a set of optional filter rows,
 * each with a combo to pick one of the node's filter variables, a delete action and one input per
 * filter variable, of which only the picked one is shown. The number of rows equals the node's
 * child count, and each row gets numbered controls, variables and events whose internal ids are
 * later turned into names when emitting event code and both form layouts. Runtime state lives in
 * generated variables: EnabledFilters counts visible rows, FilterOption_i holds the 1-based index
 * of the filter chosen in row i (0 for none), and SelectedOption carries a value between
 * subroutines. The Add, AddSaved, Delete and Click handlers change that state and then run
 * ShowEnabledFilters, which rebuilds combo items, row visibility and input visibility from it. The
 * internal Append* methods emit code for the enclosing grid around loading a saved grid state and
 * before a refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using WebForm = Artech.Genexus.Common.Helpers.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The node that contains all properties of the panel, and the interactions between them, to provide Advanced Filters to the final user.
	/// 
	/// When implementing the different interface methods, we declare a number of "Keep this node together" sections. Within those sections
	/// the order that we declared there must be kept consistent (this is particularly important for the AbstractWebForm method).
	/// The reason is that everything that is generated there will be put in a FormSubSection, and it is expected that each of those sections will occupy
	/// a given position in the lines of the Web Form. The node expects the FormSubSections to span over a given set of lines
	/// that will vary, but we can't go back and forth once we have move forward, we need to have a sequential ordering on the Web Form.
	/// 
	/// "Keep this node together" sections:
	/// 1) GetDynamicControls, GetDynamicVariables, GetDynamicMethods
	/// 2) AbstractWebForm
	/// 3) WebForm
	/// </summary>
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[MethodDef(MethodDefAttribute_InternalId_ToggleSection, MethodType_Enum.Handler, MethodVisibilityType_Enum.Public, MethodDefAttribute_InternalName_ToggleSection, true)]
	[MethodDef(MethodDefAttribute_InternalId_AddSavedFilter, MethodType_Enum.OnDemand, MethodVisibilityType_Enum.Public, MethodDefAttribute_InternalName_AddSavedFilter, true)]
	[MethodDef(MethodDefAttribute_InternalId_ShowEnabledFilters, MethodType_Enum.OnDemand, MethodVisibilityType_Enum.Public, MethodDefAttribute_InternalName_ShowEnabledFilters, true)]
	[MethodDef(MethodDefAttribute_InternalId_Add, MethodType_Enum.Handler, MethodVisibilityType_Enum.Public, MethodDefAttribute_InternalName_AddFilter, true)]
	[ControlDef(ControlDefAttribute_InternalId_HeaderSection, ControlType_Enum.Group, ControlVisibilityType_Enum.Public, ControlDefAttribute_InternalName_HeaderSection, true)]
	[ControlDef(ControlDefAttribute_InternalId_HeaderTextblock, ControlType_Enum.Group, ControlVisibilityType_Enum.Public, ControlDefAttribute_InternalName_HeaderTextblock, true)]
	[ControlDef(ControlDefAttribute_InternalId_ContainerTable, ControlType_Enum.Group, ControlVisibilityType_Enum.Public, ControlDefAttribute_InternalName_ContainerTable, true)]
	[ControlDef(ControlDefAttribute_InternalId_GroupInnerTable, ControlType_Enum.Group, ControlVisibilityType_Enum.Public, ControlDefAttribute_InternalName_GroupInnerTable, true)]
	[ControlDef(ControlDefAttribute_InternalId_ContainerGroup, ControlType_Enum.Group, ControlVisibilityType_Enum.Public, ControlDefAttribute_InternalName_ContainerGroup, true)]
	[ControlDef(ControlDefAttribute_InternalId_AddAction, ControlType_Enum.Group, ControlVisibilityType_Enum.Public, ControlDefAttribute_InternalName_AddAction, true)]
	[ControlDef(ControlDefAttribute_InternalId_EmptyStateTextblock, ControlType_Enum.Group, ControlVisibilityType_Enum.Public, ControlDefAttribute_InternalName_EmptyStateTextblock, true)]
	[VariableDef(VariableDefAttribute_InternalId_SelectedOption, VariableVisibilityType_Enum.Public, VariableDefAttribute_InternalName_SelectedOption, true)]
	[VariableDef(VariableDefAttribute_InternalId_EnabledFilters, VariableVisibilityType_Enum.Public, VariableDefAttribute_InternalName_EnabledFilters, true)]
	/* ************************************************************** Keep this node together ***************************************************************
	 * GetDynamicControls
	 * GetDynamicVariables
	 * GetDynamicMethods
	 * ************************************************************************************************************************************************* */
	internal class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{ 
		#region Definition identifiers
		// Each InternalId is the key that GetEventNameFromId, GetControlNameFromId and
		// GetVariableNameFromId resolve, so generated code must use these ids and not the name
		// patterns; the patterns carry the {InternalName} placeholder, and the quoted 'E_...' form
		// is a user event name.
		private const string MethodDefAttribute_InternalId_ToggleSection = "ToggleSection";
		private const string MethodDefAttribute_InternalName_ToggleSection = "'E_{InternalName}_ToggleSection'";
		private const string MethodDefAttribute_InternalId_AddSavedFilter = "AddSavedAdvancedFilter";
		private const string MethodDefAttribute_InternalName_AddSavedFilter = "'E_{InternalName}_AddSavedFilter'";
		private const string MethodDefAttribute_InternalId_ShowEnabledFilters = "ShowEnabledFilters";
		private const string MethodDefAttribute_InternalName_ShowEnabledFilters = "'E_{InternalName}_ShowEnabledFilters'";
		private const string MethodDefAttribute_InternalId_Add = "Add";
		private const string MethodDefAttribute_InternalName_AddFilter = "'E_{InternalName}_AddFilter'";

		// Static controls shared by both form layouts: HeaderSection and HeaderTextblock only
		// appear in the collapsible abstract layout, while ContainerGroup is used by the
		// non-collapsible layouts.
		private const string ControlDefAttribute_InternalId_HeaderSection = "HeaderSection";
		private const string ControlDefAttribute_InternalName_HeaderSection = "{InternalName}_HeaderSection";
		private const string ControlDefAttribute_InternalId_HeaderTextblock = "HeaderTextblock";
		private const string ControlDefAttribute_InternalName_HeaderTextblock = "{InternalName}_HeaderTextblock";
		private const string ControlDefAttribute_InternalId_ContainerTable = "ContainerTable";
		private const string ControlDefAttribute_InternalName_ContainerTable = "{InternalName}_ContainerTable";
		private const string ControlDefAttribute_InternalId_GroupInnerTable = "GroupInnerTable";
		private const string ControlDefAttribute_InternalName_GroupInnerTable = "{InternalName}_GroupInnerTable";
		private const string ControlDefAttribute_InternalId_ContainerGroup = "Group";
		private const string ControlDefAttribute_InternalName_ContainerGroup = "{InternalName}_ContainerGroup";
		private const string ControlDefAttribute_InternalId_AddAction = "AddAction";
		private const string ControlDefAttribute_InternalName_AddAction = "{InternalName}_AddAction";
		private const string ControlDefAttribute_InternalId_EmptyStateTextblock = "EmptyStateTextblock";
		private const string ControlDefAttribute_InternalName_EmptyStateTextblock = "{InternalName}_EmptyStateTextblock";

		// SelectedOption is a numeric scratch value passed between subroutines (the chosen filter
		// index or a saved combo value), and EnabledFilters counts how many filter rows are
		// currently shown.
		private const string VariableDefAttribute_InternalId_SelectedOption = "SelectedOption";
		private const string VariableDefAttribute_InternalName_SelectedOption = "{InternalName}_SelectedOption";
		private const string VariableDefAttribute_InternalId_EnabledFilters = "EnabledFilters";
		private const string VariableDefAttribute_InternalName_EnabledFilters = "{InternalName}_EnabledFilters";
		#endregion

		/// <summary>
		/// Which text appears for the AD before users toggle it open or closed
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public string Title
		{
			// The key string must match the "Title" case in GetDefaultValue so the designer
			// setting can act as its default.
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		/// <summary>
		/// The text to show when none of the Advanced Filters are enabled
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public string EmptyStateText
		{
			// Same key-matching rule as Title: "EmptyStateText" must match its case in
			// GetDefaultValue.
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		/// <summary>
		/// Get a default value for the AdvancedFilters properties, taken from the designer settings.
		/// Any other property has no default.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="properties"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Both supported properties read their default from the web panel designer settings;
			// every other name falls through to null.
			switch (propertyName)
			{
				case "EmptyStateText":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
					break;
				case "Title":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
					break;
				default:
					value = null;
					break;
			}
			// Reports a default only when the setting yields a non-null value, so a missing
			// setting leaves the property with no default.
			return value != null;
		}

		/// <summary>
		/// Advanced Filters are only supported with Smooth UX and not in SDT grids
		/// </summary>
		/// <param name="output"></param>
		/// <returns></returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The checks run in order and return at the first failure, so at most one error is
			// added per validation.
			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// Requires the node to sit under a BaseGridNode; an SDT grid is rejected even when
			// Smooth UX is on.
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}
		/* ************************************************************** Keep this node together ********************************************************************** */
		#region GetDynamicControls
		/// <summary>
		/// Get the dynamically declared controls
		/// </summary>
		/// <returns></returns>
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			// Declares one row container and one delete action per filter row, numbered from 1;
			// with three children this yields AdvancedFilterRow_1..3 and DeleteAction_1..3, six
			// controls in all.
			ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();

			// The upper bound is the child count, the same bound used by every other per-row loop,
			// so ids declared here match those referenced by the generated code and forms.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.ContentPlaceHolder, ControlVisibilityType_Enum.Public, GetControlNamePatternForFilterRow(i), true));
				controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.ContentPlaceHolder, ControlVisibilityType_Enum.Public, GetControlNamePatternForDeleteAction(i), true));
			}

			return controls;
		}
		#endregion
		#region GetDynamicVariables
		/// <summary>
		/// Get the dynamically declared FormVariables
		/// </summary>
		/// <returns></returns>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// Declares one combo variable per row; GetVariables below supplies their numeric type
			// and combo box control type under the same internal ids.
			ICollection<VariableDefAttribute> vars = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				vars.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Public, GetVariableNamePatternForFilterOption(i), true));
			}

			return vars;
		}

		/// <summary>
		/// Get all Variables we should explicitly declare here.
		/// </summary>
		/// <param name="varPart"></param>
		/// <returns></returns>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Provides the concrete variable definitions for the ids declared by the VariableDef
			// attributes and by GetDynamicVariables.
			AdvancedFilters advancedFilters = this;

			// With no children nothing is declared, matching GetDynamicVariables, which also
			// yields no rows in that case.
			if (advancedFilters.Children.Count > 0)
			{
				// EnabledFilters is numeric because the generated code compares it with row counts
				// and adds or subtracts 1 from it.
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, VariableDefAttribute_InternalId_EnabledFilters);

				// SelectedOption is numeric because it holds either a 1-based filter index or a
				// combo value copied from a FilterOption variable.
				variable = new Variable(varPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, VariableDefAttribute_InternalId_SelectedOption);

				for (int i = 1; i <= advancedFilters.GetOptionalFilterCount(); i++)
				{
					variable = new Variable(varPart);
					variable.Type = eDBType.NUMERIC;
					// Each row's option variable is a plain combo box whose items are added at
					// runtime by AppendFilterOptionVariableInitialization, so it needs no data
					// source of its own.
					variable.SetPropertyValue("ControlType", (int)ControlInfoNode.LanviRaControlType_Enum.ComboBox);
					yield return new FormVariable(variable, advancedFilters.GetVariableInternalIdForFilterOption(i));
				}
			}
		}
		#endregion
		#region GetDynamicMethods
		/// <summary>
		/// Get the dynamically declared FormEvents
		/// </summary>
		/// <returns></returns>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			// Two handlers per row: a delete event bound to the row's delete action, and a click
			// event on the row's option combo.
			ICollection<MethodDefAttribute> events = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				events.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Handler, MethodVisibilityType_Enum.Public, GetEventNamePatternForDeleteEvent(i), true));
				events.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Handler, MethodVisibilityType_Enum.Public, GetEventNamePatternForClickEvent(i), true));
			}

			return events;
		}

		/// <summary>
		/// Generate code for the Delete and Click events corresponding to each filter row.
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		public override string GetMethod(MethodDefAttribute method)
		{
			// Matches the requested method against the numbered ids; a delete event gets its row
			// number, while every row's click event shares one body.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
					return GenerateDeleteFilterRowEvent(i);

				if (method.InternalId == GetEventInternalIdForClickEvent(i))
					return GenerateFilterOptionClickEvent();
			}
			// Any other method, such as the ones declared by the class-level MethodDef attributes,
			// is resolved by the base class.
			return base.GetMethod(method);
		}

		// The generated events take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters are not kept for these methods.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion
		#region Code generation for the FormEvents. Each for a specific optional filter
		// Emits code that first clears each filter variable (False for Booleans, SetEmpty
		// otherwise) and then, for each row, copies the row's input into the filter variable
		// picked by that row's combo. Example with filters A and B: if FilterOption_2 = 2, the
		// Case for value 2 assigns B's row-2 variable to &B. Because filters already chosen by an
		// earlier row are removed from later combos, each filter variable normally receives at
		// most one row's value.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] vars = GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode var in vars)
			{
				// Unlike the event generators, this check tolerates a variable with no BasedOn and
				// treats it as non-Boolean.
				if (var.BasedOn != null && var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), " = False"));
				else
					sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), ".SetEmpty()"));
			}

			// One Do Case per row; a combo value of 0 matches no case, so that row contributes
			// nothing.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int k = 0; k < vars.Length; k++)
				{
					VariableNode var = vars[k];
					// Option values are the 1-based position in the VariableNode child order, the
					// same numbering used by AddItem in AppendFilterOptionVariableInitialization.
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), k + 1));
					sb.AppendLine(string.Concat("&", var.GetEffectiveVariableName(), " = &", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i))));
				}
				sb.AppendLine("EndCase");
			}
		}
		// Emits code that resets the visible row count to 0 and runs ShowEnabledFilters, so every
		// filter row starts hidden before a saved state is applied. Nothing is emitted when the
		// node has no children.
		internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
		{
			if (GetOptionalFilterCount() > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters) + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId(MethodDefAttribute_InternalId_ShowEnabledFilters));

				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

				// When collapsible filters are generated and the start state is anything other
				// than Expanded, the inner table is hidden and the header gets the closed classes;
				// GenerateAddSavedFilterSubroutine reopens it when a saved filter is restored.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
				{
					sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_GroupInnerTable) + ".Visible = False");
					sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_HeaderSection) + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_HeaderTextblock) + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
				}
			}
		}

		// Emits, per filter variable, a check that its restored value is not empty, then sets
		// SelectedOption to that variable's 1-based position and runs AddSavedFilter to give it a
		// row. Example: with filters A, B, C where only C was restored, SelectedOption = 3 and one
		// row is enabled showing C, so rows follow the variable order, not the order the user
		// originally chose.
		internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			VariableNode[] vars = GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < vars.Length; i++)
			{
				sb.AppendLine("If not &" + vars[i].GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_SelectedOption), i + 1));
				sb.AppendLine("Do " + GetEventNameFromId(MethodDefAttribute_InternalId_AddSavedFilter));
				sb.AppendLine("EndIf");
			}
		}
		#region GenerateShowEnabledFiltersSubroutine
		/// <summary>
		/// Show the filter rows that should appear.
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer(MethodDefAttribute_InternalId_ShowEnabledFilters)]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			// Returns null when there are no rows, so the subroutine gets no body.
			if (GetOptionalFilterCount() > 0)
			{
				VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
				StringBuilder sb = new StringBuilder();
				// The order matters: combo values are corrected first, then rows are shown for the
				// current count, and last the per-row inputs are shown according to the corrected
				// combo values.
				AppendFilterOptionVariableInitialization(sb, optionalFilters);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
				return sb.ToString();

			}
			return null;
		}
		// For each row i, saves the current combo value in SelectedOption, rebuilds the items (0
		// for the empty text, then each filter as j+1), and restores the value. Row 1 offers every
		// filter; later rows offer only filters not chosen by rows above. Example with three
		// filters where row 1 chose 2: row 2 gets items 0, 1 and 3, and if it held 2 it is reset
		// to 0.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string[] options;
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string optionVariableName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				// SelectedOption is overwritten here, so any value it carried before
				// ShowEnabledFilters is lost once this code runs.
				sb.AppendLine("&" + GetVariableNameFromId(VariableDefAttribute_InternalId_SelectedOption) + " = &" + optionVariableName);
				sb.AppendLine("&" + optionVariableName + ".Clear()");
				sb.AppendLine("&" + optionVariableName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				// Only offer an option when no previous row has already chosen it
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// For row 1 there are no earlier rows, so the item is added without a guard.
					if (i != 1)
					{
						// Builds one "&FilterOption_k <> j+1" test per earlier row and joins them
						// with "and"; for row 3 and filter 2 this is two tests.
						options = new string[i - 1];
						for (int k = 1; k < i; k++)
						{
							options[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", options));
					}
					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", optionVariableName, j + 1, optionalFilters[j].Description));
					if (i != 1)
						sb.AppendLine("EndIf");
				}

				// The saved value is restored only if no earlier row holds it; otherwise the row
				// falls back to 0, the empty item.
				if (i != 1)
				{
					options = new string[i - 1];
					for (int k = 1; k < i; k++)
					{
						options[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId(VariableDefAttribute_InternalId_SelectedOption);
					}
					sb.AppendLine("If " + string.Join(" and ", options));
				}
				sb.AppendLine("&" + optionVariableName + " = &" + GetVariableNameFromId(VariableDefAttribute_InternalId_SelectedOption));
				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + optionVariableName + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}
		// Emits one Case per possible row count from 0 to N: rows 1..n are visible, the
		// empty-state text only when n is 0, and the Add action only while n is below N. Example N
		// = 3, n = 2: rows 1 and 2 visible, row 3 hidden, Add visible. A count outside 0..N
		// matches no case and leaves visibility unchanged.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");
			for (int numEnabledFilters = 0; numEnabledFilters <= GetOptionalFilterCount(); numEnabledFilters++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters), numEnabledFilters));
				if (HasEmptyStateText())
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(ControlDefAttribute_InternalId_EmptyStateTextblock), (numEnabledFilters == 0).ToString()));

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					// bool.ToString yields "True" or "False", which are written into the generated
					// code as its Boolean literals.
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(i)), (i <= numEnabledFilters).ToString()));
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(ControlDefAttribute_InternalId_AddAction), (GetOptionalFilterCount() != numEnabledFilters).ToString()));
			}

			sb.AppendLine("EndCase");
		}

		// For each row, hides the row's input for every filter and then shows only the one whose
		// 1-based position equals the row's combo value; a value of 0 leaves all of that row's
		// inputs hidden.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode key in optionalFilters)
				{
					sb.AppendLine("&" + key.GetVariableNameFromId(key.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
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

		// Reloads the items of a row's input when its filter variable uses a dynamic combo or list
		// box, since these are rendered as static controls (see
		// TransformDynamicControlInfoToStatic). The filter's own variable holds the current value
		// while the items are cleared and reloaded, and the value is copied back at the end.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode controlInfo = var.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
				return;

			/* Only dynamic combo boxes and list boxes need their items to be reloaded */
			if (controlInfo.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox &&
				controlInfo.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
				return;

			string filterVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
			sb.AppendLine("&" + filterVariableName + ".Clear()");
			// The empty item uses the variable's null value as its key, with the configured empty
			// text.
			if (controlInfo.EmptyItem)
			{
				sb.AppendLine("&" + filterVariableName + ".AddItem(nullvalue(&" + filterVariableName + "), \"" + controlInfo.EmptyItemText + "\")");
			}

			// For attribute sources, emits a For Each over the item attributes, optionally ordered
			// by the description attribute, with one where line per non-empty ';'-separated
			// condition. Example: "A > 1; ;B < 2" gives two where lines.
			if (controlInfo.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute attributeItem = controlInfo.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute attributeDescriptionItem = controlInfo.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");
				if (controlInfo.SortDescriptions)
					sb.AppendLine("order " + attributeDescriptionItem.Name);

				if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
					new List<string>(controlInfo.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s))).ForEach(s => sb.AppendLine("where " + s));

				// Non-string descriptions get .ToString() appended because AddItem is given a text
				// description.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attributeDescriptionItem.Type))
				{
					sb.AppendLine("&" + filterVariableName +
					".AddItem(" + attributeItem.Name +
					"," + attributeDescriptionItem.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariableName +
					".AddItem(" + attributeItem.Name +
					"," + attributeDescriptionItem.Name + ".ToString())");
				}
				sb.AppendLine("EndFor");
			}
			else if (controlInfo.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				// For data provider sources, loops over the provider's output with the control
				// info's SDT item variable; the description item is looked up by a
				// case-insensitive name match among the root items of the output SDT, only to
				// learn its type.
				DataProvider dataProvider = controlInfo.DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
				string sdtName = controlInfo.GetVariableNameFromId("DataProviderSdtItem");

				SDTItem descriptionItem = (SDTItem)(dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")
																.GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == controlInfo.DataProviderItemDescriptions.ToLower());

				// Parameters, when present, are trimmed and passed as written; otherwise the
				// provider is called with no arguments.
				if (controlInfo.Parameters != null && controlInfo.Parameters.Data != null)
				{
					sb.AppendLine("For &" + sdtName
											+ " in " + dataProvider.Name +
											"(" + controlInfo.Parameters.Data.Trim() + ")");
				}
				else
				{
					sb.AppendLine("For &" + sdtName
											+ " in " + dataProvider.Name +
											"()");
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
				{
					sb.AppendLine("&" + filterVariableName +
						".AddItem(&" + sdtName + "." + controlInfo.DataProviderItemValues +
						",&" + sdtName + "." + controlInfo.DataProviderItemDescriptions + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariableName +
						".AddItem(&" + sdtName + "." + controlInfo.DataProviderItemValues +
						",&" + sdtName + "." + controlInfo.DataProviderItemDescriptions + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}

			// Restores the row's value after the reload so the user's selection survives if the
			// new items still contain it.
			sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
		}
		#endregion
		#region (Filter rows) Event generation
		/// <summary>
		/// Enable the next filter row and refresh the rows shown
		/// </summary>
		/// <returns>Generated code</returns>
		[BaseDesignerNodeMethodImplementer(MethodDefAttribute_InternalId_Add)]
		public string GenerateAddFilterEvent()
		{
			// Emits a Do Case on the current row count: for count i it becomes i+1 and row i+1 is
			// cleared, with its combo set to 0 and every input reset (False for Booleans, SetEmpty
			// otherwise). Example N = 2, count 1: count becomes 2 and FilterOption_2 = 0. Returns
			// null when there are no rows.
			int numberOfEnabledFilters;
			StringBuilder sb;
			if (GetOptionalFilterCount() > 0)
			{
				numberOfEnabledFilters = GetOptionalFilterCount();
				sb = new StringBuilder();
				sb.AppendLine("Do Case");

				for (int i = 0; i < numberOfEnabledFilters; i++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters), i));
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters), i + 1));
					sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

					foreach (VariableNode var in GetChildrenByType<VariableNode>())
					{
						// Reads BasedOn of each filter variable without a null check, unlike
						// AppendGridRefreshCode.
						if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
						{
							sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
						else
						{
							sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
					}
				}

				// A count already at or above N is clamped to N, so clicking Add with every row
				// shown enables nothing.
				sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters), numberOfEnabledFilters));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters), numberOfEnabledFilters));
				sb.AppendLine("EndCase");
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId(MethodDefAttribute_InternalId_ShowEnabledFilters)));
				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Enable a filter row for a filter restored from a saved grid state.
		/// </summary>
		/// <returns>Generated code</returns>
		[BaseDesignerNodeMethodImplementer(MethodDefAttribute_InternalId_AddSavedFilter)]
		public string GenerateAddSavedFilterSubroutine()
		{
			// Same row-enabling logic as GenerateAddFilterEvent, but the new row's combo takes
			// SelectedOption and the chosen filter's row input is filled from the filter
			// variable's restored value. It is run once per restored filter by
			// AppendAfterLoadGridStateInitializationCode.
			int numberOfEnabledFilters;
			StringBuilder sb;
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			numberOfEnabledFilters = GetOptionalFilterCount();
			sb = new StringBuilder();
			// Reopens the section only for the Collapsed start state so that restored filters are
			// visible.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
			{
				sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_GroupInnerTable) + ".Visible = True");
				sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_HeaderSection) + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_HeaderTextblock) + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}

			sb.AppendLine("Do Case");
			for (int i = 0; i < numberOfEnabledFilters; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters), i + 1));
				// The new row is assigned the filter chosen by the caller instead of 0.
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId(VariableDefAttribute_InternalId_SelectedOption)));

				// Every input of the new row is cleared first, so only the selected filter's input
				// carries a value afterwards.
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				sb.AppendLine("Do Case");

				// optionValue counts VariableNode children from 1 in enumeration order, matching
				// the values set by AppendAfterLoadGridStateInitializationCode.
				int optionValue = 1;
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_SelectedOption), optionValue));

					sb.AppendLine(string.Concat("&", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)), " = &", var.GetEffectiveVariableName()));
					optionValue++;
				}

				sb.AppendLine("EndCase");
			}

			// Same clamp as in the Add event: once all N rows are used, further saved filters do
			// not add rows.
			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters), numberOfEnabledFilters));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters), numberOfEnabledFilters));
			sb.AppendLine("EndCase");
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId(MethodDefAttribute_InternalId_ShowEnabledFilters)));
			return sb.ToString();
		}

		/// <summary>
		/// Handler for the filter row Delete event
		/// </summary>
		/// <param name="row">Which row will actually be deleted?</param>
		/// <returns></returns>
		private string GenerateDeleteFilterRowEvent(int row)
		{
			// Emits code that lowers the row count by 1, shifts every row after the deleted one up
			// by one place (combo and all inputs), and clears the last row. Example N = 3, delete
			// row 1: row 1 takes row 2, row 2 takes row 3, row 3 is cleared. For row N the shift
			// loop is empty and only the last row is cleared.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId(VariableDefAttribute_InternalId_EnabledFilters)));

			int filterCount = GetOptionalFilterCount();
			// Copies run from the deleted row downward, so each row reads its successor before
			// that successor is overwritten.
			for (int i = row; i < filterCount; i++)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
				foreach (VariableNode var in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			// The last row is always cleared because after the shift it duplicates row N-1, or is
			// the deleted row itself.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))));

			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				if (var.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine(string.Format("&{0} = False", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterCount))));
				}
			}

			// Recomputes combos and visibility after the shift, and only then does the enclosing
			// grid's refresh code run.
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId(MethodDefAttribute_InternalId_ShowEnabledFilters)));

			// The enclosing grid appends the code it runs after a filter change, since deleting a
			// row removes a filter value.
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		/// <summary>
		/// A filter option was chosen, refresh the rows shown
		/// </summary>
		/// <returns></returns>
		private string GenerateFilterOptionClickEvent()
		{
			// Choosing an option only changes combo values, so rerunning ShowEnabledFilters is
			// enough to refresh items and visible inputs.
			return string.Format("Do {0}", GetEventNameFromId(MethodDefAttribute_InternalId_ShowEnabledFilters));
		}
		#endregion

		/// <summary>
		/// Show or hide the Advanced Filters
		/// </summary>
		[BaseDesignerNodeMethodImplementer(MethodDefAttribute_InternalId_ToggleSection)]
		public string GenerateToggleSectionEvent()
		{
			// Returns null when collapsible filters are not generated, so the toggle event gets no
			// body.
			var settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (!settings.GenerateCollapsibleAdvancedFilters)
				return null;

			StringBuilder sb = new StringBuilder();
			// The inner table's visibility serves as the open/closed state: a visible table is
			// hidden with the closed classes, otherwise it is shown with the open classes.
			sb.AppendLine("If " + GetControlNameFromId(ControlDefAttribute_InternalId_GroupInnerTable) + ".Visible = True");

			sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_GroupInnerTable) + ".Visible = False");
			sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_HeaderSection) + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
			sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_HeaderTextblock) + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());

			sb.AppendLine("Else");

			sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_GroupInnerTable) + ".Visible = True");
			sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_HeaderSection) + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
			sb.AppendLine(GetControlNameFromId(ControlDefAttribute_InternalId_HeaderTextblock) + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());

			sb.AppendLine("EndIf");

			return sb.ToString();
			
		}
		#endregion

		#region WebForm
		// Builds the plain web form: a titled group holding an inner table with the optional
		// empty-state row, one row per filter and the Add row. Returns an empty string when there
		// are no rows. The control names match those used by the generated events and the abstract
		// form.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				sb.Append(WebForm.BeginGroup(GetControlNameFromId(ControlDefAttribute_InternalId_ContainerGroup), settings.AdvancedFilterGroupClass, Title));
				sb.Append(WebForm.BeginTable(GetControlNameFromId(ControlDefAttribute_InternalId_GroupInnerTable), null));

				if (HasEmptyStateText())
				{
					sb.Append(WebForm.BeginTableRow());
					sb.Append(WebForm.BeginTableCell());
					sb.Append(WebForm.TextBlock(GetControlNameFromId(ControlDefAttribute_InternalId_EmptyStateTextblock), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

			return string.Empty;
		}

		// Each filter row is a nested table named after the row control: a delete action cell, the
		// option combo cell, then one cell per filter variable holding that variable's input for
		// this row.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			// Insert the Delete action: an image when one is configured, a button otherwise
			if (settings.RemoveFilterActionImage != null)
			{
				sb.Append(WebForm.Image(
					GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass,
					settings.RemoveFilterActionImage.EntityKey.ToString(),
					GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)),
					settings.RemoveFilterActionTooltip,
					new Dictionary<string, object>
					{
						{ "alt", settings.RemoveFilterActionAlternateText}
					}));
			}
			else
			{
				sb.Append(WebForm.Button(
					GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass,
					settings.RemoveFilterActionCaption,
					GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, new Dictionary<string, object>()));
			sb.Append(WebForm.EndTableCell());

			Dictionary<string, object> varProps;
			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				// Each row input takes its properties from the filter variable, with the label
				// hidden and dynamic lists made static so their items come from
				// ShowEnabledFilters.
				varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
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

		/// <summary>
		/// Insert the pseudo "Add new" row, in the Advanced Filters
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="settings"></param>
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			// Without an Add image a captioned button is used; with one, an image with tooltip and
			// alt text raises the same Add event.
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(WebForm.Button(
					GetControlNameFromId(ControlDefAttribute_InternalId_AddAction),
					settings.AddFilterActionClass,
					settings.AddFilterActionCaption,
					GetEventNameFromId(MethodDefAttribute_InternalId_Add),
					null));
			}
			else
			{
				sb.Append(WebForm.Image(
					GetControlNameFromId(ControlDefAttribute_InternalId_AddAction),
					settings.AddFilterActionClass,
					settings.AddFilterActionImage.EntityKey.ToString(),
					GetEventNameFromId(MethodDefAttribute_InternalId_Add),
					settings.AddFilterActionTooltip,
					new Dictionary<string, object>
					{
						{ "alt", settings.AddFilterActionAlternateText }
					}));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}
		#endregion

		#region AbstractWebForm
		// Builds the abstract layout. With collapsible filters it nests a header table whose
		// textblock raises the toggle event above the content; otherwise it uses a titled group.
		// Returns an empty string when there are no rows.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(ControlDefAttribute_InternalId_ContainerTable), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

					// The header starts with the open classes; when the start state is not
					// Expanded, the before-load code switches them to the closed ones at runtime.
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(ControlDefAttribute_InternalId_HeaderSection), GetOpenHeaderSectionClass()));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> headerProperties = new Dictionary<string, object>();
					headerProperties["Event"] = GetEventNameFromId(MethodDefAttribute_InternalId_ToggleSection);
					// The header text comes from the settings' AdvancedFiltersTitle, while the
					// group layouts use the node's Title property.
					sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(ControlDefAttribute_InternalId_HeaderTextblock), GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, headerProperties));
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
					sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId(ControlDefAttribute_InternalId_ContainerGroup), settings.AdvancedFilterGroupClass, Title));
					AppendAdvancedFiltersContent(settings, sb);
					sb.Append(WebLayoutHelper.EndGroup());
				}

				return sb.ToString();
			}

			return string.Empty;
		}

		// Shared by both abstract layouts: the inner table named GroupInnerTable, whose Visible
		// property the toggle and initialization code switches.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId(ControlDefAttribute_InternalId_GroupInnerTable), null));

			// The empty-state textblock is created only when there is text, and
			// AppendFilterRowVisibilityInitialization checks the same condition before referencing
			// it.
			if (HasEmptyStateText())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId(ControlDefAttribute_InternalId_EmptyStateTextblock), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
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

		// Same row structure as AppendHTMLFormForFilterRow, built with the abstract layout helper.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			// Insert the Delete action: an image when one is configured, a button otherwise
			if (settings.RemoveFilterActionImage != null)
			{
				// In the abstract layout the image's event, alt text and tooltip travel in one
				// property dictionary under eventGX, alt and title.
				Dictionary<string, object> imageProperties = new Dictionary<string, object>();
				imageProperties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				imageProperties["alt"] = settings.RemoveFilterActionAlternateText;
				imageProperties["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(
					GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass,
					settings.RemoveFilterActionImage.EntityKey.ToString(),
					imageProperties));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(
					GetControlNameFromId(GetControlInternalIdForDeleteAction(i)),
					settings.RemoveFilterActionClass,
					settings.RemoveFilterActionCaption,
					GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.BeginTableCell());
			// The option combo is shown without a label.
			Dictionary<string, object> optionProps = new Dictionary<string, object>();
			optionProps["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, optionProps));
			sb.Append(WebLayoutHelper.EndTableCell());

			Dictionary<string, object> varProps;
			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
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

		/// <summary>
		/// Dynamic combo and list boxes are turned into their static counterparts, whose items are loaded by code,
		/// and their data source properties are dropped
		/// </summary>
		/// <param name="varProps"></param>
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			// Changes a dynamic combo box to a combo box and a dynamic list box to a list box in
			// place, then drops the data source keys so the static control loads no items itself;
			// AppendRefreshFilterDynamicContent supplies them. Without a ControlType key nothing
			// changes.
			if (varProps.ContainsKey("ControlType"))
			{
				bool transformed = false;
				// The cast unboxes the stored value, so the ControlType entry must be a boxed int.
				if ((int)varProps["ControlType"] == (int)ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox)
				{
					transformed = true;
					varProps["ControlType"] = (int)ControlInfoNode.LanviRaControlType_Enum.ComboBox;
				}

				// This test sees the value the previous test may have just changed, but a
				// converted combo box no longer matches DynamicListBox, so at most one conversion
				// applies.
				if ((int)varProps["ControlType"] == (int)ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
				{
					transformed = true;
					varProps["ControlType"] = (int)ControlInfoNode.LanviRaControlType_Enum.ListBox;
				}

				if (transformed)
				{
					string[] toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };
					// Keys are copied with ToArray before removal because changing a Dictionary
					// while enumerating its Keys throws.
					foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(key);
					}
				}
			}
		}

		/// <summary>
		/// Insert the pseudo "Add new" row, in the Advanced Filters
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="settings"></param>
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			// Same choice between button and image as in the web form, with the image's event
			// passed under eventGX.
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(WebLayoutHelper.Button(
					GetControlNameFromId(ControlDefAttribute_InternalId_AddAction),
					settings.AddFilterActionClass,
					settings.AddFilterActionCaption,
					GetEventNameFromId(MethodDefAttribute_InternalId_Add),
					null));
			}
			else
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = settings.AddFilterActionAlternateText;
				properties["title"] = settings.AddFilterActionTooltip;
				properties["eventGX"] = GetEventNameFromId(MethodDefAttribute_InternalId_Add);
				sb.Append(WebLayoutHelper.Image(
					GetControlNameFromId(ControlDefAttribute_InternalId_AddAction),
					settings.AddFilterActionClass,
					settings.AddFilterActionImage.EntityKey.ToString(),
					properties));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}
		#endregion

		/* ************************************* Static simple element constructions ************************************* */
		#region Static Constructions
		private string GetClosedHeaderTextblockClass()
		{
			// These four theme class names form open/closed pairs used by the header layout, the
			// toggle event and the initialization code; changing one must keep those uses
			// consistent.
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

		// A null or empty EmptyStateText means no empty-state row is built and no visibility code
		// is emitted for it.
		private bool HasEmptyStateText()
		{
			return !String.IsNullOrEmpty(this.EmptyStateText);
		}
		
		#endregion

		#region Properties
		/// <summary>
		/// Generate the internal id of the control containing the filter row,
		/// for a given number of optional filter.
		/// </summary>
		/// <param name="i">Optional filter number</param>
		/// <returns></returns>
		private string GetControlInternalIdForFilterRow(int i)
		{
			// Internal ids use an underscore before the row number, while name patterns do not;
			// for row 2 the id is "AdvancedFilterRow_2".
			return string.Format("AdvancedFilterRow_{0}", i);
		}

		/// <summary>
		/// Control name pattern for a given optional filter row
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetControlNamePatternForFilterRow(int i)
		{
			// The doubled braces escape string.Format, so row 2 yields the literal
			// "{InternalName}_AdvancedFilterRow2".
			return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
		}

		/// <summary>
		/// Generate the internal id of the control for the delete action,
		/// for a given number of optional filter.
		/// </summary>
		/// <param name="i">Optional filter number</param>
		/// <returns></returns>
		private string GetControlInternalIdForDeleteAction(int i)
		{
			// Delete action id for row i, for example "DeleteAction_3".
			return string.Format("DeleteAction_{0}", i);
		}

		/// <summary>
		/// Control name pattern for the button to delete an optional filter row
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetControlNamePatternForDeleteAction(int i)
		{
			// Escaped braces give "{InternalName}_DeleteAction3" for row 3.
			return string.Format("{{InternalName}}_DeleteAction{0}", i);
		}

		/// <summary>
		/// Generate the Internal id of the Variable containing the control optional filter option,
		/// for a given number of optional filter.
		/// </summary>
		/// <param name="i">Optional filter number</param>
		/// <returns></returns>
		private string GetVariableInternalIdForFilterOption(int i)
		{
			// Option combo id for row i, the key that every Case and AddItem line resolves to a
			// variable name.
			return string.Format("FilterOption_{0}", i);
		}

		/// <summary>
		/// Variable name pattern for a given optional filter option
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetVariableNamePatternForFilterOption(int i)
		{
			// Escaped braces give "{InternalName}_FilterOption2" for row 2.
			return string.Format("{{InternalName}}_FilterOption{0}", i);
		}

		/// <summary>
		/// Generate the Internal Id for the optional filter click event name
		/// </summary>
		/// <param name="i">Optional filter number</param>
		/// <returns></returns>
		private string GetEventInternalIdForClickEvent(int i)
		{
			// Click event id for row i, matched in GetMethod to produce the shared click body.
			return string.Format("FilterOption{0}_Click", i);
		}

		/// <summary>
		/// Generate the Event Name Pattern for the Click event, for a given
		/// optional filter
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetEventNamePatternForClickEvent(int i)
		{
			// The pattern names the Click event of the row's option combo variable, for example
			// "&{InternalName}_FilterOption2.Click".
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		/// <summary>
		/// Generate the Internal id for the Delete event associated to a
		/// given optional filter
		/// </summary>
		/// <param name="i">Optional filter number</param>
		/// <returns></returns>
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			// Delete event id for row i, matched in GetMethod to pass the row number to
			// GenerateDeleteFilterRowEvent.
			return string.Format("DeleteRow_{0}", i);
		}

		/// <summary>
		/// Generate the Event name pattern for the Delete event associated to the
		/// given optional filter
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		private string GetEventNamePatternForDeleteEvent(int i)
		{
			// Escaped braces give the quoted user event name "'E_{InternalName}_DeleteRow2'" for
			// row 2.
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// The row count is the number of child nodes of any type, while the filter lists used in
		// the generated code are only the VariableNode children.
		internal int GetOptionalFilterCount()
		{
			return Children.Count;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20593;
		}

	}
}
