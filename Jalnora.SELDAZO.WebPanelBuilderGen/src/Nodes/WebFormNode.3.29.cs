/*
 * Builds the source text of the generated panel's Refresh event for the WebForm root node. The
 * class attributes declare the controls, variables and methods that the emitted code relies on.
 * The method takes one of two paths, depending on whether the root node initializes in Refresh. If
 * it does, the event gets the full initialization sequence, wrapped in object security code and
 * ending with a call to RefreshPage. If not, it only refreshes each grid and the shared state
 * before calling RefreshPage. Both paths start with the layout's own Refresh code and end with the
 * dynamic layout standard code.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Runtime.CompilerServices;
	using System.Text;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	

	// The first argument of each ControlDef, VariableDef and MethodDef is the key that generator
	// code looks up. For example, the method keys StartPage and RefreshPage passed to ToMethodCall
	// below are declared here as business component methods.
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[MethodDef("Refresh", MethodType_Enum.U2BEvent, MethodVisibilityType_Enum.BlackBox, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType_Enum.BusinessComponent, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.U2BEvent, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.BusinessComponent, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.BusinessComponent, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType_Enum.U2BEvent, MethodVisibilityType_Enum.BlackBox, "Start", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.U2BEvent, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.U2BEvent, MethodVisibilityType_Enum.BlackBox, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.U2BEvent, MethodVisibilityType_Enum.BlackBox, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.U2BEvent, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.BusinessComponent, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Local, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Local, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]

	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{

		// Registered as the implementer of the Refresh method declared above, so the string
		// returned here becomes that event's body.
		[BaseDesignerNodeMethodImplementerAttribute("Refresh"), MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateRefreshEvent()
		{
			StringBuilder code;
			// Asks the design model's root node, cast with as to WebFormNode, which branch to
			// generate. The whole layout of the emitted event follows from this single flag.
			bool initializeInRefresh = InitializesInRefresh(base.DesignModel.RootNode as WebFormNode);
			code = new StringBuilder();
			// Layout-defined Refresh code is appended before either branch, so in the generated
			// event it runs ahead of any initialization or grid refresh code.
			AppendEventCodeFromLayout(code, "Refresh");
			if (initializeInRefresh)
			{
				// Opens the object security block that AppendEndObjectSecurityCode closes at the
				// end of this branch. Any step added to the initialization path belongs between
				// the two calls.
				AppendStartObjectSecurityCode(code);
				// Wizard SDT loading is emitted only when a wizard main node exists, and it comes
				// before the StartPage call.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(code);
				}
				// The leading line break keeps the Do statement off the end of whatever the
				// previous appends left on the current line.
				code.AppendFormat("\r\nDo {0}", this.ToMethodCall("StartPage"));
				InitializeConditionalConfirm(code);
				// Grids, multiple selection, attributes and variables are initialized in this
				// order, before the per-grid updates that read them.
				CodeGridsInitialization(code);
				AppendMultipleSelectionInitializationCode(code);
				CodeAttributesInitialization(code);
				CodeVariablesInitialization(code);
				CodeInitializeStandAloneActionsRefresh(code);
				StringBuilder gridEvents;
				// For each grid, in the order SelectGrids returns them, this emits the selection
				// and SDT update routines, then a blank line, then any runtime event code.
				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(code, grid);
					CodeUpdateRunTimeSelection(code, grid);
					CodeUpdateSDTRoutines(code, grid);
					code.AppendLine();
					if (grid.HasRuntimeEvents())
					{
						gridEvents = new StringBuilder();
						grid.AppendRuntimeEventsCode(gridEvents);
						// A grid can report runtime events yet append nothing, and this check
						// keeps an empty If/EndIf block out of the output.
						if (gridEvents.ToString() != "")
						{
							// The grid's runtime event code is wrapped so that the generated panel
							// runs it only when the HTTP request method is GET.
							code.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							code.Append(gridEvents);
							code.AppendLine("EndIf");
						}
					}
				}
				// Combo actions and security checks follow all per-grid code. In this branch
				// CodeCheckAllSecurity comes before CodeUpdateAttributesSDTRoutines, which is the
				// reverse of the non-initializing branch.
				CodeInitializeComboActions(code);
				CodeCheckAllSecurity(code);
				CodeUpdateAttributesSDTRoutines(code);
				// RefreshPage is called after all generated initialization and checks. The
				// following AppendLine puts the closing security code on its own line.
				code.AppendFormat("\r\nDo {0}", this.ToMethodCall("RefreshPage"));
				code.AppendLine();
				AppendEndObjectSecurityCode(code);
			}
			else
			{
				// The non-initializing path emits each grid's own refresh code and paging control
				// updates, which the initialization path does not. It then runs the same selection
				// and SDT updates per grid.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AppendRefreshCode(code);
					CodeUpdatePagingControls(code, grid);
					CodeUpdateMultipleSelectionVariables(code, grid);
					CodeUpdateRunTimeSelection(code, grid);
					CodeUpdateSDTRoutines(code, grid);
				}
				// Conditional confirmation variables are updated here, whereas the other branch
				// initializes them through InitializeConditionalConfirm.
				CodeUpdateConditionalConfirmVariables(code);
				CodeInitializeComboActions(code);
				CodeUpdateAttributesSDTRoutines(code);
				CodeCheckAllSecurity(code);
				// Unlike the other branch, no AppendLine follows this call, so the dynamic layout
				// code is appended directly after the RefreshPage statement.
				code.AppendFormat("\r\nDo {0}", this.ToMethodCall("RefreshPage"));
			}
			// Runs on both paths, so dynamic layout Refresh code is always the last part of the
			// event body.
			AppendDynamicLayoutStandardCode(code, "Refresh");
			return code.ToString();
		}

	}
}
