/*
 * Builds GeneXus event source text for a web form node by appending into a caller's StringBuilder.
 * Code comes from three sources: the layout object's Events part, the LayoutContent elements below
 * this node, and the node's grids. For a given event, AppendEventCodeFromLayout finds the matching
 * method in the layout's events, removes its conditional and action-region blocks, and appends
 * what is left. It then passes the same builder to each grid, so any grid output follows the
 * layout's shared code. The Start-event helper writes server date variable assignments before each
 * grid's initialization code.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare, by key, the variables, controls and methods this node contributes,
	// each with a visibility and a generated name; names such as
	// "MultipleFilterItem_{InternalName}" carry an InternalName placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Session")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]

	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Not_Empty, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Not_Empty, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Not_Empty, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Not_Empty, "PopOver_UC", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Not_Empty, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Not_Empty, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Not_Empty, "LineSeparatorUserControl", true)]

	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]

	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Not_Empty, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Not_Empty, "Table_LineSeparator_ContextHelp_Container", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true),
	MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true),

	MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true),
	MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true),

	MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardConfirm", true),
	MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true),

	MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true),
	MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true),
	MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnOKClicked", true),

	MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnCancelClicked", true),
	MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true),
	MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// NoInlining keeps this method as its own stack frame, as it does for every helper below.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// Without a layout object only the grid step at the end runs, so grids still
			// contribute code.
			if (GetLayoutObject() != null)
			{
				// The whole Events part source of the layout's KB object is read and parsed on
				// each call.
				string linesEvent = GetLayoutObject().KBObject.Parts.Get<EventsPart>().Source;
				// Whitespace-only source is skipped before parsing, so an empty events part adds
				// nothing.
				if (!string.IsNullOrEmpty(linesEvent.Trim()))
				{
					// The match on methodId ignores case, so "Start" and "start" both find the
					// layout's Start event; with duplicates, only the first MethodCode in parse
					// order is used.
					MethodCode currentMethodCode = CodeFragment.GetParsedEventLines(linesEvent)
						.FirstOrDefault(c => c is MethodCode && string.Compare(((MethodCode)c).Name, methodId, true) == 0) as MethodCode;
					// A layout that does not define this event adds nothing from the layout
					// itself.
					if (currentMethodCode != null)
					{
						// Only code outside the conditional blocks is appended here.
						AppendUnconditionalEventCodeFromLayout(sb, currentMethodCode);
					}
				}
			}
			// Always runs, even with no layout or no matching event, so grid-related layout code
			// still reaches the builder.
			AppendGridRelatedEventCodeFromLayout(sb, methodId);
		}

		// Grids append in the order SelectGrids returns them, after any code the form appended
		// first.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				// Each grid gets the same builder and method id and decides for itself what to
				// append.
				grid.AppendEventCodeFromLayout(sb, methodId);
			}
		}

		// Removes from the layout method every block that depends on grids, filters or action
		// regions, leaving code that applies whatever the form contains.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			// The parser works on a copy of the method body as text, and each RemoveBlocks call
			// below edits that text.
			BasicParser parser = new BasicParser(currentMethod.Code);
			// Each removal cuts from a start marker such as "//+ If.Grid" to the "//-" closing
			// marker that ends the block.
			parser.RemoveBlocks(new string[] { "//+ If.Grid" }, new string[] { "//-" });
			parser.RemoveBlocks(new string[] { "//+ If.Filters" }, new string[] { "//-" });
			parser.RemoveBlocks(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
			parser.RemoveBlocks(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
			parser.RemoveBlocks(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
			// Action-region blocks are removed too; their start marks come from
			// GetRegionStartMark, one for each region the layout offers.
			foreach (string region in GetLayoutObject().AvailableActionsRegions)
			{
				// Every region uses the same "//-" end marker as the If blocks above.
				parser.RemoveBlocks(new string[] { GetRegionStartMark(region) }, new string[] { "//-" });
			}
			// If every line was inside removed blocks, the text can be empty.
			string code = parser.Text;
			// An empty result appends no blank line.
			if (!string.IsNullOrEmpty(code))
			{
				sb.AppendLine(code);
			}
		}

		// Gathers event code from each LayoutContent element below this node and wraps each
		// non-empty piece in named start and end marker comments.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
		{
			// ".//LayoutContent" matches descendants at any depth, not only direct children; each
			// match is cast to LayoutContentNode.
			foreach (LayoutContentNode layoutContentElement in base.SelectElements(".//LayoutContent"))
			{
				// Gets the code this layout content provides for the requested event id.
				string code = layoutContentElement.GetEventCode(eventId);
				// Layout contents with no code for this event, or only whitespace, add no markers.
				if (string.IsNullOrEmpty(code.Trim()))
				{
					continue;
				}
				// The blank line separates each inherited block from what comes before it in the
				// builder.
				sb.AppendLine();
				// The layout name is resolved against this node's KB model. For a layout named
				// "Standard" the lines read "//+ Code inherited form layout Standard start" and
				// "//- Code inherited form layout Standard end".
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentElement.Layout.GetName(KBObject.Model)));
				sb.AppendLine(code);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentElement.Layout.GetName(KBObject.Model)));
			}
		}

		// Writes the Start-event initialization for grids and, when needed, the server date
		// variables they may read.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendStartEventGridInitializationCode(StringBuilder sb)
		{
			// The date assignments are only emitted when the form includes a semantic date range
			// filter.
			if (IncludesSemanticDateRangeFilter())
			{
				// Emitted before any grid code, so later lines in the Start event see the values.
				// If the variable name resolves to "ServerDateVariable", the line is
				// "&ServerDateVariable = SELDAZOGetCurrentDate.Udp()".
				sb.AppendLine(string.Concat("&", GetVariableName("ServerDateVariable"), " = SELDAZOGetCurrentDate.Udp()"));
				// The date-time variable is set the same way, right after the date variable.
				sb.AppendLine(string.Concat("&", GetVariableName("ServerNowVariable"), " = SELDAZOGetCurrentDateTime.Udp()"));
			}
			// Each grid appends its own Start-event initialization, in SelectGrids order.
			foreach (BaseGridNode grid in SelectGrids())
			{
				grid.AppendStartEventInitializationCode(sb);
			}
		}
	}
}
