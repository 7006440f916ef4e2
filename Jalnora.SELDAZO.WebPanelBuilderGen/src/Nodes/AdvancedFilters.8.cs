/*
 * Generates an advanced-filters block for a web panel grid: a variable number of filter rows, each
 * with a remove action, an option combo that picks which child filter variable the row edits, and
 * one input per child variable, followed by an add action. The number of rows is the node's child
 * count. Each row i gets its own option variable, row control, delete control and events, whose
 * ids and name patterns come from the helpers at the end. GetWebForm and GetAbstractWebForm emit
 * the layout. The Generate methods, and the Append methods called by the parent grid, emit
 * procedural code that shares the EnabledFilters counter, the SelectedOption scratch variable and
 * the per-row FilterOption variables, and nearly all of it ends by running ShowEnabledFilters to
 * rebuild option lists and visibility.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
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
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the fixed members every instance owns: seven container, header,
	// empty-state and add-action controls, the EnabledFilters counter, the SelectedOption scratch
	// variable, and four methods. Members that repeat per row are declared at run time by
	// GetDynamicControls, GetDynamicVariables and GetDynamicMethods. Each name pattern contains
	// {InternalName}, so two nodes on the same form get distinct generated names.
	[NodeDefinition("AdvancedFilters", false,
	"LanviRa.Resources.Icons, AdvancedFilters",
	typeof(LanviRa.Resources.Icons),
	InternalNameVisible=false)]
	[ControlDef("Group", ControlType_Enum.Div, ControlVisibilityType_Enum.None, "{InternalName}_ContainerGroup", true)]
	[ControlDef("ContainerTable", ControlType_Enum.Div, ControlVisibilityType_Enum.None, "{InternalName}_ContainerTable", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Div, ControlVisibilityType_Enum.None, "{InternalName}_HeaderSection", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Div, ControlVisibilityType_Enum.None, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Div, ControlVisibilityType_Enum.None, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Div, ControlVisibilityType_Enum.None, "{InternalName}_GroupInnerTable", true)]
	[ControlDef("AddAction", ControlType_Enum.Div, ControlVisibilityType_Enum.None, "{InternalName}_AddAction", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.None, "{InternalName}_SelectedOption", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.None, "{InternalName}_EnabledFilters", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.SubroutineByType, MethodVisibilityType_Enum.None, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.SubroutineByType, MethodVisibilityType_Enum.None, "'E_{InternalName}_AddSavedFilter'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'E_{InternalName}_ToggleSection'", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IDynamicVariablesGenerator, IVariablesGenerator, IDynamicControlsGenerator, IWebFormGenerator, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator
	{
		// Group caption used by GetWebForm and by the non-collapsible abstract layout. When it is
		// not set, GetDefaultValue supplies the AdvancedFiltersTitle setting.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Text shown while no filter row is enabled. If it is null or empty, HasEmptyStateText is
		// false and neither the empty-state textblock nor its visibility code is emitted.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		// Supplies design-time defaults for the two properties above from the web panel designer
		// settings. It returns true only when a non-null value was found, so an unset setting, or
		// any other property name, reports no default and leaves value null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Title":
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
					break;
				case "EmptyStateText":
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
					break;
				default:
					value = null;
					break;
			}

			return value != null;
		}

		// Reports a warning and fails validation in two cases: the root form does not use Smooth
		// UX, or the enclosing grid is an SDT grid. The checks run in that order, and at most one
		// message is added per call.
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
			if (!webForm.HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			// The node is expected to sit under a BaseGridNode; its GridType decides whether
			// advanced filters are supported.
			BaseGridNode parentGrid = GetParent<BaseGridNode>();

			if (parentGrid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		// Declares one option variable per row, numbered from 1. For example, with three children
		// this yields ids FilterOption_1 to FilterOption_3, with name patterns such as
		// "{InternalName}_FilterOption2".
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> optionalFiltersVars = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				optionalFiltersVars.Add(new VariableDefAttribute(this.GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.None, this.GetVariableNamePatternForFilterOption(i), true));
			}

			return optionalFiltersVars;
		}

		// Yields the concrete integer variables behind the declared ids: EnabledFilters,
		// SelectedOption, and one FilterOption per row. When there are no children it yields
		// nothing at all, consistent with the empty forms emitted in that case. The sequence is
		// lazy, so variables are created only as the caller enumerates.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				Variable genexusVar = new Variable(varPart);
				genexusVar.Type = eDBType.INT;
				yield return new FormVariable(genexusVar, "EnabledFilters");

				genexusVar = new Variable(varPart);
				genexusVar.Type = eDBType.INT;
				yield return new FormVariable(genexusVar, "SelectedOption");

				for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
				{
					genexusVar = new Variable(varPart);
					genexusVar.Type = eDBType.INT;
					// Only the per-row option variables get this ControlType property; the two
					// counters are left with their default control settings.
					genexusVar.SetPropertyValue("ControlType", 0);

					yield return new FormVariable(genexusVar, this.GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Declares two events per row: a delete event on the row's remove action and a Click event
		// on its option variable. For example, row 2 yields DeleteRow_2 with pattern
		// "'E_{InternalName}_DeleteRow2'" and FilterOption2_Click with pattern
		// "&{InternalName}_FilterOption2.Click".
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();

			for (int ix = 1; ix <= this.GetOptionalFilterCount(); ix++)
			{
				methods.Add(new MethodDefAttribute(this.GetEventInternalIdForDeleteEvent(ix), MethodType_Enum.Event, MethodVisibilityType_Enum.None, this.GetEventNamePatternForDeleteEvent(ix), true));
				methods.Add(new MethodDefAttribute(this.GetEventInternalIdForClickEvent(ix), MethodType_Enum.Event, MethodVisibilityType_Enum.None, this.GetEventNamePatternForClickEvent(ix), true));
			}

			return methods;
		}

		// Resolves the per-row events declared in GetDynamicMethods by comparing internal ids row
		// by row. A delete event gets code specific to its row, while every option click gets the
		// same body. Any other id, including the fixed methods bound by
		// BaseDesignerNodeMethodImplementer, falls through to the base implementation.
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

		// Generated events and subroutines take no parameters, and user-edited parameters are not
		// preserved (see KeepUserParameters).
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Reads variable.BasedOn without a null check, so the caller must supply a variable whose
		// BasedOn is set.
		private bool IsBoolean(VariableNode variable)
		{
			return variable.BasedOn.GeteDBType(this.FormDesignerPart.Model) == eDBType.Boolean;
		}

		// Maps a filter variable to the name of its copy for a given row. Each child VariableNode
		// owns one optional-filter variable per row, which is what the per-row inputs bind to.
		private string GetOptionalFilterVariableName(VariableNode variable, int row)
		{
			return variable.GetVariableNameFromId(variable.GetVariableInternalIdForOptionalFilter(row));
		}

		// Emits grid-refresh code that rebuilds each child filter variable's effective value from
		// the rows. First every base variable is reset: boolean ones to False, others with
		// SetEmpty. Then, for each row, a Do Case tests the row's option number (1-based child
		// position) and copies that row's value into the matching base variable. Example: if row
		// 2's option is 3, the third child's base variable receives its row-2 value. Rows are
		// processed in ascending order, so a later row assigning the same variable would win.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

			int ix = 0;
			VariableNode variableAux;
			while (ix < optionalFilters.Length)
			{
				variableAux = optionalFilters[ix];

				// BasedOn is checked first because IsBoolean dereferences it; a variable without
				// BasedOn is treated as non-boolean and emptied.
				if (variableAux.BasedOn != null && this.IsBoolean(variableAux))
				{
					sb.AppendLine("&" + variableAux.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + variableAux.GetEffectiveVariableName() + ".SetEmpty()");
				}

				++ix;
			}

			int i = 1;
			while (i <= this.GetOptionalFilterCount())
			{
				sb.AppendLine("Do Case");
				ix = 0;
				while (ix < optionalFilters.Length)
				{
					variableAux = optionalFilters[ix];
					// Option numbers are the child's position plus one; 0 is reserved for the
					// empty combo item added in AppendFilterOptionVariableInitialization.
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), ix + 1));
					sb.AppendLine("&" + variableAux.GetEffectiveVariableName() + " = &" + this.GetOptionalFilterVariableName(variableAux, i));

					++ix;
				}

				sb.AppendLine("EndCase");
				++i;
			}
		}

		// Emits start-up code that resets the filter UI: the counter goes to 0 and
		// ShowEnabledFilters runs, which hides every row. When collapsible filters are enabled and
		// the start state is anything other than Displayed, the inner table is hidden and the
		// header switches to its closed classes. Finally every row's option variable is set to 0.
		// Nothing is emitted when there are no children.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (this.GetOptionalFilterCount() <= 0)
			{
				return;
			}

			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
			sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

			WebPanelDesignerSettings advFilterSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (advFilterSettings.GenerateCollapsibleAdvancedFilters)
			{
				if (advFilterSettings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Displayed)
				{
					sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetClosedHeaderSectionClass());
					sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetClosedHeaderTextblockClass());
				}
			}

			int i = 1;
			while (i <= this.GetOptionalFilterCount())
			{
				sb.AppendLine("&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)) + " = 0");
				++i;
			}
		}

		// Emits code that restores saved filters after initialization. For each child filter
		// variable whose base value is not empty, it puts that child's 1-based position in
		// SelectedOption and calls AddSavedAdvancedFilter, which appends a row showing that value.
		// Example: if only the second of three variables has a value, one row is added with option
		// 2.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();

			VariableNode variableAux;

			for (int ix = 0; ix < optionalFilters.Length; ix++)
			{
				variableAux = optionalFilters[ix];

				sb.AppendLine("If not &" + variableAux.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), ix + 1));
				sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Body of ShowEnabledFilters. It rebuilds the option combos, then row and add-action
		// visibility, then which input is visible in each row. The steps run in that order so that
		// the option values reassigned in the first step are the ones tested by the third. With no
		// children it returns null.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				VariableNode[] optionalFilters = this.GetChildrenByType<VariableNode>().ToArray();
				StringBuilder sb = new StringBuilder();

				this.AppendFilterOptionVariableInitialization(sb, optionalFilters);
				this.AppendFilterRowVisibilityInitialization(sb);
				this.AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
				return sb.ToString();
			}

			return null;
		}

		// For each row in ascending order, emits code that saves the row's current option in
		// SelectedOption, clears the combo, adds the 0 empty item, and adds one item per child.
		// From row 2 on, each item is wrapped in an If that excludes options already chosen by
		// earlier rows. Example: for row 3 and child 2, the guard is "If &<option1> <> 2 and
		// &<option2> <> 2". The saved option is then put back only when no earlier row holds it;
		// otherwise the row falls back to 0. Row 1 always keeps its value.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			string selectedOption = this.GetVariableNameFromId("SelectedOption");

			int i = 1;
			while (i <= this.GetOptionalFilterCount())
			{
				string filterOption = this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i));

				// SelectedOption serves here only as a temporary for the row's value while its
				// combo is cleared and refilled.
				sb.AppendLine("&" + selectedOption + " = &" + filterOption);
				sb.AppendLine("&" + filterOption + ".Clear()");
				// Item 0 with the configured empty text comes first in every row's combo; it is
				// the value that resets and deletes assign.
				sb.AppendLine("&" + filterOption + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int ix = 0; ix < optionalFilters.Length; ix++)
				{
					if (i != 1)
					{
						string[] predicates = new string[i - 1];
						for (int ixx = 1; ixx < i; ixx++)
						{
							predicates[ixx - 1] = string.Format("&{0} <> {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(ixx)), ix + 1);
						}
						sb.AppendLine("If " + string.Join(" and ", predicates));
					}

					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOption, ix + 1, optionalFilters[ix].GetDescriptionValue()));

					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}

				if (i == 1)
				{
					sb.AppendLine("&" + filterOption + " = &" + selectedOption);
				}
				else
				{
					string[] predicates = new string[i - 1];
					for (int ixx = 1; ixx < i; ixx++)
					{
						predicates[ixx - 1] = "&" + this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(ixx)) + " <> &" + selectedOption;
					}
					sb.AppendLine("If " + string.Join(" and ", predicates));
					sb.AppendLine("&" + filterOption + " = &" + selectedOption);
					sb.AppendLine("Else");
					sb.AppendLine("&" + filterOption + " = 0");
					sb.AppendLine("EndIf");
				}

				++i;
			}
		}

		// Emits a single Do Case on EnabledFilters, with one Case for each value from 0 up to the
		// row count. In each case rows 1..enabled are visible and the rest hidden, and the add
		// action shows only while enabled is below the row count. Example with 2 rows and
		// enabled=1: row 1 True, row 2 False, AddAction True; with enabled=2 AddAction is False.
		// The empty-state textblock, when present, is visible only for 0. Visibility literals come
		// from bool.ToString, giving True or False.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");

			int enabled = 0;
			while (enabled <= this.GetOptionalFilterCount())
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), enabled));
				if (this.HasEmptyStateText())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), (enabled == 0).ToString()));
				}

				int i = 1;
				while (i <= this.GetOptionalFilterCount())
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), (i <= enabled).ToString()));
					++i;
				}

				sb.AppendLine(string.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (this.GetOptionalFilterCount() != enabled).ToString()));
				++enabled;
			}

			sb.AppendLine("EndCase");
		}

		// For each row, emits code that first hides every per-row input, then uses a Do Case on
		// the row's option number to show only the input of the selected child. Before showing it,
		// the input's list items are refreshed. When the option is 0, no Case matches and all
		// inputs in that row stay hidden.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			int i = 1;
			while (i <= this.GetOptionalFilterCount())
			{
				VariableNode[] array = optionalFilters;
				for (int j = 0; j < array.Length; j++)
				{
					VariableNode variableAux = array[j];
					sb.AppendLine("&" + this.GetOptionalFilterVariableName(variableAux, i) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode variableAux = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), j + 1));
					AppendRefreshFilterDynamicContent(variableAux, i, sb);
					sb.AppendLine("&" + this.GetOptionalFilterVariableName(variableAux, i) + ".Visible = True");
				}

				sb.AppendLine("EndCase");
				i++;
			}
		}

		// Emits code to reload the items of one row's dynamic combo or list box; any other control
		// type, or a variable without ControlInfoNode, emits nothing. The row's current value is
		// parked in the child's base variable, the list is cleared, the optional null empty item
		// is added, and items are loaded either from attributes with For Each or from the data
		// provider with For...in. The parked value is then assigned back, so the selection
		// survives the reload, and the base variable keeps that value afterwards.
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

			string filterVariableName = this.GetOptionalFilterVariableName(var, row);

			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + filterVariableName);
			sb.AppendLine("&" + filterVariableName + ".Clear()");

			if (controlInfo.EmptyItem)
			{
				sb.AppendLine("&" + filterVariableName + ".AddItem(nullvalue(&" + filterVariableName + "), \"" + controlInfo.EmptyItemText + "\")");
			}

			Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum dataSourceFrom = controlInfo.DataSourceFrom;
			if (dataSourceFrom == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute itemValue = controlInfo.ItemValues.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute itemDescription = controlInfo.ItemDescriptions.GetTypedObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");

				if (controlInfo.SortDescriptions)
				{
					sb.AppendLine("order " + itemDescription.Name);
				}

				if (controlInfo.Conditions != null && controlInfo.Conditions.Data != null)
				{
					// Conditions are separated by semicolons; each part is trimmed and blank parts
					// are dropped. Example: "A > 1; ; B < 2" yields two where lines, "where A > 1"
					// and "where B < 2".
					foreach (string predicate in controlInfo.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine("where " + predicate);
					}
				}

				// AddItem receives the description as text. A non-string description attribute
				// therefore has ToString() appended in the generated call.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(itemDescription.Type))
				{
					sb.AppendLine("&" + filterVariableName + ".AddItem(" + itemValue.Name + "," + itemDescription.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariableName + ".AddItem(" + itemValue.Name + "," + itemDescription.Name + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.DataProvider)
			{
				// Data-provider source: the output SDT's item named by the description field
				// decides whether the description needs ToString(), just as with attributes. The
				// loop variable comes from the child's own ControlInfoDataProviderItem variable,
				// and the call passes the child's configured parameters.
				DataProvider dataProvider = var.GetValuesDataProvider().GetKBObject(this.Model) as DataProvider;
				string itemVariableName = var.GetVariableNameFromId("ControlInfoDataProviderItem");
				string itemDescriptionName = var.GetDataProviderItemDescription();
				string itemValueName = var.GetDataProviderItemValue();

				Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				SDTItem sdtItem = (SDTItem)outputSdt.SDTStructure.Root.GetItem(itemDescriptionName);

				sb.AppendLine(string.Format("For &{0} in {1}({2})", itemVariableName, dataProvider.QualifiedName, var.GetDataProviderParameters()));
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtItem.Type))
				{
					sb.AppendLine("&" + filterVariableName + ".AddItem(&" + itemVariableName + "." + itemValueName + ",&" + itemVariableName + "." + itemDescriptionName + ")");
				}
				else
				{
					sb.AppendLine("&" + filterVariableName + ".AddItem(&" + itemVariableName + "." + itemValueName + ",&" + itemVariableName + "." + itemDescriptionName + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}

			sb.AppendLine("&" + filterVariableName + " = &" + var.GetEffectiveVariableName());
		}

		// Body of the Add event. A Do Case on EnabledFilters handles each value i from 0 to
		// count-1: the counter becomes i+1, and the newly enabled row's option is set to 0 and its
		// inputs are cleared (False for booleans, SetEmpty otherwise). A final case holds the
		// counter at the row count once it reaches it. Example with 3 rows: from 1, the counter
		// becomes 2 and row 2 is reset. ShowEnabledFilters then refreshes the display. With no
		// children it returns null.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				int lastOptionalFilterIndex = this.GetOptionalFilterCount();
				StringBuilder sb = new StringBuilder();
				string enabledFilters = this.GetVariableNameFromId("EnabledFilters");

				sb.AppendLine("Do Case");

				for (int i = 0; i < lastOptionalFilterIndex; i++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", enabledFilters, i));
					sb.AppendLine(string.Format("&{0} = {1}", enabledFilters, i + 1));
					sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1))));

					foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
					{
						if (!this.IsBoolean(v))
						{
							sb.AppendLine(string.Format("&{0}.SetEmpty()", this.GetOptionalFilterVariableName(v, i + 1)));
						}
						else
						{
							sb.AppendLine(string.Format("&{0} = False", this.GetOptionalFilterVariableName(v, i + 1)));
						}
					}
				}

				sb.AppendLine(string.Format("Case &{0} >= {1}", enabledFilters, lastOptionalFilterIndex));
				sb.AppendLine(string.Format("&{0} = {1}", enabledFilters, lastOptionalFilterIndex));
				sb.AppendLine("EndCase");

				sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

				return sb.ToString();
			}
			return null;
		}

		// Body of AddSavedAdvancedFilter, called from the restore code with SelectedOption already
		// set. It first expands a collapsible section whose start state is Undisplayed, so
		// restored rows are visible. Like Add, it enables the next row and clears its inputs, but
		// it sets the row's option to SelectedOption and then copies the chosen child's base value
		// into that row's input. Example: counter 1 and SelectedOption 2 give counter 2,
		// FilterOption_2 = 2, and row 2's copy of the second child receiving the second child's
		// base value.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings advFilterSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			int optionalFilterCount = this.GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			string enabledFilters = this.GetVariableNameFromId("EnabledFilters");
			string selectedOption = this.GetVariableNameFromId("SelectedOption");

			if (advFilterSettings.GenerateCollapsibleAdvancedFilters)
			{
				if (advFilterSettings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Undisplayed)
				{
					sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
					sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
					sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
				}
			}

			sb.AppendLine("Do Case");

			int i = 0;
			while (i < optionalFilterCount)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", enabledFilters, i));
				sb.AppendLine(string.Format("&{0} = {1}", enabledFilters, i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1)), selectedOption));

				foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
				{
					if (!this.IsBoolean(v))
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", this.GetOptionalFilterVariableName(v, i + 1)));
					}
					else
					{
						sb.AppendLine(string.Format("&{0} = False", this.GetOptionalFilterVariableName(v, i + 1)));
					}
				}

				sb.AppendLine("Do Case");

				int option = 1;
				// The option number counts children in the same order as everywhere else, so
				// option n always refers to the n-th child VariableNode.
				foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", selectedOption, option));
					sb.AppendLine("&" + this.GetOptionalFilterVariableName(v, i + 1) + " = &" + v.GetEffectiveVariableName());
					option++;
				}

				sb.AppendLine("EndCase");
				i++;
			}

			// Once every row is in use, the counter is pinned at the row count and no row is
			// overwritten; ShowEnabledFilters still runs.
			sb.AppendLine(string.Format("Case &{0} >= {1}", enabledFilters, optionalFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", enabledFilters, optionalFilterCount));
			sb.AppendLine("EndCase");

			sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

			return sb.ToString();
		}

		// Body of the delete event for one row. Rows after the deleted one shift up by one: both
		// the option and every per-row input are copied from row i+1 to row i. The last row is
		// then cleared to option 0 with empty or False inputs. Example with 4 rows and row=2: 2←3
		// and 3←4, then row 4 is cleared. When row equals the count, only the clearing runs. The
		// display is refreshed, and the parent grid appends its refresh call because the applied
		// filters changed.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();

			// The counter is decremented first; the shift below does not depend on it.
			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

			int optionalFilterCount = this.GetOptionalFilterCount();

			int i = row;
			while (i < optionalFilterCount)
			{
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i + 1))));

				foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", this.GetOptionalFilterVariableName(v, i), this.GetOptionalFilterVariableName(v, i + 1)));
				}

				++i;
			}

			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(optionalFilterCount))));

			foreach (VariableNode v in this.GetChildrenByType<VariableNode>())
			{
				if (!this.IsBoolean(v))
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", this.GetOptionalFilterVariableName(v, optionalFilterCount)));
				}
				else sb.AppendLine(string.Format("&{0} = False", this.GetOptionalFilterVariableName(v, optionalFilterCount)));
			}

			sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

			(this.GetParent<BaseGridNode>()).AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// Every option click only re-runs ShowEnabledFilters. That recalculates the options
		// offered by later rows and shows the input matching the new choice.
		private string GenerateFilterOptionClickEvent()
		{
			return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
		}

		// Body of ToggleSection, emitted only when collapsible filters are enabled; otherwise it
		// returns null. The generated code flips the inner table's visibility and swaps the header
		// section and textblock between the open and closed style classes, using the same class
		// names as the initialization and saved-filter code.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			if (((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateCollapsibleAdvancedFilters == true)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetClosedHeaderSectionClass());
				sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetClosedHeaderTextblockClass());
				sb.AppendLine("Else");
				sb.AppendLine(this.GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(this.GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + this.GetOpenHeaderSectionClass());
				sb.AppendLine(this.GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + this.GetOpenHeaderTextblockClass());
				sb.AppendLine("EndIf");

				return sb.ToString();
			}

			return null;
		}

		// Builds the classic web form: a group captioned with Title, containing an inner table
		// with the optional empty-state row, one row per child and the add row. It returns an
		// empty string when there are no children, so the control, variable and event names it
		// references exist whenever it emits anything.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() > 0)
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				sb.Append(WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

				if (this.HasEmptyStateText())
				{
					sb.Append(WebForm.BeginTableRow());
					sb.Append(WebForm.BeginTableCell());

					sb.Append(WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, this.EmptyStateText));

					sb.Append(WebForm.EndTableCell());
					sb.Append(WebForm.EndTableRow());
				}

				int ix = 1;
				while (ix <= this.GetOptionalFilterCount())
				{
					this.AppendHTMLFormForFilterRow(sb, ix, settings);
					++ix;
				}

				this.AppendHTMLFormForAddButtonRow(sb, settings);

				sb.Append(WebForm.EndTable());
				sb.Append(WebForm.EndGroup());

				return sb.ToString();
			}

			return string.Empty;
		}

		// One filter row is a nested table named after the row control. Its cells hold the remove
		// action (an image when an image is configured, otherwise a button), the row's option
		// combo, and one input per child variable. Every input in the row is emitted here; which
		// one is shown is decided at run time by ShowEnabledFilters.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			sb.Append(WebForm.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));

			sb.Append(WebForm.BeginTableRow());

			sb.Append(WebForm.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> deleteActionAttributes = new Dictionary<string, object>();
				deleteActionAttributes["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, deleteActionAttributes));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.BeginTableCell());
			Dictionary<string, object> filterOptionProperties = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, filterOptionProperties));
			sb.Append(WebForm.EndTableCell());

			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				// Each input starts from the child variable's own attribute-section properties.
				// Dynamic combo and list box settings are then turned static, because their items
				// are loaded by the code from AppendRefreshFilterDynamicContent.
				Dictionary<string, object> dynamicVarProperties = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(dynamicVarProperties, "None", null);
				TransformDynamicControlInfoToStatic(dynamicVarProperties);

				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetOptionalFilterVariableName(var, i), null, null, dynamicVarProperties));
				sb.Append(WebForm.EndTableCell());
			}

			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// The add action is an image when an image is configured, otherwise a button captioned
		// from settings; in both cases it is bound to the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> addActionAttributes = new Dictionary<string, object>();
				addActionAttributes["alt"] = settings.AddFilterActionAlternateText;

				sb.Append(WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, addActionAttributes));
			}
			else
			{
				sb.Append(WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Declares two block controls per row, the row container and its remove action. For
		// example, row 1 yields AdvancedFilterRow_1 and DeleteAction_1, with name patterns ending
		// in AdvancedFilterRow1 and DeleteAction1.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> optionalFiltersCoordinators = new Collection<ControlDefAttribute>();

			for (int i = 1; i <= this.GetOptionalFilterCount(); i++)
			{
				optionalFiltersCoordinators.Add(new ControlDefAttribute(this.GetControlInternalIdForFilterRow(i), ControlType_Enum.Block, ControlVisibilityType_Enum.None, this.GetControlNamePatternForFilterRow(i), true));
				optionalFiltersCoordinators.Add(new ControlDefAttribute(this.GetControlInternalIdForDeleteAction(i), ControlType_Enum.Block, ControlVisibilityType_Enum.None, this.GetControlNamePatternForDeleteAction(i), true));
			}

			return optionalFiltersCoordinators;
		}

		// Builds the responsive abstract layout. When collapsible filters are enabled, the content
		// sits under a header table whose textblock raises ToggleSection and is captioned from the
		// AdvancedFiltersTitle setting. Otherwise it uses a plain group captioned with Title. The
		// header always starts with the open classes; code from
		// AppendBeforeFilterValueChangeInitializationCode closes it at run time when the start
		// state requires. With no children it returns an empty string.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() <= 0)
			{
				return string.Empty;
			}

			WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters == true)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));

				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), this.GetOpenHeaderSectionClass()));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> groupAttributes = new Dictionary<string, object>();
				groupAttributes["Event"] = this.GetEventNameFromId("ToggleSection");
				sb.Append(WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), this.GetOpenHeaderTextblockClass(), settings.AdvancedFiltersTitle, groupAttributes));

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
				sb.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
				this.AppendAdvancedFiltersContent(settings, sb);
				sb.Append(WebLayoutHelper.EndGroup());
			}

			return sb.ToString();
		}

		// Shared by both abstract layouts: the GroupInnerTable responsive table that ToggleSection
		// and the initialization code show and hide, holding the empty-state row, the filter rows
		// and the add row.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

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

		// Abstract counterpart of AppendHTMLFormForFilterRow with the same cell order. Here the
		// image's event, alt text and tooltip are passed as attributes, and the option combo gets
		// labelPosition None so no caption is rendered beside it.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(this.GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));

			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> deleteActionAttributes = new Dictionary<string, object>();
				deleteActionAttributes["eventGX"] = this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i));
				deleteActionAttributes["alt"] = settings.RemoveFilterActionAlternateText;
				deleteActionAttributes["title"] = settings.RemoveFilterActionTooltip;

				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), deleteActionAttributes));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId(this.GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(this.GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> filterOptionProperties = new Dictionary<string, object>();
			filterOptionProperties["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(this.GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, filterOptionProperties));
			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (VariableNode var in this.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> dynamicVarProperties = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(dynamicVarProperties, "None", null);
				TransformDynamicControlInfoToStatic(dynamicVarProperties);

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(this.GetOptionalFilterVariableName(var, i), null, string.Empty, null, dynamicVarProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Abstract counterpart of AppendHTMLFormForAddButtonRow; the image variant carries its
		// event through the eventGX attribute instead of a parameter.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> addActionAttributes = new Dictionary<string, object>();
				addActionAttributes["alt"] = settings.AddFilterActionAlternateText;
				addActionAttributes["title"] = settings.AddFilterActionTooltip;
				addActionAttributes["eventGX"] = this.GetEventNameFromId("Add");

				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), addActionAttributes));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, this.GetEventNameFromId("Add"), null));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Turns a dynamic combo or list box into its static counterpart and removes the
		// data-source keys listed below, so the form carries no data-source definition for the
		// input. The ControlType is changed only when it is stored as a boxed int; any other
		// value, or a missing key, leaves the dictionary untouched. Keys in the list that are
		// absent are simply skipped.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool updateProperties = false;
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicComboBox)
				{
					updateProperties = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.ComboBox;
				}

				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicListBox)
				{
					updateProperties = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.ListBox;
				}

				if (updateProperties)
				{
					string[] toDelete = { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };

					// The matching keys are copied to an array first, because removing entries
					// while enumerating the dictionary's Keys would invalidate the enumerator.
					foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(key);
					}
				}
			}
		}

		// These four class names must match between the initialization, saved-filter and toggle
		// code and the abstract header, which is why each lives in a single helper.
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

		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(this.EmptyStateText);
		}

		// The helpers below pair an internal id, used to look up a generated name, with the name
		// pattern declared for it, and both embed the row number. Example for row 3:
		// AdvancedFilterRow_3 with "{InternalName}_AdvancedFilterRow3". The click event id has no
		// underscore before the number (FilterOption3_Click), and GetMethod relies on these exact
		// strings matching.
		private string GetControlInternalIdForFilterRow(int i)
		{
			return "AdvancedFilterRow_" + i;
		}

		private string GetControlNamePatternForFilterRow(int i)
		{
			return "{InternalName}_AdvancedFilterRow" + i;
		}

		private string GetControlInternalIdForDeleteAction(int i)
		{
			return "DeleteAction_" + i;
		}

		private string GetControlNamePatternForDeleteAction(int i)
		{
			return "{InternalName}_DeleteAction" + i;
		}

		private string GetVariableInternalIdForFilterOption(int i)
		{
			return "FilterOption_" + i;
		}

		private string GetVariableNamePatternForFilterOption(int i)
		{
			return "{InternalName}_FilterOption" + i;
		}

		private string GetEventInternalIdForClickEvent(int i)
		{
			return "FilterOption" + i + "_Click";
		}

		private string GetEventNamePatternForClickEvent(int i)
		{
			return "&{InternalName}_FilterOption" + i + ".Click";
		}

		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return "DeleteRow_" + i;
		}

		private string GetEventNamePatternForDeleteEvent(int i)
		{
			return "'E_{InternalName}_DeleteRow" + i + "'";
		}

		// Number of filter rows. It counts every child node, while the option lists count only
		// VariableNode children, and every per-row loop, declaration and Case uses this value.
		internal int GetOptionalFilterCount()
		{
			return this.Children.Count;
		}

		public override int GetHelpPageId()
		{
			return 20593;
		}
	}
}
