/*
 * Builds the text of a generated Refresh event by having many helpers append code fragments, in
 * order, into one StringBuilder that is returned as a string. GenerateRefreshEvent takes one of
 * two paths depending on whether this node's parent is a WebFormNode. With such a parent it emits
 * security handling for the object kind, then per-grid state, refresh and configuration code.
 * Without one it emits initialization of wizard data, attributes, variables, defaults and action
 * groups, then either calls the StartPage routine or initializes grids inline. Because every
 * helper writes to the same builder, the order of calls is the order of lines in the generated
 * event.
 */
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The MethodDef, VariableDef and ControlDef attributes pair keys with names in the generated
    // object. The keys RefreshPage and StartPage are the ones passed to GetInternalName in the
    // Refresh code below, so renaming them here breaks those calls.
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", internalEvent: true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", internalEvent: true)]
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", internalEvent: true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("RefreshPage", MethodType_Enum.WebProcedure, MethodVisibilityType_Enum.WebProcedure, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", internalEvent: true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", internalEvent: true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", internalEvent: true)]
	[MethodDef("StartPage", MethodType_Enum.WebProcedure, MethodVisibilityType_Enum.WebProcedure, "'U_StartPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WebProcedure, MethodVisibilityType_Enum.WebProcedure, "'U_WizardConfirm'", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", internalEvent: true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh")]
	[MethodDef("OpenPage", MethodType_Enum.WebProcedure, MethodVisibilityType_Enum.WebProcedure, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_WC", internalControl: true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", internalControl: true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", internalControl: true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", internalControl: true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC", internalControl: true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_Section", internalControl: true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", internalControl: true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", internalControl: true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", internalControl: true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", internalEvent: true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", internalEvent: true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", internalEvent: true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext")]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("Guid")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
		// Links this method to the Refresh key, which the MethodDef attributes above declare as an
		// event.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// The as cast gives null when the parent is missing or is not a WebFormNode, and that
			// null selects the second branch below.
			WebFormNode webForm = Node.GetParent(this) as WebFormNode;
			var eventCode = new System.Text.StringBuilder();
			// Refresh code contributed by the layout is appended before either branch, so it
			// always precedes the generated code.
			AppendEventCodeFromLayout(eventCode, "Refresh");
			if (webForm != null)
			{
				CodeInitializeStandAloneActionsRefresh(eventCode);
				// Three cases. A non-panel gets all security checks plus dynamic layout code. A
				// panel that is not embedded gets start security, a call to the RefreshPage
				// routine and conditional confirm setup. An embedded panel gets only conditional
				// confirm and combo action setup.
				if (!AWPBGHelper.IsPanel(this))
				{
					CodeCheckAllSecurity(eventCode);
					AppendDynamicLayoutStandardCode(eventCode, "Refresh");
				}
				else if (!AWPBGHelper.IsPanelEmbedded(this))
				{
					AppendStartObjectSecurityCode(eventCode);
					// Emits a Do statement that calls the RefreshPage web procedure under the
					// internal name resolved for that key.
					eventCode.AppendLine("Do " + GetInternalName("RefreshPage"));
					InitializeConditionalConfirm(eventCode);
				}
				else
				{
					InitializeConditionalConfirm(eventCode);
					CodeInitializeComboActions(eventCode);
				}
				CodeUpdateAttributesSDTRoutines(eventCode);
				// Only non-panel objects get the closing object security block.
				if (!AWPBGHelper.IsPanel(this))
				{
					AppendEndObjectSecurityCode(eventCode);
				}
				// The enumerator is disposed in the finally block, as foreach would do, so
				// disposal also runs if a helper throws partway through the grids.
				var grids = SelectGrids().GetEnumerator();
				try
				{
					while (grids.MoveNext())
					{
						BaseGridNode baseGrid = grids.Current;
						// Configuration code is emitted for every grid, whether or not it is
						// visible in the form.
						CodeInitializeGridConfiguration(eventCode, baseGrid);

						// Visible grids get a state update plus refresh code. Hidden grids get
						// only the state update.
						if (AWPBGHelper.IsVisibleInWebForm(baseGrid))
						{
							CodeUpdateGridStateValue(eventCode, baseGrid);

							// The grid type returned by CodeSaveGridProperties decides the guard.
							// For a grid that is not an SDT grid, the refresh code is wrapped in
							// an If on the HTTP method, so the generated code runs it only on GET
							// requests.
							if (CodeSaveGridProperties(baseGrid) != BaseGridNode.GridType_Enum.SDTGrid)
							{
								eventCode.AppendLine("If " + Constants.HttpRequest + ".Method = HttpMethod.Get");
								StringBuilder haveSecurity = new StringBuilder();
								// The security filter code goes straight into eventCode, and
								// haveSecurity collects a separate marker. If that marker is blank
								// after trimming, no security filter applies and the SDT-based
								// refresh code is added inside the GET block; otherwise that
								// refresh code is left out.
								CodeGridPropertiesForGridSecurityFilter(eventCode, haveSecurity);
								if (haveSecurity.ToString().Trim().Length == 0)
								{
									AppendRefreshCodeForGridsBasedOnSDT(eventCode, baseGrid);
								}
								// Closes the GET guard opened above, so the If and EndIf stay
								// paired whatever was emitted between them.
								eventCode.AppendLine("EndIf");
							}
							else
							{
								// SDT grids get their refresh code with no HTTP method guard.
								AppendRefreshCodeForGridsBasedOnSDT(eventCode, baseGrid);
							}
						}
						else
						{
							CodeUpdateGridStateValue(eventCode, baseGrid);
						}


						// Multiple selection variables and the grid configuration call are emitted
						// for every grid, after any refresh code for that grid.
						CodeUpdateMultipleSelectionVariables(eventCode, baseGrid);
						AppendApplyGridConfigurationInvokation(eventCode, baseGrid);
					}
				}
				finally
				{
					grids.Dispose();
				}
				// Conditional confirm variables are updated once, after all grids have been
				// processed.
				CodeUpdateConditionalConfirmVariables(eventCode);
				CodeInitializeComboActions(eventCode);
			}
			else
			{
				// Without a WebFormNode parent, only panels get dynamic layout code here. In the
				// other branch, dynamic layout code is emitted only for non-panels.
				if (AWPBGHelper.IsPanel(this))
				{
					AppendDynamicLayoutStandardCode(eventCode, "Refresh");
				}
				// The wizard SDT load is emitted only when GetWizardMainNode finds a wizard main
				// node.
				if ((GetWizardMainNode() != null))
				{
					AppendWizardSDTLoad(eventCode);
				}
				// Attribute and variable initialization come before contextual defaults and
				// collection view setup, so those later fragments see initialized values.
				CodeAttributesInitialization(eventCode);
				CodeVariablesInitialization(eventCode);
				InitializeContextualDefaults(eventCode);
				AppendCollectionViewInitializationCodeRefreshEvent(eventCode);
				AppendActionGroupVisibilityUpdates(eventCode);
				// Non-panels hand grid setup to the StartPage routine through a Do call. Panels
				// initialize their grids inline in the else block.
				if (!AWPBGHelper.IsPanel(this))
				{
					eventCode.AppendLine("Do " + GetInternalName("StartPage"));
				}
				else
				{
					CodeGridsInitialization(eventCode);
					var grids = SelectGrids().GetEnumerator();
					try
					{
						while (grids.MoveNext())
						{
							BaseGridNode baseGrid = grids.Current;
							CodeInitializeGridConfiguration(eventCode, baseGrid);
							if (AWPBGHelper.IsVisibleInWebForm(baseGrid))
							{
								CodeUpdateGridStateValue(eventCode, baseGrid);
								// This call takes no grid argument, so the same multiple selection
								// initialization text is appended once for each visible grid.
								AppendMultipleSelectionInitializationCode(eventCode);
								// Paging controls are updated before the SDT refresh code for the
								// same grid.
								CodeUpdatePagingControls(eventCode, baseGrid);
								AppendRefreshCodeForGridsBasedOnSDT(eventCode, baseGrid);
							}
							else
							{
								CodeUpdateGridStateValue(eventCode, baseGrid);
							}
							CodeUpdateMultipleSelectionVariables(eventCode, baseGrid);
							AppendApplyGridConfigurationInvokation(eventCode, baseGrid);
						}
					}
					finally
					{
						grids.Dispose();
					}
					CodeUpdateConditionalConfirmVariables(eventCode);
				}
				// In this branch, attribute SDT routines and the full security check are emitted
				// last, after all grid code. In the other branch, security checks come near the
				// start.
				CodeUpdateAttributesSDTRoutines(eventCode);
				CodeCheckAllSecurity(eventCode);
			}
			// The result is the concatenation of every fragment appended above, in call order.
			return eventCode.ToString();
		}
    }
}
