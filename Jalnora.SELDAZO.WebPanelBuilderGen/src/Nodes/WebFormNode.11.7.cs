/*
 * Builds pieces of generated event code for a web form node by appending lines to a
 * caller-supplied StringBuilder. The attributes on the partial class pair keys with the controls,
 * events and variables the generated form refers to, and methods such as the Start-event helper
 * read those entries back by key. One helper removes the grid, filter and action blocks from a
 * method's code and appends what is left. Another collects each layout's code for an event and
 * wraps it in start and end marker lines. The third writes the server date assignments when
 * needed, then each grid's initialization code, so the output order follows the order of the
 * calls.
 */
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Framework.Language;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Util;
using Artech.Core.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeParsing;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Stencils;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Actions;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Genexus.Common.Parts.WebComponents;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.NodeGenerators;
using Jalnora.SELDAZO.Common.NodeGenerators.Commands;
using Jalnora.SELDAZO.Common.NodeGenerators.Helpers;
using Jalnora.SELDAZO.Common.NodeGenerators.Names;
using Jalnora.SELDAZO.Common.NodeGenerators.Parsers;
using Jalnora.SELDAZO.Common.NodeGenerators.UDM.Helpers;
using Jalnora.SELDAZO.Common.ObjectGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Parsers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ListAppearanceBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parsers;
using Artech.LanviRa.ControlLibraries.Grid.Nodes;
using LanviRa.Utils.Objects;
using LanviRa.Utils.Helpers;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef pairs a key used in code, such as
	// "ServerDateVariable", with the name that appears in the generated text, such as
	// "ServerDateVariable" or "GlobalEvents.K2BT_ModalConfirmed".
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]

	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Web, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Web, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]

	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("Guid")]
	[VariableDef("Session")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("OutFile")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
	IVariablesGenerator, 
	IMethodsGenerator, 
	IWebFormGenerator, 
	IRulesGenerator, 
	IVariablesDefinitionGenerator,
	IGetCommands,
	INodeGetDefaultValue,
	IAbstractWebFormGenerator,
	ISelectWebFormGenerator,
	INodeIsVisibleProperty,
	ILanviRaPreview,
	IHTMLFormProcessor,
	IDynamicVariablesGenerator,
	IPopOverGenerator,
	IForm
	{
		// Removes from a method's code every block marked for grids, for each filter mode and for
		// each available action region, then appends the remaining text through AppendRaw, so only
		// code that applies regardless of those conditions is written.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
{
	// The parser is built over the method's code text, and every removal below is applied to that
	// parser, not to currentMethod.
	BasicParser methodParser = new BasicParser(currentMethod.Code);

	// All five condition blocks use the same end marker "//-", so each removal call names only its
	// own start marker.
	methodParser.RemoveBlock(new string[] { "//+ If.Grid" }, new string[] { "//-" });
	
	methodParser.RemoveBlock(new string[] { "//+ If.Filters" }, new string[] { "//-" });

	methodParser.RemoveBlock(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });

	methodParser.RemoveBlock(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });

	methodParser.RemoveBlock(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });

	// Action block markers are built from the layout's region names, so an action named "Delete"
	// gives the start marker "//+ Action.Delete"; the set of blocks removed therefore depends on
	// the layout returned by GetLayoutObject.
	foreach (string action in this.GetLayoutObject().AvailableActionsRegions)
	{
		methodParser.RemoveBlock(new string[] { ("//+ Action." + action) }, new string[] { "//-" });
	}
	
	// GetString yields the parser's text after every removal above has been applied.
	string unconditionalEvent = methodParser.GetString();
	// When nothing is left after the removals, nothing is appended, not even an empty line.
	if (!unconditionalEvent.IsEmpty())
	{
		AppendRaw(sb, unconditionalEvent);
	}
}

		// Gathers the code each layout content node supplies for the given event id and appends it
		// in selection order, wrapping each non-empty piece in a pair of marker comments that name
		// the layout.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
{
	// Nodes are selected with the path ".//LayoutContent" starting from this node, and each one is
	// asked for its own code, so several layouts can each add a separate block.
	foreach(LayoutContentNode layoutContent in this.SelectElements<LayoutContentNode>(".//LayoutContent")){
		string result = layoutContent.GetCodeFromLayout(eventId);
		// A layout that has no code for this event adds nothing at all, so no blank line or empty
		// marker pair is written for it.
		if(!result.IsEmpty())
		{
			// The blank line keeps each inherited block apart from whatever the StringBuilder
			// already holds.
			sb.AppendLine();
			// The markers take the layout's full name, so for a layout named "MyLayout" the block
			// opens with "//+ Code inherited form layout MyLayout start" and closes with "//- Code
			// inherited form layout MyLayout end", with the layout's code between them.
			AppendRaw(sb, "//+ Code inherited form layout " + layoutContent.Layout.FullName + " start");
			AppendRaw(sb, result);
			AppendRaw(sb, "//- Code inherited form layout " + layoutContent.Layout.FullName + " end");
		}
	}
}
        // Writes the Start-event setup: the server date and date-time assignments when a semantic
        // date range filter is present, then every grid's own initialization code, all appended to
        // the same StringBuilder.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendStartEventGridInitializationCode(StringBuilder sb)
{
	// The two assignments are written only when IncludesSemanticDateRangeFilter returns true;
	// otherwise the method goes straight to the grids.
	if (IncludesSemanticDateRangeFilter())
	{
		// Both variable names are read by the keys declared in the VariableDef attributes on this
		// class, so when those properties hold their declared names the lines written are
		// "&ServerDateVariable = K2BGetCurrentDate.Udp()" and "&ServerNowVariable =
		// K2BGetCurrentDateTime.Udp()".
		AppendRaw(sb, "&" + this.GetNodePropertyValueAsString("ServerDateVariable") + " = K2BGetCurrentDate.Udp()");
		AppendRaw(sb, "&" + this.GetNodePropertyValueAsString("ServerNowVariable") + " = K2BGetCurrentDateTime.Udp()");
	}
	// Each grid appends its own code, in the order SelectGrids returns them, after the date
	// assignments, so those assignments come first in the generated Start code.
	foreach (BaseGridNode grid in this.SelectGrids())
	{
		grid.AppendGridInitializationCode(sb);
	}
}
	}
}
