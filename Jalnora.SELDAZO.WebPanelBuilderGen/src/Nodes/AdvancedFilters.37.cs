/*
 * Builds the advanced-filters block of a generated web panel: the form markup for a variable
 * number of filter rows, and the event and subroutine source that drives those rows at runtime.
 * The number of rows, N, is the node's child count. Each VariableNode child is one selectable
 * optional filter, numbered from 1 in child order. The generated code keeps its state in an
 * EnabledFilters counter, in one FilterOption combo per row naming the filter that row edits (0
 * for none), and in one per-row copy of each filter's variable. The Add event,
 * AddSavedAdvancedFilter, the delete-row events and the combo click events each change that state
 * and then call ShowEnabledFilters, which rebuilds combos and visibility from it. The internal
 * Append methods produce the grid-side code: resetting rows before a filter change, re-creating
 * rows for filters that already hold values, and copying row values into each filter's own
 * variable on refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Design;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.PropertyGrids;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.GXplorer.Common;
using Artech.Udm.Framework.PropertyDescriptors;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every ControlDef, VariableDef and MethodDef pattern contains {InternalName}, so each
	// generated name is prefixed by this node's internal name. Per-row items (row tables, delete
	// actions, FilterOption combos, delete and click events) are not declared here because their
	// number depends on the children; GetDynamicControls, GetDynamicVariables and
	// GetDynamicMethods add them.
	[NodeDefinition("AdvancedFilters", false, "LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("HeaderSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_HeaderSection", true)]
	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Private, "{InternalName}_EnabledFilters", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_EmptyStateTextblock", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ToggleSection'", true)]
	[MethodDef("ShowEnabledFilters", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_ShowEnabledFilters'", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Private, "{InternalName}_SelectedOption", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddFilter'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_{InternalName}_AddSavedFilter'", true)]
	[ControlDef("AddAction", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_AddAction", true)]
	// Contenedores necesarios para el abstract form
	[ControlDef("ContainerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerTable", true)]
	[ControlDef("Group", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_ContainerGroup", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Private, "{InternalName}_GroupInnerTable", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Caption of the group or collapsible header; GetDefaultValue returns AdvancedFiltersTitle
		// from the panel designer settings for this property.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public String Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Text shown while no filter row is enabled. When it is null or empty, HasEmptyStateText
		// is false, and neither the empty-state textblock row nor its visibility lines are
		// generated.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public String EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		// Returns true only when the settings hold a non-null value for Title or EmptyStateText.
		// Any other property name leaves value null and returns false, as does a null setting.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Title")
				value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersTitle;
			else if (propertyName == "EmptyStateText")
				value = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AdvancedFiltersEmptyStateText;
	 
			return value != null;
		}
	  
		// Stops at the first broken rule and reports a single error positioned on this node. The
		// panel must use smooth UX, and the enclosing grid must not be an SDT grid.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (((WebFormNode)this.FormDesignerPart.RootElement).HasSmoothUX() != true)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			if (this.GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}

			return true;
		}

		// Declares one FilterOption variable per row. The internal id and name pattern come from
		// the same helpers that GetVariables and the generated code use, so the ids match.
		// Example: with three children the ids are FilterOption_1 to FilterOption_3, with patterns
		// {InternalName}_FilterOption1 to {InternalName}_FilterOption3.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> dynamicVariables = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				dynamicVariables.Add(new VariableDefAttribute(
					GetVariableInternalIdForFilterOption(i), 
					VariableVisibilityType_Enum.Private, 
					GetVariableNamePatternForFilterOption(i), 
					true));
			}

			return dynamicVariables;
		}

		// Yields nothing when there are no children, so the two static variables exist only when a
		// row can exist. Otherwise EnabledFilters and SelectedOption are numeric. Each row's
		// FilterOption variable is numeric as well, since it stores a 1-based filter position with
		// 0 meaning no choice.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (GetOptionalFilterCount() <= 0)
				yield break;

			yield return new FormVariable(
				new Variable(varPart) { Type = eDBType.NUMERIC }, 
				"EnabledFilters");

			yield return new FormVariable(
				new Variable(varPart) { Type = eDBType.NUMERIC }, 
				"SelectedOption");

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				Variable var = new Variable(varPart) { Type = eDBType.NUMERIC };
				var.SetPropertyValue("ControlType", 0);
				yield return new FormVariable(var, GetVariableInternalIdForFilterOption(i));
			}		
		}

		// Declares two events per row. One is a delete user event such as
		// 'E_{InternalName}_DeleteRow2'. The other is the click event of the row's combo, such as
		// &{InternalName}_FilterOption2.Click. GetMethod maps both back to generated bodies.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> dynamicMethods = new Collection<MethodDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				dynamicMethods.Add(new MethodDefAttribute(
					GetEventInternalIdForDeleteEvent(i), 
					MethodType_Enum.Event, 
					MethodVisibilityType_Enum.Private, 
					GetEventNamePatternForDeleteEvent(i), 
					true));
				dynamicMethods.Add(new MethodDefAttribute(
					GetEventInternalIdForClickEvent(i), 
					MethodType_Enum.Event, 
					MethodVisibilityType_Enum.Private, 
					GetEventNamePatternForClickEvent(i), 
					true));
			}

			return dynamicMethods;
		}

		// Walks rows 1..N, comparing the requested internal id with each row's delete and click
		// ids. A delete match yields that row's delete body, and a click match yields the shared
		// click body. Any other id falls through to the base implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			int filterOption = 0;

			for (filterOption = 1; filterOption <= GetOptionalFilterCount(); filterOption++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(filterOption))
				{
					return GenerateDeleteFilterRowEvent(filterOption);
				}

				if (method.InternalId == GetEventInternalIdForClickEvent(filterOption))
				{
					return GenerateFilterOptionClickEvent();
				}
			}

			return base.GetMethod(method);
		}

		// Returns null for every method, so no generated method declares parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method, so parameters entered by the user are not kept.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		/// <summary>
		/// Genera el código que ejecuta en el refresh de una grilla para mostrar/ocultar los filtros
		/// </summary>
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			// Filter variables come from VariableNode children only. Position j in this array is
			// option number j + 1 in every FilterOption combo.
			VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
			KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;

			// Resets every filter's own variable first, so a filter not chosen in any row ends up
			// empty. Boolean-based filters are assigned False instead of SetEmpty(). A filter with
			// no BasedOn takes the SetEmpty() branch.
			foreach (VariableNode var in optionalFilters)
			{
				if (var.BasedOn != null && var.BasedOn.GeteDBType(model) == eDBType.Boolean)
				{
					sb.AppendLine("&" + var.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + var.GetEffectiveVariableName() + ".SetEmpty()");
				}
			}

			// For each row, a Do Case on its FilterOption value copies the row's copy of the
			// chosen filter into that filter's own variable. Example: with filters A and B and
			// FilterOption_2 = 2, the second case fires and &B receives B's row-2 variable. A row
			// left at 0 matches no case and changes nothing.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");
				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode optional = optionalFilters[j];
					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + optional.GetEffectiveVariableName() + " = &" + optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i)));
				}
				sb.AppendLine("EndCase");
			}
		}

		/// <summary>
		/// Genera el código que inicializa las variables que guardan la cantidad de filtros
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			// Emits nothing without children, the same condition under which GetVariables creates
			// no EnabledFilters variable.
			if (GetOptionalFilterCount() <= 0)
				return;

			sb.AppendLine();

			// Empezar con 0 filas
			sb.AppendLine("&" + this.GetVariableNameFromId("EnabledFilters") + " = 0");
			// Running ShowEnabledFilters with zero enabled rows hides every filter row and shows
			// the empty-state text and the add action.
			sb.AppendLine("Do " + this.GetEventNameFromId("ShowEnabledFilters"));

			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			// Si la sección colapsable no empieza abierta, hay que ocultar los filtros y mostrar el header como cerrado.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
			{
				// Any start state other than Expanded begins closed here. AddSavedAdvancedFilter,
				// by contrast, reopens the section only for the Collapsed state.
				sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = False");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetClosedHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetClosedHeaderTextblockClass()}");
			}

			// Cada fila debe estar oculta al principio
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				// Zeroing each FilterOption marks every row as having no chosen filter, so the
				// grid-refresh Do Case copies nothing from any row until a row is filled again.
				sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
			}
		}

		/// <summary>
		/// Genera el código que ejecuta después de que se detecta un cambio en alguno de los filtros
		/// </summary>
		/// <param name="sb"></param>
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();

			// For each filter whose own variable already holds a value, stores its 1-based
			// position in SelectedOption and calls AddSavedAdvancedFilter. That subroutine opens
			// the next row on that filter and copies the value into it. Example: with filters A, B
			// and C where only C is set, one row is opened with option 3.
			for (int i = 0; i < optionalFilters.Length; i++)
			{
				sb.AppendLine("If not &" + optionalFilters[i].GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + this.GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}



		// Body of ShowEnabledFilters, the subroutine every state change ends with. It rebuilds the
		// combos first, then shows the right number of rows, then shows the one input each row
		// selects. The last step reads the FilterOption values that the first step may have reset
		// to 0. Returns null with no children.
		[BaseDesignerNodeMethodImplementerAttribute("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			VariableNode[] optionalFilters;
			StringBuilder sb;

			if (GetOptionalFilterCount() > 0)
			{
				optionalFilters = base.GetChildrenByType<VariableNode>().ToArray();
				sb = new StringBuilder();

				AppendFilterOptionVariableInitialization(sb, optionalFilters);
				AppendFilterRowVisibilityInitialization(sb);
				AppendFilterVariableVisibilityInitialization(sb, optionalFilters);

				return sb.ToString();
			}

			return null;
		}

		// For each row, the current choice is parked in SelectedOption before Clear drops the
		// items, and is written back after the refill. The settings are read once and reused for
		// the empty-item caption of every row.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("SelectedOption") + " = &" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)));
				sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".Clear()");
				// Item 0 is the empty choice, so the value 0 in any FilterOption means no filter
				// is selected.
				sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int c = 0; c < optionalFilters.Length; c++)
				{
					// Row 1 lists every filter. Later rows list only filters not chosen in any
					// earlier row. Example: with filters A, B and C and row 1 on B (2), row 2's
					// item for B is wrapped in If &FilterOption1 <> 2 and is skipped, leaving A
					// and C.
					if (i == 1)
					{
						sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), c + 1, optionalFilters[c].Description));
					}
					else
					{
						// Para todos los que no son el primero, solo mostrar aquellos
						// que no han sido seleccionados en los otros control de selección de filtros
						string[] conditions = new string[i - 1];

						for (int j = 1; j < i; j++)
						{
							conditions[j - 1] = string.Format("&{0} <> {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)), c + 1);
						}
						
						sb.AppendLine("If " + String.Join(" and ", conditions));
						sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), c + 1, optionalFilters[c].Description));
						sb.AppendLine("EndIf");
					}
				}

				// Row 1 always gets its choice back. A later row keeps its choice only when no
				// earlier row holds the same value; otherwise it drops to 0. Afterwards no two
				// rows share the same nonzero choice. Example: if rows 1 and 2 were both on 3, row
				// 2 becomes 0.
				if (i == 1)
				{
					sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId("SelectedOption"));
				}
				else
				{
					string[] conditions = new string[i - 1];

					for (int j = 1; j < i; j++)
					{
						conditions[j - 1] = "&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(j)) + " <> &" + this.GetVariableNameFromId("SelectedOption");
					}

					sb.AppendLine("If " + String.Join(" and ", conditions));
					sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = &" + this.GetVariableNameFromId("SelectedOption"));
					sb.AppendLine("Else");
					sb.AppendLine("&" + this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}

		// Emits one Case for each possible EnabledFilters value from 0 to N. In each case, row i
		// is visible when i <= the case value, the empty-state text only at 0, and the add action
		// until all N rows are shown. String.Format writes the bools as True or False. Example:
		// with N = 3 and EnabledFilters = 2, rows 1 and 2 are shown, row 3 is hidden and the add
		// action stays visible.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");

			for (int row = 0; row <= GetOptionalFilterCount(); row++)
			{
				sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), row));

				if (HasEmptyStateText())
					sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("EmptyStateTextblock"), row == 0));

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), i <= row));
				}

				// Mostrar/Ocultar el botón para agregar más filtros
				sb.AppendLine(String.Format("{0}.Visible = {1}", this.GetControlNameFromId("AddAction"), (GetOptionalFilterCount() != row)));
			}

			sb.AppendLine("EndCase");
		}

		// For each row, all per-row filter inputs are hidden first. Then the Case matching the
		// row's FilterOption refreshes and shows only the chosen filter's input, so a row at 0
		// shows none.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int row = 1; row <= GetOptionalFilterCount(); row++)
			{
				foreach (VariableNode var in optionalFilters)
				{
					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");

				for (int i = 0; i < optionalFilters.Length; i++)
				{
					VariableNode var = optionalFilters[i];

					sb.AppendLine(string.Format("Case &{0} = {1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(row)), i + 1));

					AppendRefreshFilterDynamicContent(var, row, sb);

					sb.AppendLine("&" + var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row)) + ".Visible = True");
				}

				sb.AppendLine("EndCase");
			}
		}

		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			// Only filters whose ControlInfoNode is a dynamic combo or a dynamic edit get items
			// loaded here. A filter without control info, or with any other control type, emits
			// nothing.
			ControlInfoNode prop = var.GetChildByType<ControlInfoNode>();
			if (prop == null)
				return;

			if (prop.ControlType != LanviRaControlType_Enum.DynamicSingleCombo && prop.ControlType != LanviRaControlType_Enum.DynamicEdit)
				return;

			string optionalVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));
			KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;

			// The filter's own variable temporarily holds the row value while the row variable is
			// cleared and refilled. The final line copies it back, so the row's value is kept
			// across the reload.
			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + optionalVariableName);
			sb.AppendLine("&" + optionalVariableName + ".Clear()");

			// The optional empty item uses nullvalue of the row variable as its value and
			// EmptyItemText as its caption.
			if (prop.EmptyItem)
				sb.AppendLine("&" + optionalVariableName + ".AddItem(nullvalue(&" + optionalVariableName + "), \"" + prop.EmptyItemText + "\")");

			ATT.DataSourceFrom_Enum dataSourceFrom = prop.DataSourceFrom;

			// For the Attributes source, a For Each adds one item per record, taking the value
			// from the values attribute and the caption from the descriptions attribute.
			// SortDescriptions adds an order clause on the descriptions attribute. Conditions are
			// split on ';' and trimmed, and each non-empty part becomes a where line. Example: "A
			// > 1; ;B = 2" gives where A > 1 and where B = 2.
			if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute valuesAttribute = prop.ItemValues.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.Attribute descriptionsAttribute = prop.ItemDescriptions.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");

				if (prop.SortDescriptions)
					sb.AppendLine("order " + descriptionsAttribute.Name);

				if (prop.Conditions != null && prop.Conditions.Data != null)
				{
					foreach (string s in prop.Conditions.Data.Split(new char[] { ';' }).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
						sb.AppendLine("where " + s);
				}

				// Descriptions whose type is not a string type get .ToString() appended, while
				// string ones are passed as they are.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionsAttribute.Type))
					sb.AppendLine("&" + optionalVariableName + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ")");
				else
					sb.AppendLine("&" + optionalVariableName + ".AddItem(" + valuesAttribute.Name + "," + descriptionsAttribute.Name + ".ToString())");

				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				// For the DataProvider source, the loop walks the provider's result using the
				// filter node's DataProviderSdtItem variable. It passes the trimmed Parameters, or
				// empty parentheses when none are set. The description item is looked up among the
				// root items of the provider's output SDT by case-insensitive name, only to choose
				// whether .ToString() is needed.
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)prop.DataProvider.GetKBObject(model);
				string dpItemName = var.GetVariableNameFromId("DataProviderSdtItem");

				Jalnora.Genexus.Common.Objects.SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				SDTItem descriptionItem = (SDTItem)((IEnumerable<IStructureItem>)outputSdt.SDTStructure.Root.Items).FirstOrDefault(item => item.Name.ToLower() == prop.DataProviderItemDescriptions.ToLower());

				if (prop.Parameters != null && prop.Parameters.Data != null)
					sb.AppendLine("For &" + dpItemName + " in " + dataProvider.Name + "(" + prop.Parameters.Data.Trim() + ")");
				else
					sb.AppendLine("For &" + dpItemName + " in " + dataProvider.Name + "()");

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
					sb.AppendLine("&" + optionalVariableName + ".AddItem(&" + dpItemName + "." + prop.DataProviderItemValues + ",&" + dpItemName + "." + prop.DataProviderItemDescriptions + ")");
				else
					sb.AppendLine("&" + optionalVariableName + ".AddItem(&" + dpItemName + "." + prop.DataProviderItemValues + ",&" + dpItemName + "." + prop.DataProviderItemDescriptions + ".ToString())");

				sb.AppendLine("EndFor");
			}

			sb.AppendLine("&" + optionalVariableName + " = &" + var.GetEffectiveVariableName());
		}


		// Body of the Add event. The Do Case on EnabledFilters has one branch for each current
		// count 0..N-1 that opens the next row: it increments the counter, sets that row's
		// FilterOption to 0 and resets every filter's variable for that row. Example: with N = 3
		// and EnabledFilters = 1, the counter becomes 2 and row 2 is blank. A count of N or more
		// is clamped to N. Returns null with no children.
		[BaseDesignerNodeMethodImplementerAttribute("Add")]
		public string GenerateAddFilterEvent()
		{
			int optionalFilterCount;
			StringBuilder sb;

			if (GetOptionalFilterCount() > 0)
			{
				KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;
				optionalFilterCount = GetOptionalFilterCount();

				sb = new StringBuilder();

				// Inicializar el espacio para agregar la nueva línea
				sb.AppendLine("Do Case");

				for (int i = 0; i < optionalFilterCount; i++)
				{
					sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
					sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));
					sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

					foreach (VariableNode optional in base.GetChildrenByType<VariableNode>())
					{
						if (optional.BasedOn.GeteDBType(model) != eDBType.Boolean)
						{
							sb.AppendLine(String.Format("&{0}.SetEmpty()", optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
						else
						{
							sb.AppendLine(String.Format("&{0} = False", optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i + 1))));
						}
					}
				}

				sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
				sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));

				sb.AppendLine("EndCase");

				sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

				return sb.ToString();
			}

			return null;
		}

		// Body of AddSavedAdvancedFilter. SelectedOption must hold a filter's 1-based position
		// beforehand, as the code from AppendAfterFilterValueChangeInitializationCode sets it. The
		// subroutine opens the next row like the Add event, but the row's FilterOption takes
		// SelectedOption. An inner Do Case then copies the chosen filter's own variable into its
		// row variable, so an existing value reappears in a row.
		[BaseDesignerNodeMethodImplementerAttribute("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;

			int optionalFilterCount = GetOptionalFilterCount();
			StringBuilder sb;

			sb = new StringBuilder();
			
			// Si la sección colapsable empieza cerrada, hay que mostrar el header como abierto y mostrar los filtros.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.Collapsed)
			{
				sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetOpenHeaderTextblockClass()}");
			}

			// There is no early return here as there is in the Add event, so with no children the
			// Do Case holds only the clamping branch.
			sb.AppendLine("Do Case");

			for (int i = 0; i < optionalFilterCount; i++)
			{
				sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), i + 1));

				// Setear el valor de la variable que guarda el índice del filtro
				sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), this.GetVariableNameFromId("SelectedOption")));

				foreach (VariableNode optional in base.GetChildrenByType<VariableNode>())
				{
					if (optional.BasedOn.GeteDBType(model) != eDBType.Boolean)
					{
						sb.AppendLine(String.Format("&{0}.SetEmpty()", optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(String.Format("&{0} = False", optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				sb.AppendLine("Do Case");

				// option counts VariableNode children from 1, in the same order as the combo
				// items, so Case SelectedOption = k selects the k-th filter.
				int option = 1;
				foreach (VariableNode optional in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(String.Format("Case &{0} = {1}", this.GetVariableNameFromId("SelectedOption"), option));
					sb.AppendLine("&" + optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + optional.GetEffectiveVariableName());
					option++;
				}

				sb.AppendLine("EndCase");
			}

			sb.AppendLine(String.Format("Case &{0} >= {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("EnabledFilters"), optionalFilterCount));

			sb.AppendLine("EndCase");

			sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}
	  
		// Body of the delete event for one row. It decrements EnabledFilters, then shifts every
		// later row up by one, copying the FilterOption and each filter's row variable from row i
		// + 1 into row i, and finally blanks row N. Example: with N = 3, deleting row 1 copies row
		// 2 into row 1 and row 3 into row 2, then clears row 3. Deleting row 3 only clears it. The
		// shift always runs up to N, not up to EnabledFilters.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb = new StringBuilder();
			KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;

			// Disminuir la cantidad de filtros mostrados
			sb.AppendLine(String.Format("&{0} -= 1", this.GetVariableNameFromId("EnabledFilters")));

			int optionalFilterCount = GetOptionalFilterCount();

			// Hacer shift de las líneas
			for (int i = row; i < optionalFilterCount; i++)
			{
				sb.AppendLine(String.Format("&{0} = &{1}", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

				foreach (VariableNode optional in base.GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(String.Format("&{0} = &{1}", optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i)), optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			// Limpiar el control de selección de filtros del último
			sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));

			// Limpiar la última línea
			foreach (VariableNode optional in base.GetChildrenByType<VariableNode>())
			{
				if (optional.BasedOn.GeteDBType(model) != eDBType.Boolean)
				{
					sb.AppendLine(String.Format("&{0}.SetEmpty()", optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
				}
				else
				{
					sb.AppendLine(String.Format("&{0} = False", optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
				}
			}

			sb.AppendLine(String.Format("Do {0}", this.GetEventNameFromId("ShowEnabledFilters")));

			// After the redraw, the parent grid appends its code for a filter change. The delete
			// event includes this call; the Add event does not.
			this.GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// Choosing another filter in a row's combo only redraws: ShowEnabledFilters refilters the
		// later combos and shows the input for the new choice.
		private string GenerateFilterOptionClickEvent()
		{
			return "Do " + this.GetEventNameFromId("ShowEnabledFilters");
		}

		// Body of ToggleSection: flips the inner table's visibility and swaps the header classes
		// between the open and closed pairs. Returns null when collapsible filters are off; in
		// that case GetAbstractWebForm renders no clickable header.
		[BaseDesignerNodeMethodImplementerAttribute("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine($"If {this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = False");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetClosedHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetClosedHeaderTextblockClass()}");
				sb.AppendLine("Else");
				sb.AppendLine($"{this.GetControlNameFromId("GroupInnerTable")}.Visible = True");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderSection")}.Class = ThemeClass:{GetOpenHeaderSectionClass()}");
				sb.AppendLine($"{this.GetControlNameFromId("HeaderTextblock")}.Class = ThemeClass:{GetOpenHeaderTextblockClass()}");
				sb.AppendLine("EndIf");

				return sb.ToString();
			}

			return null;
		}

		// Builds the HTML form. A group captioned with Title surrounds the GroupInnerTable table,
		// which holds the optional empty-state row, one row per filter slot and the add-button
		// row. Returns an empty string with no children.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() <= 0)
				return string.Empty;

			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

			StringBuilder sb = new StringBuilder();
			int i = 1;

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId("GroupInnerTable"), null));

			if (HasEmptyStateText())
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
			}

			while (i <= GetOptionalFilterCount())
			{
				AppendHTMLFormForFilterRow(sb, i, settings);
				i = i + 1;
			}

			AppendHTMLFormForAddButtonRow(sb, settings);

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

			return sb.ToString();
		}

		// Each filter row is its own inner table named by the per-row dynamic control, so toggling
		// row visibility hides or shows the whole row. Its cells are, in order: the delete action,
		// an image when RemoveFilterActionImage is set and a button otherwise, raising the row's
		// delete event; the FilterOption combo; and one cell per filter holding that filter's row
		// variable, of which ShowEnabledFilters shows at most one.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, Int32 i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> imageImgProps = new Dictionary<string, object>();
				imageImgProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, imageImgProps));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
			Dictionary<string, object> varProps = new Dictionary<string, object>();
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());

			foreach (VariableNode optional in base.GetChildrenByType<VariableNode>())
			{
				// Starts from the filter's own attribute-section properties so each row copy takes
				// the filter's control settings. labelPosition None then removes its label.
				Dictionary<string, object> varPropsOpt = optional.GetPropertiesForAttributesSectionVariable();

				// Agregar parámetros específicos del abstract
				optional.AppendAbstractSpecificProperties(varPropsOpt);

				varPropsOpt["labelPosition"] = "None";

				// Se transforma la información de generación de control dinámica a estática, para quitar los valores que no deben repetirse
				TransformDynamicControlInfoToStatic(varPropsOpt);

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i)), null, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varPropsOpt));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}

		// The add row holds an image bound to the Add event when AddFilterActionImage is set, and
		// a button otherwise. ShowEnabledFilters hides this control once all N rows are shown.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> imageImgProps = new Dictionary<string, object>();

				imageImgProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddFilterActionTooltip, imageImgProps));
			}
			else
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, 
					this.GetEventNameFromId("Add"), null));
			}

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
		}

		// Declares the per-row controls the forms refer to by internal id: AdvancedFilterRow_i for
		// the row table and DeleteAction_i for its delete action. Example: row 2 is named
		// {InternalName}_AdvancedFilterRow2 and {InternalName}_DeleteAction2.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> dynamicControls = new Collection<ControlDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForFilterRow(i), true));
				dynamicControls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Dynamic, ControlVisibilityType_Enum.Private, GetControlNamePatternForDeleteAction(i), true));
			}

			return dynamicControls;
		}

		// Builds the abstract layout form. With collapsible filters on, a container table holds a
		// header section with the open classes and a title that raises ToggleSection, followed by
		// the filter content. The initialization code switches to the closed classes when needed.
		// With collapsible filters off, the content sits in a captioned group as in the HTML form.
		// Returns an empty string with no children.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetOptionalFilterCount() <= 0)
				return string.Empty;

			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			StringBuilder sb = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ContainerTable"), null));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> headerProps = new Dictionary<string, object>();
				headerProps["Event"] = this.GetEventNameFromId("ToggleSection");
				// The header takes its text from this node's Title, which falls back to the settings.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), this.Title, headerProps));

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				AppendAdvancedFiltersContent(settings, sb);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), settings.AdvancedFilterGroupClass, this.Title));
				AppendAdvancedFiltersContent(settings, sb);
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
			}

			return sb.ToString();
		}

		// Holds the content shared by both abstract layouts. GroupInnerTable is the control that
		// ToggleSection and the initialization code hide or show.
		private void AppendAdvancedFiltersContent(WebPanelDesignerSettings settings, StringBuilder sb)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GroupInnerTable"), null));

			if (HasEmptyStateText())
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(this.GetControlNameFromId("EmptyStateTextblock"), settings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				AppendAbstractFormForFilterRow(sb, i, settings);
			}

			AppendAbstractFormForAddButtonRow(sb, settings);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
		}

		// Uses the same row layout as the HTML form, except that the delete image carries its
		// event, alt text and title in the property dictionary, and the FilterOption combo gets
		// labelPosition None.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, Int32 i, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(this.GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> imageImgProps = new Dictionary<string, object>();
				imageImgProps["eventGX"] = this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				imageImgProps["alt"] = settings.RemoveFilterActionAlternateText;
				imageImgProps["title"] = settings.RemoveFilterActionTooltip;
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), imageImgProps));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, this.GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
			Dictionary<string, object> varProps = new Dictionary<string, object>();
			varProps["labelPosition"] = "None";
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varProps));
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

			foreach (VariableNode optional in base.GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varPropsOpt = optional.GetPropertiesForAttributesSectionVariable();

				// Agregar parámetros específicos del abstract
				optional.AppendAbstractSpecificProperties(varPropsOpt);

				varPropsOpt["labelPosition"] = "None";

				// Se transforma la información de generación de control dinámica a estática, para quitar los valores que no deben repetirse
				TransformDynamicControlInfoToStatic(varPropsOpt);

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(optional.GetVariableNameFromId(optional.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, varPropsOpt));
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// Turns DynamicSingleCombo into SingleCombo and DynamicEdit into Edit. Only after such a
		// change are the data-source keys dropped, so the row copies carry no item source of their
		// own. For these two types the items are loaded by the code from
		// AppendRefreshFilterDynamicContent. Without a ControlType key nothing changes.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
		{
			// Transformar controles dinámicos a controles estáticos
			// Sólo si el tipo de control es dinámico se quitan las propiedades de la lista "toDelete"
			if (varProps.ContainsKey("ControlType"))
			{
				bool changed = false;
				if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicSingleCombo)
				{
					changed = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.SingleCombo;
				}

				if ((int)varProps["ControlType"] == (int)LanviRaControlType_Enum.DynamicEdit)
				{
					changed = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.Edit;
				}

				if (changed)
				{
					string[] toDelete = {"DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription"};

					// The matching keys are copied with ToArray before removal, because a
					// Dictionary cannot be modified while its keys are being enumerated.
					foreach (string k in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
					{
						varProps.Remove(k);
					}
				}
			}
		}

		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

			if (settings.AddFilterActionImage != null)
			{
				Dictionary<string, object> imageImgProps = new Dictionary<string, object>();

				imageImgProps["alt"] = settings.AddFilterActionAlternateText;
				imageImgProps["title"] = settings.AddFilterActionTooltip;
				imageImgProps["eventGX"] = this.GetEventNameFromId("Add");
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), imageImgProps));
			}
			else
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(this.GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption,
					this.GetEventNameFromId("Add"), null));
			}

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
		}

		// Fixed theme class names for the collapsible header. The closed pair is used by the
		// initialization code and ToggleSection; the open pair is used by the abstract form,
		// AddSavedAdvancedFilter and ToggleSection.
		private string GetClosedHeaderTextblockClass()
		{
			return $"TextBlock_LineSeparatorClose";
		}

		private string GetClosedHeaderSectionClass()
		{
			return $"Section_LineSeparatorClose";
		}

		private string GetOpenHeaderTextblockClass()
		{
			return $"TextBlock_LineSeparatorOpen";
		}

		private string GetOpenHeaderSectionClass()
		{
			return $"Section_LineSeparatorOpen";
		}

		// True only for a non-null, non-empty EmptyStateText. Both the form row and the visibility
		// lines of the empty-state textblock depend on it, so they appear together or not at all.
		private bool HasEmptyStateText()
		{
			return !String.IsNullOrEmpty(EmptyStateText);
		}

		// Internal ids and name patterns come in pairs, and the double braces in String.Format
		// produce a literal {InternalName}. Example: for row 2 the id is AdvancedFilterRow_2 and
		// the pattern is {InternalName}_AdvancedFilterRow2.
		private String GetControlInternalIdForFilterRow(int i)
		{
			return "AdvancedFilterRow_" + i;
		}

		private String GetControlNamePatternForFilterRow(int i)
		{
			return String.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
		}

		private String GetControlInternalIdForDeleteAction(int i)
		{
			return "DeleteAction_" + i;
		}

		private String GetControlNamePatternForDeleteAction(int i)
		{
			return String.Format("{{InternalName}}_DeleteAction{0}", i);
		}

		private String GetVariableInternalIdForFilterOption(int i)
		{
			return "FilterOption_" + i;
		}

		private String GetVariableNamePatternForFilterOption(int i)
		{
			return String.Format("{{InternalName}}_FilterOption{0}", i);
		}

		// The click event pattern targets the row's FilterOption variable; with i = 2 it reads
		// &{InternalName}_FilterOption2.Click.
		private String GetEventInternalIdForClickEvent(int i)
		{
			return "FilterOption" + i + "_Click";
		}

		private String GetEventNamePatternForClickEvent(int i)
		{
			return String.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		// The delete event is a user event; with i = 2 its name pattern is the quoted
		// 'E_{InternalName}_DeleteRow2'.
		private String GetEventInternalIdForDeleteEvent(int i)
		{
			return "DeleteRow_" + i;
		}

		private String GetEventNamePatternForDeleteEvent(int i)
		{
			return String.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}


		// N, the number of filter rows, is the count of all children, while option numbers come
		// from VariableNode children only. Every loop over rows, ids and generated cases uses this
		// value.
		internal Int32 GetOptionalFilterCount()
		{
			return this.Children.Count;
		}

		public override Int32 GetHelpPageId()
		{
			return 20593;
		}
	}
}
