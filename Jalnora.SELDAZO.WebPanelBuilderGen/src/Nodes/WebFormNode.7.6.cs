/*
 * Builds the generated web-panel source for this web form node by appending code text to a shared
 * StringBuilder. Event code comes from two sources: the layout object's event editor content,
 * matched by method id, and per-grid layout code added through
 * AppendGridRelatedEventCodeFromLayout. Layout content nodes add their own code for an event,
 * wrapped in "//+ ... start" and "//- ... end" marker lines. The Start event gets server date and
 * time assignments first, when a semantic date range filter is present, and then each grid's
 * initialization code. The callers decide in what order these pieces land in the builder.
 */
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Comparers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Common.Collections;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, controls and methods the node contributes to the
	// generated web panel. The final NodeDefinition registers the node as "WebForm" and takes its
	// caption from the "Title" property.
	[VariableDef("ActivityLogProperties")]
	[VariableDef("GridColumns", VariableVisibilityType.INTERNAL, "GridColumns", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.INTERNAL, "SavedGridView", true)]
	[VariableDef("AttributeName", VariableVisibilityType.INTERNAL, "AttributeName", true)]
	[VariableDef("GridColumn", VariableVisibilityType.INTERNAL, "GridColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.INTERNAL, "CurrentColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.INTERNAL, "WizardStepCompleted", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.INTERNAL, "GridColumnSelectedByDefault", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.INTERNAL, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.INTERNAL, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.INTERNAL, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType.INTERNAL, "WizardData", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.INTERNAL, "PopOverSelectedUrl", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.INTERNAL, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.INTERNAL, "PopOverControls", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.INTERNAL, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.INTERNAL, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.INTERNAL, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.INTERNAL, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.INTERNAL, "ConfirmationRequired", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.INTERNAL, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.INTERNAL, "ModalEventProgramName", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.INTERNAL, "FoundColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.INTERNAL, "ModalWindowOrigin", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ServerNowVariable", VariableVisibilityType.INTERNAL, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.INTERNAL, "ServerDateVariable", true)]
	[VariableDef("Session")]
	[VariableDef("GridConfiguration", VariableVisibilityType.INTERNAL, "GridConfiguration", true)]
	[VariableDef("Guid")]
	[VariableDef("GridState", VariableVisibilityType.GENERATED, "GridState", true)]
	[VariableDef("TrnContext", VariableVisibilityType.INTERNAL, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.INTERNAL, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType.INTERNAL, "Message", false)]
	[VariableDef("GridStateKey", VariableVisibilityType.INTERNAL, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.INTERNAL, "GridStateFilterValue", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.GENERATED, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.INTERNAL, "LineSeparatorControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType.GENERATED, "InCollection", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.GENERATED, "MultiRowCurrentIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.GENERATED, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.INTERNAL, "ControlsListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType.GENERATED, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.GENERATED, "ActivityListItem", true)]
	[VariableDef("Window", VariableVisibilityType.INTERNAL, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.GENERATED, "ConfirmationSubId", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.INTERNAL, "ColumnTitle", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.INTERNAL, "HttpRequest", false)]
	[VariableDef("OutFile")]
	[ControlDef("PopOverWebComponent", ControlType.USER, ControlVisibilityType.GENERATED, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType.USER, ControlVisibilityType.GENERATED, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType.USER, ControlVisibilityType.GENERATED, "PopOver_Section", true)]
	[ControlDef("ModalWebComponent", ControlType.USER, ControlVisibilityType.GENERATED, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType.USER, ControlVisibilityType.GENERATED, "K2BT_ModalWindow", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.USER, ControlVisibilityType.GENERATED, "K2BT_ConfirmDialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.USER, ControlVisibilityType.GENERATED, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.USER, ControlVisibilityType.GENERATED, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType.USER, ControlVisibilityType.GENERATED, "ContextHelpUserControl", true)]
	[MethodDef("Refresh", MethodType.PAGING, MethodVisibilityType.GENERATED, "Refresh", false)]
	[MethodDef("OpenPage", MethodType.SUBROUTINE, MethodVisibilityType.SUBROUTINE, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType.SUBROUTINE, MethodVisibilityType.SUBROUTINE, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType.SUBROUTINE, MethodVisibilityType.SUBROUTINE, "'U_StartPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType.SUBROUTINE, MethodVisibilityType.SUBROUTINE, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.PAGING, MethodVisibilityType.PAGING, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.PAGING, MethodVisibilityType.GENERATED, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.PAGING, MethodVisibilityType.GENERATED, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverActivateComponent", MethodType.PAGING, MethodVisibilityType.GENERATED, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType.PAGING, MethodVisibilityType.GENERATED, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType.PAGING, MethodVisibilityType.PAGING, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType.PAGING, MethodVisibilityType.PAGING, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType.PAGING, MethodVisibilityType.PAGING, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.PAGING, MethodVisibilityType.PAGING, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.PAGING, MethodVisibilityType.GENERATED, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("Start", MethodType.PAGING, MethodVisibilityType.GENERATED, "Start", false)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties="Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region TextBuilders

		#region "Attributes"
		// Appends one code-structure section per Attributes node, in the order SelectElements
		// returns them; nothing is written when there are none.
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// The path here is written as "//Attributes", while the layout-content lookup below
			// uses ".//LayoutContent".
			foreach (AttributesNode node in SelectElements<AttributesNode>("//Attributes"))
			{
				WriteCodeStructureSection(node, sb);
			}
		}


		#endregion

		#region "WebEvents"

		// Combines event code from the layout object's event editor with grid-related layout code
		// for the same method id; the layout part is skipped unless the layout has action regions.
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			if (GetLayoutObject().HasActionsRegions)
			{
				// The layout's event source is read as one text, which is parsed into fragments
				// below.
				string eventEditorContent = GetLayoutObject().KBObject.Parts.Get<EventsPart>().EventEditorContent;
				// Whitespace-only content is treated like empty content, so nothing is parsed or
				// appended.
				if (!String.IsNullOrEmpty(eventEditorContent.Trim()))
				{
					// Picks the first parsed fragment that is a MethodCode with a matching
					// MethodId; later fragments with the same id are ignored, and the result is
					// null when none match.
					MethodCode code = CodeFragment.GetParsedEventLines(eventEditorContent).FirstOrDefault((fragment) => fragment is MethodCode method && method.MethodId == methodId) as MethodCode;
					// With no matching method in the layout, no unconditional code is appended,
					// but grid code is still added below.
					if (code != null)
					{
						AppendUnconditionalEventCodeFromLayout(sb, code);
					}
				}
			}
			// Runs whether or not the layout has action regions or a matching method, so grids
			// always get a chance to add code for this method id.
			AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}

		// For each LayoutContent node under this node, appends the layout code it returns for
		// eventId. The code is framed by comment lines naming the layout, so the inherited block
		// can be told apart in the output.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
		{
			foreach (LayoutContentNode node in SelectElements<LayoutContentNode>(".//LayoutContent"))
			{
				// GetLayoutCode's result is trimmed before the emptiness check, so whitespace-only
				// code adds no block.
				string code = node.GetLayoutCode(eventId);
				if (!String.IsNullOrEmpty(code.Trim()))
				{
					// A blank line separates each inherited block from whatever the builder
					// already holds.
					sb.AppendLine();
					// The start and end lines use the same "//+" and "//-" prefixes that
					// AppendUnconditionalEventCodeFromLayout passes to the parser as block
					// markers.
					sb.AppendLine($"//+ Code inherited form layout {node.WWLayout.Get(GetObject().Model)} start");
					sb.AppendLine(code);
					sb.AppendLine($"//- Code inherited form layout {node.WWLayout.Get(GetObject().Model)} end");
				}
			}
		}

		// Delegates to AppendGridEventCodeFromLayout once per grid returned by SelectGrids, each
		// with the same builder and method id.
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				AppendGridEventCodeFromLayout(grid, sb, methodId);
			}
		}

		// Feeds the method's code through a BasicParser and appends only what remains in
		// RemainderString after a series of CutString calls.
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			// The parser is built from the method code, and every CutString call below works on
			// this same parser.
			BasicParser parser = new BasicParser(currentMethod.Code);
			// Each CutString call pairs one "//+ If." start marker with the "//-" end marker; the
			// fixed markers are Grid, Filters, CombinedFilters, OnlyDetailedFilter and
			// OnlyGenericFilter.
			parser.CutString(
					new string[] { "//+ If.Grid" },
					new string[] { "//-" });
			parser.CutString(
					new string[] { "//+ If.Filters" },
					new string[] { "//-" });
			parser.CutString(
					new string[] { "//+ If.CombinedFilters" },
					new string[] { "//-" });
			parser.CutString(
					new string[] { "//+ If.OnlyDetailedFilter" },
					new string[] { "//-" });
			parser.CutString(
					new string[] { "//+ If.OnlyGenericFilter" },
					new string[] { "//-" });
			// One more marker pair is added for each name in AvailableActionsRegions, built as
			// "//+ If." followed by the region name.
			foreach (string region in GetLayoutObject().AvailableActionsRegions)
			{
				parser.CutString(
						new string[] { $"//+ If.{region}" },
						new string[] { "//-" });
			}
			// RemainderString is read only after all cuts, so it reflects every marker pair passed
			// above.
			string code = parser.RemainderString;
			// Only a null or empty remainder is skipped; unlike the layout-content check,
			// whitespace is not trimmed here.
			if (!String.IsNullOrEmpty(code))
			{
				sb.AppendLine(code);
			}
		}

		// Writes the Start-event initialization: optional server date and time assignments, then
		// each grid's own initialization code.
		private void AppendStartEventGridInitializationCode(StringBuilder sb)
		{
			// The two assignments are emitted only when IncludesSemanticDateRangeFilter reports
			// such a filter.
			if (IncludesSemanticDateRangeFilter())
			{
				// The variable names come from GetVariableInternalName, so the emitted text uses
				// the internal names declared for ServerDateVariable and ServerNowVariable.
				sb.AppendLine($"&{GetVariableInternalName("ServerDateVariable")} = SELDAZOGetCurrentDate.Udp()");
				sb.AppendLine($"&{GetVariableInternalName("ServerNowVariable")} = SELDAZOGetCurrentDateTime.Udp()");
			}

			// Grid code is appended after the date and time lines, so in the output those
			// assignments come before any grid's initialization.
			foreach (BaseGridNode grid in SelectGrids())
			{
				// Each grid adds its own Start initialization to the shared builder, in
				// SelectGrids order.
				AppendStartEventInitializationCodeFromGrid(grid, sb);
			}
		}

		#endregion
		#endregion
	}
}
