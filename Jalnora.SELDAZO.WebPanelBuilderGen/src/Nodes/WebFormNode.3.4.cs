/*
 * Checks this web form's link to a wizard main panel and writes the authorization wrapper that
 * surrounds the generated object code. ValidateWizardReferences resolves the panel named by
 * WizardMainPanel, walks down to that panel's WebFormNode and its WizardMainNode, and reports each
 * broken step to the output. The security methods work as a pair. AppendStartObjectSecurityCode
 * opens an If/Else block, the caller appends the object's own code, and
 * AppendEndObjectSecurityCode closes the block. Both methods test HasSecurity, so the block only
 * balances if the entity, transaction and activity names stay unchanged between the two calls.
 */
using System;
using System.Windows.Forms;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Events;
using Jalnora.SELDAZO.Common.Processors;
using System.Linq;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers.Security;
using Jalnora.SELDAZO.WebPanelBuilder.Properties;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.BL.AutomaticHooks;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Exceptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute declares a variable, control or method that the node contributes, with a
	// visibility and a target string. Some strings, such as MultipleFilterItem_{InternalName},
	// contain an {InternalName} placeholder.
	[VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Private, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Private, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType.User, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.Private, "GridConfiguration", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType.User, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Global, MethodVisibilityType.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Global, MethodVisibilityType.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType.Global, MethodVisibilityType.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType.Generator, MethodVisibilityType.Default, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Global, MethodVisibilityType.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Global, MethodVisibilityType.Protected, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.User, ControlVisibilityType.Public, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Public, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Global, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType.Generator, MethodVisibilityType.Default, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType.Global, MethodVisibilityType.Protected, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList", true)]
	[MethodDef("StartPage", MethodType.Generator, MethodVisibilityType.Default, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType.Global, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType.Global, MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Global, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType.Generator, MethodVisibilityType.Default, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType.Global, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType.User, ControlVisibilityType.Public, "PopOver_WC", true)]
	[MethodDef("Start", MethodType.Global, MethodVisibilityType.Protected, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType.User, ControlVisibilityType.Public, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType.Public, "GridState", true)]
	[ControlDef("PopOverSection", ControlType.User, ControlVisibilityType.Public, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType.User, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.User, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType.User, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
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
		/// <summary>
		/// Validate if the wizard panel has references to this panel
		/// </summary>
		/// <param name="output"></param>
		/// <returns></returns>
		private bool ValidateWizardReferences(OutputMessages output)
		{
			// The result is null both when the reference resolves to nothing and when it resolves
			// to an object that is not a WebPanel.
			WebPanel wizardPanel = WizardMainPanel.GetObject(Part.Model) as WebPanel;
			if (wizardPanel == null)
			{
				// The position points at the WizardMainPanel property, so the warning is tied to
				// the setting that holds the bad reference.
				output.Add(new OutputError(string.Format(Messages.WPB_MissingReferenceMessage, Part.KBObject.Name, WizardMainPanel), MessageLevel.Warning,
					new FormDesignerPosition(this, "WizardMainPanel")));
				return false;
			}

			//Find the form in the wizard main panel
			FormDesignerPart secureLayoutFormPart = wizardPanel.Parts.Get<FormDesignerPart>();
			// The panel exists but has no form designer part, or the part has no root node, so its
			// wizard structure cannot be inspected.
			if (secureLayoutFormPart == null || secureLayoutFormPart.Root == null)
			{
				output.Add(new OutputError(string.Format(Messages.WPB_MissingReferenceMessage, Part.KBObject.Name, wizardPanel.Name), MessageLevel.Warning,
					new FormDesignerPosition(this, "WizardMainPanel")));
				// This second warning has no designer position. It names the wizard panel, the
				// property and this panel, and describes the link that the wizard side lacks.
				output.Add(new OutputError(string.Format(Messages.WPB_MissingWizardReferenceMessage, wizardPanel.Name, "WizardMainPanel", Part.KBObject.Name), MessageLevel.Warning));
				return false;
			}
			// The root may be some other node type, in which case the as-cast yields null.
			WebFormNode wizardFormNode = secureLayoutFormPart.Root as WebFormNode;

			// When the root is not a WebFormNode, nothing more can be checked, and the reference
			// counts as valid with no message.
			if (wizardFormNode == null)
				return true;

			// The direct cast lets null through to the check below. A non-null result of a
			// different node type would throw InvalidCastException.
			WizardMainNode wizardMainNode = (WizardMainNode)wizardFormNode.GetWizardMainNode();
			if (wizardMainNode == null)
			{
                // The wizard panel's form has no wizard main node, so it cannot list this panel.
                // The same pair of messages is reported as for a missing form part.
                output.Add(new OutputError(string.Format(Messages.WPB_BadReferenceMessage, Part.KBObject.Name, wizardPanel.Name), MessageLevel.Warning,
					new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(string.Format(Messages.WPB_MissingWizardReferenceMessage, wizardPanel.Name, "WizardMainPanel", Part.KBObject.Name), MessageLevel.Warning));
				return false;
			}

			// This panel must appear among the wizard's related panels. If it is missing, both
			// messages are raised at Error level instead of Warning.
			if (wizardMainNode.GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel) == false)
			{
                output.Add(new OutputError(string.Format(Messages.WPB_BadReferenceMessage, Part.KBObject.Name, wizardPanel.Name), MessageLevel.Error,
					new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(string.Format(Messages.WPB_MissingWizardReferenceMessage, wizardPanel.Name, "WizardMainPanel", Part.KBObject.Name), MessageLevel.Error));
			}

			// The method still returns true after the Error messages above. A false result
			// therefore means only that the wizard structure could not be reached, not that this
			// panel is missing from its list.
			return true;
		}

		// Deprecated multirow code is generated when the flag asks for it or when smooth UX is
		// off. For example, flag false with HasSmoothUX() true gives false, while flag false with
		// HasSmoothUX() false gives true.
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			return UseDeprecatedMultirowLogic || !HasSmoothUX();
		}

		#region Security

        protected bool HasSecurity()
        {
            // A single non-empty name is enough to turn security on. For example, only
            // TransactionName set gives true, while all three null or empty gives false.
            return !string.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName);
        }

		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
            // Without any of the three names, nothing is written here, and the generated object
            // code runs without an authorization check.
            if (HasSecurity())
			{
				// Names are written as !"..." literals, and StandardActivityType is appended as a
				// member of the SELDAZOStandardActivityType domain. An empty name yields !"".
				// &PgmName identifies the calling program to the check.
				NodeGenUtils.AppendCodeAndNewLine(sb, String.Concat("If (SELDAZOIsAuthorizedActivityName.Udp(!\"", EntityName, "\",!\"", TransactionName, "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"", ActivityName, "\" , &PgmName) = False)"));

				// The activity log call reuses the exact argument list of the authorization test:
				// entity, transaction, activity type, activity name and &PgmName.
				string activityLogCheck = string.Concat(CommonPartNames.ACTIVITYLOG_CHECK_CALL, "( !\"", EntityName, "\", !\"", TransactionName, "\", SELDAZOStandardActivityType.", StandardActivityType, ", !\"", ActivityName, "\", &PgmName)");
				// The log class, value, default items, items and the node's object name go to the
				// helper together with the prepared call text. The helper then appends its lines
				// to the same builder.
				ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.ObjectName, activityLogCheck, sb);

				// This call sits in the branch taken when the authorization test returns False. It
				// gets the same arguments as the test, so it reports the same activity that was
				// refused.
				string checkEntity = string.Concat("SELDAZONotAuthorized.Call(!\"", EntityName, "\", !\"", TransactionName, "\", SELDAZOStandardActivityType.", StandardActivityType, ", !\"", ActivityName, "\", &PgmName)");
				NodeGenUtils.AppendCodeAndNewLine(sb, checkEntity);

				// The Else is left open on purpose. Whatever the caller appends next becomes the
				// authorized branch, until AppendEndObjectSecurityCode writes the matching EndIf.
				NodeGenUtils.AppendCodeAndNewLine(sb, "Else");
			}
		}

		// Call this only after the object's body has been appended following
		// AppendStartObjectSecurityCode. It writes the EndIf that closes the If/Else opened there.
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
            // The same HasSecurity test as the start method decides whether the EndIf is written.
            // An EndIf is emitted only when an If was opened, provided the names have not changed
            // in between.
            if (HasSecurity())
				NodeGenUtils.AppendCodeAndNewLine(sb, "EndIf");
		}
        #endregion //Security
	}
}
