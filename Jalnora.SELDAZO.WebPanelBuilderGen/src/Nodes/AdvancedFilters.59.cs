/*
 * Generates an advanced-filters panel for a grid web panel: its form layout, its variables,
 * controls and events, and the event code text that lets the user add, choose and remove filter
 * rows at run time. Each child VariableNode is one optional filter, and the row count equals the
 * child count, so every per-row id and name comes from a 1-based row index. In the generated code,
 * EnabledFilters holds how many rows are shown. Each row's FilterOption_i combobox holds the
 * 1-based child position of its chosen filter, with 0 meaning none, and each filter keeps one
 * variable copy per row. The before-load code resets the rows, and the after-load code turns each
 * non-empty effective filter variable back into a row through AddSavedAdvancedFilter. The refresh
 * code copies each row's value into the chosen filter's effective variable, and every add, delete
 * and choice ends by calling ShowEnabledFilters, which rebuilds combos and visibility from that
 * state.
 */
using System;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Collections;
using Jalnora.Udm.Framework;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using WebForm = Jalnora.Genexus.Common.Helpers.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the fixed controls, the EnabledFilters and SelectedOption variables and the four
	// static events, each named by a pattern in which {InternalName} is replaced with the node's
	// name. Per-row controls, variables and events are not declared here; GetDynamicControls,
	// GetDynamicVariables and GetDynamicMethods produce them from the row count.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable")]
	[ControlDef("Group", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup")]
	[ControlDef("ContainerTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable")]
	[ControlDef("HeaderSection", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection")]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock")]
	[ControlDef("AddAction", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction")]
	[ControlDef("HeaderTextblock", ControlType_Enum.Group, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock")]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption")]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters")]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'")]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'")]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'")]

	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'")]

	internal class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue,  IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Caption of the panel, used as the group title or as the collapsible header text.
		// GetDefaultValue below supplies a default for it from the web panel designer settings.
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public string Title
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Title"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Title", value); }
		}

		// Text shown when no row is enabled. When null or empty, HasEmptyStateText is false, and
		// both forms and the visibility code leave out the empty-state text block entirely.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("EmptyStateText"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("EmptyStateText", value); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only Title and EmptyStateText have defaults, both read from
			// WebPanelDesignerSettings; any other property name sets value to null.
			if (propertyName == "Title")
			{
				value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			}
			else if (propertyName == "EmptyStateText")
			{
				value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
			}
			else
			{
				value = null;
			}
			// Reports a default only when one was found, so a setting left null counts the same as
			// no default.
			return value != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The root element must be a web form with smooth UX. The checks stop at the first
			// failure, so at most one error is added per validation.
			if (!(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// Grids of the SDTGrid kind are rejected; any other grid type passes.
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> result = new Collection<VariableDefAttribute>();
			// One private FilterOption_i variable per row, i running from 1 to the child count, so
			// with no children the collection is empty.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
				result.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Private, GetVariableNamePatternForFilterOption(i)));
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Nothing is yielded for a node without children. Being an iterator, the Variable
			// objects are created only as the caller enumerates, and anew on each enumeration.
			if (this.Children.Count > 0)
			{
				//Number of enabled filters variable
				FormVariable formVariable = new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC }, "EnabledFilters");	//No I18N
				yield return formVariable;

				//Selected option variable
				formVariable = new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC }, "SelectedOption");	//No I18N
				yield return formVariable;

				//One variable for the filter option combobox of each row
				for (int row = 1; row <= GetOptionalFilterCount(); row++)
				{
					Variable variable = new Variable(varPart) { Type = eDBType.NUMERIC };
					// Each row combobox gets ControlType 0; its items come from the AddItem lines
					// that ShowEnabledFilters emits, not from a data source.
					variable.SetPropertyValue("ControlType", 0);	//No I18N
					formVariable = new FormVariable(variable, GetVariableInternalIdForFilterOption(row));
					yield return formVariable;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> result = new Collection<MethodDefAttribute>();
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				// Each row gets two events: DeleteRow_i, fired by its delete action, and
				// FilterOption{i}_Click, bound to its combobox. GetMethod maps both ids back to
				// code.
				result.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForDeleteEvent(i)));
				result.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, GetEventNamePatternForClickEvent(i)));
			}
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			// Compares the requested id with every row's two dynamic ids. For example,
			// 'DeleteRow_2' returns the shift-and-clear code for row 2, while every click id
			// returns the same single ShowEnabledFilters call.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
					return GenerateDeleteFilterRowEvent(i);
				if (method.InternalId == GetEventInternalIdForClickEvent(i))
					return GenerateFilterOptionClickEvent();
			}

			// Ids not matched here, such as the static events declared on the class, are left to
			// the base class.
			return base.GetMethod(method);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Style", "IDE0067:Dispose objects before losing scope")]
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			// Taken once as an array so that index i + 1 below equals the option value that the
			// row comboboxes assign to the same filter.
			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
			foreach (VariableNode var in optionalFilters)
			{
				// Every effective filter variable is reset first, booleans to False and all others
				// with SetEmpty, so a filter chosen in no row ends up empty.
				if (var.BasedOn != null && var.BasedOn.GeteDBType(((FormDesignerPart)this.FormDesignerPart).Model) == eDBType.BOOLEAN)
					sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
				else
					sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
			}
			// For each row, a Do Case on the row's combobox copies that row's value into the
			// chosen filter's effective variable. Example with filters A and B: row 1 set to 2
			// matches Case &..FilterOption1 = 2 and copies B's row-1 copy into B. A combobox at 0
			// matches no case and copies nothing.
			for (int filterOption = 1; filterOption <= GetOptionalFilterCount(); filterOption++)
			{
				sb.AppendLine("Do Case");
				for (int i = 0; i < optionalFilters.Length; i++)
				{
					VariableNode var = optionalFilters[i];
					sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filterOption)), i + 1));
					sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(filterOption)));
				}
				sb.AppendLine("EndCase");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendBeforeLoadGridStateInitializationCode(StringBuilder sb)
		{
			// Emits nothing without children. Otherwise the row count is reset to 0 and combos and
			// visibility are rebuilt before any saved state is restored.
			if (this.Children.Count > 0)
			{
				sb.AppendLine();
				sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
				sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				// With collapsible filters on and any start state other than Open, the inner table
				// starts hidden and the header gets the closed classes, the same lines the toggle
				// event emits for closing.
				if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Open)
				{
					sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
					sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
					sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendAfterLoadGridStateInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();
			// For each filter, in child order, whose effective variable is not empty,
			// SelectedOption is set to its 1-based position and AddSavedAdvancedFilter appends a
			// row for it. Example: filters A, B and C with only C holding a value emit
			// SelectedOption = 3 and end with one row showing C.
			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();
			for (int i = 0; i < optionalFilters.Length; i++)
			{
				VariableNode child = optionalFilters[i];
				sb.AppendLine("If not &" + child.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			// Returns null without children. The order matters: combos are rebuilt first, then
			// rows are shown or hidden from EnabledFilters, then filter copies are shown from each
			// combo's value.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Reliability", "CA2202:Do not dispose objects multiple times")]
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// For each row, the current combo value is parked in SelectedOption while the combobox
			// is cleared and refilled. Item 0 is the empty choice and item j + 1 is the filter at
			// position j. Because this overwrites SelectedOption, any caller must use
			// SelectedOption before calling ShowEnabledFilters.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				//Keep the current selection while the combobox is reloaded
				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					//Options already chosen in previous rows are not offered again
					if (i != 1)
					{
						// Rows after the first wrap each item in an If that excludes values
						// already held by earlier rows. Example: for row 3 and the second filter
						// this emits If &..FilterOption1 <> 2 and &..FilterOption2 <> 2.
						string[] conditions = new string[i - 1];
						for (int k = 1; k < i; k++)
							conditions[k - 1] = String.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)), j + 1);
						sb.AppendLine("If " + String.Join(" and ", conditions));
					}
					sb.AppendLine(String.Format("&{0}.AddItem({1}, \"{2}\")", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1, optionalFilters[j].Description));
					if (i != 1)
						sb.AppendLine("EndIf");
				}
				// The parked value is restored only if no earlier row holds it, and otherwise the
				// row falls back to 0. So when row 1 holds option 2, a row 2 that also held 2 is
				// reset to empty. Row 1 always gets its value back.
				if (i != 1)
				{
					string[] conditions = new string[i - 1];
					for (int k = 1; k < i; k++)
						conditions[k - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(k)) + " <> &" + GetVariableNameFromId("SelectedOption");
					sb.AppendLine("If " + String.Join(" and ", conditions));
				}
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + GetVariableNameFromId("SelectedOption"));
				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			// Emits one case per possible EnabledFilters value, 0 through the row count. In case
			// j, rows 1..j are visible, the empty-state text only when j = 0, and the add action
			// unless j equals the row count. Example with 3 rows and EnabledFilters = 2: rows 1
			// and 2 shown, row 3 hidden, add action shown. A value outside that range matches no
			// case and changes nothing.
			sb.AppendLine("Do Case");
			for (int j = 0; j <= GetOptionalFilterCount(); j++)
			{
				sb.AppendLine("Case &" + GetVariableNameFromId("EnabledFilters") + " = " + j);
				if (HasEmptyStateText())
				{
					// bool.ToString yields True or False, which the emitted code takes as
					// literals.
					sb.AppendLine(GetControlNameFromId("EmptyStateTextblock") + ".Visible = " + (j == 0).ToString());
				}
				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					//If enabled filters is 3, Then FilterRow1 Visible = True
					sb.AppendLine(GetControlNameFromId(GetControlInternalIdForFilterRow(i)) + ".Visible = " + ((i <= j).ToString()));
				}
				sb.AppendLine(GetControlNameFromId("AddAction") + ".Visible = " + (GetOptionalFilterCount() != j).ToString());
			}
			sb.AppendLine("EndCase");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Style", "IDE0067:Dispose objects before losing scope")]
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			// For each row, every filter's copy is hidden, then a Do Case on the row's combo
			// refreshes and shows only the chosen filter's copy. A combo at 0 leaves every copy in
			// that row hidden.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (VariableNode var in optionalFilters)
				{
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode var = optionalFilters[j];
					sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					AppendRefreshFilterDynamicContent(var, i, sb);
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}
				sb.AppendLine("EndCase");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Style", "IDE0067:Dispose objects before losing scope")]
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			// Returns without output when the filter has no ControlInfoNode child.
			ControlInfoNode c = var.GetChildByType<ControlInfoNode>();
			if (c == null)
				return;
			// Only dynamic combo and list boxes need their items to be reloaded
			if (c.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox && c.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
				return;

			KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
			// The row's current value is parked in the filter's effective variable while the items
			// are cleared and reloaded, and copied back at the end. The effective variable is thus
			// overwritten here; the grid refresh code later rebuilds it from the rows.
			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)));
			sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".Clear()");
			// With EmptyItem set, an item whose value is nullvalue of the row variable is added
			// first, using the configured empty text.
			if (c.EmptyItem)
				sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(nullvalue(&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + "), \"" + c.EmptyItemText + "\")");

			Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = c.DataSourceFrom;
			// Attribute source: a For Each loop, ordered by the description attribute when
			// SortDescriptions is set, with one where line per condition.
			if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute realAttribute = c.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = c.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				sb.AppendLine("For Each");
				if (c.SortDescriptions)
					sb.AppendLine("order " + descriptionAttribute.Name);
				if (c.Conditions != null && c.Conditions.Data != null)
				{
					// Conditions are split on semicolons, trimmed and blanks dropped, so 'A > 1; ;
					// B = 2' gives two where lines.
					IEnumerable<string> conditions = ((string)c.Conditions.Data).Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s));
					foreach (string condition in conditions)
					{
						sb.AppendLine("where " + condition);
					}
				}
				// Descriptions of a non-string type are added through ToString().
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionAttribute.Type))
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(" + realAttribute.Name + "," + descriptionAttribute.Name + ")");
				else
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(" + realAttribute.Name + "," + descriptionAttribute.Name + ".ToString())");
				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				// Data provider source: loops over the provider with the control's
				// DataProviderSdtItem variable, passing the trimmed Parameters text, or no
				// arguments when it is absent.
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)c.DataProvider.GetKBObject(model);
				string itemVariable = c.GetVariableNameFromId("DataProviderSdtItem");
				Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				// The description item is found by case-insensitive name among the root items of
				// the provider's output SDT, and its type chooses between direct use and
				// ToString() below.
				Jalnora.Genexus.Common.Parts.SDT.SDTItem descriptionItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)outputSdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.ToLower() == c.DataProviderItemDescriptions.ToLower());
				if (c.Parameters != null && c.Parameters.Data != null)
					sb.AppendLine("For &" + itemVariable + " in " + dataProvider.Name + "(" + ((string)c.Parameters.Data).Trim() + ")");
				else
					sb.AppendLine("For &" + itemVariable + " in " + dataProvider.Name + "()");
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(&" + itemVariable + "." + c.DataProviderItemValues + ",&" + itemVariable + "." + c.DataProviderItemDescriptions + ")");
				else
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".AddItem(&" + itemVariable + "." + c.DataProviderItemValues + ",&" + itemVariable + "." + c.DataProviderItemDescriptions + ".ToString())");
				sb.AppendLine("EndFor");
			}
			// Any other data source kind adds no items beyond the optional empty one, but the
			// parked value is still copied back.
			sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + " = &" + var.GetEffectiveVariableName());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			// Returns null without children. A Do Case over EnabledFilters 0..N-1 raises the count
			// by one and clears the new row: its combo to 0 and each filter's copy for that row to
			// False or empty. Example with N = 2 and EnabledFilters = 1: the count becomes 2 and
			// FilterOption2 becomes 0.
			if (this.Children.Count > 0)
			{
				int filters = GetOptionalFilterCount();
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("Do Case");
				for (int i = 0; i < filters; i++)
				{
					sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
					sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
					sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));
					foreach (VariableNode filterVar in GetChildrenByType<VariableNode>())
					{
						if (filterVar.BasedOn != null && filterVar.BasedOn.GeteDBType(((FormDesignerPart)this.FormDesignerPart).Model) == eDBType.BOOLEAN)
							sb.AppendLine(String.Format("&{0} = False", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i + 1))));
						else
							sb.AppendLine(String.Format("&{0}.SetEmpty()", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}
				// This case only pins the count at N, so adding when every row is shown adds
				// nothing.
				sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filters));
				sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filters));
				sb.AppendLine("EndCase");
				sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
				return sb.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			// Works like the add event, but the new row takes SelectedOption as its combo value
			// and receives the chosen filter's effective value. This keeps a saved filter in its
			// own row. Without children, only the pinning case is emitted.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			int filters = GetOptionalFilterCount();
			StringBuilder sb = new StringBuilder();
			// When collapsible filters start Closed, restoring a saved filter opens the section
			// and switches the header to the open classes.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Closed)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}
			sb.AppendLine("Do Case");
			for (int i = 0; i < filters; i++)
			{
				sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));
				foreach (VariableNode filterVar in GetChildrenByType<VariableNode>())
				{
					if (filterVar.BasedOn != null && filterVar.BasedOn.GeteDBType(((FormDesignerPart)this.FormDesignerPart).Model) == eDBType.BOOLEAN)
						sb.AppendLine(String.Format("&{0} = False", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i + 1))));
					else
						sb.AppendLine(String.Format("&{0}.SetEmpty()", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
				// The inner Do Case numbers filters from 1 in child order, matching the option
				// values. Only the case equal to SelectedOption copies the effective value into
				// the new row's copy.
				sb.AppendLine("Do Case");
				int j = 1;
				foreach (VariableNode filterVar in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), j));
					sb.AppendLine("&" + filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + filterVar.GetEffectiveVariableName());
					j++;
				}
				sb.AppendLine("EndCase");
			}
			sb.AppendLine(String.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), filters));
			sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), filters));
			sb.AppendLine("EndCase");
			sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Style", "IDE0067:Dispose objects before losing scope")]
		private string GenerateDeleteFilterRowEvent(int row)
		{
			// Removes a row by lowering the count and shifting every later row up one place, combo
			// and filter copies alike, then clearing the last row. Example with 3 rows, deleting
			// row 1: FilterOption1 = FilterOption2, FilterOption2 = FilterOption3, then row 3 is
			// reset.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));
			int filters = GetOptionalFilterCount();
			for (int j = row; j < filters; j++)
			{
				sb.AppendLine(String.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(j + 1))));
				foreach (VariableNode filterVar in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(String.Format("&{0} = &{1}", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(j)), filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(j + 1))));
				}
			}

			// The last row's combo goes to 0 and its copies to False or empty, the same reset the
			// add event applies.
			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(filters))));
			foreach (VariableNode filterVar in GetChildrenByType<VariableNode>())
			{
				if (filterVar.BasedOn != null && filterVar.BasedOn.GeteDBType(((FormDesignerPart)this.FormDesignerPart).Model) == eDBType.BOOLEAN)
					sb.AppendLine(String.Format("&{0} = False", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(filters))));
				else
					sb.AppendLine(String.Format("&{0}.SetEmpty()", filterVar.GetVariableNameFromId(filterVar.GetVariableInternalIdForOptionalFilter(filters))));
			}

			sb.AppendLine(String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));
			// After redisplay the parent grid appends its own refresh call, so the grid is
			// refreshed after a row is removed.
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateFilterOptionClickEvent()
		{
			// Choosing another filter in a row only rebuilds combos and visibility; no grid
			// refresh is emitted here.
			return String.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			// Emits nothing unless collapsible filters are enabled. The generated code treats the
			// inner table's Visible as the open state and flips it together with both header
			// classes.
			if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("If " + GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
				sb.AppendLine("Else");
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());		
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
				sb.AppendLine("EndIf");
				return sb.ToString();
			}

			return null;
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Returns an empty string without children. Builds the group, the inner table, the
			// optional empty-state row, one row per filter slot and the add-action row. This form
			// does not read the collapsible setting, which only GetAbstractWebForm uses.
			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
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
					AppendHTMLFormForFilterRow(sb, i, settings);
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Style", "IDE0067:Dispose objects before losing scope")]
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			// The delete action is an image with alt text when an image is configured, and
			// otherwise a button with the configured caption. Both fire the row's DeleteRow_i
			// event.
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, properties));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.BeginTableCell());
			Dictionary<string, object> comboProperties = new Dictionary<string, object>();
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, comboProperties));
			sb.Append(WebForm.EndTableCell());
			// Every row holds a cell for every filter's copy, and ShowEnabledFilters hides all but
			// the chosen one at run time. Labels are turned off, and the properties pass through
			// TransformDynamicControlInfoToStatic.
			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));	// In this case the variable doen't have to be qualified by using either a label or any other wrapper.
				sb.Append(WebForm.EndTableCell());
			}
			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Style", "IDE0067:Dispose objects before losing scope")]
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());
			// The add action is a button when no image is configured, and otherwise an image with
			// alt text and tooltip; either fires the Add event.
			if (settings.AddFilterActionImage == null)
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			else
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, properties));
			}
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Theme classes for the collapsible header. The closed pair is set when the section is
		// hidden and the open pair when it is shown; the abstract form starts with the open pair.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetClosedHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorClose";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetClosedHeaderSectionClass()
		{
			return "Section_LineSeparatorClose";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetOpenHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorOpen";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetOpenHeaderSectionClass()
		{
			return "Section_LineSeparatorOpen";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasEmptyStateText()
		{
			// Null and empty text both count as no empty-state text.
			return !string.IsNullOrEmpty(EmptyStateText);
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> result = new Collection<ControlDefAttribute>();
			// Per row, the row table AdvancedFilterRow_i and its delete action DeleteAction_i are
			// produced. Both forms and the visibility code use these same names.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				result.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Control, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i)));
				result.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Control, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i)));
			}
			return result;
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Children.Count > 0)
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();
				// With collapsible filters, a container table replaces the group. Its header
				// section holds the title text block wired to ToggleSection and starts with the
				// open classes; the before-load code closes it when needed.
				if (settings.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> properties = new Dictionary<string, object>();
					properties["Event"] = GetEventNameFromId("ToggleSection");
					sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), Title, properties));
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
					// Otherwise a plain group titled with Title wraps the same content.
					sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, Title));
					AppendAdvancedFiltersContent(settings, sb);
					sb.Append(WebLayoutHelper.EndGroup());
				}
				return sb.ToString();
			}
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			// Shared by both layouts: the inner table, optional empty-state row, filter rows and
			// add-action row, the same order as GetWebForm.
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
				AppendAbstractFormForFilterRow(sb, i, settings);
			AppendAbstractFormForAddButtonRow(sb, settings);
			sb.Append(WebLayoutHelper.EndTable());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Style", "IDE0067:Dispose objects before losing scope")]
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				// In this layout the image takes its event and tooltip through the properties
				// dictionary, under eventGX and title.
				properties["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				properties["alt"] = settings.RemoveFilterActionAlternateText;
				properties["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), properties));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> comboProperties = new Dictionary<string, object>();
			// The row combobox is placed without a label.
			comboProperties["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, comboProperties));
			sb.Append(WebLayoutHelper.EndTableCell());
			foreach (VariableNode var in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = var.GetPropertiesForAttributesSectionVariable();
				var.AppendAbstractSpecificProperties(varProps);
				varProps["labelPosition"] = "None";
				TransformDynamicControlInfoToStatic(varProps);
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));	// In this case the variable doen't have to be qualified by using either a label or any other wrapper.
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			// Only property sets with a ControlType key are changed, and its value must be a boxed
			// int for the cast. ControlType 4 becomes 0 and 7 becomes 6; the second test sees the
			// value after the first, so a 4 mapped to 0 is not mapped again.
			if (varProps.ContainsKey("ControlType"))
			{
				bool update = false;
				if ((int)varProps["ControlType"] == 4)
				{
					update = true;
					varProps["ControlType"] = 0;
				}
				if ((int)varProps["ControlType"] == 7)
				{
					update = true;
					varProps["ControlType"] = 6;
				}
				if (update)
				{
					string[] dynamicComboProperties = new string[]
					{
						"DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues",
						"ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"
					};
					// When either mapping happened, every listed data-source property is removed.
					// Keys are copied with ToArray first, because removing from a Dictionary while
					// enumerating its Keys throws.
					foreach (string prop in varProps.Keys.Where(k => dynamicComboProperties.Contains(k)).ToArray())
					{
						varProps.Remove(prop);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
		[SuppressMessage("Microsoft.Reliability", "CA2202:Do not dispose objects multiple times")]
		[SuppressMessage("Style", "IDE0067:Dispose objects before losing scope")]
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> properties;
			if (settings.AddFilterActionImage == null)
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			else
			{
				properties = new Dictionary<string, object>();
				properties["alt"] = settings.AddFilterActionAlternateText;
				properties["title"] = settings.AddFilterActionTooltip;
				properties["eventGX"] = GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), properties));
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetControlInternalIdForFilterRow(int i)
		{
			// Ids and name patterns are built from the 1-based row, and patterns escape braces as
			// {{ }} to keep a literal {InternalName}. Example: row 2 gives 'AdvancedFilterRow_2'
			// and '{InternalName}_AdvancedFilterRow2'.
			return String.Format("AdvancedFilterRow_{0}", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetControlNamePatternForFilterRow(int i)
		{
			return String.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetControlInternalIdForDeleteAction(int i)
		{
			return String.Format("DeleteAction_{0}", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetControlNamePatternForDeleteAction(int i)
		{
			return String.Format("{{InternalName}}_DeleteAction{0}", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetVariableInternalIdForFilterOption(int i)
		{
			return String.Format("FilterOption_{0}", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetVariableNamePatternForFilterOption(int i)
		{
			return String.Format("{{InternalName}}_FilterOption{0}", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetEventInternalIdForClickEvent(int i)
		{
			return String.Format("FilterOption{0}_Click", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetEventNamePatternForClickEvent(int i)
		{
			// The click pattern is the row combobox variable's name pattern with an & prefix and a
			// .Click suffix, which binds the event to that variable.
			return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetEventInternalIdForDeleteEvent(int i)
		{
			return String.Format("DeleteRow_{0}", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetEventNamePatternForDeleteEvent(int i)
		{
			// Delete event names are quoted like the static event names declared on the class.
			return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetOptionalFilterCount()
		{
			// The row count is the total number of children. Every loop over rows, dynamic ids and
			// events uses it.
			return this.Children.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20593;
		}
	}
}
