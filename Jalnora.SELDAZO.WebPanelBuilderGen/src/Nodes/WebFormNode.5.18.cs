/*
 * Builds the source text of a web form's Start event and returns it as a string. The statements it
 * emits depend on whether the root form is a wizard form. The class attributes pair keys with name
 * strings, and the keys passed here to GetVariableName, GetMethodName and GetControlName
 * (OpenPage, StartPage, HttpRequest, ConditionalConfirmDialog, ModalWindow, ModalWebComponent) all
 * appear among them. Every step appends to one shared StringBuilder, so the order of the Append
 * calls is the order of statements in the generated event. Both branches end with the dynamic
 * layout's standard Start code.
 */
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node as WebForm with its icon and takes its caption from the Title property.
	// Each VariableDef, MethodDef and ControlDef below pairs a key with a name string, for example
	// the key OpenPage with 'U_OpenPage'. A few name strings carry an {InternalName} placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]

	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("StartPage", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Call, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]

	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]

	[ControlDef("PopOverSection", ControlType_Enum.Ui, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Ui, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Ui, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]


	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Ui, ControlVisibilityType_Enum.Internal, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Ui, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Ui, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Ui, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Ui, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Ui, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]

	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// The "Start" key here matches the Start MethodDef declared on the class, which is an
		// Event with Internal visibility.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent ()
		{
			// Evaluated once. It picks one of the two branches below and nothing else in the
			// method depends on it.
			bool isWizardForm = IsWizardForm(Node.Root as WebFormNode);
			StringBuilder sb = new StringBuilder();
			// Layout-supplied Start code is appended before either branch, so it runs ahead of
			// every generated initialization statement.
			AppendEventCodeFromLayout(sb, "Start");
			// The wizard branch emits its whole sequence unconditionally. It never calls
			// StartPage, and OpenPage is not guarded by a request-method check.
			if (isWizardForm)
			{
				// This starts the security bracket that AppendEndObjectSecurityCode closes further
				// down. The grid settings and modal window code emitted after that closing call
				// fall outside it.
				AppendStartObjectSecurityCode(sb);
				// Parent start code is added only when the object is referenced from the parent
				// given by the ParentObject and ParentWebPanel properties.
				if (IsReferencedFromParent(Node.KBObject, WebFormProperties.ParentObject.GetValue(Node.Properties), WebFormProperties.ParentWebPanel.GetValue(Node.Properties)))
					AppendParentObjectStartCode(sb, Node.KBObject);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// The wizard SDT load is placed after the main and step start code and before the
				// OpenPage call. That way the OpenPage routine can already see the loaded data.
				if (IsInsideWizard())
					AppendWizardSDTLoad(sb);
				// Emits a "Do" statement that calls the OpenPage routine by its resolved name.
				sb.AppendLine("Do " + GetMethodName("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				AppendConfirmationInitializationCode(sb);
				// The confirm dialog is hidden at startup, and only when a conditional confirm
				// exists. Otherwise the ConditionalConfirmDialog control is never referenced.
				if (HasConditionalConfirm())
					sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				// Popover control code is emitted only when the form has popover controls.
				if (HasPopOverControls())
					AppendPopOverControlsCode(sb);
				// Activity log start code is built from the node's activity log settings and
				// object name. In both branches it sits inside the security bracket, just before
				// that bracket closes.
				ActivityLogHelper.AppendStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ObjectName, sb);
				AppendEndObjectSecurityCode(sb);
				AppendGridSettingsInitializationCode(sb);
				// Modal window start code is added only when a K2B control with an add-item option
				// is present. It is the last statement of the wizard branch.
				if (ContainsK2BControlWithAddItem())
					ModalWindowHelper.AppendStartCode(sb, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
			}
			else
			{
				// These initializations are emitted ahead of the Get check below, so in the
				// generated event they run for every request method.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// Opens a block that runs only when the HTTP request method is Get. The security
				// bracket, the OpenPage call, the per-grid start code and the activity log all go
				// inside it. For example, a Post request skips OpenPage but still reaches
				// StartPage.
				sb.AppendLine("If &" + GetVariableName("HttpRequest") + ".Method = K2BHttpMethod.Get");
				AppendStartObjectSecurityCode(sb);
				sb.AppendLine("Do " + GetMethodName("OpenPage"));
				// Each grid returned by SelectGrids appends its own Start code, in the order
				// SelectGrids returns them.
				foreach (BaseGridNode grid in SelectGrids())
					grid.AppendStartEventCode(sb);
				ActivityLogHelper.AppendStartCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ObjectName, sb);
				AppendEndObjectSecurityCode(sb);
				// Closes the If opened for the Get check. Without it the generated event would
				// have an unbalanced block.
				sb.AppendLine("EndIf");
				// StartPage comes after EndIf, so unlike OpenPage it runs on every request in the
				// non-wizard form.
				sb.AppendLine("Do " + GetMethodName("StartPage"));
			}

			// Appended after either branch, so the layout's standard Start code is always the
			// final part of the event.
			AppendDynamicLayoutStandardCode(sb, "Start");
			// Returns the accumulated text as one string, with one generated statement per
			// appended line.
			return sb.ToString();
		}
	}
}
