/*
 * Generates source text for the web panel's event code by appending statements of the panel
 * language to StringBuilder buffers that callers pass in. For each grid it emits start-up code
 * that loads a saved rows-per-page value, and for SDT grids it emits the refresh sequence of
 * filter loading, data loading, no-results toggling and paging updates. Line separators and wizard
 * nodes contribute their own statements through their node objects, and the class only chooses
 * when to ask them. No state is kept between calls: every method reads the designer node tree and
 * writes only into the given builder, so output order follows call order.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDefAttribute gives a key, a visibility and the name emitted into the panel, and
	// key and name can differ, as with SelectedByDefault and GridColumnSelectedByDefault or
	// ContextualHelpControlsList and ControlsList. ControlDefAttribute and MethodDefAttribute
	// follow the same key-then-emitted-name pattern. Some names contain {InternalName}, so they
	// are templates rather than fixed names. Renaming a key here does not rename the emitted
	// variable, control or method, and the reverse also holds.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Static, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instance, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Static, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Static, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instance, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instance, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instance, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instance, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Static, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties="Title", InternalNameVisible=false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Public, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instance, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Instance, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "Refresh", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "SavedGridView", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Emits start-up code that restores each grid's rows-per-page value. A grid gets output
		// only when both its RowsPerPage and GridSettingsRowsPerPage flags are true. Grids that
		// fail either check add nothing, so a panel with no such grid leaves the builder
		// unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			// SelectGrids is evaluated once for this loop, and grids are handled in the order it
			// yields them, which is also the order of their blocks in the output.
			foreach (BaseGridNode grid in SelectGrids())
			{
				// Both flags must be set. Without this check the generated code would reference
				// the RowsPerPage variables of a grid that may not define them.
				if (!grid.RowsPerPage)
				{
					continue;
				}
				if (!grid.GridSettingsRowsPerPage)
				{
					continue;
				}
				// The grid's control name is written inside !"..." as a string literal, while the
				// program name and the two grid variables are passed as & variables. The call is
				// expected to fill RowsPerPage and to set RowsPerPageLoaded to say whether a saved
				// value was found.
				sb.AppendLine($"SELDAZOLoadRowsPerPage.Call(&PgmName, !\"{grid.GetControlName("Grid")}\", &{grid.GetVariableName("RowsPerPage")}, &{grid.GetVariableName("RowsPerPageLoaded")})");
				// When nothing was loaded, the emitted If falls back to the grid's configured
				// value from GetRowsPerPageProperty. A first visit therefore uses the designer
				// setting, and later visits use the stored one.
				sb.AppendLine($"If not &{grid.GetVariableName("RowsPerPageLoaded")}");
				sb.AppendLine(string.Format("&{0} = {1}", grid.GetVariableName("RowsPerPage"), grid.GetRowsPerPageProperty()));
				sb.AppendLine("EndIf");
				// Runs after the fallback, so GridSettingsRowsPerPage always receives the final
				// value, whether it was loaded or defaulted.
				sb.AppendLine($"&{grid.GetVariableName("GridSettingsRowsPerPage")} = &{grid.GetVariableName("RowsPerPage")}");
				// Only base-table and SDT grids have their Rows property assigned in the emitted
				// code. Other grid types get the variables set, but their control is left
				// untouched.
				if (grid.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable || grid.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
				{
					sb.AppendLine($"{grid.GetControlName("Grid")}.Rows = &{grid.GetVariableName("RowsPerPage")}");
				}
			}
		}
		// Emits line separator set-up only when the Web generator is selected. For any other
		// generator value the builder is left unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (WebFormGenerator == WebFormGenerators_Enum.Web)
			{
				// The path starts with "//", so in XPath-style selection it matches LineSeparator
				// nodes anywhere in the tree, not only direct children. Each node writes its own
				// invocation, in document order.
				foreach (LineSeparatorNode separatorNode in base.SelectElements("//LineSeparator"))
				{
					separatorNode.AppendLineSeparatorClassMethodInvocation(sb);
				}
			}
		}
		// Appends a "Do" call to the UserSDTLoad routine of each Attributes node whose grid column
		// is an extended-attribute column and whose grid has a user SDT load. AppendFormat puts
		// the line break before the text rather than after it. Each call therefore starts on a new
		// line, but the builder ends without a trailing newline, so whatever is appended next
		// continues on that last line unless it begins with a break.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			// The ".//" path is relative to this node and searches its descendants, unlike the
			// "//" path used for line separators.
			foreach (AttributesNode attributesNode in base.SelectElements(".//Attributes"))
			{
				// Attributes nodes without an extended-attribute grid column are skipped first, so
				// GetGridNode is only reached for nodes that passed this check.
				if (attributesNode.GetExtendedAttributeGridColumnNode() == null)
				{
					continue;
				}
				if (!attributesNode.GetGridNode().HasUserSDTLoad())
				{
					continue;
				}
				sbRefresh.AppendFormat("\r\nDo {0}", attributesNode.GetMethodName("UserSDTLoad"));
			}
		}
		// Emits the refresh statements for one SDT grid. The steps are appended in a fixed order,
		// so the generated refresh runs the filter load and filter summary update before
		// UserSDTLoad, and the visibility, search, no-results and paging steps after it. Moving a
		// block changes the order in which the generated panel runs them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// Any grid type other than SDTGrid produces no output, so callers can pass every grid
			// without filtering first.
			if (baseGridNode.GetGridType() != BaseGridNode.GridType_Enum.SDTGrid)
			{
				return;
			}
			// Empty query-viewer grids are also skipped entirely, including the blank line emitted
			// below.
			if (baseGridNode.IsEmptyGridQueryViewerGrid())
			{
				return;
			}
			// The blank line separates this grid's block from whatever the builder already holds.
			sbRefresh.AppendLine();
			if (baseGridNode.HasFilters())
			{
				AppendFilterControlLoad(baseGridNode, sbRefresh);
			}
			if (baseGridNode.HasFilterSummary())
			{
				sbRefresh.AppendLine($"Do {baseGridNode.GetMethodName("UpdateFilterSummary")}");
			}
			// The data load is the only step emitted for every SDT grid that reaches this point.
			// All the steps around it are optional.
			sbRefresh.AppendLine($"Do {baseGridNode.GetMethodName("UserSDTLoad")}");
			// Filter control visibility is updated only when the grid has filter controls and no
			// fixed filters. A grid with fixed filters skips this step even if it has filter
			// controls.
			if (baseGridNode.HasFilterControls() && !baseGridNode.HasFixedFilters())
			{
				UpdateFilterControlsVisibility(baseGridNode, sbRefresh);
			}
			// Extended-attribute grids get an extra blank line and then their search-and-load
			// code, written by SDTFromAttelGridNode.
			if (SDTFromAttelGridNode.IsIExtendedAttributeGrid(baseGridNode))
			{
				sbRefresh.AppendLine();
				SDTFromAttelGridNode.AppendSearchAndLoad(baseGridNode, sbRefresh);
			}
			if (baseGridNode.IsNoResultsFoundGrid())
			{
				// The no-results table is shown only on page 1 with an empty SDT collection. For
				// example, CurrentPage = 2 with Count = 0 takes the Else branch and hides it, so
				// moving past the last page does not show the no-results message.
				sbRefresh.AppendLine($"If &{baseGridNode.GetVariableName("CurrentPage")} = 1 and &{baseGridNode.GetVariableName("SDTVariable")}.Count = 0");
				sbRefresh.AppendLine($"{baseGridNode.GetControlName("NoResultsFoundTableName")}.Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine($"{baseGridNode.GetControlName("NoResultsFoundTableName")}.Visible = False");
				sbRefresh.AppendLine("EndIf");
			}
			// Paging controls are updated last, after the load and the no-results check in the
			// emitted code.
			if (baseGridNode.IsGridControlPageable())
			{
				sbRefresh.AppendLine($"Do {baseGridNode.GetMethodName("UpdatePagingControls")}");
			}
		}
		// Returns null for every method attribute, whichever one is passed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		// Returns false for every method attribute, whichever one is passed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		// Delegates to the wizard main node to write its start-up statements. When
		// GetWizardMainNode returns null, nothing is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				wizardMainNode.AppendStatements(sb);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			return base.SelectElements("//WizardMain").Count();
		}
	}
}
