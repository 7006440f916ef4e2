/*
 * Declares, through attributes on the partial WebFormNode class, the variables, controls and
 * methods a WebForm node contributes, and builds source text for some of those methods. Three
 * static implementers, each linked by BaseDesignerNodeMethodImplementer to a MethodDef key, return
 * fixed text and read no node state. GenerateConfirmCancelEventContents queries the node's Action
 * descendants and its wizard node to build event text. That text runs the ConfirmNo subroutine of
 * whichever action or wizard set the pending confirmation id, then clears the id and hides the
 * dialog. All output is assembled as plain strings, so callers receive text to place into
 * generated code rather than a structured object.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Windows.Forms;


using Jalnora.Architecture.Common.Errors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Helper;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Structure.Dependencies;
using Jalnora.Common.Properties;
using Jalnora.Common.Providers.DependencySearch;
using Jalnora.Common.Serialization;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Layout.SD.Layout;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Services;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Formulas.Ast;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Markers;
using Jalnora.Udm.Framework.DataTypes;
using API = Jalnora.Udm.Framework.API;

using SELDAZOFlowchart.Nodes;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.DeveloperMenu;
using Jalnora.SELDAZO.Common.Helpers.HistoryConfiguration;
using Jalnora.SELDAZO.Common.Helpers.Properties;
using Jalnora.SELDAZO.Common.Helpers.PublicAPI;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Logging;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Providers.Navigation;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Wizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlsInteraction;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlsInteraction.Forecast;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IL;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Valid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Providers;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectTranslator.Common;

using Jalnora.Genexus.Common.Helpers.Expressions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute registers one element with the designer: NodeDefinition names the node type
	// WebForm and its icon resource, VariableDef declares variables, ControlDef declares controls,
	// and MethodDef declares events and user subroutines. The third argument is a separate name
	// that need not equal the key, as StepCompleted with WizardStepCompleted,
	// ContextualHelpControlsList with ControlsList, or ModalWindow with K2BT_ModalWindow show.
	// Some names contain an {InternalName} placeholder instead of a fixed name. A few VariableDef
	// entries pass only the key. The implementer attributes below reuse the MethodDef keys
	// StartPage, OpenPage and RefreshPage exactly.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Development, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Development, "AttributeName", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Development, "FoundColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Development, "GridColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Development, "GridConfiguration", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Development, "SavedGridView", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Development, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Development, "CurrentColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Development, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Development, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Development, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Development, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Development, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Generation, "ConfirmationSubId", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Development, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Development, "WizardItemInCollection", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Development, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Development, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Development, "WizardStepCompleted", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Development, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Development, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Development, "ModalEventReturnValues", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Development, "ConfirmMessage", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Development, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Development, "ServerDateVariable", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Generation, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Development, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Generation, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Development, "LineSeparatorControlsListItem", true)]
	[VariableDef("Guid")]
	[VariableDef("Session")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Development, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Development, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Generation, "GridState", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Development, "PopOverSelectedUrl", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Development, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Development, "PopOverControlsItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Generation, "MultiRowCurrentIndex", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Development, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Development, "Window", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Development, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Development, "TrnContextAtt", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Development, "HttpRequest", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Generation, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Generation, "ActivityListItem", true)]
	[VariableDef("OutFile")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Generation, "InCollection", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generation, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generation, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generation, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generation, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generation, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generation, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generation, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generation, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Generation, "PopOver_Section", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.UserPublic, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.UserPublic, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.UserPublic, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.UserPublic, "'U_RefreshPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Implicit, "'ConfirmYes'", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Generate Methods

		// Supplies the default body for the StartPage user method, declared above with the
		// generated name 'U_StartPage'. The method is static because it reads no node state, so
		// every call returns the same text.
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			// The returned text starts with "//", so the default body is a single comment line and
			// contains no statements.
			return "// This Method Will Be Invoked every Page Load";
		}

        // Supplies the default body for the OpenPage user method ('U_OpenPage'). Like the other
        // two implementers, it returns constant text.
        [BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}

        // Supplies the default body for the RefreshPage user method ('U_RefreshPage'). Its text
        // describes a postback, while OpenPage describes a run on page load only once and
        // StartPage a run on every page load.
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}

		// Builds the text of the confirm-cancel event. The result is null when the form has no
		// conditional confirmation. Otherwise it is a block of lines that may open with a dispatch
		// on the pending confirmation id and always ends with two reset lines.
		private string GenerateConfirmCancelEventContents()
		{
			// The result is null, not empty text, when there is no conditional confirmation, so
			// nothing below runs and no reset lines are produced.
			if (!this.HasConditionalConfirm())
				return null;
			StringBuilder sb = new StringBuilder();
			// The leading ".//" selects Action descendants at any depth. Only actions with both
			// Confirm="Conditional" and GenerateConfirmNoSubroutine="True" get a branch. Actions
			// that confirm another way, or do not ask for a ConfirmNo subroutine, are left out.
			IEnumerable<ActionNode> actions = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
			// The Do Case block is written only when at least one branch will exist, so an empty
			// Do Case/EndCase pair is never emitted. Either a matching action or a wizard with a
			// ConfirmNo subroutine is enough.
			if (actions.Any() || this.HasWizardWithConfirmNo())
			{
				sb.AppendLine("Do Case");
				foreach (ActionNode node in actions)
				{
					// Each action branch compares the pending id with the action's UserSub. For
					// example, with UserSub "Delete" and ConfirmNo "Delete_No", this pair emits
					// Case &<ConfirmationSubId> = !"Delete" followed by Do Delete_No. The value of
					// ConfirmationSubId is concatenated where <ConfirmationSubId> appears.
					sb.AppendLine("Case &" + ConfirmationSubId + " = !\"" + node.UserSub + "\"");
					sb.AppendLine("Do " + node.ConfirmNo);
				}
				// The check is repeated because the outer condition also passes when only actions
				// match. The wizard branch is always the last case and is keyed by FinishSub
				// instead of a UserSub.
				if (this.HasWizardWithConfirmNo())
				{
					// The wizard node is fetched only inside this check, so forms without a wizard
					// ConfirmNo never trigger the lookup.
					WizardMainNode wizardNode = GetWizardMainNode();
					sb.AppendLine("Case &" + ConfirmationSubId + " = !\"" + wizardNode.FinishSub + "\"");
					sb.AppendLine("Do " + wizardNode.ConfirmNo);
				}
				// EndCase closes the block opened by Do Case and is written under the same
				// condition, so the two lines are always paired.
				sb.AppendLine("EndCase");
			}
			// These two lines are appended whether or not any branch was written. Clearing the id
			// to "" stops a later confirmation from matching this one's subroutine name. The
			// dialog control named by ConditionalConfirmDialog is then set to Visible = False.
			sb.AppendLine("&" + ConfirmationSubId + " = \"\"");
			sb.AppendLine(ConditionalConfirmDialog + ".Visible = False");
			return sb.ToString();
		}
		#endregion
	}
}
