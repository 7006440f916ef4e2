/*
 * Builds a designer node that lays out a set of optional filter rows for a grid and emits the
 * event-language source that runs them. Each child VariableNode is one selectable filter, and the
 * child count N sets how many rows exist, with one option combo, one delete event, one click event
 * and one row table per row; every per-row method loops i from 1 to N. Generated code shares
 * integer variables: EnabledFilters (how many rows show), SelectedOption (a scratch option number)
 * and FilterOption_i (the filter picked in row i, 0 for none). Add, AddSavedAdvancedFilter and
 * DeleteRow_i change these counters, then call ShowEnabledFilters, which rebuilds the combos and
 * sets visibility. The enclosing grid calls the Append...Code helpers to clear, restore or apply
 * filter values around a refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts.Images;
using Jalnora.SELDAZO.Common;
using ATT = Artech.Genexus.Common.Properties.ATT;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.ViewEditors;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the fixed variables, events and controls by internal id (first
	// argument) and name pattern; {InternalName} in each pattern is filled in per node, and the
	// ...FromId lookups in this class take the internal id. Per-row members are added separately
	// by the GetDynamic... methods.
	[NodeDefinition("AdvancedFilters", false, @"LanviRa.Resources.Icons, AdvancedFilters", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]

	[VariableDef("EnabledFilters", VariableVisibilityType_Enum.Internal, "{InternalName}_EnabledFilters", true)]
	[VariableDef("SelectedOption", VariableVisibilityType_Enum.Internal, "{InternalName}_SelectedOption", true)]

	[MethodDef("Add", MethodType_Enum.Aspx, MethodVisibilityType_Enum.Internal, @"'E_{InternalName}_AddFilter'", true)]
	[MethodDef("ToggleSection", MethodType_Enum.Aspx, MethodVisibilityType_Enum.Internal, @"'E_{InternalName}_ToggleSection'", true)]

	[ControlDef("HeaderSection", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderSection", true)]
	[ControlDef("EmptyStateTextblock", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_EmptyStateTextblock", true)]
	[ControlDef("HeaderTextblock", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_HeaderTextblock", true)]
	[ControlDef("ContainerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerTable", true)]

	[MethodDef("ShowEnabledFilters", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Internal, @"'E_{InternalName}_ShowEnabledFilters'", true)]
	[MethodDef("AddSavedAdvancedFilter", MethodType_Enum.WebForm, MethodVisibilityType_Enum.Internal, @"'E_{InternalName}_AddSavedFilter'", true)]

	[ControlDef("Group", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_ContainerGroup", true)]
	[ControlDef("AddAction", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_AddAction", true)]
	[ControlDef("GroupInnerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Internal, "{InternalName}_GroupInnerTable", true)]
	public class AdvancedFilters : BaseDesignerNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IDynamicMethodsGenerator, IMethodsGenerator, IDynamicControlsGenerator, IDynamicVariablesGenerator, IVariablesGenerator, IWebFormGenerator
	{
		// Heading shown on the group in the non-collapsible layout; with no stored value,
		// GetDefaultValue supplies it from the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string EmptyStateText
		{
			get { return GetPropertyValue<string>("EmptyStateText"); }
			set { SetPropertyValue("EmptyStateText", value); }
		}

		// Returns true only when the property is Title or EmptyStateText and the settings hold a
		// non-null value for it; any other name, or a null setting, gives false with value null.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Title")
			{
				value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersTitle;
			}
			else if (propertyName == "EmptyStateText")
			{
				value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AdvancedFiltersEmptyStateText;
			}

			return value != null;
		}

		// Stops at the first failed check, so at most one error is added; a false return means the
		// form must not be generated with this node.
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The root element is cast with 'as' to WebFormNode and its smooth-UX flag is read.
			if (!(FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
			{
				output.Add(new OutputError(Messages.AdvancedFiltersOnlyInSmooth, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// The grid type is read from the enclosing BaseGridNode; SDT grids are refused.
			if (GetParent<BaseGridNode>().GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				output.Add(new OutputError(Messages.AdvancedFiltersNotSupportedInSDTGrid, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		// Adds one combo variable per row. For N = 2 this yields ids FilterOption_1 and
		// FilterOption_2 with name patterns {InternalName}_FilterOption1 and
		// {InternalName}_FilterOption2; GetVariables must yield the same ids.
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				variables.Add(new VariableDefAttribute(GetVariableInternalIdForFilterOption(i), VariableVisibilityType_Enum.Internal, GetVariableNamePatternForFilterOption(i), true));
			}

			return variables;
		}
		
		// Lazy iterator that yields nothing when the node has no children; otherwise it yields the
		// two fixed integer counters, then one integer per row whose id matches
		// GetDynamicVariables.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Children.Count > 0)
			{
				Variable v = new Variable(varPart);
				v.Type = eDBType.INT;
				yield return new FormVariable(v, "EnabledFilters");

				v = new Variable(varPart);
				v.Type = eDBType.INT;
				yield return new FormVariable(v, "SelectedOption");

				for (int i = 1; i <= GetOptionalFilterCount(); i++)
				{
					v = new Variable(varPart);
					v.Type = eDBType.INT;
					// Only the per-row option variables get this ControlType value; the two
					// counters keep their default.
					v.SetPropertyValue("ControlType", 0);
					yield return new FormVariable(v, GetVariableInternalIdForFilterOption(i));
				}
			}
		}

		// Adds two events per row. For i = 2: DeleteRow_2 named 'E_{InternalName}_DeleteRow2', and
		// FilterOption2_Click named &{InternalName}_FilterOption2.Click, the Click event of that
		// row's combo variable.
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			Collection<MethodDefAttribute> methods = new Collection<MethodDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				methods.Add(new MethodDefAttribute(GetEventInternalIdForDeleteEvent(i), MethodType_Enum.Aspx,
					MethodVisibilityType_Enum.Internal, GetEventNamePatternForDeleteEvent(i), true));
				methods.Add(new MethodDefAttribute(GetEventInternalIdForClickEvent(i), MethodType_Enum.Aspx,
					MethodVisibilityType_Enum.Internal, GetEventNamePatternForClickEvent(i), true));
			}

			return methods;
		}

		// Matches the method's internal id against each row's per-row ids; the delete body depends
		// on the row, the click body does not. Any other id, including the fixed ones handled by
		// the BaseDesignerNodeMethodImplementer methods below, goes to base.GetMethod.
		public override string GetMethod(MethodDefAttribute method)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				if (method.InternalId == GetEventInternalIdForDeleteEvent(i))
					return GenerateDeleteFilterRowEvent(i);
				else if (method.InternalId == GetEventInternalIdForClickEvent(i))
					return GenerateFilterOptionClickEvent();
			}

			return base.GetMethod(method);
		}

		// No generated event takes parameters, so null is returned for all of them.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Emits code that moves the row values into each filter's own variable before the grid
		// reloads. For children A and B with N = 2, row 1 set to option 2 makes the output include
		// Case &Opt1 = 2 then &B = &B_row1; option 0 matches no case, so that row sets nothing.
		internal void AppendGridRefreshCode(StringBuilder sb)
		{
			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

			foreach (VariableNode optionalFilter in optionalFilters)
			{
				// A null BasedOn is handled as non-boolean, so the variable is reset with
				// SetEmpty.
				if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = False");
				}
				else
				{
					sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + ".SetEmpty()");
				}
			}

			// Clearing every filter first matters: a filter no longer chosen in any row would
			// otherwise keep its last value. If two rows choose the same option, the later row's
			// case runs last and wins.
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("Do Case");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					VariableNode optionalFilter = optionalFilters[j];

					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					sb.AppendLine("&" + optionalFilter.GetEffectiveVariableName() + " = &" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i)));
				}

				sb.AppendLine("EndCase");
			}
		}

		// Emits the form's start state. With no children nothing is written; otherwise the code
		// zeroes EnabledFilters, runs ShowEnabledFilters, optionally starts collapsed, and zeroes
		// every row's option.
		internal void AppendBeforeFilterValueChangeInitializationCode(StringBuilder sb)
		{
			if (Children.Count <= 0)
				return;

			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("EnabledFilters") + " = 0");
			sb.AppendLine("Do " + GetEventNameFromId("ShowEnabledFilters"));

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// Both Collapsed and CollapsedWhenEmpty start closed here; for CollapsedWhenEmpty,
			// AddSavedAdvancedFilter reopens the section once a saved value is turned into a row.
			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState != CollapsibleAdvancedFiltersStartState_Enum.Expanded)
			{
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = False");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetClosedHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetClosedHeaderTextblockClass());
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine("&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)) + " = 0");
			}
		}

		// Rebuilds rows from filter values that are already set. Each non-empty child variable
		// puts its 1-based child index into SelectedOption and calls AddSavedAdvancedFilter. With
		// children A, B and C where only B and C hold values, row 1 gets option 2 and row 2 gets
		// option 3.
		internal void AppendAfterFilterValueChangeInitializationCode(StringBuilder sb)
		{
			sb.AppendLine();

			VariableNode[] optionalFilters = GetChildrenByType<VariableNode>().ToArray();

			for (int i = 0; i < optionalFilters.Length; i++)
			{
				VariableNode currentVariable = optionalFilters[i];

				sb.AppendLine("If not &" + currentVariable.GetEffectiveVariableName() + ".IsEmpty()");
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("SelectedOption"), i + 1));
				sb.AppendLine("Do " + GetEventNameFromId("AddSavedAdvancedFilter"));
				sb.AppendLine("EndIf");
			}
		}

		// Returns null with no children. The order matters: the combo rebuild sets the
		// FilterOption values that the next two steps test, and the row visibility step reads
		// EnabledFilters.
		[BaseDesignerNodeMethodImplementer("ShowEnabledFilters")]
		public string GenerateShowEnabledFiltersSubroutine()
		{
			StringBuilder sb;
			VariableNode[] optionalFilters;

			if (Children.Count <= 0)
				return null;

			optionalFilters = GetChildrenByType<VariableNode>().ToArray();

			sb = new StringBuilder();

			AppendFilterOptionVariableInitialization(sb, optionalFilters);
			AppendFilterRowVisibilityInitialization(sb);
			AppendFilterVariableVisibilityInitialization(sb, optionalFilters);
			return sb.ToString();
		}

		// Emits a toggle that flips GroupInnerTable visibility and swaps the header section and
		// text block between the open and closed theme classes. When the collapsible setting is
		// off it returns null and no event body is produced.
		[BaseDesignerNodeMethodImplementer("ToggleSection")]
		public string GenerateToggleSectionEvent()
		{
			WebPanelDesignerSettings settings;
			StringBuilder sb;

			// Puede generarse el expandir y contraer los filtros. Chekear el setting.
			settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			if (settings.GenerateCollapsibleAdvancedFilters)
			{
				sb = new StringBuilder();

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
			else
			{
				return null;
			}
		}

		// Builds the form markup: a group titled Title holding an inner table with an optional
		// empty-state row, then all N filter rows, then the add row. Every row is always in the
		// markup; the generated ShowEnabledFilters code decides at runtime which rows show.
		// Without children it returns an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;
			WebPanelDesignerSettings panelDesignerSettings;

			if (Children.Count <= 0)
				return string.Empty;

			panelDesignerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			sb = new StringBuilder();

			sb.Append(WebForm.BeginGroup(GetControlNameFromId("Group"), panelDesignerSettings.AdvancedFilterGroupClass, Title));

			sb.Append(WebForm.BeginTable(GetControlNameFromId("GroupInnerTable"), null));

			if (HasEmptyStateText())
			{
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.TextBlock(GetControlNameFromId("EmptyStateTextblock"), panelDesignerSettings.AdvancedFiltersEmptyStateClass, EmptyStateText));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
			}

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				AppendHTMLFormForFilterRow(sb, i, panelDesignerSettings);
			}

			AppendHTMLFormForAddButtonRow(sb, panelDesignerSettings);
			
			sb.Append(WebForm.EndTable());

			sb.Append(WebForm.EndGroup());
			return sb.ToString();
		}

		// Row i is a nested table named after AdvancedFilterRow_i with three kinds of cells: a
		// delete action bound to DeleteRow_i, the row's option combo, and one cell per child
		// filter holding that child's row-i variable.
		private void AppendHTMLFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());
			sb.Append(WebForm.BeginTableCell());

			sb.Append(WebForm.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebForm.BeginTableRow());

			// Remove Action Button
			sb.Append(WebForm.BeginTableCell());

			// A configured image makes the delete action an image with alt text and tooltip;
			// otherwise a button with the configured caption is used.
			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> removeActionProps = new Dictionary<string, object>();
				removeActionProps["alt"] = settings.RemoveFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), GetEventNameFromId(GetEventInternalIdForDeleteEvent(i)), settings.RemoveFilterActionTooltip, removeActionProps));
			}
			else
			{
				sb.Append(WebForm.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebForm.EndTableCell());

			sb.Append(WebForm.BeginTableCell());
			sb.Append(WebForm.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, null, new Dictionary<string, object>()));
			sb.Append(WebForm.EndTableCell());

			// Each child's control is placed in every row; the generated visibility code later
			// shows only the one whose option is selected.
			foreach (var varChild in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = varChild.GetPropertiesForAttributesSectionVariable();
				varChild.AppendAbstractSpecificProperties(varProps);

				// labelPosition None keeps the row cells unlabeled; the option combo identifies
				// the filter.
				varProps["labelPosition"] = "None";

				// Si es dinámico lo tengo que hacer estático
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(varChild.GetVariableNameFromId(varChild.GetVariableInternalIdForOptionalFilter(i)), null, null, varProps));
				sb.Append(WebForm.EndTableCell());
			}

			sb.Append(WebForm.EndTableRow());
			sb.Append(WebForm.EndTable());
			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Both branches bind the AddAction control to the Add event; the image variant also
		// carries alt text and a tooltip.
		private void AppendHTMLFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebForm.BeginTableRow());

			sb.Append(WebForm.BeginTableCell());

			// Button
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(WebForm.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> varProps = new Dictionary<string, object>();
				varProps["alt"] = settings.AddFilterActionAlternateText;
				sb.Append(WebForm.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddFilterActionTooltip, varProps));
			}

			sb.Append(WebForm.EndTableCell());
			sb.Append(WebForm.EndTableRow());
		}

		// Registers the per-row row table and delete action. Their ids must match the ones used by
		// the form builders and the generated visibility code, for example AdvancedFilterRow_3 and
		// DeleteAction_3 for row 3.
		public IEnumerable<ControlDefAttribute> GetDynamicControls()
		{
			ICollection<ControlDefAttribute> controls = new Collection<ControlDefAttribute>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				controls.Add(new ControlDefAttribute(GetControlInternalIdForFilterRow(i), ControlType_Enum.Table,
					ControlVisibilityType_Enum.Internal, GetControlNamePatternForFilterRow(i), true));
				controls.Add(new ControlDefAttribute(GetControlInternalIdForDeleteAction(i), ControlType_Enum.Table,
					ControlVisibilityType_Enum.Internal, GetControlNamePatternForDeleteAction(i), true));
			}

			return controls;
		}

		// Responsive-layout form. When the collapsible setting is on, a container table holds a
		// header section whose text block fires ToggleSection, then a row holding the filter
		// content; the header text comes from the settings title, not from Title. Without that
		// setting, a group titled Title wraps the same content. Without children it returns an
		// empty string.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Children.Count > 0)
			{
				var panelDesigner = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder sb = new StringBuilder();

				if (panelDesigner.GenerateCollapsibleAdvancedFilters)
				{
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ContainerTable"), null));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

					// The layout always starts in the open classes; a collapsed start is applied
					// at runtime by the code from AppendBeforeFilterValueChangeInitializationCode.
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("HeaderSection"), GetOpenHeaderSectionClass()));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

					Dictionary<string, object> headerTextblockProps = new Dictionary<string, object>();
					headerTextblockProps["Event"] = GetEventNameFromId("ToggleSection");
					sb.Append(WebLayoutHelper.TextBlock(GetControlNameFromId("HeaderTextblock"), GetOpenHeaderTextblockClass(), panelDesigner.AdvancedFiltersTitle, headerTextblockProps));

					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndTable());

					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());

					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());

					AppendAdvancedFiltersContent(panelDesigner, sb);

					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());

					sb.Append(WebLayoutHelper.EndTable());
				}
				else
				{
					sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("Group"), panelDesigner.AdvancedFilterGroupClass, Title));

					AppendAdvancedFiltersContent(panelDesigner, sb);

					sb.Append(WebLayoutHelper.EndGroup());
				}

				return sb.ToString();
			}

			return string.Empty;
		}

		// Shared body of both layouts: GroupInnerTable with the optional empty-state row, N filter
		// rows and the add row. ToggleSection hides and shows this table.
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

		// Same row structure as AppendHTMLFormForFilterRow, but the layout helper takes the
		// image's event, alt text and tooltip through the property bag under eventGX, alt and
		// title.
		private void AppendAbstractFormForFilterRow(StringBuilder sb, int i, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());

			sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(GetControlInternalIdForFilterRow(i)), settings.AdvancedFilterRowClass));
			sb.Append(WebLayoutHelper.BeginTableRow());

			// Remove Action Button
			sb.Append(WebLayoutHelper.BeginTableCell());

			if (settings.RemoveFilterActionImage != null)
			{
				Dictionary<string, object> gridProps = new Dictionary<string, object>();
				gridProps["eventGX"] = GetEventNameFromId(GetEventInternalIdForDeleteEvent(i));
				gridProps["alt"] = settings.RemoveFilterActionAlternateText;
				gridProps["title"] = settings.RemoveFilterActionTooltip;

				sb.Append(WebLayoutHelper.Image(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionImage.EntityKey.ToString(), gridProps));
			}
			else
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId(GetControlInternalIdForDeleteAction(i)), settings.RemoveFilterActionClass, settings.RemoveFilterActionCaption, GetEventNameFromId(GetEventInternalIdForDeleteEvent(i))));
			}

			sb.Append(WebLayoutHelper.EndTableCell());

			sb.Append(WebLayoutHelper.BeginTableCell());

			// labelPosition None is also set on the option combo so it takes no label cell.
			Dictionary<string, object> optionProps = new Dictionary<string, object>();
			optionProps["labelPosition"] = "None";
			sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), settings.AdvancedFilterComboClass, string.Empty, null, optionProps));

			sb.Append(WebLayoutHelper.EndTableCell());

			foreach (var varChild in GetChildrenByType<VariableNode>())
			{
				Dictionary<string, object> varProps = varChild.GetPropertiesForAttributesSectionVariable();
				varChild.AppendAbstractSpecificProperties(varProps);

				varProps["labelPosition"] = "None";

				// Si es dinámico lo tengo que hacer estático
				TransformDynamicControlInfoToStatic(varProps);

				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable(varChild.GetVariableNameFromId(varChild.GetVariableInternalIdForOptionalFilter(i)), null, string.Empty, null, varProps));
				sb.Append(WebLayoutHelper.EndTableCell());
			}

			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		// Rewrites copied control properties so a row cell is a plain control. Example:
		// ControlType Dynamic becomes Edit and SuggestBox becomes Combo, and either change drops
		// the data-source keys listed below. Values that are missing or not int are left as they
		// are. The combo items for these types are filled at runtime by
		// AppendRefreshFilterDynamicContent.
		private void TransformDynamicControlInfoToStatic(Dictionary<string, object> varProps)
        {
			if (varProps.ContainsKey("ControlType") == true)
			{
				bool changed = false;
				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.Dynamic)
				{
					changed = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.Edit;
				}

				if (varProps["ControlType"] is int && (int)varProps["ControlType"] == (int)LanviRaControlType_Enum.SuggestBox)
				{
					changed = true;
					varProps["ControlType"] = (int)LanviRaControlType_Enum.Combo;
				}

				if (changed)
				{
					var toDelete = new string[] { "DataSourceFrom", "DataProvider", "DataProviderParameters", "ControlItemValues", "ControlItemDescription", "DPItemValuesFieldSpecifier", "DPItemDescriptionFieldSpecifier", "ControlWhere", "ControlRestrictedBy", "FilterOperator", "ControlSortDescription" };

					// The matching keys are copied to an array first because removing entries from
					// a Dictionary while enumerating its Keys throws.
					foreach (var key in varProps.Keys.Where(k => toDelete.Contains(k)).ToArray())
                    {
						varProps.Remove(key);
                    }
                }
            }
        }

		// Layout-helper version of the add row; as for the delete image, the image's event, alt
		// text and tooltip go in the property bag.
		private void AppendAbstractFormForAddButtonRow(StringBuilder sb, WebPanelDesignerSettings settings)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());

			sb.Append(WebLayoutHelper.BeginTableCell());

			// Button
			if (settings.AddFilterActionImage == null)
			{
				sb.Append(WebLayoutHelper.Button(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionCaption, GetEventNameFromId("Add"), null));
			}
			else
			{
				Dictionary<string, object> gridProps = new Dictionary<string, object>();
				gridProps["alt"] = settings.AddFilterActionAlternateText;
				gridProps["title"] = settings.AddFilterActionTooltip;
				gridProps["eventGX"] = GetEventNameFromId("Add");
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("AddAction"), settings.AddFilterActionClass, settings.AddFilterActionImage.EntityKey.ToString(), gridProps));
			}
			
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

        // Fixed theme class names. The open and closed pairs are switched by ToggleSection, by the
        // collapsed start state and by AddSavedAdvancedFilter, and must exist in the theme.
        string GetClosedHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorClose";
		}

		string GetClosedHeaderSectionClass()
		{
			return "Section_LineSeparatorClose";
		}

		string GetOpenHeaderTextblockClass()
		{
			return "TextBlock_LineSeparatorOpen";
		}

		string GetOpenHeaderSectionClass()
		{
			return "Section_LineSeparatorOpen";
		}

		// A null or empty text means no empty-state row in the form and no visibility line for it
		// in the generated code.
		bool HasEmptyStateText()
		{
			return !string.IsNullOrEmpty(EmptyStateText);
		}

		// Each per-row item has an internal id, used for lookups, and a name pattern, where the
		// doubled braces give a literal {InternalName}. For i = 3: AdvancedFilterRow_3 and
		// {InternalName}_AdvancedFilterRow3.
		string GetControlInternalIdForFilterRow(int i)
		{
			return string.Format("AdvancedFilterRow_{0}", i);
		}

		string GetControlNamePatternForFilterRow(int i)
		{
			return string.Format("{{InternalName}}_AdvancedFilterRow{0}", i);
		}

		string GetControlInternalIdForDeleteAction(int i)
		{
			return string.Format("DeleteAction_{0}", i);
		}

		string GetControlNamePatternForDeleteAction(int i)
		{
			return string.Format("{{InternalName}}_DeleteAction{0}", i);
		}

		string GetVariableInternalIdForFilterOption(int i)
		{
			return string.Format("FilterOption_{0}", i);
		}

		string GetVariableNamePatternForFilterOption(int i)
		{
			return string.Format("{{InternalName}}_FilterOption{0}", i);
		}

		string GetEventInternalIdForClickEvent(int i)
		{
			return string.Format("FilterOption{0}_Click", i);
		}

		string GetEventNamePatternForClickEvent(int i)
		{
			return string.Format("&{{InternalName}}_FilterOption{0}.Click", i);
		}

		string GetEventInternalIdForDeleteEvent(int i)
		{
			return string.Format("DeleteRow_{0}", i);
		}

		string GetEventNamePatternForDeleteEvent(int i)
		{
			return string.Format("'E_{{InternalName}}_DeleteRow{0}'", i);
		}

		// Rebuilds row i's combo. It saves the current choice in SelectedOption, clears the combo,
		// adds item 0 and then one item per filter (j+1); rows after the first list only options
		// not taken by earlier rows. The saved choice is restored unless an earlier row now holds
		// it, in which case it becomes 0. Example with A, B, C: row 1 = 2 and row 2 previously 2
		// gives row 2 items 0, 1, 3, and row 2 is reset to 0.
		private void AppendFilterOptionVariableInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				string filterOptionName = GetVariableNameFromId(GetVariableInternalIdForFilterOption(i));

				sb.AppendLine("&" + GetVariableNameFromId("SelectedOption") + " = &" + filterOptionName);
				sb.AppendLine("&" + filterOptionName + ".Clear()");
				// Item 0 is the no-filter entry; every option-to-filter case in the generated code
				// starts at 1, so 0 selects no filter.
				sb.AppendLine("&" + filterOptionName + ".AddItem(0, \"" + settings.AdvancedFilterComboEmptyItemText + "\")");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					if (i == 1)
					{
						sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, j + 1, optionalFilters[j].GetDescriptionValue()));
					}
					else
					{
						// For i = 3 and option j+1 = 2 this builds If &Opt1 <> 2 and &Opt2 <> 2.
						string[] conditions = new string[i - 1];
						for (int h = 1; h < i; h++)
						{
							conditions[h - 1] = string.Format("&{0} <> {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(h)), j + 1);
						}

						sb.AppendLine("If " + String.Join(" and ", conditions));
						sb.AppendLine(string.Format("&{0}.AddItem({1}, \"{2}\")", filterOptionName, j + 1, optionalFilters[j].GetDescriptionValue()));
						sb.AppendLine("EndIf");
					}
				}

				// Row 1 has no earlier rows to clash with, so it always takes the saved choice
				// back without a guard.
				if (i != 1)
				{
					string[] conditions = new string[i - 1];
					for (int h = 1; h < i; h++)
					{
						conditions[h - 1] = "&" + GetVariableNameFromId(GetVariableInternalIdForFilterOption(h)) + " <> &" + GetVariableNameFromId("SelectedOption");
					}

					sb.AppendLine("If " + String.Join(" and ", conditions));
				}

				sb.AppendLine("&" + filterOptionName + " = &" + GetVariableNameFromId("SelectedOption"));

				if (i != 1)
				{
					sb.AppendLine("Else");
					sb.AppendLine("&" + filterOptionName + " = 0");
					sb.AppendLine("EndIf");
				}
			}
		}
		
		// Emits one case for each possible EnabledFilters value from 0 to N. For N = 3 and value
		// 2, rows 1 and 2 show and row 3 is hidden; the empty-state text shows only at 0, and
		// AddAction is hidden only when all N rows show. Values above N match no case and leave
		// visibility unchanged.
		private void AppendFilterRowVisibilityInitialization(StringBuilder sb)
		{
			sb.AppendLine("Do Case");

			for (int i = 0; i <= GetOptionalFilterCount(); i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));

				if (HasEmptyStateText())
				{
					sb.AppendLine(GetControlNameFromId("EmptyStateTextblock") + ".Visible = " + ((i == 0) ? "True" : "False"));
				}

				for (int j = 1; j <= GetOptionalFilterCount(); j++)
				{
					sb.AppendLine(GetControlNameFromId(GetControlInternalIdForFilterRow(j)) + ".Visible = " + ((j <= i) ? "True" : "False"));
				}

				sb.AppendLine(GetControlNameFromId("AddAction") + ".Visible = " + ((GetOptionalFilterCount() == i) ? "False" : "True"));
			}

			sb.AppendLine("EndCase");
		}

		// For each row, every child's row variable is hidden first, then a case on the row's
		// option shows only the chosen filter's variable, after refreshing its items. An option of
		// 0 matches no case, so the row shows no filter control.
		private void AppendFilterVariableVisibilityInitialization(StringBuilder sb, VariableNode[] optionalFilters)
		{
			for (int i = 1; i <= GetOptionalFilterCount(); i++)
			{
				foreach (var child in optionalFilters)
				{
					sb.AppendLine("&" + child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i)) + ".Visible = False");
				}

				sb.AppendLine("Do Case");

				for (int j = 0; j < optionalFilters.Length; j++)
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), j + 1));
					AppendRefreshFilterDynamicContent(optionalFilters[j], i, sb);
					sb.AppendLine("&" + optionalFilters[j].GetVariableNameFromId(optionalFilters[j].GetVariableInternalIdForOptionalFilter(i)) + ".Visible = True");
				}

				sb.AppendLine("EndCase");
			}
		}

		// Refills a row combo whose source control type is Dynamic or SuggestBox, the types made
		// static in the form; other types, or a child without ControlInfoNode, emit nothing. The
		// filter's own variable holds the row value while the combo is cleared and refilled, and
		// the value is then copied back.
		private void AppendRefreshFilterDynamicContent(VariableNode var, int row, StringBuilder sb)
		{
			ControlInfoNode cin = var.GetChildByType<ControlInfoNode>();
			ATT.DataSourceFrom_Enum dataSourceFrom;

			if (cin == null)
				return;

			// Si es estático, no lo regeneramos
			if (cin.ControlType != LanviRaControlType_Enum.Dynamic
				&& cin.ControlType != LanviRaControlType_Enum.SuggestBox)
            {
				return;
			}

			string comboVariableName = var.GetVariableNameFromId(var.GetVariableInternalIdForOptionalFilter(row));

			sb.AppendLine("&" + var.GetEffectiveVariableName() + " = &" + comboVariableName);
			sb.AppendLine("&" + comboVariableName + ".Clear()");

			// The empty item uses the combo variable's null value as its key and the configured
			// text as its label.
			if (cin.EmptyItem == true)
				sb.AppendLine("&" + comboVariableName + ".AddItem(nullvalue(&" + comboVariableName + "), \"" + cin.EmptyItemText + "\")");

			dataSourceFrom = cin.DataSourceFrom;

			// Depende de DataProvider o atributos los loops
			if (dataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				Jalnora.Genexus.Common.Objects.Attribute attItem;
				Jalnora.Genexus.Common.Objects.Attribute attDescription;

				// Item values and descriptions are attributes resolved against the model; with
				// SortDescriptions set, the loop is ordered by the description attribute.
				attItem = cin.ItemValues.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				attDescription = cin.ItemDescriptions.GetTypedObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				sb.AppendLine("For Each");

				if (cin.SortDescriptions)
				{
					sb.AppendLine("order " + attDescription.Name);
				}

				if (cin.Conditions != null && cin.Conditions.Data != null)
				{
					// The stored conditions are split on ';', trimmed, and blank parts dropped.
					// Example: 'A > 1; ;B = 2' emits where A > 1 and where B = 2.
					IEnumerable<string> conditions = ((string)cin.Conditions.Data).Split(';').Select(s => s.Trim()).Where(s => !String.IsNullOrEmpty(s));
					foreach (string condition in conditions)
					{
						sb.AppendLine("where " + condition);
					}
				}

				// A non-string description is converted with ToString() so AddItem gets text.
				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(attDescription.Type))
				{
					sb.AppendLine("&" + comboVariableName + ".AddItem(" + attItem.Name + "," + attDescription.Name + ")");
				}
				else
				{
					sb.AppendLine("&" + comboVariableName + ".AddItem(" + attItem.Name + "," + attDescription.Name + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}
			else if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
			{
				// For a DataProvider source, the output SDT is read to find the description item
				// by a case-insensitive name match; its type decides whether ToString() is needed.
				// The loop variable comes from the control info node's DataProviderSdtItem
				// variable.
				Jalnora.Genexus.Common.Objects.DataProvider dp = (Jalnora.Genexus.Common.Objects.DataProvider)cin.DataProvider.GetKBObject(FormDesignerPart.Model);
				string sdtItemVariable = cin.GetVariableNameFromId("DataProviderSdtItem");

				Jalnora.Genexus.Common.Objects.SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				SDTItem descriptionItem = (SDTItem)outputSdt.SDTStructure.Root.Items.FirstOrDefault(item => item.Name.ToLower() == cin.DataProviderItemDescriptions.ToLower());

				if (cin.Parameters != null && cin.Parameters.Data != null)
				{
					// The stored parameter text is trimmed and placed inside the call's
					// parentheses as it stands.
					sb.AppendLine("For &" + sdtItemVariable + " in " + dp.Name + "(" + ((string)cin.Parameters.Data).Trim() + ")");
				}
				else
				{
					sb.AppendLine("For &" + sdtItemVariable + " in " + dp.Name + "()");
				}

				if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringDataType(descriptionItem.Type))
				{
					sb.AppendLine("&" + comboVariableName + ".AddItem(&" + sdtItemVariable + "." + cin.DataProviderItemValues + ",&" + sdtItemVariable + "." + cin.DataProviderItemDescriptions + ")");
				}
				else
				{
					sb.AppendLine("&" + comboVariableName + ".AddItem(&" + sdtItemVariable + "." + cin.DataProviderItemValues + ",&" + sdtItemVariable + "." + cin.DataProviderItemDescriptions + ".ToString())");
				}

				sb.AppendLine("EndFor");
			}

			sb.AppendLine("&" + comboVariableName + " = &" + var.GetEffectiveVariableName());
		}

		// Emits the body for deleting row 'row'. It decrements EnabledFilters, shifts every later
		// row up one place (its option and every child's row variable), then clears row N, reruns
		// ShowEnabledFilters and asks the grid to refresh. Example N = 3, deleting row 1: row 1
		// takes row 2, row 2 takes row 3, row 3 is cleared. Deleting row N skips the shift and
		// only clears it.
		private string GenerateDeleteFilterRowEvent(int row)
		{
			StringBuilder sb;
			int optionalFilterCount;

			sb = new StringBuilder();

			// Disminuyo la cantidad de filtros activos
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("EnabledFilters")));

			optionalFilterCount = GetOptionalFilterCount();

			// Rearmo los valores de 1 en 1
			for (int i = row; i < optionalFilterCount; i++)
            {
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i)), GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

				foreach (var child in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("&{0} = &{1}", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i)), child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(i + 1))));
				}
			}

			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(optionalFilterCount))));

			foreach (var child in GetChildrenByType<VariableNode>())
			{
				// BasedOn is checked for null here, as in AppendGridRefreshCode.
				// Boolean filters are reset to False because SetEmpty is emitted only for
				// non-boolean types.
				if (child.BasedOn != null && child.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
				{
					sb.AppendLine(string.Format("&{0} = False", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
				}
				else
				{
					sb.AppendLine(string.Format("&{0}.SetEmpty()", child.GetVariableNameFromId(child.GetVariableInternalIdForOptionalFilter(optionalFilterCount))));
				}
			}

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			// Entonces refresco la grilla
			GetParent<BaseGridNode>().AppendGridRefreshCallAfterFilterChange(sb);

			return sb.ToString();
		}

		// Choosing an option in any row only reruns ShowEnabledFilters, which rebuilds later rows'
		// combos and shows the chosen filter's control.
		private string GenerateFilterOptionClickEvent()
		{
			return string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters"));
		}

		// Emits the Add body: a case for each current EnabledFilters value from 0 to N-1
		// increments it and starts the new row with option 0 and cleared filter variables. Example
		// N = 2, EnabledFilters = 1: it becomes 2 and FilterOption_2 is set to 0. Returns null
		// with no children.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddFilterEvent()
		{
			StringBuilder sb;
			int optionalFilterCount;

			if (Children.Count <= 0)
				return null;

			optionalFilterCount = GetOptionalFilterCount();

			// Agrego el filtro en la posición -> Enabled filters = cantidad actual de filtros;
			sb = new StringBuilder();

			sb.AppendLine("Do Case");

			for (int i = 0; i < optionalFilterCount; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1))));

				foreach (var optionalFilter in GetChildrenByType<VariableNode>())
				{
					if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0} = False", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}
			}

			// Values of N or more are clamped to N, so Add never opens a row past the last one.
			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));

			sb.AppendLine("EndCase");

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Like Add, but the new row takes SelectedOption as its option and copies that filter's
		// current value into the row. Example: SelectedOption = 3 and EnabledFilters = 1 gives
		// EnabledFilters = 2, FilterOption_2 = 3, and the third child's row-2 variable set from
		// its own variable. For CollapsedWhenEmpty the section is opened first.
		[BaseDesignerNodeMethodImplementer("AddSavedAdvancedFilter")]
		public string GenerateAddSavedFilterSubroutine()
		{
			StringBuilder sb;
			WebPanelDesignerSettings settings;
			int optionalFilterCount;

			settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			optionalFilterCount = GetOptionalFilterCount();

			sb = new StringBuilder();

			if (settings.GenerateCollapsibleAdvancedFilters && settings.CollapsibleAdvancedFiltersStartState == CollapsibleAdvancedFiltersStartState_Enum.CollapsedWhenEmpty)
            {
				sb.AppendLine(GetControlNameFromId("GroupInnerTable") + ".Visible = True");
				sb.AppendLine(GetControlNameFromId("HeaderSection") + ".Class = ThemeClass:" + GetOpenHeaderSectionClass());
				sb.AppendLine(GetControlNameFromId("HeaderTextblock") + ".Class = ThemeClass:" + GetOpenHeaderTextblockClass());
			}

			sb.AppendLine("Do Case");

			for (int i = 0; i < optionalFilterCount; i++)
			{
				sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("EnabledFilters"), i));
				sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), i + 1));
				sb.AppendLine(string.Format("&{0} = &{1}", GetVariableNameFromId(GetVariableInternalIdForFilterOption(i + 1)), GetVariableNameFromId("SelectedOption")));

				foreach (var optionalFilter in this.GetChildrenByType<VariableNode>())
				{
					if (optionalFilter.BasedOn != null && optionalFilter.BasedOn.GeteDBType(FormDesignerPart.Model) == eDBType.Boolean)
					{
						sb.AppendLine(string.Format("&{0} = False", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
					else
					{
						sb.AppendLine(string.Format("&{0}.SetEmpty()", optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1))));
					}
				}

				sb.AppendLine("Do Case");

				// g counts the children from 1 in the same order as the combo options, so case g
				// picks the child whose option number is g.
				int g = 1;
				foreach (var optionalFilter in GetChildrenByType<VariableNode>())
				{
					sb.AppendLine(string.Format("Case &{0} = {1}", GetVariableNameFromId("SelectedOption"), g));
					sb.AppendLine("&" + optionalFilter.GetVariableNameFromId(optionalFilter.GetVariableInternalIdForOptionalFilter(i + 1)) + " = &" + optionalFilter.GetEffectiveVariableName());
					g++;
				}

				sb.AppendLine("EndCase");
			}

			sb.AppendLine(string.Format("Case &{0} >= {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));
			sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("EnabledFilters"), optionalFilterCount));

			sb.AppendLine("EndCase");

			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("ShowEnabledFilters")));

			return sb.ToString();
		}

		// Fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 20593;
		}

		// Counts every child, of any type. This one number sizes the rows, per-row variables,
		// events and controls throughout the class.
		internal int GetOptionalFilterCount()
		{
			return Children.Count;
		}
	}
}
