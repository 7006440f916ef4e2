/*
 * Declares, through attributes on the partial WebFormNode class, the variables, methods and
 * controls that a generated web form uses, and produces source text for the Yes and No events of a
 * conditional confirmation dialog and for three user subroutine bodies. GenerateConfirmYesEvent
 * and GenerateConfirmNoEvent both select descendant Action nodes whose Confirm attribute is
 * "Conditional". Both build a Do Case block that compares the variable named by
 * GetConfirmationSubId with each action's UserSub. Either method returns null instead of text when
 * it finds nothing to generate. The subroutine generators are static and return fixed comment
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ModuleUDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.Common.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Variables
	// Each VariableDef names a variable the node contributes to the form, and each MethodDef or
	// ControlDef below ties a logical name to the generated event, subroutine or control name. The
	// logical names are what the BaseDesignerNodeMethodImplementer attributes further down refer
	// to. Names that contain {InternalName} are templates rather than fixed names.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Helper, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Helper, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Helper, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Helper, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Helper, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Helper, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Helper, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Helper, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Helper, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Helper, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Helper, "PopOverSelectedUrl", true)]
	#endregion
	#region Methods
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	#endregion
	#region Variables
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Helper, "ModalEventProgramName", true)]
	#endregion
	#region Methods
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
	#endregion
	#region Variables
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Helper, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Helper, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Helper, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Helper, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Helper, "ModalWindowOrigin", true)]
	#endregion
	#region Methods
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	#endregion
	#region Variables
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Helper, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Helper, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Helper, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Helper, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Helper, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Helper, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Helper, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Helper, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Helper, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Helper, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Helper, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Helper, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Helper, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Helper, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Helper, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Helper, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Helper, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Helper, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Helper, "GridStateKey", true)]
	#endregion
	#region Methods
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	#endregion
	#region Controls
	[ControlDef("ModalWebComponent", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "K2BT_ModalWindowComponent", defaultToGivenName: true)]
	#endregion
	#region Node
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    #region Controls
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "TableConditionalConfirm", defaultToGivenName: true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "ContextHelpUserControl", defaultToGivenName: true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "LineSeparatorUserControl", defaultToGivenName: true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "PopOver_Section", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "Table_LineSeparator_ContextHelp_Container", defaultToGivenName:true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "PopOver_UC", defaultToGivenName: true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "K2BT_ModalWindow", defaultToGivenName: true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "PopOver_WC", defaultToGivenName: true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "I_ButtonConfirmNo", defaultToGivenName: true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "I_ButtonConfirmYes", defaultToGivenName: true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "Confirm_Hidden_ActionsTable", defaultToGivenName: true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Helper, ControlVisibilityType_Enum.Helper, "Section_CondConf_Dialog_Inner", true)]
    #endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	#endregion
	{
		#region Methods
		// The logical name "ConfirmYes" matches the MethodDef on the class, which maps it to the
		// public event 'ConfirmYes'.
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			StringBuilder sb = new StringBuilder();
			// Hiding the confirmation table comes first, so the dialog closes whichever Case
			// branch then runs.
			sb.AppendFormatLine("{0}.Visible = False", this.TableConditionalConfirm());
			sb.AppendLine("\r\nDo Case");
			// Records whether any conditional action exists. The Do Case and EndCase text is built
			// in every case but is only returned when this becomes true.
			bool confirmRulesFound = false;

			// The leading .// makes the XPath match Action elements at any depth below this node,
			// not only direct children. The attribute value must be exactly "Conditional".
			foreach (ActionNode action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
			{
				// Each conditional action gets one Case branch keyed on its UserSub. For example,
				// two conditional actions produce two Case lines, and at runtime only the one
				// whose UserSub equals the sub id variable runs.
				sb.AppendFormatLine("\r\n\tCase &{0} = !\"{1}\"", this.GetConfirmationSubId(), action.UserSub);

				// Actions that report GenerateRefreshPage get a branch that only calls their
				// SetRowPosition subroutine. Those actions skip both the conditional confirmation
				// text and the direct call to UserSub.
				if (action.GenerateRefreshPage())
				{
					sb.AppendFormatLine("\r\n\t\tDo {0}", action.SetRowPosition);
				}
				else
				{
					sb.AppendLine();
					// The action writes its own confirmation code into the shared builder before
					// the call to its subroutine. This order means that code is placed ahead of
					// the Do line in the generated branch.
					action.GenerateConditionalConfirmation(sb);
					sb.AppendFormatLine("\t\tDo {0}", action.UserSub);
				}
				confirmRulesFound = true;
			}
			// EndCase is appended even when the loop found nothing, which is harmless because that
			// text is then discarded.
			sb.AppendLine("\r\nEndCase");

			if (confirmRulesFound)
			{
				return sb.ToString();
			}
			else
			{
				// Null rather than an empty string tells the caller there is no ConfirmYes event
				// body to emit.
				return null;
			}
		}

		// The logical name "ConfirmNo" matches the MethodDef that maps it to the public event
		// 'ConfirmNo'.
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			StringBuilder sb = new StringBuilder();

			// This selection is narrower than the one in the Yes event. An action must also have
			// GenerateConfirmNoSubroutine set to exactly "True" to get a branch that calls its
			// ConfirmNo subroutine.
			IEnumerable<BaseDesignerNode> conditionalActions = SelectElements(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");

            // The Do Case block is written only when at least one action opts in, so no empty Case
            // construct is generated.
            if (conditionalActions.Any())
            {
				sb.AppendLine("Do Case");

				foreach (ActionNode action in conditionalActions)
				{
					// Same key as in the Yes event: the branch fires when the sub id variable
					// holds this action's UserSub, and it then calls the action's ConfirmNo
					// subroutine.
					sb.AppendLine("Case &" + this.GetConfirmationSubId() + " = !\"" + action.UserSub + "\"");
					sb.AppendLine("Do " + action.ConfirmNo);
				}
				sb.AppendLine("EndCase");
			}

			// After any ConfirmNo branch, the generated code sets the sub id variable to an empty
			// string and then hides the confirmation table. These two lines are appended whether
			// or not any action opted in.
			sb.AppendLine("&" + this.GetConfirmationSubId() + " = \"\"");
			sb.AppendLine(this.TableConditionalConfirm() + ".Visible = False");

			// Whether text is returned depends on HasConditionalConfirm, not on
			// conditionalActions. For example, if there is one conditional action without
			// GenerateConfirmNoSubroutine, the result still contains the reset and hide lines but
			// no Do Case.
			if (HasConditionalConfirm())
			{
				return sb.ToString();
			}
			else
			{
				// Null means no ConfirmNo event is generated at all, just as in the Yes event.
				return null;
			}
		}
		#endregion

		#region Subroutines
		// The three static generators return a single comment line as the initial body of the
		// 'U_RefreshPage', 'U_StartPage' and 'U_OpenPage' subroutines named in the MethodDef
		// attributes. They read no node state.
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}
		// Pairs with the StartPage MethodDef, which maps to the 'U_StartPage' subroutine.
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}
		// Pairs with the OpenPage MethodDef, which maps to the 'U_OpenPage' subroutine.
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}
		#endregion
	}
}
