/*
 * Produces the event code that a web form runs when the user answers a conditional confirmation
 * prompt. The class attributes register the node and the variables, controls and event methods it
 * owns. GenerateConfirmOKEventContents gathers every descendant action whose Confirm attribute is
 * Conditional, and any wizard that needs a confirmation, into one Do Case block. The block
 * dispatches on the ConfirmationSubId variable. GenerateConfirmNoEvent and
 * GenerateConfirmDialogCancelEvent each return the shared cancel contents only when
 * WebFormGenerator holds their own enum value. Because that property holds a single value, at most
 * one of the two produces code for a given form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Xsl;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Threading;
using Artech.Common.Properties;
using Artech.Common.Structure.DataTypes;
using Artech.Core.ConfigurationManager;
using Artech.Core.Services;
using Artech.Core.UI.Forms.OptionsDialog;
using Artech.Core.UI.Services;
using Artech.Core.Win32;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout.Parameters;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Rules;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Menu;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.ToolBoxHelpers;
using Jalnora.SELDAZO.Common.Helpers.UserControlSection;
using Jalnora.SELDAZO.GXWebPanelBuilder.Helpers.Filters;
using Jalnora.SELDAZO.GXWebPanelBuilder.Helpers.Rules;
using Jalnora.SELDAZO.GXWebPanelBuilder.Helpers.Search;
using Jalnora.SELDAZO.GXWebPanelBuilder.Helpers.ToolBoxHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.LanguageGeneratorHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Models;
using Jalnora.SELDAZO.ObjectDesigner.Generator.RulesProcessors;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Controls.Datasource.Fields;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Controls.Field;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Controls.ModalWindow;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Controls.Table;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Controls.TreeviewStructure;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Rules.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Rules.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Rules.Helpers.Next;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Field;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.WebComponent;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebApplication;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Artech.Udm.Framework.Interface;
using Artech.Udm.Framework.Utils;
using Artech.UI.Framework.Forms;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// NodeDefinition registers the node as WebForm and takes its caption from the Title property.
	// The VariableDef, ControlDef and MethodDef entries list the names this node owns. The keys
	// used further down match first arguments here: GetVariableName("ConfirmationSubId"),
	// GetControlName("ConditionalConfirmDialog"), and the implementer attributes for ConfirmNo and
	// ConfirmDialogCancel. Renaming a key here without updating those calls would break the
	// lookups.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.UserDefined, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.UserDefined, "ActivityList", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.System, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, "ColumnTitle", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.UserDefined, "ConfirmationSubId", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.System, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.UserDefined, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.System, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.System, "FoundColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.System, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.System, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.System, "GridConfiguration", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.System, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.System, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.UserDefined, "GridState", true)]
	[VariableDef("Guid")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.System, "HttpRequest", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.UserDefined, "InCollection", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.System, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.System, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.System, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.UserDefined, "LineSeparatorControlsList", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.System, "Message", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.System, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.System, "ModalEventReturnValues", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.System, "ModalWindowOrigin", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.UserDefined, "MultiRowCurrentIndex", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("OutFile")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.System, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.System, "PopOverControls", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.System, "PopOverSelectedUrl", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.System, "SavedGridView", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, "GridColumnSelectedByDefault", true)]
	[VariableDef("Session")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.System, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.System, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.System, "WizardStepCompleted", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.System, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.System, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.System, "Window", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.System, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.System, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.System, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.System, "WizardMainSDT", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UserDefined, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UserDefined, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UserDefined, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UserDefined, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UserDefined, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UserDefined, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UserDefined, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UserDefined, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserDefined, ControlVisibilityType_Enum.UserDefined, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.UserDefined, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.UserDefined, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.UserDefined, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.UserDefined, "'ConfirmYes'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.UserDefined, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.System, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.System, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.System, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.System, "PopOver_UC.ClearComponent", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.System, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.System, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.System, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Builds the body of the confirmation-accepted event as a text block. It returns null when
		// there is nothing to confirm. Otherwise it emits a line hiding the dialog, then one Case
		// per conditional action, then a Case for the wizard finish when one applies. For example,
		// two conditional actions (one of them multi-row) plus a confirming wizard give three Case
		// branches, in that order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConfirmOKEventContents()
		{
			// The ".//" path searches descendants at any depth below this node. Only an exact
			// Confirm value of "Conditional" matches, so actions with other confirm settings never
			// get a branch here.
			IEnumerable<ActionNode> enumerable = base.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]");
			// The method bails out only when both sources are empty. If there are wizard
			// confirmations but no conditional actions, the Do Case still gets emitted, holding
			// just the wizard branch.
			if (!enumerable.Any() && !HasWizardWithConfirm())
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// The dialog is hidden before the Case dispatch. That way it closes whichever branch
			// runs, including when ConfirmationSubId matches none of them.
			stringBuilder.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible = False");
			stringBuilder.AppendLine("Do Case");
			foreach (ActionNode actionNode in enumerable.OfType<ActionNode>())
			{
				// The comparison literal is the action's UserSub method name in double quotes.
				// Whatever code sets ConfirmationSubId before showing the dialog must store
				// exactly that name, or this branch never fires.
				stringBuilder.AppendLine("Case &" + GetVariableName("ConfirmationSubId") + " = !\"" + actionNode.GetMethodName("UserSub") + "\"");
				// A multi-row action only gets a call to its SetRowPosition subroutine in this
				// event. Neither the action code nor the UserSub call is emitted for it here.
				if (actionNode.IsMultiRow)
				{
					stringBuilder.AppendLine("Do " + actionNode.GetMethodName("SetRowPosition"));
				}
				else
				{
					// An empty line separates the Case header from the action code generated next.
					stringBuilder.AppendLine();
					// ActionCodeGenerator appends directly into the same builder. It uses the
					// action's type, target, parameters, mode and condition, plus the shared
					// GeneratorSettings instance. Its output must come before the UserSub call, so
					// the generated action code runs first and the user subroutine second.
					ActionCodeGenerator.GenerateActionCode(actionNode.ActionType, actionNode.Target, actionNode.Parameters, actionNode.Mode, actionNode.Condition, GeneratorSettings.GetInstance(), stringBuilder);
					stringBuilder.AppendLine("Do " + actionNode.GetMethodName("UserSub"));
				}
			}
			// HasWizardWithConfirm is evaluated a second time here, independently of the
			// early-exit check. The wizard branch is always appended after all action branches.
			if (HasWizardWithConfirm())
			{
				// The wizard branch matches on the main wizard node's FinishSub method name and
				// calls that same subroutine. The value stored in ConfirmationSubId for a wizard
				// confirmation must therefore equal that name.
				stringBuilder.AppendLine("Case &" + GetVariableName("ConfirmationSubId") + " = !\"" + GetWizardMainNode().GetMethodName("FinishSub") + "\"");
				stringBuilder.AppendLine("Do " + GetWizardMainNode().GetMethodName("FinishSub"));
			}
			// EndCase closes the block with no Otherwise branch. An unmatched ConfirmationSubId
			// therefore only leaves the dialog hidden.
			stringBuilder.AppendLine("EndCase");
			// Every line was written with AppendLine, so the returned text ends with a newline.
			return stringBuilder.ToString();
		}

		// Bound through the implementer attribute to the ConfirmNo method definition, the
		// 'ConfirmNo' user event. It yields code only for the GeneXus_8_0_and_Later form generator
		// and returns null for any other generator value.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			// The comparison is an exact match on one enum value, not an ordered version check.
			// Later values such as Version_10_14_and_Later take the null path here.
			if (WebFormGenerator != WebFormGenerators_Enum.GeneXus_8_0_and_Later)
			{
				return null;
			}
			// Delegates to the shared cancel body, so this event and the dialog-cancel event stay
			// identical in what they generate.
			return GenerateConfirmCancelEventContents();
		}

		// Bound to the ConfirmDialogCancel method definition, which maps to the K2BT_ConfirmDialog
		// OnCancelClicked event. It generates code only when WebFormGenerator is exactly
		// Version_10_14_and_Later.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ConfirmDialogCancel")]
		public string GenerateConfirmDialogCancelEvent()
		{
			// Together with the check in GenerateConfirmNoEvent, this exact match means a given
			// form gets the cancel handling under one event name only, never both.
			if (WebFormGenerator != WebFormGenerators_Enum.Version_10_14_and_Later)
			{
				return null;
			}
			// Uses the same cancel contents as the 'ConfirmNo' event, so the two dialog styles
			// only differ in which event name carries the code.
			return GenerateConfirmCancelEventContents();
		}
	}
}
