/*
 * Holds the validation of a web form's wizard reference and the generation of the authorization
 * wrapper around a generated object's start code. ValidateWizardReferences resolves the panel
 * named by WizardMainPanel and follows it to its form designer's root node and wizard. It adds
 * errors or warnings to the given output and returns false only for the cases treated as errors.
 * HasSecurity decides whether AppendStartObjectSecurityCode and AppendEndObjectSecurityCode write
 * anything at all. The start method opens an If/Else block in the StringBuilder, and the end
 * method writes the matching EndIf, so callers must put the protected code between the two calls
 * on the same builder.
 */
using System;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Location;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Collections;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Log;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Base.LanviRa;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.DesignSystems.Extensions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.OdComponents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebDesignerParts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Xml.Generator;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.SV;
using LanviRa.Utils.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes register the node kind for the designer, along with the methods, variables
	// and controls this node contributes, each mapped from an internal name to a generated
	// identifier. Some identifiers, such as the MultipleFilterItem and filter-values variables,
	// carry an {InternalName} placeholder in their target name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.In, MethodVisibilityType_Enum.PublicOrCustomerProtected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.In, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.In, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.In, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Out, MethodVisibilityType_Enum.PublicAndCustomer, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.In, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.In, MethodVisibilityType_Enum.PublicOrCustomerProtected, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Out, MethodVisibilityType_Enum.PublicAndCustomer, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.In, MethodVisibilityType_Enum.PublicOrCustomerProtected, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Out, MethodVisibilityType_Enum.PublicAndCustomer, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Out, MethodVisibilityType_Enum.PublicAndCustomer, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.In, MethodVisibilityType_Enum.PublicOrCustomerProtected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PrivateAndCustomer, "ModalEventProgramName", true)]
	[MethodDef("Refresh", MethodType_Enum.In, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.In, MethodVisibilityType_Enum.PublicOrCustomerProtected, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.In, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.In, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateAndCustomer, "ConfirmMessage", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Public, ControlVisibilityType_Enum.PublicAndCustomer, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Public, ControlVisibilityType_Enum.PublicAndCustomer, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.PublicAndCustomer, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Public, ControlVisibilityType_Enum.PublicAndCustomer, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Public, ControlVisibilityType_Enum.PublicAndCustomer, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.PublicAndCustomer, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.PublicAndCustomer, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Public, ControlVisibilityType_Enum.PublicAndCustomer, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.PublicAndCustomer, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateAndCustomer, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PrivateAndCustomer, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateAndCustomer, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateAndCustomer, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateAndCustomer, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PrivateAndCustomer, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateAndCustomer, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateAndCustomer, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateAndCustomer, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateAndCustomer, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateAndCustomer, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PrivateAndCustomer, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateAndCustomer, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateAndCustomer, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateAndCustomer, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PrivateAndCustomer, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PrivateAndCustomer, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateAndCustomer, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateAndCustomer, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateAndCustomer, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PrivateAndCustomer, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PrivateAndCustomer, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateAndCustomer, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PrivateAndCustomer, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateAndCustomer, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateAndCustomer, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PrivateAndCustomer, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PrivateAndCustomer, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PrivateAndCustomer, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateAndCustomer, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateAndCustomer, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PrivateAndCustomer, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateAndCustomer, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateAndCustomer, "GridColumns", true)]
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
		#region Methods

		// Checks that WizardMainPanel points to a web panel whose form is designed with a
		// WebFormNode that has a wizard listing this panel. It returns false when the designer
		// part or its document is missing, or when the wizard is null. When this panel is not
		// among the wizard's related panels, it only adds warnings and still returns true.
		private bool ValidateWizardReferences(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// The result is dereferenced on the next statement without a null check.
			// WizardMainPanel must therefore name an object in this model that is a WebPanel,
			// because the as-cast yields null for any other object type.
			WebPanel wizardMainPanel = KBObject.Get(Part.Model, WizardMainPanel) as WebPanel;

			//Ensure the related WebPanel is a WebForm.
			FormDesignerPart webFormDesignerPart = wizardMainPanel.Parts.Get<FormDesignerPart>();
			// A missing part and a part without a document are handled the same way. Each failure
			// adds two errors: the first is positioned on the WizardMainPanel property so the
			// designer can point at it, and the second has no position.
			if (webFormDesignerPart == null || webFormDesignerPart.Document == null)
			{
				output.Add(new OutputError(KBUtils.GetMessage(MsgIDs.BPMSG361, Part.KBObject.Name.ToString(), wizardMainPanel.Name.ToString()), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(KBUtils.GetMessage(MsgIDs.BPMSG359, wizardMainPanel.Name.ToString(), "WizardMainPanel", Part.KBObject.Name.ToString()), MessageLevel.Error));
				return false;
			}

			// If the root node is of another type, no further checks run and the reference is
			// reported as valid. Only WebFormNode roots expose the Wizard that the later checks
			// need.
			if (!(webFormDesignerPart.RootNode is WebFormNode))
			{
				return true;
			}

			// The is-check above guarantees this cast succeeds, so mainWizardWebForm is non-null
			// from here on.
			WebFormNode mainWizardWebForm = webFormDesignerPart.RootNode as WebFormNode;
			// A main panel without a wizard fails validation with the same pair of messages as a
			// missing designer part, except the first message is BPMSG363 instead of BPMSG361.
			if (mainWizardWebForm.Wizard == null)
			{
				output.Add(new OutputError(KBUtils.GetMessage(MsgIDs.BPMSG363, Part.KBObject.Name.ToString(), wizardMainPanel.Name.ToString()), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(KBUtils.GetMessage(MsgIDs.BPMSG359, wizardMainPanel.Name.ToString(), "WizardMainPanel", Part.KBObject.Name.ToString()), MessageLevel.Error));
				return false;
			}

			//Ensure the related WebPanel uses this WebForm as a wizard.
			if (!((WizardMainNode)mainWizardWebForm.Wizard).GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel))
			{
				// This repeats the BPMSG363/BPMSG359 pair used for the missing-wizard case, but at
				// Warning level, and it does not return early. For example, a panel not listed by
				// the wizard yields two warnings and a result of true.
				output.Add(new OutputError(KBUtils.GetMessage(MsgIDs.BPMSG363, Part.KBObject.Name.ToString(), wizardMainPanel.Name.ToString()), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(KBUtils.GetMessage(MsgIDs.BPMSG359, wizardMainPanel.Name.ToString(), "WizardMainPanel", Part.KBObject.Name.ToString()), MessageLevel.Warning));
			}

			// This is reached when the wizard lists this panel, or after the warnings above. In
			// both cases the output holds no errors from this method.
			return true;
		}

		// Returns true when the deprecated flag is set or when smooth UX is absent. For example,
		// UseDeprecatedMultirowLogic false with HasSmoothUX() false gives true, and only false
		// with true gives false.
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			return UseDeprecatedMultirowLogic || !HasSmoothUX();
		}

		// Security code is generated when any one of the three names is non-empty; null and ""
		// both count as absent. For example, only EntityName set to "Customer" is enough to return
		// true.
		protected bool HasSecurity()
		{
			return !String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName);
		}

		// Writes an If that tests the authorization call against False. Inside that branch it
		// writes the activity log code and the not-authorized call, then ends with Else, leaving
		// the authorized branch open. The caller appends the protected code and then calls
		// AppendEndObjectSecurityCode. Both methods test HasSecurity, so they emit or skip
		// together as long as the names don't change between the calls.
		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
			if (HasSecurity())
			{
				// Each name is inserted verbatim between quotes, and empty names give !"". For
				// example, with EntityName "Customer", TransactionName and ActivityName empty, and
				// StandardActivityType rendering as List, the line is If
				// (SELDAZOIsAuthorizedActivityName.Udp(!"Customer",!"",
				// SELDAZOStandardActivityType.List, !"" , &PgmName) = False).
				Helper.WriteLine(sb, "If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");

				// This builds the same call with the same arguments but without .Udp. It is handed
				// to WriteActivityLog together with the activity log settings, so the log code
				// written inside the not-authorized branch can use it.
				String isAuthorizedMethodCall = 
					"SELDAZOIsAuthorizedActivityName" + 
					"( !\"" + EntityName + "\", " +
					"!\"" + TransactionName + "\", " +
					"SELDAZOStandardActivityType." + StandardActivityType + ", " +
					"!\"" + ActivityName + "\", &PgmName)";

				// The activity log output is written into sb before the not-authorized call, so it
				// sits inside the branch taken when authorization fails.
				GeneratorUtils.WriteActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, isAuthorizedMethodCall, sb);

				// This call receives the same entity, transaction, activity type and activity name
				// as the check, plus &PgmName.
				Helper.WriteLine(sb, "SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)");
				// After this Else the builder is inside the authorized branch. The block stays
				// open until AppendEndObjectSecurityCode writes EndIf, so omitting that call
				// leaves the generated If unclosed.
				Helper.WriteLine(sb, "Else");
			}
		}

		// Closes the block opened by AppendStartObjectSecurityCode. It must be called after the
		// protected code has been appended to the same builder.
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
			if (HasSecurity())
			{
				// This is written only under the same HasSecurity condition that wrote the If and
				// Else. When no security names are set, neither method writes anything and the
				// body stays unwrapped.
				Helper.WriteLine(sb, "EndIf");
			}
		}

		#endregion
	}
}
