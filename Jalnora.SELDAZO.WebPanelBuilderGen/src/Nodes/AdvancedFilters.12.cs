/*
 * Generates an advanced-filters panel for a grid: numbered rows, each with a delete action, a
 * numeric option combo that picks one of the node's VariableNode children, and a per-row copy of
 * every filter variable, plus an add action and optional empty-state text. The row count is the
 * child count, and per-row variables, controls and events are declared under ids from the Id
 * Gathering region. At run time EnabledFilters counts visible rows and each row option holds 0 or
 * a 1-based filter position; the add, saved-filter, delete and click code change that state, then
 * call ShowEnabledFilters to rebuild combos and visibility.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Fixed variables, controls and events of the node; the per-row ones are added by the dynamic
	// generator methods below. Each name pattern embeds the {InternalName} placeholder.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Local, "{InternalName}_EnabledFilters")]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Local, "{InternalName}_SelectedOption")]
	[ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Local, "{InternalName}_ContainerGroup")]
	[ControlDef("ContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Local, "{InternalName}_ContainerTable")]
	[ControlDef("HeaderSection", ControlType_Enum.Group, ControlVisibilityType_Enum.Local, "{InternalName}_HeaderSection")]
	[ControlDef("HeaderTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Local, "{InternalName}_HeaderTextblock")]
	[ControlDef("GroupInnerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Local, "{InternalName}_GroupInnerTable")]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Local, "{InternalName}_EmptyStateTextblock")]
	[ControlDef("AddAction", ControlType_Enum.Group, ControlVisibilityType_Enum.Local, "{InternalName}_AddAction")]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'E_{InternalName}_ToggleSection'")]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'E_{InternalName}_ShowEnabledFilters'")]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'E_{InternalName}_AddFilter'")]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'E_{InternalName}_AddSavedFilter'")]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IWebFormGenerator, IVariablesGenerator, IDynamicVariablesGenerator, IAbstractWebFormGenerator, IMethodsGenerator, IDynamicMethodsGenerator, IDynamicControlsGenerator
	{
		// Header text of the group or collapsible section; GetDefaultValue supplies its fallback
		// from the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Text shown while no filter row is enabled; an empty value suppresses the empty-state
		// textblock in both forms and in the visibility code (see HasEmptyStateText).
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}
		// Supplies fallbacks for Title and EmptyStateText from the web panel designer settings;
		// any other property name leaves value null. Returns true only when a non-null value was
		// found, so a null setting also reports no default.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case ("Title"):
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
					break;
				case ("EmptyStateText"):
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
					break;
				default:
					break;
			}

			return value != null;
		}
		// Rejects the node with a warning when the root web form lacks smooth UX or when the
		// enclosing grid is an SDT grid; the first failing check returns false, so the second is
		// not reported.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Declares one numeric option variable per row, ids FilterOption_1 to FilterOption_N where
		// N is the child count. These ids must match the ones GetVariables yields and the
		// generated code reads.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> varDefList = new Collection<VariableDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				varDefList.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Local, GetVariableNamePatternForFilterOption(i)));
			}

			return varDefList;
		}

		// Yields nothing when the node has no children. Otherwise yields the two fixed numeric
		// variables and one numeric option combo per row; as an iterator, it creates the variables
		// lazily while the caller enumerates.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Children.Count > 0)
			{
				// EnabledFilters 
				{
					Variable filterVar = new Variable(varPart);
					filterVar.Type = eDBType.NUMERIC;
					yield return new FormVariable(filterVar, "EnabledFilters");
				}

				// SelectedOption 
				{
					Variable optionVar = new Variable(varPart);
					optionVar.Type = eDBType.NUMERIC;
					yield return new FormVariable(optionVar, "SelectedOption");
				}

				// FilterOption(i) 
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					Variable optionVar = new Variable(varPart);
					optionVar.Type = eDBType.NUMERIC;
					// The option combo's items are not set here; the ShowEnabledFilters code
					// clears and fills them at run time.
					optionVar.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(optionVar, GetVariableInternalIdForFilterOption(i));
				}
			}
		}
		// Declares two events per row: the delete-row event raised by the row's delete action and
		// the click event of the row's option combo. GetMethod recognises exactly these ids.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> eventDefList = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				eventDefList.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Local, GetEventNamePatternForDeleteEvent(i)));
				eventDefList.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Local, GetEventNamePatternForClickEvent(i)));
			}

			return eventDefList;
		}
		// Maps a dynamic event id back to its row by scanning 1..N: DeleteRow_i gets the
		// row-specific delete code, and any FilterOption{i}_Click gets the same ShowEnabledFilters
		// call. Ids not matched here, including the fixed MethodDef events, are passed to the base
		// implementation.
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
		// No parameters are generated for any of this node's methods.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User-edited parameters are never kept for these methods.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		// Emits code that loads each filter's own variable from the rows that selected it. Every
		// filter variable is first reset (False for Boolean-based ones, SetEmpty otherwise, a
		// missing BasedOn counting as non-Boolean), so filters no row selects stay empty. Then one
		// Do Case per row copies that row's value into the chosen filter: with filters A and B, a
		// row-2 option of 2 assigns B's own variable from B's row-2 copy.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			var varsForAdvFilter = base.GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode svcVar in varsForAdvFilter)
			{
				if (svcVar.BasedOn == null || svcVar.BasedOn.GeteDBType(FormDesignerPart.Model) != eDBType.Boolean)
				{
					sb.AppendLine("&" + svcVar.GetEffectiveVariableName() + ".SetEmpty()");
				}
				else
				{
					sb.AppendLine("&" + svcVar.GetEffectiveVariableName() + " = False");
				}
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < varsForAdvFilter.Length; j++)
				{
					VariableNode svcVar = varsForAdvFilter[j];
					// Option values are 1-based positions in the VariableNode child list; 0
					// matches no case, so an unchosen row copies nothing. If two rows chose the
					// same filter, the later row's assignment wins.
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), (j + 1)));
					sb.AppendLine("&" + svcVar.GetEffectiveVariableName() + " = &" + svcVar.GetVariableNameFromId(svcVar.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		// Emits nothing when there are no children. Otherwise zeroes EnabledFilters, runs
		// ShowEnabledFilters, collapses the section when collapsible filters start in any state
		// but Open, and then sets every row option to 0; the ShowEnabledFilters call comes before
		// that zeroing, so it sees the options' previous values.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

				var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					// Collapsing mirrors the closed branch of ToggleSection: hide the inner table
					// and switch both header parts to the Close classes.
					sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
				}

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
				}
			}
		}

		// For each filter whose own variable is not empty, emits code that sets SelectedOption to
		// that filter's 1-based position and runs AddSavedAdvancedFilter, which places it in the
		// row after EnabledFilters. When EnabledFilters starts at 0, as
		// AppendBeforeFilterValueChangeInitializationCode emits, saved filters A and C fill rows 1
		// and 2 in child order.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			var filters = base.GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < filters.Length; i++)
			{
				var filter = filters[i];
				sb.AppendLine("If not &" + filter.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), (i + 1)));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}
		// Builds the ShowEnabledFilters body in three passes in this order: rebuild every row's
		// option combo, set row, add-action and empty-state visibility from EnabledFilters, then
		// show only the chosen filter variable in each row. Returns null when there are no rows.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			if (GetOptionalFilterCount() > 0)
			{
				var varsForAdvFilter = base.GetChildrenByType<VariableNode>().ToArray();

				StringBuilder sb = new StringBuilder();

				AppendFilterOptionVariableInitialization(sb, varsForAdvFilter);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, varsForAdvFilter);

				return sb.ToString();
			}

			return null;
		}

		// For each row, saves the current option in SelectedOption, clears the combo, re-adds the
		// empty item 0 and adds filter j as value j+1, guarded so rows after the first only offer
		// filters not chosen in an earlier row. The saved option is restored only if no earlier
		// row holds it; otherwise the row falls back to 0. SelectedOption is overwritten as
		// scratch space.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string optionVarName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));
				string selectedVarName = GetVariableNameFromId("SelectedOption");

				sb.AppendLine("&" + selectedVarName + " = &" + optionVarName);
				sb.AppendLine("&" + optionVarName + ".Clear()");
				sb.AppendLine("&" + optionVarName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				#region Refresh Option Based on selected tags
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					// For row 3 and the first filter (value 1), the AddItem is wrapped in an If
					// requiring both row 1's and row 2's option to differ from 1. Row 1 gets no
					// guard.
					if (i != 1)
					{
						string[] condList = new string[i - 1];
						for (int k = 1; k < i; k++)
							condList[k - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), (j + 1));
						sb.AppendLine("If " + string.Join(" and ", condList));
					}

					sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", optionVarName, (j + 1), optionalFilters[j].GetDescriptionValue()));

					if (i != 1)
					{
						sb.AppendLine("EndIf");
					}
				}
				#endregion

				// Earlier rows come first in the emitted code, so their options are already final
				// when this row checks for a clash.
				if (i != 1)
				{
					string[] selectedCondList = new string[i - 1];
					for (int k = 1; k < i; k++)
						selectedCondList[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + selectedVarName;
					sb.AppendLine("If " + string.Join(" and ", selectedCondList));
				}

				sb.AppendLine("&" + optionVarName + " = &" + selectedVarName);

				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + optionVarName + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one case per EnabledFilters value 0..N. Row j is visible when j <= EnabledFilters,
		// the empty-state text only at 0, and the add action at every value except N. For N = 3
		// and EnabledFilters = 2: rows 1 and 2 shown, row 3 hidden, add action shown. Values
		// outside 0..N match no case and leave visibility unchanged.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");

			for (int i = 0; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));

				if (HasEmptyStateText())
				{
					// bool.ToString() yields True or False, which is emitted as the property
					// value.
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("EmptyStateTextblock"), (i == 0).ToString()));
				}

				for (int j = 1; j <= GetOptionalFilterCount(); j++)
				{
					sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId(GetControlInternalIdForFilterRow(j)), (j <= i).ToString()));
				}
				sb.AppendLine(string.Format("{0}.Visible = {1}", GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != i).ToString()));
			}

			sb.AppendLine("EndCase");
		}

		// For each row, hides that row's copy of every filter variable, then shows the one whose
		// 1-based position equals the row's option, refreshing its dynamic items first. Option 0
		// matches no case, so an empty row shows only its combo and delete action.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode filterVar in optionalFilters)
				{
					sb.AppendLine("&" + filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode filterVar = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					AppendRefreshFilterDynamicContent(filterVar, i, sb);
					sb.AppendLine("&" + filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}

				sb.AppendLine("EndCase");
			}
		}

		// Emits a reload of the item list for a filter's row copy, only for AutoCompleteComboBox
		// or AutoCompleteQuery controls; other or missing control info emits nothing. The row's
		// current value is parked in the filter's own variable while the list is cleared and
		// refilled, then copied back, so the selection survives the reload but the filter's own
		// variable is overwritten.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode contInfoNode = var.GetChildByType<ControlInfoNode>();

			if (contInfoNode == null)
				return;

			if (contInfoNode.ControlType != LanviRaControlType_Enum.AutoCompleteComboBox && contInfoNode.ControlType != LanviRaControlType_Enum.AutoCompleteQuery)
				return;

			string rowVarName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + rowVarName);
			sb.AppendLine("&" + rowVarName + ".Clear()");

			if (contInfoNode.EmptyItem)
			{
				sb.AppendLine("&" + rowVarName + ".AddItem(nullvalue(&" + rowVarName + "), \"" + contInfoNode.EmptyItemText + "\")");
			}

			ControlDataSourceFrom_Enum dataSourceFrom = contInfoNode.DataSourceFrom;
			if (dataSourceFrom == ControlDataSourceFrom_Enum.Attributes)
			{
				// Attribute source: a For Each over the value and description attributes,
				// optionally ordered by the description and restricted by each semicolon-separated
				// condition; "A > 1; B = 2;" becomes two where lines, blank pieces being dropped.
				Jalnora.Genexus.Common.Objects.Attribute attr = contInfoNode.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descr = contInfoNode.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");

				if (contInfoNode.SortDescriptions)
				{
					sb.AppendLine("order " + descr.Name);
				}

				if (contInfoNode.Conditions != null && contInfoNode.Conditions.Data != null)
				{
					foreach (string condition in contInfoNode.Conditions.Data.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
					{
						sb.AppendLine("where " + condition);
					}
				}

				// Descriptions of non-string type are passed through ToString() in the emitted
				// AddItem.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descr.Type))
				{
					sb.AppendLine("&" + rowVarName + ".AddItem(" + attr.Name + "," + descr.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + rowVarName + ".AddItem(" + attr.Name + "," + descr.Name + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				// Data provider source: loops over the provider's output into the filter's
				// ControlInfoDataProviderItem variable; the caption field's type is looked up in
				// the provider's output SDT to decide whether ToString() is needed.
				DataProvider dataProvider = var.GetValuesDataProvider().GetKBObject(Model) as DataProvider;
				string dataSource = var.GetVariableNameFromId("ControlInfoDataProviderItem");
				string captionName = var.GetDataProviderItemDescription();
				string valueName = var.GetDataProviderItemValue();
				SDT sdt = (dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT")).GetKBObject(FormDesignerPart.Model) as SDT;
				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)sdt.SDTStructure.Root.GetItem(captionName);
				sb.AppendLine(string.Format("For &{0} in {1}({2})", dataSource, dataProvider.QualifiedName, var.GetDataProviderParameters()));

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(sdtItem.Type))
				{
					sb.AppendLine("&" + rowVarName + ".AddItem(&" + dataSource + "." + valueName + ",&" + dataSource + "." + captionName + ")");
				}
				else
				{
					sb.AppendLine("&" + rowVarName + ".AddItem(&" + dataSource + "." + valueName + ",&" + dataSource + "." + captionName + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}

			sb.AppendLine("&" + rowVarName + " = &" + var.GetEffectiveVariableName());
		}
		/// <summary>
		/// Event called on the click of the AddAction control
		/// </summary>
		/// <returns>Event code</returns>
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			StringBuilder sb;
			// Emits one case per current EnabledFilters value 0..N-1 that enables the next row:
			// increments the count, sets that row's option to 0 and resets each filter's copy in
			// that row. With N = 2 and EnabledFilters = 1, row 2 is enabled and cleared. Returns
			// null when there are no children.
			if (Children.Count > 0)
			{
				int filterCount = GetOptionalFilterCount();
				sb = new StringBuilder();

				sb.AppendLine("Do Case");
				for (int i = 0; i < filterCount; i++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
					sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
					sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

					foreach (VariableNode filter in base.GetChildrenByType<VariableNode>())
					{
						// A filter with no BasedOn is treated as non-Boolean, as in
						// AppendGridRefreshCode.
						if (filter.BasedOn != null && filter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
						{
							sb.AppendLine(string.Format("&{0} = False", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
						else
						{
							sb.AppendLine(string.Format("&{0}.SetEmpty()", filter.GetVariableNameFromId(filter.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
					}
				}
				// This case catches a count already at N or above and pins it to N, so the add
				// action cannot enable more rows than exist.
				sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filterCount));
				sb.AppendLine("EndCase");

				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

				return sb.ToString();
			}

			return null;
		}

		// Like the Add event, but the new row takes the filter in SelectedOption and is loaded
		// from that filter's own variable; SelectedOption must hold a 1-based filter position. The
		// row's other filter copies are reset first. With no rows it still returns code, whose
		// case list only pins EnabledFilters to 0.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			StringBuilder sb;
			int filter;

			var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			filter = GetOptionalFilterCount();

			sb = new StringBuilder();

			// With collapsible filters starting in OpenWithFilters, adding a saved filter opens
			// the section.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.OpenWithFilters)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
			}

			sb.AppendLine("Do Case");

			for (int i = 0; i < filter; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

				foreach (VariableNode filterVar in base.GetChildrenByType<VariableNode>())
				{
					if (filterVar.BasedOn != null && filterVar.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0} = False", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				// The inner case selects the filter by SelectedOption, counting children from 1 in
				// the same order as the combo values.
				sb.AppendLine("Do Case");
				int optionIdx = 1;
				foreach (VariableNode var in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), optionIdx));
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + var.GetEffectiveVariableName());
					optionIdx++;
				}
				sb.AppendLine("EndCase");
			}

			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filter));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filter));
			sb.AppendLine("EndCase");

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		/// <summary>
		/// Generates the event that removes a filter row
		/// </summary>
		/// <param name="row">number of the row to delete</param>
		/// <returns></returns>
		private string GenerateDeleteFilterRowEvent(int row)
		{
			// Removes a row by decrementing EnabledFilters and shifting every later row up one:
			// the option and each filter's copy move from i+1 to i in ascending order, so each
			// source is read before it is overwritten. The last row is then emptied. For N = 3 and
			// row 1, rows 2 and 3 move to 1 and 2 and row 3 is cleared; deleting row 3 only clears
			// it. The code ends with ShowEnabledFilters and the parent grid's refresh call.
			StringBuilder deleteEventMethod = new StringBuilder();

			deleteEventMethod.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

			int filterCount = GetOptionalFilterCount();

			for (int i = row; i < filterCount; i++)
			{
				deleteEventMethod.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
				foreach (VariableNode filterVar in base.GetChildrenByType<VariableNode>())
				{
					deleteEventMethod.AppendLine(string.Format("&{0} = &{1}", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i)), filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			deleteEventMethod.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterCount))));

			foreach (VariableNode filterVar in base.GetChildrenByType<VariableNode>())
			{
				if (filterVar.BasedOn != null && filterVar.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
				{
					deleteEventMethod.AppendLine(string.Format("&{0} = False", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(filterCount))));
				}
				else
				{
					deleteEventMethod.AppendLine(string.Format("&{0}.SetEmpty()", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(filterCount))));
				}
			}

			deleteEventMethod.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(deleteEventMethod);

			return deleteEventMethod.ToString();
		}

		/// <summary>
		/// Generates the event on changing the combo option to enable or disable rows itself
		/// </summary>
		/// <returns></returns>
		private string GenerateFilterOptionClickEvent()
		{
			// Changing a row's option only needs combos and visibility rebuilt, so every row's
			// click event emits this same call.
			return "Do " + GetEventNameFromId("ShowEnabledFilters");
		}

		/// <summary>
		/// Subroutine called on the 'Click event of the Advanced Filters section
		/// </summary>
		/// <returns>Event code</returns>
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			// Emits a toggle that tests GroupInnerTable visibility and flips it together with the
			// header's Open/Close classes. Returns null when collapsible filters are not enabled
			// in the settings.
			if (((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetClosedHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetClosedHeaderTextblockClass());
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = StyleClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = StyleClass:" + GetOpenHeaderTextblockClass());
				sb.AppendLine("EndIf");
				return sb.ToString();
			}
			return null;
		}
		// Emits the plain web form: a group titled with Title holding an inner table with the
		// optional empty-state row, one table per filter row and the add-action row. Returns an
		// empty string when there are no children. All rows are emitted; ShowEnabledFilters
		// decides at run time which are visible.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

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

			return string.Empty;
		}

		// One filter row: a nested table named after the row control, holding the delete action,
		// the row's option combo, and a cell per filter with its row copy.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			Dictionary<string, object> advancedFiltersAutosubmitVariable;
			// An image with alt text is used when a remove image is configured, otherwise a
			// captioned button; both raise the row's delete event.
			if (settings.RemoveFilterActionImage != null)
			{
				advancedFiltersAutosubmitVariable = new Dictionary<string, object>();
				advancedFiltersAutosubmitVariable["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, advancedFiltersAutosubmitVariable));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.BeginTableCell());

			Dictionary<string, object> advancedFiltersPropertiesVariable = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, advancedFiltersPropertiesVariable));
			sb.Append(WebForm.EndTableCell());

			foreach (VariableNode filterVar in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = filterVar.GetPropertiesForAttributesSectionVariable();
				filterVar.AppendAbstractSpecificProperties(varProps, "None", null);
				// Auto-complete controls are turned static here; for these same two control types
				// AppendRefreshFilterDynamicContent fills the items in generated code.
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
				sb.Append(WebForm.EndTableCell());
			}

			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Add-action row: an image with alt text and tooltip when an add image is configured,
		// otherwise a captioned button; both raise the Add event.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			Dictionary<string, object> advancedFiltersAutosubmitVariable;
			if (settings.AddFilterActionImage != null)
			{
				advancedFiltersAutosubmitVariable = new Dictionary<string, object>();
				advancedFiltersAutosubmitVariable["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, advancedFiltersAutosubmitVariable));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}
		// Declares the row container and delete action controls for rows 1..N, under the ids both
		// form builders look up.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controlDefList = new Collection<ControlDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				controlDefList.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Block, ControlVisibilityType_Enum.Local, GetControlNamePatternForFilterRow(i)));
				controlDefList.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Block, ControlVisibilityType_Enum.Local, GetControlNamePatternForDeleteAction(i)));
			}

			return controlDefList;
		}
		// Emits the abstract form. In collapsible mode a ContainerTable holds a header section
		// whose textblock raises ToggleSection, then the filters content; the header is always
		// emitted with the Open classes, so a closed start relies on the initialization code
		// collapsing it. Otherwise the content sits in a group titled with Title. Empty when there
		// are no children.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetOptionalFilterCount() > 0)
			{
				var settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder sb;

				sb = new StringBuilder();

				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

					Dictionary<string, object> headerProperties = new Dictionary<string, object>();
					headerProperties["Event"] = GetEventNameFromId("ToggleSection");
					sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, headerProperties));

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
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));

					AppendAdvancedFiltersContent(settings, sb);

					sb.Append(WebLayoutHelper.EndGroup());
				}

				return sb.ToString();
			}

			return string.Empty;
		}

		// Shared body of both abstract variants: the GroupInnerTable that ToggleSection hides,
		// with the optional empty-state row, all filter rows and the add-action row.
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

		// Abstract counterpart of AppendHTMLFormForFilterRow; the image variant passes the delete
		// event, alt text and tooltip through the property dictionary, and the option combo's
		// label position is None.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> movePanelsAutosubmitVariable;
			if (settings.RemoveFilterActionImage != null)
			{
				movePanelsAutosubmitVariable = new Dictionary<string, object>();
				movePanelsAutosubmitVariable["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				movePanelsAutosubmitVariable["alt"] = settings.RemoveFilterActionAlternateText;
				movePanelsAutosubmitVariable["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), movePanelsAutosubmitVariable));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> filterVariable = new Dictionary<string, object>();
			filterVariable["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, filterVariable));
			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (VariableNode filterVar in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = filterVar.GetPropertiesForAttributesSectionVariable();
				filterVar.AppendAbstractSpecificProperties(varProps, "None", null);
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Rewrites copied control properties: AutoCompleteComboBox becomes ControlType 0 and
		// AutoCompleteQuery becomes AutoCompleteObj, and only after such a change are the listed
		// data source, where, restriction and sort keys removed. Properties with any other or a
		// non-int ControlType are left as they are.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			if (varProps.ContainsKey("ControlType"))
			{
				bool changeControlType = false;

				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.AutoCompleteComboBox)
				{
					changeControlType = true;
					varProps["ControlType"] = 0;
				}
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.AutoCompleteQuery)
				{
					changeControlType = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.AutoCompleteObj;
				}

				if (changeControlType)
				{
					string[] toDelete = new string[] {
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
					"ControlSortDescription",
				};

					// Keys are copied into an array first so the dictionary is not modified while
					// its Keys are being enumerated.
					foreach (string key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(key);
					}
				}
			}
		}

		// Abstract add-action row; the image variant carries the Add event, alt text and tooltip
		// in the property dictionary.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			Dictionary<string, object> movePanelsAutosubmitVariable;
			if (settings.AddFilterActionImage != null)
			{
				movePanelsAutosubmitVariable = new Dictionary<string, object>();
				movePanelsAutosubmitVariable["alt"] = settings.AddFilterActionAlternateText;
				movePanelsAutosubmitVariable["title"] = settings.AddFilterActionTooltip;
				movePanelsAutosubmitVariable["eventGX"] = GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), movePanelsAutosubmitVariable));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Style classes for the collapsible header: the Close pair is applied when the inner table
		// is hidden and the Open pair when it is shown, by ToggleSection, the initialization code
		// and AddSavedAdvancedFilter.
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

		// Gates the empty-state textblock everywhere it is emitted or made visible.
		private bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		#region Id Gathering

		// Each row-level item has an internal id, used with the GetXxxNameFromId lookups, and a
		// name pattern; doubled braces in string.Format keep a literal {InternalName}, so row 2
		// gives {InternalName}_AdvancedFilterRow2.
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
			// The click pattern names the combo variable itself, e.g.
			// &{InternalName}_FilterOption2.Click, so it must stay in step with
			// GetVariableNamePatternForFilterOption.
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

		// The row count is the number of all children, while option values and per-filter loops
		// use only the VariableNode children.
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
