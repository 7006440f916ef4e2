/*
 * Builds generated event source text into a StringBuilder that the caller owns, appending lines
 * without returning anything, so the order of calls fixes the order of the emitted code.
 * Grid-related event code is gathered grid by grid, and unconditional code is taken from a
 * method's source after a BasicParser has handled its grid, filter and layout action regions. Code
 * that each layout content node supplies for an event is wrapped in start and end marker lines.
 * Start-event code loads server date values when a semantic date range filter exists, then sets up
 * rows per page for each grid using variable names read from the grid's properties. Line separator
 * start code is produced only for the web panel generator.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Handlers;
using Jalnora.Udm.Framework.References;
using LanviRa.Utils.Helpers;
using LanviRa.Resources;
using System.Linq;
using System.Text;
#pragma warning disable CA1806 // Do not ignore method results
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Controls

    [ControlDef("ButtonConfirmYes", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "I_ButtonConfirmNo", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "PopOver_Section", true)]

    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "TableConditionalConfirm", true)]

	#endregion

	#region Methods

	[MethodDef("RefreshPage", MethodType_Enum.PreserveOrUseBaseIfNotPresent, MethodVisibilityType_Enum.GeneratedByWebPanelBuilder, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Generated, MethodVisibilityType_Enum.AddOnly, "'ConfirmNo'", true)]

	[MethodDef("OpenPage", MethodType_Enum.PreserveOrUseBaseIfNotPresent, MethodVisibilityType_Enum.GeneratedByWebPanelBuilder, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.PreserveOrUseBaseIfNotPresent, MethodVisibilityType_Enum.GeneratedByWebPanelBuilder, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Generated, MethodVisibilityType_Enum.AddOnly, "'ConfirmYes'", true)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Generated, MethodVisibilityType_Enum.RuleOnly, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Generated, MethodVisibilityType_Enum.RuleOnly, "PopOver_UC.ClearComponent", true)]

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Generated, MethodVisibilityType_Enum.AddOnly, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.PreserveOrUseBaseIfNotPresent, MethodVisibilityType_Enum.GeneratedByWebPanelBuilder, "'U_WizardConfirm'", true)]

	#endregion

	#region PopOver

	[ControlDef("PopOverUserControlName", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Composite, ControlVisibilityType_Enum.PrivateGenerated, "PopOver_WC", true)]

	#endregion

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("Message", VariableVisibilityType_Enum.LocalOnly, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.LocalOnly, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.LocalOnly, "Window", false)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PrivateGenerated, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PrivateGenerated, "InCollection", true)]

    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.LocalOnly, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.LocalOnly, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.LocalOnly, "ServerNowVariable", true)]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.LocalOnly, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.LocalOnly, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PrivateGenerated, "GridState", true)]

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PrivateGenerated, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PrivateGenerated, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.LocalOnly, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.LocalOnly, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PrivateGenerated, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.LocalOnly, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.LocalOnly, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PrivateGenerated, "LineSeparatorControlsList", true)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PrivateGenerated, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.LocalOnly, "ControlsListItem", true)]

    #region Wizard

    [VariableDef("WizardData", VariableVisibilityType_Enum.LocalOnly, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.LocalOnly, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.LocalOnly, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.LocalOnly, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.LocalOnly, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.LocalOnly, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.LocalOnly, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Generated, MethodVisibilityType_Enum.RuleOnly, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Generated, MethodVisibilityType_Enum.RuleOnly, "Refresh", false)]

    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.LocalOnly, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.LocalOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.LocalOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.LocalOnly, "FoundColumn", true)]

    [VariableDef("StepCompleted", VariableVisibilityType_Enum.LocalOnly, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.LocalOnly, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.LocalOnly, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.LocalOnly, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.LocalOnly, "WizardItemInCollection", true)]
    #endregion

    #region Pop-Over

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.LocalOnly, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.LocalOnly, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.LocalOnly, "PopOverSelectedUrl", true)]

    #endregion

    #region Activity Log

    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    #endregion

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
    {
		#region GenRec
		/// <summary>
		/// Appends one block per grid returned by SelectGrids, in that order, each built by
		/// AppendGridRelatedEventNode with the same methodId. With no grids the builder is left
		/// unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				AppendGridRelatedEventNode(grid, sb, methodId);
			}
		}
		#endregion
		#region GenRec
		/// <summary>
		/// Hands the source text of currentMethod to a BasicParser, applies a fixed set of region
		/// markers, and appends what GetUnconditionalCode returns.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			BasicParser parser;
			string code = string.Empty;
			parser = new BasicParser(currentMethod.Source);
			
			// Each DoModifications call pairs a start marker with the shared end marker "//-". All
			// of these calls run before GetUnconditionalCode, so moving that call earlier would
			// read the source before these regions are applied.
			parser.DoModifications(new string[] { "//+ If.Grid" }, new string[] { "//-" });
			
			// The four filter markers are applied one at a time in this fixed order: plain,
			// combined, detailed-only and generic-only filter regions.
			parser.DoModifications(new string[] { "//+ If.Filters" }, new string[] { "//-" });
			parser.DoModifications(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
			parser.DoModifications(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
			parser.DoModifications(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
			
			// Action region markers are built as "//" followed by each name in the layout object's
			// AvailableActionsRegions, so a region name R gives the start marker "//R". An empty
			// list adds no markers.
			foreach (string actionsRegion in GetLayoutObject().AvailableActionsRegions)
			{
				parser.DoModifications(new string[] { "//" + actionsRegion }, new string[] { "//-" });
			}
			code = parser.GetUnconditionalCode();
			
			// A null or empty result appends nothing, so a source that yields no unconditional
			// code does not leave a stray blank line.
			if (!string.IsNullOrEmpty(code))
			{
				sb.AppendLine(code);
			}
		}
		#endregion
		#region GenRec
		/// <summary>
		/// For each LayoutContent element, asks that node for the code its layout defines for
		/// eventId and appends it between marker lines. Nodes are handled in the order
		/// SelectElements returns them.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
		{
			foreach (LayoutContentNode layoutContentNode in SelectElements(".//LayoutContent"))
			{
				string layoutCode = layoutContentNode.GetEventCodeContent(eventId);

				if (!string.IsNullOrEmpty(layoutCode))
				{
					// The blank line keeps consecutive layout blocks apart. A node whose code is
					// null or empty gets neither the blank line nor the markers.
					sb.AppendLine();
					// The "//+" start line and the "//-" end line both carry the layout's short
					// description for the knowledge base target version. For example, a layout
					// described as "Grid" yields "//+ Code inherited form layout Grid start", then
					// the code, then "//- Code inherited form layout Grid end".
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.Layout.GetShortDescription(this.KBDO.TargetVersion)));
					sb.AppendLine(layoutCode);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.Layout.GetShortDescription(this.KBDO.TargetVersion)));
				}
			}
		}
		#endregion
		#region GenRec
		/// <summary>
		/// Writes the Start event's initialization lines: first the optional server date
		/// assignments, then one rows-per-page set-up per grid.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		private void AppendStartEventGridInitializationCode(StringBuilder sb)
		{
			// The server date and date-time are loaded only when a semantic date range filter is
			// present. For example, with ServerDateVariable = "Today" this emits "&Today =
			// SELDAZOGetCurrentDate.Udp()". These lines come before the grid set-up, so they run
			// first in the generated Start code.
			if (IncludesSemanticDateRangeFilter())
			{
				sb.AppendLine("&" + GetProperty<string>("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
				sb.AppendLine("&" + GetProperty<string>("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
			}
			// Each grid from SelectGrids is passed, together with the builder, to
			// AppendInitializeGridRowsPerPageCode(grid, sb) in turn. With no grids, only the date
			// lines, if any, are written.
			foreach (BaseGridNode grid in SelectGrids())
			{
				AppendInitializeGridRowsPerPageCode(grid, sb);
			}
		}
		#endregion
		#region GenRec
		/// <summary>
		/// Walks all grids itself and emits rows-per-page code only for grids in SDTGrid or
		/// WithBaseTable mode. The grid, rows-per-page, loaded-flag and grid-settings variable
		/// names all come from the grid's properties.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode baseGridNode in SelectGrids())
			{
				// Grids in any other mode are skipped entirely and contribute no lines.
				if (baseGridNode.GridMode != BaseGridNode.GridType_Enum.SDTGrid &&
				    baseGridNode.GridMode != BaseGridNode.GridType_Enum.WithBaseTable)
				{
					continue;
				}
				// Worked example: with Grid = "Grid1", RowsPerPage = "RPP" and RowsPerPageLoaded =
				// "Loaded", this writes SELDAZOLoadRowsPerPage.Call(&PgmName, !"Grid1", &RPP,
				// &Loaded).
				sb.AppendLine(
					string.Concat(
					new object[] {
					"SELDAZOLoadRowsPerPage.Call(&PgmName, !\"",
					baseGridNode.GetProperty("Grid"),
					"\", &",
					baseGridNode.GetProperty("RowsPerPage"),
					", &",
					baseGridNode.GetProperty("RowsPerPageLoaded"),
					")"}));
				
				// The generated If tests the loaded flag that the call above fills in, so the
				// default below is used only when no stored value was loaded.
				sb.AppendLine("If not &" + baseGridNode.GetProperty("RowsPerPageLoaded"));
				
				// Assigns the grid's GetRowsPerPage value as the fallback. For example, a value of
				// 10 gives "&RPP = 10" inside the If block.
				sb.AppendLine(string.Format("&{0} = {1}", baseGridNode.GetProperty("RowsPerPage"), baseGridNode.GetRowsPerPage()));
				
				sb.AppendLine("EndIf");
				
				// Placed after EndIf, so the grid settings variable receives the final value
				// whichever branch ran. For example, a GridSettingsRowsPerPage name of "GSRPP"
				// gives "&GSRPP = &RPP".
				sb.AppendLine("&" + baseGridNode.GetProperty("GridSettingsRowsPerPage") + " = &" + baseGridNode.GetProperty("RowsPerPage"));
				
				if (baseGridNode.GridMode == BaseGridNode.GridType_Enum.WithBaseTable ||
				    baseGridNode.GridMode == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// Sets the grid's Rows from the same rows-per-page variable, giving
					// "Grid1.Rows = &RPP" in the example above.
					sb.AppendLine(baseGridNode.GetProperty("Grid") + ".Rows = &" + baseGridNode.GetProperty("RowsPerPage"));
				}
			}
		}
		#endregion
		#region GenRec
		/// <summary>
		/// Emits start code for each LineSeparator element through ScriptTemplateHelper, but only
		/// when WebFormGenerator is WebPanel. Any other generator leaves the builder unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (WebFormGenerator == WebFormGenerators_Enum.WebPanel)
			{
				foreach (LineSeparatorNode lineSeparatorNode in SelectElements("//LineSeparator"))
				{
					// Each line separator node adds its own start code in the order SelectElements
					// returns the nodes, and every node shares the same builder.
					ScriptTemplateHelper.AppendLineSeparatorUserControlStartCode(lineSeparatorNode, sb);
				}
			}
		}
		#endregion

	}
}
#pragma warning restore CA1806 // Do not ignore method results
