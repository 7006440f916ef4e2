/*
 * Adds two jobs to the WebFormNode designer root: checking the panel named by the WizardMainPanel
 * property, and wrapping generated start code in an authorization check. ValidateWizardReferences
 * looks up that panel, requires it to have a form designer part with a node, and, when its root
 * node is a WebFormNode, requires a wizard node that lists this object among its related panels.
 * Broken references add errors and return false, while an unlisted panel only adds warnings.
 * AppendStartObjectSecurityCode opens an If/Else that AppendEndObjectSecurityCode closes, so
 * generated code placed between the two calls runs only in the authorized branch.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes below declare the standard variables, controls and events generated for every
	// web form. In names such as "SELDAZOFilterValuesSDT_{InternalName}", the placeholder gives
	// one variable per node.
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Class, "ActivityList", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Module, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Module, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Module, "TrnContextAtt", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Class, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Module, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Module, "LineSeparatorControlsListItem", true)]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Class, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Module, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Class, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Module, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Module, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Module, "WizardItemInCollection", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Module, "SavedGridView", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Module, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Module, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Module, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Module, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Module, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Class, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Module, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Module, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Module, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Module, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Module, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Class, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Class, "ConfirmationSubId", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Class, "ControlsList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Module, "ConfirmMessage", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Module, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Module, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Module, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Module, "GridConfiguration", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Module, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Module, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Module, "PopOverControlsItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Module, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Module, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Module, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Module, "FoundColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Module, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Module, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Module, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Call, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Call, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.Call, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Call, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{		
		/// <summary>
		/// Returns false only when the referenced panel has no designer part or node, or when its
		/// WebFormNode root has no wizard node. A missing entry in the wizard's related-panel list
		/// adds warnings but still returns true. If the root node is not a WebFormNode, no further
		/// checks run and the result is true.
		/// </summary>
		private bool ValidateWizardReferences(OutputMessages output)
		{
			// WizardMainPanel is used as the key into the node's property collection, and the
			// descriptor's Value holds the panel the user picked.
			SELDAZOPropertyDescriptor seldaZoPropertyDescriptor = base.SELDAZOProperties[WizardMainPanel];
			WebPanel panel = seldaZoPropertyDescriptor.Value as WebPanel;

			// Both qualified names only fill the placeholders of the messages below: objectName is
			// the object being validated and panelName is the referenced wizard panel.
			string panelName = panel.QualifiedName.ToString();
			string objectName = Part.KBObject.QualifiedName.ToString();

			var formDesignerPart = panel.Parts.Get<FormDesignerPart>();
			// Either a missing part or a part without a node makes the reference unusable. Two
			// messages are added: one tied to the WizardMainPanel property through
			// FormDesignerPosition, and a general invalid-property-value error.
			if (formDesignerPart == null || formDesignerPart.Node == null)
			{
				output.Add(new OutputError(String.Format(Messages.WizardInvalidDesignerPart, objectName, panelName), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
				output.Add(new OutputError(String.Format(Messages.InvalidPropertyValue, panelName, "WizardMainPanel", objectName), MessageLevel.Error));
				return false;
			}

			// The pattern match both tests and casts the root node; any other root type skips the
			// wizard checks.
			if (formDesignerPart.RootNode is WebFormNode wizardMainPanelNode)
			{
				// A WebFormNode root without a wizard node is not a wizard main panel, so the
				// reference is rejected with the same pair of messages as above.
				if (wizardMainPanelNode.WizardNode == null)
				{
					output.Add(new OutputError(String.Format(Messages.WizardInvalidChildReference, objectName, panelName), MessageLevel.Error, new FormDesignerPosition(this, "WizardMainPanel")));
					output.Add(new OutputError(String.Format(Messages.InvalidPropertyValue, panelName, "WizardMainPanel", objectName), MessageLevel.Error));
					return false;
				}

				// Checks the reverse link: the main panel's wizard must list this object among its
				// related panels. A one-way reference is reported but tolerated.
				if (!((WizardMainNode)wizardMainPanelNode.WizardNode).GetWizardRelatedPanels().Contains(Part.KBObject as WebPanel))
				{
					// These use MessageLevel.Warning and do not return, so validation still ends
					// with true.
					output.Add(new OutputError(String.Format(Messages.WizardInvalidChildReference, objectName, panelName), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
					output.Add(new OutputError(String.Format(Messages.InvalidPropertyValue, panelName, "WizardMainPanel", objectName), MessageLevel.Warning));
				}
			}
			return true;
		}

		/// <summary>
		/// True when the deprecated flag is set or the node lacks smooth UX. For example, a flag of
		/// false with HasSmoothUX() false still gives true; only a false flag together with smooth
		/// UX gives false.
		/// </summary>
		public bool ShouldGenerateDeprecatedMultirowLogic() => UseDeprecatedMultirowLogic || !this.HasSmoothUX();

		/// <summary>
		/// Emits nothing unless Security is set. Otherwise it writes "If (&lt;check&gt; = False)",
		/// the activity-log lines, the not-authorized call and "Else", and leaves the If open. The
		/// caller must append the authorized code next and then call AppendEndObjectSecurityCode,
		/// or the generated source is left with an unclosed If.
		/// </summary>
		protected void AppendStartObjectSecurityCode(StringBuilder sb)
		{
			if (Security)
			{
				// This builds the authorization call text from
				// SELDAZOIsAuthorizedActivityFunctionName. It is used by the If below and by the
				// activity log helper, so the logged expression matches the generated check.
				string expression = String.Format("{0}( !\"{1}\", !\"{2}\", SELDAZOStandardActivityType.{3}, !\"{4}\", &PgmName)", SELDAZOIsAuthorizedActivityFunctionName, EntityName, TransactionName, StandardActivityType, ActivityName);

				// The branch opened here is the unauthorized path; comparing with False puts the
				// denial first.
				sb.AppendInstruction(String.Format("If ({0} = False)", expression));
				// Logging is written inside the unauthorized branch before the denial call and
				// receives the same expression text, so the log reflects the failed check.
				LayoutGenHelper.AppendSELDAZOActivityLogInfo(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, expression, sb);
				// The denial call takes the same four values and &PgmName as the check, minus the
				// function name, so both refer to the same activity.
				sb.AppendInstruction(String.Format("SELDAZONotAuthorized.Call(!\"{0}\", !\"{1}\", SELDAZOStandardActivityType.{2}, !\"{3}\", &PgmName)", EntityName, TransactionName, StandardActivityType, ActivityName));
				// Everything the caller appends after this line becomes the authorized branch,
				// until the EndIf is written.
				sb.AppendInstruction("Else");
			}
		}

		/// <summary>
		/// Closes the If opened by AppendStartObjectSecurityCode. It tests Security just as the
		/// start method does, so when Security is false neither method writes anything and the
		/// wrapped code is emitted without a check.
		/// </summary>
		protected void AppendEndObjectSecurityCode(StringBuilder sb)
		{
			if (Security)
			{
				// Written only when Security is true, so it matches the If and Else that the start
				// method wrote under the same condition.
				sb.AppendInstruction("EndIf");
			}
		}
	}
}
