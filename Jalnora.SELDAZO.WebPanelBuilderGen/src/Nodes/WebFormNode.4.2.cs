/*
 * Adds three pieces to the web panel generator node. It checks that the wizard main panel this
 * panel names exists, has a form designer, has a wizard, and lists this panel. It decides whether
 * the deprecated multirow logic applies. It emits an authorization guard around the object's start
 * code. The security helpers work as a pair. AppendStartObjectSecurityCode opens an If/Else, the
 * caller then appends the guarded code, and AppendEndObjectSecurityCode closes it with EndIf. Both
 * depend on the same Security flag, so the If and the EndIf are emitted together or not at all.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Genexus.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef pairs an internal name with a method type, a visibility and the quoted name
    // used in generated code. Some carry a trailing boolean. ControlDef and VariableDef entries
    // follow the same pattern for controls and variables, and a few variable names embed an
    // {InternalName} placeholder.
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start")]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.System, "'U_StartPage'")]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.System, "'U_OpenPage'")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.System, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.System, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]

	[NodeDefinition("WebForm", false, "WebPanel",
		InternalNameVisible					= false,
		CaptionProperties					= "Title"
	)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Declared, ControlVisibilityType_Enum.System, "K2BT_ConfirmDialog", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Declared, ControlVisibilityType_Enum.System, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Declared, ControlVisibilityType_Enum.System, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Declared, ControlVisibilityType_Enum.System, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Declared, ControlVisibilityType_Enum.System, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Declared, ControlVisibilityType_Enum.System, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Declared, ControlVisibilityType_Enum.System, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Declared, ControlVisibilityType_Enum.System, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Declared, ControlVisibilityType_Enum.System, "PopOver_Section", true)]
	[VariableDef("TrnContextAtt",					VariableVisibilityType_Enum.System, "TrnContextAtt", false)]
	[VariableDef("TrnContext",						VariableVisibilityType_Enum.System, "TrnContext", false)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message",							VariableVisibilityType_Enum.System, "Message", false)]
	[VariableDef("Window",							VariableVisibilityType_Enum.System, "Window", false)]

	[VariableDef("ServerDateVariable",				VariableVisibilityType_Enum.System, "ServerDateVariable")]
	[VariableDef("SavedGridView",					VariableVisibilityType_Enum.System, "SavedGridView")]
	[VariableDef("GridColumn",						VariableVisibilityType_Enum.System, "GridColumn")]
	[VariableDef("GridStateKey",					VariableVisibilityType_Enum.System, "GridStateKey")]
	[VariableDef("GridStateFilterValue",			VariableVisibilityType_Enum.System, "GridStateFilterValue")]
	[VariableDef("WizardItemIndex",					VariableVisibilityType_Enum.System, "WizardItemIndex")]
	[VariableDef("ContextualHelpControlsList", 	 	VariableVisibilityType_Enum.Public, "ControlsList")]

	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, "GridColumnSelectedByDefault")]

	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, "ColumnTitle")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, "MultipleFilterItem_{InternalName}")]
	[VariableDef("WizardData",						VariableVisibilityType_Enum.System, "WizardData")]
	[VariableDef("ServerNowVariable", 				VariableVisibilityType_Enum.System, "ServerNowVariable")]
	[VariableDef("StepCompleted", 					VariableVisibilityType_Enum.System, "WizardStepCompleted")]
	[VariableDef("WizardItemInCollection", 			VariableVisibilityType_Enum.System, "WizardItemInCollection")]
	[VariableDef("WizardMainSDT", 					VariableVisibilityType_Enum.System, "WizardMainSDT")]

	[VariableDef("HttpRequest")]

	[VariableDef("ConfirmationRequired",			VariableVisibilityType_Enum.System, "ConfirmationRequired")]
	[VariableDef("ModalWindowOrigin",				VariableVisibilityType_Enum.System, "ModalWindowOrigin")]
	[VariableDef("ModalEventProgramName",			VariableVisibilityType_Enum.System, "ModalEventProgramName")]
	[VariableDef("ModalEventReturnValues",			VariableVisibilityType_Enum.System, "ModalEventReturnValues")]

	[VariableDef("ActivityListItem", 				VariableVisibilityType_Enum.Public, "ActivityListItem")]
	[VariableDef("AttributeName",					VariableVisibilityType_Enum.System, "AttributeName")]
	[VariableDef("ContextualHelpControlsListItem", 	VariableVisibilityType_Enum.System, "ControlsListItem")]
	[VariableDef("CurrentColumn", 					VariableVisibilityType_Enum.System, "CurrentColumn")]
	[VariableDef("MultiRowCurrentIndex", 			VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	[VariableDef("LineSeparatorControlsListItem", 	VariableVisibilityType_Enum.System, "LineSeparatorControlsListItem")]
	[VariableDef("LineSeparatorControlsList", 		VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
	[VariableDef("ActivityList", 					VariableVisibilityType_Enum.Public, "ActivityList")]

	[VariableDef("ConfirmMessage", 					VariableVisibilityType_Enum.System, "ConfirmMessage")]
	[VariableDef("PopOverControlsSDTItem", 			VariableVisibilityType_Enum.System, "PopOverControlsItem")]
	[VariableDef("InCollection", 					VariableVisibilityType_Enum.Public, "InCollection")]
	[VariableDef("PopOverSelectedUrl", 				VariableVisibilityType_Enum.System, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", 					VariableVisibilityType_Enum.System, "FoundColumn")]
	[VariableDef("ConfirmationSubId", 				VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
	[VariableDef("PopOverControlsSDT", 				VariableVisibilityType_Enum.System, "PopOverControls")]
	[VariableDef("GridColumns", 					VariableVisibilityType_Enum.System, "GridColumns")]

	[VariableDef("GridState", 						VariableVisibilityType_Enum.Public, "GridState")]
	[VariableDef("GridConfiguration", 				VariableVisibilityType_Enum.System, "GridConfiguration")]
	public partial class WebFormNode : BaseDesignerRootNode,
		IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue,
		IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Checks that the panel named in WizardMainPanel has a form designer, that its root has a
		// wizard node, and that the wizard lists this panel. Returns false for an unresolved
		// reference and for the first two failures.
		bool ValidateWizardReferences(OutputMessages output)
		{
			// The as-cast gives null when the reference does not resolve or is not a WebPanel;
			// that case is reported as an error.
			WebPanel wizardMainWebPanel = this.WizardMainPanel.GetObject(this.Part.Model) as WebPanel;
			if (wizardMainWebPanel == null)
			{
				// Arguments are the unresolved reference text, the property name and this panel's
				// qualified name. The FormDesignerPosition ties the error to the WizardMainPanel
				// property so it can be located in the designer.
				output.Add(new OutputError(string.Format(Messages.InvalidWizardMainPanelReference, this.WizardMainPanel.ToString(), "WizardMainPanel", this.Part.KBObject.QualifiedName.ToString()), MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this, "WizardMainPanel")
				}));
				return false;
			}
			// Both a missing form designer part and a part with no document count as a panel
			// without a designer.
			FormDesignerPart mainFormPart = wizardMainWebPanel.Parts.Get<FormDesignerPart>();
			// Both qualified names are computed once here and reused by every message below.
			string panelName = this.Part.KBObject.QualifiedName.ToString();
			string wizardMainName = wizardMainWebPanel.QualifiedName.ToString();
			if (mainFormPart == null || mainFormPart.Document == null)
			{
				output.Add(new OutputError(string.Format(Messages.WizardMainPanelWithoutDesigner, panelName, wizardMainName), MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this, "WizardMainPanel")
				}));
				// This second error repeats the invalid-reference message with the resolved main
				// panel's name but has no position attached.
				output.Add(new OutputError(string.Format(Messages.InvalidWizardMainPanelReference, wizardMainName, "WizardMainPanel", panelName), MessageLevel.Error));
				return false;
			}
			// When the main panel's root is not a WebFormNode, nothing more can be checked, so the
			// reference is accepted and the method returns true.
			WebFormNode mainRootNode = mainFormPart.RootNode as WebFormNode;
			if (mainRootNode == null)
				return true;
			// A main panel without a wizard node fails validation at Error level.
			if (mainRootNode.WizardNode == null)
			{
				output.Add(new OutputError(string.Format(Messages.PanelNotInWizard, panelName, wizardMainName), MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this, "WizardMainPanel")
				}));
				output.Add(new OutputError(string.Format(Messages.InvalidWizardMainPanelReference, wizardMainName, "WizardMainPanel", panelName), MessageLevel.Error));
				return false;
			}
			// WizardNode is cast directly to WizardMainNode, so any other node type there throws
			// instead of returning false. Membership is tested against this panel's KBObject
			// viewed as a WebPanel.
			if (!((WizardMainNode)mainRootNode.WizardNode).GetWizardRelatedPanels().Contains(this.Part.KBObject as WebPanel))
			{
				// Unlike the cases above, a panel missing from the wizard's related panels is
				// reported only as a Warning. Validation still returns true.
				output.Add(new OutputError(string.Format(Messages.PanelNotInWizard, panelName, wizardMainName), MessageLevel.Warning, new IPosition[]
				{
					new FormDesignerPosition(this, "WizardMainPanel")
				}));
				output.Add(new OutputError(string.Format(Messages.InvalidWizardMainPanelReference, wizardMainName, "WizardMainPanel", panelName), MessageLevel.Warning));
			}
			return true;
		}
		// True when the deprecated flag is set, or when HasSmoothUX is false. For example, with
		// the flag false and smooth UX on, the result is false; with the flag false and smooth UX
		// off, it is true.
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			return this.UseDeprecatedMultirowLogic || !this.HasSmoothUX();
		}
		// Does nothing when Security is off. Otherwise it leaves the builder inside an open
		// If/Else, so the caller must append the authorized code next and then call
		// AppendEndObjectSecurityCode.
		protected void AppendStartObjectSecurityCode(System.Text.StringBuilder sb)
		{
			if (this.Security)
			{
				// The condition holds when the authorization check returns False. Entity,
				// transaction and activity names are inserted as quoted literals, the activity
				// type as a member of SELDAZOStandardActivityType, and &PgmName is passed as well.
				sb.AppendLine(string.Format("If (SELDAZOIsAuthorizedActivityName.Udp(!\"{0}\",!\"{1}\", SELDAZOStandardActivityType.{2}, !\"{3}\" , &PgmName) = False)", this.EntityName, this.TransactionName, this.StandardActivityType, this.ActivityName));
				// Builds the text of an ActivityProcedure call with the same five arguments as the
				// check above. It is handed to the activity log helper rather than written
				// directly.
				string txtDynamicParameters = string.Format("{0}( !\"{1}\", !\"{2}\", SELDAZOStandardActivityType.{3}, !\"{4}\", &PgmName)", ActivityProcedure, this.EntityName, this.TransactionName, this.StandardActivityType, this.ActivityName);
				// Runs inside the unauthorized branch, after the If line and before the
				// NotAuthorized call. Whatever it appends therefore only executes when
				// authorization fails.
				BaseGenerator.AppendActivityLogPropertiesCode(this.ActivityLogClass, this.ActivityLogValue, this.ActivityLogDefaultItems, this.ActivityLogItems, this.Model, txtDynamicParameters, sb);
				// The unauthorized branch ends with a NotAuthorized call carrying the same
				// arguments as the check.
				sb.AppendLine(string.Format("SELDAZONotAuthorized.Call(!\"{0}\", !\"{1}\", SELDAZOStandardActivityType.{2}, !\"{3}\", &PgmName)", this.EntityName, this.TransactionName, this.StandardActivityType, this.ActivityName));
				// Everything the caller appends after this Else is the authorized path.
				sb.AppendLine("Else");
			}
		}
		protected void AppendEndObjectSecurityCode(System.Text.StringBuilder sb)
		{
			if (this.Security)
			{
				// Closes the If opened by AppendStartObjectSecurityCode. Without it, the generated
				// code would have an unterminated If whenever Security is on.
				sb.AppendLine("EndIf");
			}
		}
	}
}
