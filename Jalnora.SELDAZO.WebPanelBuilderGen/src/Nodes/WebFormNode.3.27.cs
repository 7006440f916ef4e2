/*
 * Declares the controls, variables and events that the WebForm designer root node contributes to a
 * generated web panel, and adds checks and code emitters used while generating it.
 * ValidateWizardReferences follows the WizardMainPanel property to another web panel, inspects
 * that panel's WebFormNode root, and writes warnings or errors to the given output.
 * ShouldGenerateDeprecatedMultirowLogic picks between two multirow grid code paths.
 * AppendStartObjectSecurityCode and AppendEndObjectSecurityCode work as a pair: the first opens an
 * If/Else in the generated source and the second closes it. Code appended between the two calls
 * becomes the branch that runs when the activity is authorized.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.ObjectReferencesEditor;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.FileSystem;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.GXplorer.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Clients;
using Artech.Genexus.Common.Links;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.Layout.AbstractControls;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ActivityLogging;
using Jalnora.SELDAZO.Common.Helpers.Configuration;
using Jalnora.SELDAZO.Common.Helpers.GeneXus;
using Jalnora.SELDAZO.Common.Helpers.Properties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using static Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Definitions
	// Each ControlDef registers a private standard control under a key, together with the name it
	// gets in the generated form. The VariableDef and MethodDefAttribute entries below do the same
	// for variables and events. The three filter variables carry an {InternalName} placeholder in
	// their generated names.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicRO, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PublicRO, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.PublicRO, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PublicRO, "Message", false)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicRO, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicRO, "ServerNowVariable", true)]

	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicRO, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicRO, "GridStateKey", true)]

	// Form State
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]

	// Activity Log
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]

	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicRO, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicRO, "ConfirmMessage", true)]

	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]

	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicRO, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicRO, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]

	// ContextualHelp Shared Data
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicRO, "ControlsListItem", true)]

	[VariableDef("WizardData", VariableVisibilityType_Enum.PublicRO, "WizardData", true)]

	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicRO, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicRO, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PublicRO, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PublicRO, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicRO, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PublicRO, "GridColumn", true)]

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicRO, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PublicRO, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PublicRO, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicRO, "FoundColumn", true)]

	//Wizard
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicRO, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PublicRO, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicRO, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicRO, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicRO, "WizardItemInCollection", true)]

	// WebPanel PopOver controls & url
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PublicRO, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PublicRO, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PublicRO, "PopOverSelectedUrl", true)]

	// WebPanel generator
	[MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRO, "Start", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRO, "Refresh", false)]

	[MethodDefAttribute("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]

	// PopOver generator

	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRO, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateRO, "PopOver_UC.ClearComponent", true)]

	// Custom wizard generator
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]

	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
	IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
	INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
	IPopOverGenerator, IForm
	{
		// Custom wizard
		private bool ValidateWizardReferences(OutputMessages output)
		{
			// The checks run in order and stop at the first structural failure, returning false.
			// Each message is positioned on this node's WizardMainPanel property where a
			// FormDesignerPosition is given. A true result can still come with errors in output,
			// because the final membership check does not return false.
			WebPanel wizardMainPanel;

			// The "as" cast yields null both when the reference does not resolve and when it
			// resolves to an object that is not a WebPanel, so the next check covers both cases.
			wizardMainPanel = KBObject.Get(Model, WizardMainPanel) as WebPanel;

			if (wizardMainPanel == null)
			{
				// An unusable reference is reported only as a Warning, but validation stops here
				// because none of the later checks can run without a panel.
				output.AddError(new OutputError(string.Format(Messages.KBInvalidWizardMainPanelReference_Error, Convert.ToString(WizardMainPanel), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
				return false;
			}

			// The referenced panel must itself be built with the form designer; its designer part
			// and document hold the root node read below.
			FormDesignerPart webFormPart = wizardMainPanel.Parts.Get<FormDesignerPart>();

			// Two messages are added here: one positioned on the property and a second,
			// unpositioned one naming the referenced panel as an invalid reference.
			if (webFormPart == null || webFormPart.Document == null)
			{
				output.AddError(new OutputError(string.Format(Messages.KBWrongCustomWizardMainPanel_Error, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
				output.AddError(new OutputError(string.Format(Messages.KBInvalidWizardMainPanelReference_Error, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Warning));
				return false;
			}

			// If the referenced panel's root is some other node type, the cast gives null and the
			// method returns true without checking the wizard relationship.
			WebFormNode node = webFormPart.RootNode as WebFormNode;

			if (node == null)
				return true;

			// A null WizardMainNode means the referenced panel is not set up as a custom wizard
			// main panel, so it cannot list this panel as one of its steps.
			if (node.WizardMainNode == null)
			{
				output.AddError(new OutputError(string.Format(Messages.KBNotCustomWizardMainPanel_Error, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
				output.AddError(new OutputError(string.Format(Messages.KBInvalidWizardMainPanelReference_Error, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Warning));
				return false;
			}

			// This panel must appear among the panels the main wizard node reports as related. For
			// example, if the main panel lists steps A and B and this panel is C, both messages
			// below are added at Error level. Unlike the earlier checks, this one does not return
			// false.
			if (!node.WizardMainNode.GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel))
			{
				output.AddError(new OutputError(string.Format(Messages.KBNotCustomWizardMainPanel_Error, Part.KBObject.QualifiedName.ToString(), wizardMainPanel.QualifiedName.ToString()), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
				output.AddError(new OutputError(string.Format(Messages.KBInvalidWizardMainPanelReference_Error, wizardMainPanel.QualifiedName.ToString(), "WizardMainPanel", Part.KBObject.QualifiedName.ToString()), MessageLevel.Error));
			}
			return true;
		}

		// Multi row grid
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			// The deprecated logic is chosen when the flag is set or when the node lacks smooth
			// UX. For example, flag false and HasSmoothUX false gives true; only flag false with
			// HasSmoothUX true gives false.
			return UseDeprecatedMultirowLogic || !this.HasSmoothUX();
		}

		protected bool HasSecurity()
		{
			// Any one of the three names being non-empty is enough. For example, only EntityName
			// "Customer" set gives true, and all three empty gives false, in which case no
			// authorization wrapper is emitted.
			return !string.IsNullOrEmpty(this.ActivityName) || !string.IsNullOrEmpty(this.TransactionName) || !string.IsNullOrEmpty(this.EntityName);
		}

		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
			// When HasSecurity is false nothing is appended, and AppendEndObjectSecurityCode also
			// appends nothing, so the generated code stays balanced.
			if (this.HasSecurity())
			{
				// The three names are emitted as untranslatable literals (!"..."), and empty names
				// still appear as empty literals. StandardActivityType is appended as a member of
				// SELDAZOStandardActivityType, so it must hold a valid member name of that
				// enumeration. For example, EntityName "Customer" with TransactionName empty
				// produces !"Customer",!"".
				sb.AppendLine("If (SELDAZOIsAuthorizedActivityName.Udp(!\"" + EntityName + "\",!\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\" , &PgmName) = False)");

				// The same four arguments plus &PgmName are built again as an expression string
				// headed by the ControlGenerator variable constant. That string goes to the
				// activity log generator as its condition, not as emitted control flow.
				string visibilityCondition = ControlGenerator.VARIABLE_SELDAZOIsAuthorizedActivityName + "( !\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)";
				// The activity log lines are appended after the If line, so they fall inside the
				// unauthorized branch.
				ControlGenerator.GenerateActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityLogItemSelected, visibilityCondition, sb);
				// The not-authorized call runs with the same arguments as the check, after the
				// activity log lines. The Else that follows starts the authorized branch, which
				// the caller fills with its own code.
				sb.AppendLine("SELDAZONotAuthorized.Call(!\"" + EntityName + "\", !\"" + TransactionName + "\", SELDAZOStandardActivityType." + StandardActivityType + ", !\"" + ActivityName + "\", &PgmName)");
				sb.AppendLine("Else");
			}
		}

		// This closes the If opened by AppendStartObjectSecurityCode and must be called after it
		// with the same property values. Both methods test HasSecurity, so EndIf is emitted
		// exactly when the If and Else were.
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
			if (this.HasSecurity())
			{
				sb.AppendLine("EndIf");
			}
		}
	}
}
