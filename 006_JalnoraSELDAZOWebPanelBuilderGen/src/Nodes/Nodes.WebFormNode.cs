using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Root node of the designer tree. The ControlDef, MethodDef and VariableDef attributes declare
	// the controls, events and variables the generated page may reference. The names containing
	// {InternalName} are expanded per node, so several filter variables can coexist.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Instance, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Instance, "LineSeparatorUserControl")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Instance, "K2BT_ConfirmDialog")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Instance, "PopOver_WC")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Instance, "K2BT_ModalWindowComponent")]
	[ControlDef("ModalWindow",ControlType_Enum.Control, ControlVisibilityType_Enum.Instance,"K2BT_ModalWindow")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container",ControlType_Enum.Control,ControlVisibilityType_Enum.Instance,"Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection",ControlType_Enum.Control,ControlVisibilityType_Enum.Instance,"PopOver_Section")]
	[ControlDef("PopOverUserControlName",ControlType_Enum.Control,ControlVisibilityType_Enum.Instance,"PopOver_UC")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "'ConfirmNo'")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "'ConfirmYes'")]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage")]
	[VariableDef("PopOverControlsSDT",VariableVisibilityType_Enum.Internal, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem",VariableVisibilityType_Enum.Internal, "PopOverControlsItem")]
	[VariableDef("ContextualHelpControlsList",VariableVisibilityType_Enum.Private,"ControlsList")]
	[VariableDef("ContextualHelpControlsListItem",VariableVisibilityType_Enum.Internal,"ControlsListItem")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ConfirmationSubId",VariableVisibilityType_Enum.Private,"ConfirmationSubId")]
	[VariableDef("ActivityList",VariableVisibilityType_Enum.Private,"ActivityList")]
	[VariableDef("ActivityListItem",VariableVisibilityType_Enum.Private,"ActivityListItem")]
	[VariableDef("ConfirmationRequired",VariableVisibilityType_Enum.Internal,"ConfirmationRequired")]
	[VariableDef("InCollection",VariableVisibilityType_Enum.Private,"InCollection")]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("Message",VariableVisibilityType_Enum.Internal,"Message", false)]
	[VariableDef("MultiRowCurrentIndex",VariableVisibilityType_Enum.Private,"MultiRowCurrentIndex")]
	[VariableDef("LineSeparatorControlsList",VariableVisibilityType_Enum.Private,"LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem",VariableVisibilityType_Enum.Internal,"LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal,"GridColumn")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal,"ModalWindowOrigin")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
		{
			// Stand-alone Action nodes and Actions groups are initialized separately, each for the
			// Refresh event; the output order is all single actions first, then the groups.
			foreach (IInitialize action in SelectElements<IInitialize>(".//Action"))
			{
				sb.AppendLine(action.Initialize("", Event_Type.Refresh, null, null));
			}
			foreach (IInitialize iInit in SelectElements<IInitialize>(".//Actions"))
			{
				sb.AppendLine(iInit.Initialize("", Event_Type.Refresh, null, null));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void InitializeConditionalConfirm(StringBuilder sb)
		{
			// Nothing is emitted when no action uses conditional confirmation, because the
			// variables named here are only needed in that case.
			if (HasConditionalConfirm())
			{
				// Confirmation starts as not required on each pass, so a pending confirmation is
				// not carried into the next request.
				sb.AppendLine("&" + this.ConfirmationRequired + " = False");
				// The WebPanel generator shows confirmation through the dialog control, so the
				// ConfirmationSubId visibility is set only for the other generators.
				if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
				{
					sb.AppendLine("&" + this.ConfirmationSubId + ".Visible = False");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			// The ConfirmYes and ConfirmNo events are produced only for the WebDesign generator,
			// and the dialog OK and Cancel events only for WebPanel, so each generator gets
			// exactly one pair of confirm handlers sharing the same body.
			if (WebFormGenerator != WebFormGenerators_Enum.WebDesign)
			{
				return null;
			}
			return GenerateConfirmOKEventContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmDialogOK")]
		public string GenerateConfirmDialogOKEvent()
		{
			// Only the WebPanel generator uses the K2BT_ConfirmDialog control events; other
			// generators get null here.
			if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
			{
				return null;
			}
			return GenerateConfirmOKEventContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConfirmOKEventContents()
		{
			// Only actions whose Confirm attribute is "Conditional" get a branch here; if none
			// exist the event body is null rather than an empty Do Case block.
			IEnumerable<ActionNode> actions = from p in SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]")
			                                  	select p;
			if (actions.Any<ActionNode>())
			{
				StringBuilder sb = new StringBuilder();
				// The dialog is hidden before dispatching, so the chosen action runs with the
				// confirmation closed.
				sb.AppendLine(this.ConditionalConfirmDialog + ".Visible = False");
				sb.AppendLine("Do Case");
				foreach (ActionNode actionNode in actions.OfType<ActionNode>())
				{
					// Each branch matches the ConfirmationSubId variable against the action's
					// UserSub, so the sub name stored when confirmation was requested must equal
					// UserSub exactly or no branch runs.
					sb.AppendLine("Case &" + this.ConfirmationSubId + " = !\"" + actionNode.UserSub + "\"");
					// An action with a SetRowPosition sub calls that sub instead of its UserSub,
					// so the row-positioning sub is responsible for continuing the action.
					if (actionNode.SetRowPosition != "")
						sb.AppendLine("Do " + actionNode.SetRowPosition);
					else
					{
						// The blank line separates the Case line from whatever GetDetailedSubType
						// appends, which may be nothing.
						sb.AppendLine();
						this.GetDetailedSubType(actionNode.EnsureCanGetConfirmationSubType, actionNode.Method, actionNode.WindowSignature, actionNode.UserActionAlias, sb);
						sb.AppendLine("Do " + actionNode.UserSub);
					}
				}
				sb.AppendLine("EndCase");
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			// Mirrors GenerateConfirmYesEvent: only WebDesign gets the 'ConfirmNo' event body.
			if (WebFormGenerator != WebFormGenerators_Enum.WebDesign)
			{
				return null;
			}
			return GenerateConfirmCancelEventContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementerAttribute("ConfirmDialogCancel")]
		public string GenerateConfirmDialogCancelEvent()
		{
			// Mirrors GenerateConfirmDialogOKEvent: only WebPanel gets the dialog cancel body.
			if (WebFormGenerator != WebFormGenerators_Enum.WebPanel)
			{
				return null;
			}
			return GenerateConfirmCancelEventContents();
		}
	}
}
