/*
 * Generates the text of the Start event for a WebForm root node and declares, through attributes
 * on the partial class, the methods, variables and controls the node contributes to the generated
 * panel. GenerateStartEvent builds everything in one StringBuilder. It starts with any Start code
 * from the layout, then appends one of two step sequences depending on whether the root node uses
 * a web form layout, and ends with the dynamic layout standard code. The two collection-view
 * helpers find every CollectionView element and let each node append its own Start or Refresh
 * initialization code into the caller's builder.
 */
#region Directives
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region MethodDefinitions
	// Each MethodDef pairs an internal method name with a method type, a visibility and the event
	// text that appears in generated code, such as "K2BT_ModalWindow.OnClose" or "'U_OpenPage'".
	// Some entries pass a trailing false. The names declared here are the ones GetCallMethodAction
	// and BaseDesignerNodeMethodImplementer refer to, as "Start", "OpenPage" and "StartPage" below
	// do.
	[MethodDef("Refresh", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.PublicPath, "Refresh", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.PublicPath, "K2BT_ModalWindow.OnClose")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.PublicPath, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.PublicPath, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.PublicPath, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.PublicPath, "PopOver_UC.ClearComponent")]
	[MethodDef("Start", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.PublicPath, "Start", false)]
	// Confirm Dialog Events
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmYes", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
	// User Events
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
	[MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	#endregion
	#region VariableDefinitions
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateVariable, "AttributeName", true)]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ProtectedVariable, "MultiRowCurrentIndex", true)]
	[VariableDef("Session")]
	[VariableDef("Message", VariableVisibilityType_Enum.PrivateVariable, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.PrivateVariable, "Window", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateVariable, "GridStateKey", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ProtectedVariable, "InCollection", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ProtectedVariable, "ActivityList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ProtectedVariable, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ProtectedVariable, "ActivityListItem", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ProtectedVariable, "GridState", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ProtectedVariable, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ProtectedVariable, "LineSeparatorControlsList", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateVariable, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateVariable, "TrnContextAtt", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateVariable, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateVariable, "GridStateFilterValue", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PrivateVariable, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateVariable, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateVariable, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateVariable, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateVariable, "WizardStepCompleted", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateVariable, "ServerDateVariable", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateVariable, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateVariable, "ControlsListItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PrivateVariable, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateVariable, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateVariable, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateVariable, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateVariable, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateVariable, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateVariable, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateVariable, "ConfirmMessage", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PrivateVariable, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PrivateVariable, "ModalEventProgramName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PrivateVariable, "PopOverSelectedUrl", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PrivateVariable, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PrivateVariable, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PrivateVariable, "ModalWindowOrigin", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateVariable, "FoundColumn", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateVariable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateVariable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PrivateVariable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PrivateVariable, "SavedGridView", true)]
	#endregion
	#region ControlDefinitions
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicControl, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicControl, "K2BT_ModalWindowComponent")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicControl, "LineSeparatorUserControl")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicControl, "K2BT_ConfirmDialog")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicControl, "ContextHelpUserControl")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicControl, "PopOver_WC")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicControl, "PopOver_UC")]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicControl, "PopOver_Section")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.PublicControl, "Table_LineSeparator_ContextHelp_Container")]
	#endregion
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// This binds the method to the "Start" MethodDef above, so the string it returns is the
		// body emitted for that event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// The layout check uses the root node of the KBObject rather than this instance, and
			// the "as" cast passes null whenever that root is not a WebFormNode.
			bool isWebFormLayout = WebFormLayoutHelper.IsWebFormLayout(DesignerHelper.GetRootNode(KBObject) as WebFormNode);

			StringBuilder sbStart = new StringBuilder();
			// Layout-supplied Start code is appended before either branch, so in the generated
			// event it precedes everything below.
			AppendEventCodeFromLayout(sbStart, "Start");

			if (isWebFormLayout)
			{
				// This opens the object security section. AppendEndObjectSecurityCode further down
				// closes it, so every step appended in between lands between the two emitted
				// security pieces.
				AppendStartObjectSecurityCode(sbStart);
				// The special modal code is added only when the theme and master page read from
				// the object's properties match what ModalWindowHelper checks for.
				if (ModalWindowHelper.IsSpecialModalWindowThemeWithVoidMasterPage(KBObject.Model, WebPanelProperties.Theme.GetValue(KBObject.Properties), WebPanelProperties.MasterPage.GetValue(KBObject.Properties)))
				{
					ModalWindowHelper.AppendSpecialModalWindowThemeCode(sbStart, KBObject.Model);
				}
				AppendInitializeGridRowsPerPageCode(sbStart);
				// Wizard main and step start code is appended before the wizard SDT load, and the
				// SDT load is added only when IsInsideWizard is true.
				AppendWizardMainStartCode(sbStart);
				AppendWizardStepStartCode(sbStart);
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sbStart);
				}
				// OpenPage is called after the wizard setup and before filter, grid and context
				// initialization. The order of the appended lines is the order in which the
				// generated Start event runs them.
				sbStart.AppendLine("Do " + GetCallMethodAction("OpenPage"));
				AppendStartEventFiltersAndGridInitializationCode(sbStart);
				AppendStandaloneActionStartEventInitializationCode(sbStart);
				ContextHelper.AppendContextInitializationCode(sbStart);
				if (HasConditionalConfirm())
				{
					// When the panel has a conditional confirm, the generated code hides the
					// confirm dialog at start.
					sbStart.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sbStart);
				AppendAttributesSectionsInitializationCode(sbStart);
				AppendCollectionViewInitializationCodeStartEvent(sbStart);
				// PopOver control code is emitted only when PopOverHelper finds popovers on this
				// node.
				if (PopOverHelper.ContainsPopOvers(this))
				{
					AppendPopOverControlsCode(sbStart);
				}
				// The activity log code is placed just before the end of the security section, so
				// it stays inside it.
				ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ObjectName, sbStart);
				AppendEndObjectSecurityCode(sbStart);
				// Grid settings initialization is appended after the security section closes.
				AppendGridSettingsInitializationCode(sbStart);
				// Modal window initialization is emitted only when some control has an add-item
				// option, and it is passed the generated names of the ModalWindow and
				// ModalWebComponent controls.
				if (ContainsSELDAZOControlWithAddItem())
				{
					ModalWindowHelper.GenerateModalInitializationCodeStartEvent(sbStart, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
				}
			}
			else
			{
				// In the non-layout branch, the confirm, grid, attribute, multiple-selection,
				// variable and standalone-action initialization is all appended before the
				// request-method check, so it runs for every request.
				InitializeConditionalConfirm(sbStart);
				CodeGridsInitialization(sbStart);
				CodeAttributesInitialization(sbStart);
				AppendMultipleSelectionInitializationCode(sbStart);
				CodeVariablesInitialization(sbStart);
				AppendStandaloneActionStartEventInitializationCode(sbStart);
				// This emits an If on the HttpRequest variable's Method equal to HttpMethod.Get,
				// which the EndIf below closes. The security code, the OpenPage call, the grid
				// start initialization and the activity log inside it therefore run only for GET
				// requests.
				sbStart.AppendLine("If " + VariableHelper.GetVariableName(StandardVariables.HttpRequest) + ".Method = HttpMethod.Get");
				AppendStartObjectSecurityCode(sbStart);
				sbStart.AppendLine("Do " + GetCallMethodAction("OpenPage"));
				// Each grid from SelectGrids appends its own Start initialization, one after
				// another in the order SelectGrids returns them.
				foreach (BaseGridNode gridNode in SelectGrids())
				{
					gridNode.AppendInitializationCodeStartEvent(sbStart);
				}
				ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ObjectName, sbStart);
				AppendEndObjectSecurityCode(sbStart);
				sbStart.AppendLine("EndIf");
				// StartPage is called after the EndIf, so it runs whatever the request method, and
				// it runs after OpenPage on GET requests.
				sbStart.AppendLine("Do " + GetCallMethodAction("StartPage"));
			}

			// Dynamic layout standard code is appended last in both branches, after everything
			// else in the Start event.
			AppendDynamicLayoutStandardCode(sbStart, "Start");
			return sbStart.ToString();
		}

		// This appends, in selection order, the Start initialization code of every node matched by
		// the "//CollectionView" query. GenerateStartEvent calls it only in the web form layout
		// branch. When nothing matches, nothing is appended.
		private void AppendCollectionViewInitializationCodeStartEvent(StringBuilder sbStart)
		{
			foreach (CollectionViewNode collectionViewNode in SelectElements<CollectionViewNode>("//CollectionView"))
			{
				collectionViewNode.AppendInitializationCodeStartEvent(sbStart);
			}
		}

		// This is the Refresh counterpart of the method above. It walks the same
		// "//CollectionView" selection, but each node appends its Refresh initialization code into
		// the builder it is given.
		private void AppendCollectionViewInitializationCodeRefreshEvent(StringBuilder sbStart)
		{
			foreach (CollectionViewNode collectionViewNode in SelectElements<CollectionViewNode>("//CollectionView"))
			{
				collectionViewNode.AppendInitializationCodeRefreshEvent(sbStart);
			}
		}

	}
}
