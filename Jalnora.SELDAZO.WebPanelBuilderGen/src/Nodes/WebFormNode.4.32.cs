/*
 * Builds the text of a web form node's generated Refresh event by appending code fragments from
 * many helper methods onto one StringBuilder in a fixed order. The class attributes declare the
 * controls, variables and methods that the node contributes, and the generated text refers to
 * several of them, such as HttpRequest, StartPage and RefreshPage. The output always starts with
 * the layout's Refresh event code and ends with the dynamic layout standard code. Between those,
 * one of two branches runs, chosen by whether the root node is a WebFormNode, and each branch
 * walks every grid from SelectGrids to emit per-grid update code.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a designer name with the internal name used
	// in generated code; names such as "MultipleFilterItem_{InternalName}" carry a placeholder, so
	// each node gets its own variable.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[VariableDef(name: "Message", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "Message", considerInMultipleSelectionParameters: false)]
	[VariableDef(name: "TrnContext", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "TrnContext", considerInMultipleSelectionParameters: false)]
	[VariableDef(name: "Window", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "Window", considerInMultipleSelectionParameters: false)]
	[VariableDef(name: "MultiRowCurrentIndex", visibilityType: VariableVisibilityType_Enum.Public, codeInternalName: "MultiRowCurrentIndex", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "InCollection", visibilityType: VariableVisibilityType_Enum.Public, codeInternalName: "InCollection", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "TrnContextAtt", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "TrnContextAtt", considerInMultipleSelectionParameters: false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.Internal, MethodVisibilityType_Enum.PublicStatic, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.PublicStatic, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef(name: "FoundColumn", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "FoundColumn", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "StepCompleted", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "WizardStepCompleted", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "SavedGridView", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "SavedGridView", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "WizardItemIndex", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "WizardItemIndex", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "WizardMainSDT", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "WizardMainSDT", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "WizardItemInCollection", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "WizardItemInCollection", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "PopOverControlsSDT", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "PopOverControls", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "PopOverControlsSDTItem", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "PopOverControlsItem", considerInMultipleSelectionParameters: true)]
	[VariableDef(name: "PopOverSelectedUrl", visibilityType: VariableVisibilityType_Enum.Internal, codeInternalName: "PopOverSelectedUrl", considerInMultipleSelectionParameters: true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'U_OpenPage'", considerInMultipleSelectionParameters: false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'U_StartPage'", considerInMultipleSelectionParameters: false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.PublicStatic, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.PublicStatic, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", considerInMultipleSelectionParameters: false)]
	public partial	class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,INodeIsVisibleProperty, IPopOverGenerator, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, ILanviRaPreview, IForm
	{
		// The implementer attribute carries the key "Refresh", the same name as the Refresh
		// MethodDef on the class, so it pairs this generator with that declared method by name.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// This is true only when GetRoot returns a WebFormNode instance; any other root type
			// selects the shorter else branch.
			bool isWebFormInsideAPanel = (GetRoot() is WebFormNode);
			StringBuilder refreshCode = new StringBuilder();
			// Layout-supplied Refresh code goes first, so anything the layout emits comes before
			// the generated initialization and grid code in both branches.
			AppendEventCodeFromLayout(refreshCode, "Refresh");
			if (isWebFormInsideAPanel)
			{
				// The start of object security is appended before everything else in this branch
				// and its end is appended last, so the two bracket the whole branch body; adding
				// calls after the end call would place their output outside that bracket.
				AppendStartObjectSecurityCode(refreshCode);
				// Wizard SDT loading is emitted only when a wizard main node exists, so forms
				// without a wizard get no wizard code at all.
				if (GetWizardMainNode() != null)
					AppendWizardSDTLoad(refreshCode);
				// The format string puts a blank line before "Do" and the name MethodName resolves
				// for the StartPage entry, so the start-page user event runs before the
				// initialization code that follows.
				StringUtil.AppendFormattedLine(refreshCode, "\r\nDo {0}", MethodName("StartPage"));
				// The remaining initialization runs in this order: conditional confirm, grids,
				// multiple selection, attributes, variables, then stand-alone actions. It all
				// comes before the per-grid loop, so the loop's update routines see initialized
				// state.
				InitializeConditionalConfirm(refreshCode);
				CodeGridsInitialization(refreshCode);
				AppendMultipleSelectionInitializationCode(refreshCode);
				CodeAttributesInitialization(refreshCode);
				CodeVariablesInitialization(refreshCode);
				CodeInitializeStandAloneActionsRefresh(refreshCode);
				// Each grid gets its multiple-selection, run-time selection and SDT update code
				// followed by a blank line. The select command is appended only for grids that
				// pass both checks below.
				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(refreshCode, grid);
					CodeUpdateRunTimeSelection(refreshCode, grid);
					CodeUpdateSDTRoutines(refreshCode, grid);
					refreshCode.AppendLine();
					// Grids without a common filter stop here, after their update routines, and
					// get no select command.
					if (!grid.HasCommonFilter())
						continue;
					// The grid writes its select command into a separate buffer first, so it can
					// be tested for emptiness before anything is added to the main output.
					StringBuilder htmlRequest = new StringBuilder();
					grid.AppendSelectCodeCommand(htmlRequest);
					// An empty or whitespace-only command is skipped, so no empty If/EndIf pair is
					// emitted. For example, a grid with a common filter whose command text is "X"
					// yields three parts: the If line, "X" and EndIf.
					if (String.IsNullOrWhiteSpace(htmlRequest.ToString()))
						continue;
					// The select command is wrapped so it runs only for GET requests; &HttpRequest
					// refers to the HttpRequest variable declared in the class attributes.
					refreshCode.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
					refreshCode.Append(htmlRequest);
					refreshCode.AppendLine("EndIf");
				}
				// In this branch, combo actions and security checks come after the grid loop, and
				// the attributes SDT update follows the security check.
				CodeInitializeComboActions(refreshCode);
				CodeCheckAllSecurity(refreshCode);
				CodeUpdateAttributesSDTRoutines(refreshCode);
				// The RefreshPage user event is emitted after all generated updates, followed by a
				// blank line and then the closing security code.
				StringUtil.AppendFormattedLine(refreshCode, "\r\nDo {0}", MethodName("RefreshPage"));
				refreshCode.AppendLine();
				AppendEndObjectSecurityCode(refreshCode);
			}
			else
			{
				// In this branch, each grid appends its own refresh code, then paging-control
				// updates, then the same selection and SDT updates as above. There are no select
				// commands, StartPage call or security bracket here.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AppendRefreshCode(refreshCode);
					CodeUpdatePagingControls(refreshCode, grid);
					CodeUpdateMultipleSelectionVariables(refreshCode, grid);
					CodeUpdateRunTimeSelection(refreshCode, grid);
					CodeUpdateSDTRoutines(refreshCode, grid);
				}
				// Conditional confirm variables are updated here, instead of being initialized as
				// in the first branch.
				CodeUpdateConditionalConfirmVariables(refreshCode);
				CodeInitializeComboActions(refreshCode);
				// Here the attributes SDT update precedes CodeCheckAllSecurity, the reverse of the
				// order used in the first branch.
				CodeUpdateAttributesSDTRoutines(refreshCode);
				CodeCheckAllSecurity(refreshCode);
				// As in the first branch, RefreshPage is the last user event called, after all
				// grid and security code.
				StringUtil.AppendFormattedLine(refreshCode, "\r\nDo {0}", MethodName("RefreshPage"));
			}
			// Dynamic layout standard code is appended after either branch, so it always comes
			// last in the returned Refresh text.
			AppendDynamicLayoutStandardCode(refreshCode, "Refresh");
			return refreshCode.ToString();
		}
	}
}
