/*
 * Builds the GeneXus source text of the Refresh event for a web form node. The class-level
 * attributes declare the variables, controls and events that the form's generated code refers to
 * by name. GenerateRefreshEvent fills a single StringBuilder through a fixed sequence of helper
 * calls, so the order of those calls is the order of the statements in the emitted event. The root
 * node's dynamic-layout setting picks one of two sequences. The first adds security wrapping,
 * initialization and the StartPage routine. The second refreshes each grid and its paging
 * controls.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Formatting;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects.Parts;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.ObjectProperties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Web;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Localization;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.Common.Language;
using Jalnora.SELDAZO.Common.Language.Services.PatternService;
using Jalnora.SELDAZO.Common.Language.Services.PatternService.Variables;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers.IntelliSense.Visitors;
using Jalnora.SELDAZO.Common.Helpers.Diff;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Descriptors.Attributes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.UI.Web.Grids;
using LanviRa.Resources;
using Artech.Genexus.Common.CommandBases;
using Jalnora.SELDAZO.Common.Services.ImportExport;
using Jalnora.SELDAZO.Common.Descriptors.Security;
using Jalnora.SELDAZO.NodeHelpers;
using Jalnora.SELDAZO.Common.Procedures;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Objects.Attributes;
using Jalnora.SELDAZO.Common.Exceptions;
using Artech.Udm.Framework.Cursors;
using Artech.Udm.Framework.Navigation;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Logging;
using Jalnora.SELDAZO.Common.NodeHelpers;
using Artech.Genexus.Common.Parts.Attributes;
using Jalnora.SELDAZO.Common.ITOperations;
using Artech.Genexus.Common.Objects.Core;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Synchronization;
using Artech.Common.Microservices;
using SELDAZO.Packages.Editors.UI;
using SELDAZO.Packages.Editors.UI.Managers;
using SELDAZO.Packages.Editors.UI.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using SELDAZO.Packages.Editors.UI.Extensions;
using System.ComponentModel.Design;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes map logical keys to the names used in generated code. For example,
	// "ConfirmYes" maps to the event name 'ConfirmYes', and "ModalWindow" maps to the control
	// K2BT_ModalWindow. Names such as "K2BFilterValuesSDT_{InternalName}" and
	// "MultipleFilterItem_{InternalName}" carry an {InternalName} placeholder rather than a fixed
	// name. The MethodDef entries "StartPage" and "RefreshPage" are the keys later passed to
	// GetDependantRoutineCallCode.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Global, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Global, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Global, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Global, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Global, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Global, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Global, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Global, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Global, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Global, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Global, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Global, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Application, MethodVisibilityType_Enum.Local, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Application, MethodVisibilityType_Enum.Local, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Application, MethodVisibilityType_Enum.Local, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Global, "ModalEventReturnValues", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Global, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Global, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Global, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Global, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Global, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Global, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Global, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Global, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Global, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Global, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Global, "LineSeparatorControlsListItem", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Global, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Global, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Global, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Global, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Global, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Global, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Global, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Global, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Global, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Global, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Global, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Global, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[ControlDef("ModalWindow", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Application, MethodVisibilityType_Enum.Local, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// The implementer attribute carries the key "Refresh", the same key as the
		// MethodDef("Refresh", Event, Public, "Refresh") on the class. The method returns the
		// whole event body as one string, and each helper it calls appends to the shared
		// StringBuilder in call order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// The flag is read from the root node cast to WebFormNode, not from this node. This
			// one decision selects which of the two statement sequences below is emitted.
			bool isDynamicLayout = IsDynamicLayoutEnabled(GetRootNode(base.Node) as WebFormNode);
			StringBuilder event2 = new StringBuilder();
			// Layout-supplied Refresh code is appended before anything else in both branches, so
			// it always opens the generated event.
			AppendEventCodeFromLayout(event2, "Refresh");
			if (isDynamicLayout)
			{
				// This opens the object security block, and AppendEndObjectSecurityCode at the end
				// of the branch closes it. Every statement emitted between the two calls therefore
				// lands inside that block. New steps added to this branch should stay between the
				// pair.
				AppendStartObjectSecurityCode(event2);
				// The wizard SDT load is only emitted when a wizard main node exists. When it is
				// emitted, it comes before the StartPage call, so the generated StartPage routine
				// runs after the load.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(event2);
				}
				// This emits "Do <routine>" on a new line, using CRLF. The routine text comes from
				// the "StartPage" key, so the user's start routine runs before the grid, attribute
				// and variable initialization emitted below it.
				event2.AppendFormat("\r\nDo {0}", GetDependantRoutineCallCode("StartPage"));
				// The emitted initialization order is: conditional confirm, grids, multiple
				// selection, attributes, variables, then stand-alone actions. Moving one of these
				// calls moves the matching statements in the generated event.
				InitializeConditionalConfirm(event2);
				CodeGridsInitialization(event2);
				AppendMultipleSelectionInitializationCode(event2);
				CodeAttributesInitialization(event2);
				CodeVariablesInitialization(event2);
				CodeInitializeStandAloneActionsRefresh(event2);
				// The per-grid block is repeated once for each grid returned by SelectGrids. A
				// form with no grids emits none of these statements and goes straight to the combo
				// actions.
				foreach (BaseGridNode item in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(event2, item);
					CodeUpdateRunTimeSelection(event2, item);
					CodeUpdateSDTRoutines(event2, item);
					AppendLineBreak(event2);
					// The GET-specific code is collected in a separate builder first, so the If
					// wrapper is only written when there is real content. For example, if a grid
					// reports GET refresh code but AppendGetRequestRefreshCode appends nothing, no
					// empty If/EndIf pair is emitted.
					if (HasGetRequestRefreshCode(item))
					{
						StringBuilder stringBuilder = new StringBuilder();
						AppendGetRequestRefreshCode(item, stringBuilder);
						if (!string.IsNullOrEmpty(stringBuilder.ToString()))
						{
							// The wrapper limits the grid's request-time code to HTTP GET
							// requests, using the HttpRequest variable declared on the class.
							WriteCode(event2, "If &HttpRequest.Method = HttpMethod.Get");
							event2.Append(stringBuilder);
							WriteCode(event2, "EndIf");
						}
					}
					// Each grid's extra init code is emitted after its GET block and inside the
					// same loop pass, so it appears once per grid.
					AppendAnyCodeToInit(item, event2);
				}
				CodeInitializeComboActions(event2);
				// In this branch the security check comes before the attribute SDT routines. The
				// static branch below emits the same two calls in the opposite order.
				CodeCheckAllSecurity(event2);
				CodeUpdateAttributesSDTRoutines(event2);
				// RefreshPage is called after all generated refresh logic and before the security
				// block closes, so the user routine sees the fully prepared state.
				event2.AppendFormat("\r\nDo {0}", GetDependantRoutineCallCode("RefreshPage"));
				AppendLineBreak(event2);
				AppendEndObjectSecurityCode(event2);
			}
			else
			{
				// The static branch emits grid refresh and paging control code for each grid.
				// Neither is emitted in the dynamic branch. This branch has no security wrapper
				// and no StartPage call.
				foreach (BaseGridNode item in SelectGrids())
				{
					AppendGridRefreshCode(item, event2);
					CodeUpdatePagingControls(event2, item);
					CodeUpdateMultipleSelectionVariables(event2, item);
					CodeUpdateRunTimeSelection(event2, item);
					CodeUpdateSDTRoutines(event2, item);
				}
				// Here the conditional-confirm variables are updated, whereas the dynamic branch
				// initializes them before the grids.
				CodeUpdateConditionalConfirmVariables(event2);
				CodeInitializeComboActions(event2);
				CodeUpdateAttributesSDTRoutines(event2);
				CodeCheckAllSecurity(event2);
				// In this branch the RefreshPage call is the last branch-specific statement, and
				// no line break follows it before the shared trailer.
				event2.AppendFormat("\r\nDo {0}", GetDependantRoutineCallCode("RefreshPage"));
			}
			// Standard dynamic-layout Refresh code is appended after both branches, so it always
			// comes after the RefreshPage call.
			AppendDynamicLayoutStandardCode(event2, "Refresh");
			// The result is the builder's text, and it is at least whatever the appended steps
			// produced. Callers get one string and never a partial builder.
			return event2.ToString();
		}
	}
}
