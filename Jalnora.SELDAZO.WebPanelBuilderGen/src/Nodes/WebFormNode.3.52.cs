/*
 * Produces source text for a web form's events. Each generator returns code as a string and is
 * tied to a method id declared on the class. The ConfirmYes and ConfirmNo generators dispatch to
 * or reset the conditional-confirmation flow. The three page generators return a single
 * placeholder comment as the starting body of the user's page events. The Refresh generator
 * stitches many helper outputs into one event, emitting either a full page initialization or a
 * lighter per-grid update depending on whether the form sits under another web form. Order of the
 * appended pieces matters because it becomes the run order of the generated code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.DynamicLayout;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the controls, methods and variables this node contributes, each as an
	// id followed by the name used in generated code. The methods below never hard-code those
	// names; they resolve them through GetControlNameById, GetVariableNameById and
	// GetMethodNameById with the ids given here. Renaming an id on either side breaks that lookup.
	[NodeDefinition("WebForm",
		false,
		"LanviRa.Resources.Icons, WebPanel",
		typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title"
	)]
	[ControlDef("PopOverUserControlName",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"PopOver_UC",
		true)]
	[ControlDef("PopOverWebComponent",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"PopOver_WC",
		true)]
	[ControlDef("PopOverSection",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"PopOver_Section",
		true)]
	[ControlDef("ContextHelpUserControl",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"ContextHelpUserControl",
		true)]
	[ControlDef("ButtonConfirmYes",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"I_ButtonConfirmYes",
		true)]
	[ControlDef("ButtonConfirmNo",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"I_ButtonConfirmNo",
		true)]
	[ControlDef("LineSeparatorUserControl",
	 	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
	 	Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
	 	"LineSeparatorUserControl",
		true)]
	[ControlDef("TableConditionalConfirm",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"TableConditionalConfirm",
		true)]
	[ControlDef("Section_CondConf_Dialog",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"Section_CondConf_Dialog",
		true)]
	[ControlDef("Section_CondConf_DialogInner",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"Section_CondConf_Dialog_Inner",
		true)]
	[ControlDef("Confirm_Hidden_ActionsTable",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"Confirm_Hidden_ActionsTable",
		true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container",
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ObjectPropertyReference,
		Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Property,
		"Table_LineSeparator_ContextHelp_Container",
		true)]
	[MethodDef("RefreshPage",
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventMethod,
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public,
		"'U_RefreshPage'",
		false)]
	[MethodDef("StartPage",
			Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventMethod,
			Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public,
			"'U_StartPage'",
			false)]
	[MethodDef("OpenPage",
			Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventMethod,
			Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public,
			"'U_OpenPage'",
			false)]
	[MethodDef("Refresh",
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.ReadCode,
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
		"Refresh",
		false)]
	[MethodDef("Start",
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.ReadCode,
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
		"Start",
		false)]
	[MethodDef("PopOverActivateComponent",
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.ReadCode,
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
		"PopOver_UC.ActivateComponent",
		true)]
	[MethodDef("PopOverClearComponent",
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.ReadCode,
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private,
		"PopOver_UC.ClearComponent",
		true)]
	[MethodDef("GlobalWizardConfirm",
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.ReadCode,
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected,
		"GlobalEvents.SELDAZO_WizardConfirm",
		true)]
	[MethodDef("UserWizardConfirm",
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EventMethod,
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public,
		"'U_WizardConfirm'",
		true)]
	[MethodDef("ConfirmNo",
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.ReadCode,
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected,
		"'ConfirmNo'",
		true)]
	[MethodDef("ConfirmYes",
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.ReadCode,
		Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Protected,
		"'ConfirmYes'",
		true)]
	[VariableDef("Message",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"Message",
		false)]
	[VariableDef("TrnContext",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"TrnContext",
		false)]
	[VariableDef("TrnContextAtt",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"TrnContextAtt",
		false)]
	[VariableDef("GridState",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected,
		"GridState",
		true)]
	[VariableDef("GridStateKey",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"GridStateKey",
		true)]
	[VariableDef("GridStateFilterValue",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"GridStateFilterValue",
		true)]
	[VariableDef("HttpRequest",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"HttpRequest",
		false)]
	[VariableDef("ConfirmationRequired",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"ConfirmationRequired",
		true)]
	[VariableDef("ConfirmationSubId",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected,
		"ConfirmationSubId",
		true)]
	[VariableDef("PopOverSelectedUrl",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"PopOverSelectedUrl",
		true)]
	[VariableDef("Window",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"Window",
		false)]
	[VariableDef("ActivityList",
			   Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected,
			   "ActivityList",
			   true)]
	[VariableDef("ActivityListItem",
			   Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected,
			   "ActivityListItem",
			   true)]
	[VariableDef("LineSeparatorControlsList",
			   Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected,
			   "LineSeparatorControlsList",
			   true)]
	[VariableDef("LineSeparatorControlsListItem",
			   Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
			   "LineSeparatorControlsListItem",
			   true)]
	[VariableDef("ContextualHelpControlsList",
			   Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected,
			   "ControlsList",
			   true)]
	[VariableDef("ContextualHelpControlsListItem",
			   Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
			   "ControlsListItem",
			   true)]
	[VariableDef("MultiRowCurrentIndex",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected,
		"MultiRowCurrentIndex",
		true)]
	[VariableDef("InCollection",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected,
		"InCollection",
		true)]
	[VariableDef("ConfirmMessage",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"ConfirmMessage",
		true)]
	[VariableDef("ServerDateVariable",
			   Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
			   "ServerDateVariable",
			   true)]
	[VariableDef("ServerNowVariable",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"ServerNowVariable",
		true)]
	[VariableDef("FoundColumn",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"FoundColumn",
		true)]
	[VariableDef("CurrentColumn",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"CurrentColumn",
		true)]
	[VariableDef("AttributeName",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"AttributeName",
		true)]
	[VariableDef("ColumnTitle",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"ColumnTitle",
		true)]
	[VariableDef("GridColumns",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"GridColumns",
		true)]
	[VariableDef("SELDAZOFilterValuesSDTItem",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"SELDAZOFilterValuesSDTItem_{InternalName}",
		true)]
	[VariableDef("MultipleFilterItem",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"MultipleFilterItem_{InternalName}",
		true)]
	[VariableDef("SELDAZOFilterValuesSDT",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"SELDAZOFilterValuesSDT_{InternalName}",
		true)]
	[VariableDef("GridColumn",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"GridColumn",
		true)]
	[VariableDef("SelectedByDefault",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"GridColumnSelectedByDefault",
		true)]
	[VariableDef("PopOverControlsSDTItem",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"PopOverControlsItem",
		true)]
	[VariableDef("PopOverControlsSDT",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"PopOverControls",
		true)]
	[VariableDef("WizardData",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"WizardData",
		true)]
	[VariableDef("StepCompleted",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"WizardStepCompleted",
		true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardMainSDT",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"WizardMainSDT",
		true)]
	[VariableDef("WizardItemInCollection",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"WizardItemInCollection",
		true)]
	[VariableDef("WizardItemIndex",
		Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Property,
		"WizardItemIndex",
		true)]
	[VariableDef("ActivityLogProperties")]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
		
		// Builds the ConfirmYes body: hide the confirmation table, then one Case per conditionally
		// confirmed action, chosen by the stored sub id. With one action whose UserSub is
		// "SaveSub" outside a grid, the text is the hide line, "Do Case", a Case comparing the
		// sub-id variable to !"SaveSub", "Do SaveSub" and "EndCase". Returns null when no such
		// action exists.
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateConfirmYesEvent()
		{
			StringBuilder confirmYesCode = new StringBuilder();
			bool hasConditionalActions;
			// Hiding the table is emitted first, so the dialog closes before the chosen action
			// runs.
			confirmYesCode.AppendFormat("{0}.Visible = False", GetControlNameById("TableConditionalConfirm"));
			confirmYesCode.Append("\r\nDo Case");
			hasConditionalActions = false;
			// ".//" searches every descendant, so actions nested inside grids and layouts are
			// found too. Each matched element is cast to ActionNode by the foreach.
			foreach(ActionNode action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
			{
				// The Case always matches on UserSub, even for grid actions, so the value stored
				// into the sub-id variable must be the UserSub name.
				confirmYesCode.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", GetVariableNameById("ConfirmationSubId"), action.GetPropertyValue("UserSub"));
				// For a grid action the called routine is the one named by its SetRowPosition
				// property instead of UserSub.
				if(action.IsInGrid())
				{
					confirmYesCode.AppendFormat("\r\n\t\tDo {0}", action.GetPropertyValue("SetRowPosition"));
				}
				else
				{
					confirmYesCode.AppendFormat("\r\n\t\tDo {0}", action.GetPropertyValue("UserSub"));
				}
				// Set inside the loop, so it is true only if at least one action matched.
				hasConditionalActions = true;
			}
			// EndCase is appended before the empty check. For zero matches the builder would hold
			// a Case block with no branches, which is discarded below.
			confirmYesCode.Append("\r\nEndCase");
			if(!hasConditionalActions)
			{
				// Callers get null instead of a hide line plus an empty Do Case block.
				return null;
			}
			return confirmYesCode.ToString();
		}
		
		// Builds the ConfirmNo body. It clears the sub-id variable to the empty string and hides
		// the confirmation table, so a later ConfirmYes matches no Case. This relies on
		// HasConditionalConfirm rather than rescanning the actions as ConfirmYes does.
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateConfirmNoEvent()
		{
			if(HasConditionalConfirm())
			{
				// Clearing the variable comes before hiding the table. The two statements are
				// separated by an explicit "\r\n", matching the separators used in ConfirmYes.
				return string.Format("&{0} = \"\"\r\n{1}.Visible = False", GetVariableNameById("ConfirmationSubId"), GetControlNameById("TableConditionalConfirm"));
			}
			return null;
		}
		
		// Static, since the text does not depend on the node. The returned line is only a comment,
		// so the generated RefreshPage event starts empty of statements and is called from
		// Refresh.
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}
		
		// Same pattern as RefreshPage. The generated StartPage is invoked with "Do" from the
		// top-level branch of Refresh.
		[BaseDesignerNodeMethodImplementer("StartPage")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}
		
		// Same pattern; only the placeholder comment differs from the other two page generators.
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}
		
		// Builds the Refresh event. Layout-supplied Refresh code always comes first and
		// dynamic-layout code always comes last. Between them, a top-level form gets security
		// wrapping, StartPage, all initialization and RefreshPage, while a nested form gets only
		// per-grid updates and RefreshPage.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateRefreshEvent()
		{
			// gridCode is reassigned per grid below, so title filter text from one grid never
			// leaks into the next.
			StringBuilder refreshEventCode;
			StringBuilder gridCode;
			// The check is on Parent's ancestors, not on this node, so a top-level WebFormNode
			// (or one with no Parent) takes the first branch and one nested under another
			// WebFormNode takes the else branch; swapping the branches changes which pages get
			// security wrapping and StartPage.
			bool isWebFormNode = this.Parent == null || this.Parent.FirstAncestor<WebFormNode>() == null;
			refreshEventCode = new StringBuilder();
			// Appended before the branch, so layout code runs ahead of security and StartPage on
			// top-level pages as well.
			AppendEventCodeFromLayout(refreshEventCode, "Refresh");
			if(isWebFormNode)
			{
				// Opens the security block that AppendEndObjectSecurityCode closes near the end of
				// this branch; everything appended between them sits inside it.
				AppendStartObjectSecurityCode(refreshEventCode);
				// Wizard data is loaded only when a wizard main node exists, and before StartPage
				// so user code can read it.
				if(this.GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(refreshEventCode);
				}
				// StartPage is called before grids, attributes and variables are initialized, so
				// its code sees them in their pre-initialization state.
				refreshEventCode.AppendFormat("\r\nDo {0}", GetMethodNameById("StartPage"));
				InitializeConditionalConfirm(refreshEventCode);
				CodeGridsInitialization(refreshEventCode);
				AppendMultipleSelectionInitializationCode(refreshEventCode);
				CodeAttributesInitialization(refreshEventCode);
				CodeVariablesInitialization(refreshEventCode);
				CodeInitializeStandAloneActionsRefresh(refreshEventCode);
				// For each grid the order is multiple-selection variables, run-time selection,
				// then SDT routines, followed by a blank line.
				foreach(BaseGridNode gridNode in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(refreshEventCode, gridNode);
					CodeUpdateRunTimeSelection(refreshEventCode, gridNode);
					CodeUpdateSDTRoutines(refreshEventCode, gridNode);
					refreshEventCode.AppendLine();
					// Grids without a title filter stop here; the three updates above were already
					// appended for them.
					if(!gridNode.HasTitleFilter())
					{
						continue;
					}
					gridCode = new StringBuilder();
					gridNode.AppendTitleFilterRefreshCode(gridCode);
					// ToString on a StringBuilder is never null, so this is an emptiness check. A
					// grid that appends no title filter text gets no empty If/EndIf pair.
					if(!String.IsNullOrEmpty(gridCode.ToString()))
					{
						// Wraps the title filter code so it runs only for GET requests, using the
						// HttpRequest variable by its literal name rather than through
						// GetVariableNameById.
						refreshEventCode.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
						refreshEventCode.Append(gridCode);
						refreshEventCode.AppendLine("EndIf");
					}
				}
				// Combo actions and the security checks follow the grid loop, so they run after
				// every grid has been updated.
				CodeInitializeComboActions(refreshEventCode);
				CodeCheckAllSecurity(refreshEventCode);
				CodeUpdateAttributesSDTRoutines(refreshEventCode);
				// RefreshPage is called after all generated setup and security checks but still
				// inside the security block closed on the next lines.
				refreshEventCode.AppendFormat("\r\nDo {0}", GetMethodNameById("RefreshPage"));
				refreshEventCode.AppendLine();
				// Must follow the RefreshPage call; moving it earlier would leave user refresh
				// code outside the security wrapping.
				AppendEndObjectSecurityCode(refreshEventCode);
			}
			else
			{
				// Nested forms skip initialization and instead run each grid's after-update hook
				// and paging controls ahead of the same three per-grid updates used above.
				foreach(BaseGridNode gridNode in SelectGrids())
				{
					gridNode.AfterCodeUpdateSDTRoutines(refreshEventCode);
					CodeUpdatePagingControls(refreshEventCode, gridNode);
					CodeUpdateMultipleSelectionVariables(refreshEventCode, gridNode);
					CodeUpdateRunTimeSelection(refreshEventCode, gridNode);
					CodeUpdateSDTRoutines(refreshEventCode, gridNode);
				}
				// Only this branch updates the conditional-confirm variables; the top-level branch
				// calls InitializeConditionalConfirm instead.
				CodeUpdateConditionalConfirmVariables(refreshEventCode);
				CodeInitializeComboActions(refreshEventCode);
				CodeUpdateAttributesSDTRoutines(refreshEventCode);
				// Here security checks come after the attribute SDT routines, the reverse of the
				// top-level branch.
				CodeCheckAllSecurity(refreshEventCode);
				refreshEventCode.AppendFormat("\r\nDo {0}", GetMethodNameById("RefreshPage"));
			}
			// Appended after both branches, so on top-level forms it lands outside the security
			// block.
			AppendDynamicLayoutStandardCode(refreshEventCode, "Refresh");
			
			return refreshEventCode.ToString();
		}
    }
}
