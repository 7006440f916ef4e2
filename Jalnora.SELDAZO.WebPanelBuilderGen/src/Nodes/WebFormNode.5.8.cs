/*
 * Builds the initialization text of a web panel, each method appending lines of generated code to
 * a caller-supplied StringBuilder. The class attributes list the variables, events and controls
 * the web form node declares. CodeGridsInitialization walks the form's grids and emits per-grid
 * setup chosen by grid type and action configuration. The other methods hand the same builder to
 * descendant nodes: multiple selections, attributes, plain variables and SDT variables, so each
 * node writes its own lines in turn. For HTML web panels the attribute and variable methods also
 * add a kill-all-rules comment line from GeneratorTemplates, at different points in their output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Engine;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Framework.Context;
using Jalnora.Common.Framework.Log;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares the web form's variables (VariableDef), events (MethodDef) and
	// controls (ControlDef), mostly as an internal key, a visibility kind and the generated name.
	// Three filter-related variables carry an {InternalName} placeholder in their generated names;
	// the rest use fixed names. Some entries give only the key. Changing a generated name here
	// changes the identifier that generated code refers to.
	[NodeDefinition("WebForm",
	                false,
	                "LanviRa.Resources.Icons, WebPanel",
	                typeof (Icons),
	                CaptionProperties = "Title",
	                InternalNameVisible = false)]

	[VariableDef("ServerDateVariable",
	             VariableVisibilityType_Enum.TrnContext,
	             "ServerDateVariable",
	             true)]

	[VariableDef("ServerNowVariable",
	             VariableVisibilityType_Enum.TrnContext,
	             "ServerNowVariable",
	             true)]

	[VariableDef("WizardData",
	             VariableVisibilityType_Enum.TrnContext,
	             "WizardData",
	             true)]

	[VariableDef("GridStateFilterValue",
	             VariableVisibilityType_Enum.TrnContext,
	             "GridStateFilterValue",
	             true)]

	[VariableDef("TrnContextAtt",
	             VariableVisibilityType_Enum.TrnContext,
	             "TrnContextAtt",
	             false)]

	[VariableDef("GridStateKey",
	             VariableVisibilityType_Enum.TrnContext,
	             "GridStateKey",
	             true)]

	[VariableDef("GridState",
	             VariableVisibilityType_Enum.Always,
	             "GridState",
	             true)]

	[VariableDef("SavedGridView",
	             VariableVisibilityType_Enum.TrnContext,
	             "SavedGridView",
	             true)]

	[VariableDef("ActivityLogProperties")]

	[VariableDef("ActivityLogProperty")]

	[VariableDef("WizardItemIndex",
	             VariableVisibilityType_Enum.TrnContext,
	             "WizardItemIndex",
	             true)]

	[VariableDef("StepCompleted",
	             VariableVisibilityType_Enum.TrnContext,
	             "WizardStepCompleted",
	             true)]

	[VariableDef("WizardMainSDT",
	             VariableVisibilityType_Enum.TrnContext,
	             "WizardMainSDT",
	             true)]

	[VariableDef("WizardItemInCollection",
	             VariableVisibilityType_Enum.TrnContext,
	             "WizardItemInCollection",
	             true)]

	[VariableDef("TrnContext",
	             VariableVisibilityType_Enum.TrnContext,
	             "TrnContext",
	             false)]

	[VariableDef("ConfirmMessage",
	             VariableVisibilityType_Enum.TrnContext,
	             "ConfirmMessage",
	             true)]

	[VariableDef("ContextualHelpControlsList",
	             VariableVisibilityType_Enum.Always,
	             "ControlsList",
	             true)]

	[VariableDef("ContextualHelpControlsListItem",
	             VariableVisibilityType_Enum.TrnContext,
	             "ControlsListItem",
	             true)]

	[VariableDef("ConfirmationSubId",
	             VariableVisibilityType_Enum.Always,
	             "ConfirmationSubId",
	             true)]

	[VariableDef("ActivityList",
	             VariableVisibilityType_Enum.Always,
	             "ActivityList",
	             true)]

	[VariableDef("ActivityListItem",
	             VariableVisibilityType_Enum.Always,
	             "ActivityListItem",
	             true)]

	[VariableDef("ConfirmationRequired",
	             VariableVisibilityType_Enum.TrnContext,
	             "ConfirmationRequired",
	             true)]

	[VariableDef("InCollection",
	             VariableVisibilityType_Enum.Always,
	             "InCollection",
	             true)]

	[VariableDef("Window",
	             VariableVisibilityType_Enum.TrnContext,
	             "Window",
	             false)]

	[VariableDef("Message",
	             VariableVisibilityType_Enum.TrnContext,
	             "Message",
	             false)]

	[VariableDef("MultiRowCurrentIndex",
	             VariableVisibilityType_Enum.Always,
	             "MultiRowCurrentIndex",
	             true)]

	[VariableDef("LineSeparatorControlsList",
	             VariableVisibilityType_Enum.Always,
	             "LineSeparatorControlsList",
	             true)]

	[VariableDef("LineSeparatorControlsListItem",
	             VariableVisibilityType_Enum.TrnContext,
	             "LineSeparatorControlsListItem",
	             true)]

	[VariableDef("HttpRequest",
	             VariableVisibilityType_Enum.TrnContext,
	             "HttpRequest",
	             false)]

	[VariableDef("Guid")]

	[VariableDef("SELDAZOFilterValuesSDTItem",
	             VariableVisibilityType_Enum.TrnContext,
	             "SELDAZOFilterValuesSDTItem_{InternalName}",
	             true)]

	[VariableDef("MultipleFilterItem",
	             VariableVisibilityType_Enum.TrnContext,
	             "MultipleFilterItem_{InternalName}",
	             true)]

	[VariableDef("SELDAZOFilterValuesSDT",
	             VariableVisibilityType_Enum.TrnContext,
	             "SELDAZOFilterValuesSDT_{InternalName}",
	             true)]

	[VariableDef("SelectedByDefault",
	             VariableVisibilityType_Enum.TrnContext,
	             "GridColumnSelectedByDefault",
	             true)]

	[VariableDef("GridColumn",
	             VariableVisibilityType_Enum.TrnContext,
	             "GridColumn",
	             true)]

	[VariableDef("ModalWindowOrigin",
	             VariableVisibilityType_Enum.TrnContext,
	             "ModalWindowOrigin",
	             true)]

	[VariableDef("ModalEventReturnValues",
	             VariableVisibilityType_Enum.TrnContext,
	             "ModalEventReturnValues",
	             true)]

	[VariableDef("ModalEventProgramName",
	             VariableVisibilityType_Enum.TrnContext,
	             "ModalEventProgramName",
	             true)]

	[VariableDef("GridConfiguration",
	             VariableVisibilityType_Enum.TrnContext,
	             "GridConfiguration",
	             true)]

	[VariableDef("CurrentColumn",
	             VariableVisibilityType_Enum.TrnContext,
	             "CurrentColumn",
	             true)]

	[VariableDef("GridColumns",
	             VariableVisibilityType_Enum.TrnContext,
	             "GridColumns",
	             true)]

	[VariableDef("PopOverSelectedUrl",
	             VariableVisibilityType_Enum.TrnContext,
	             "PopOverSelectedUrl",
	             true)]

	[VariableDef("FoundColumn",
	             VariableVisibilityType_Enum.TrnContext,
	             "FoundColumn",
	             true)]

	[VariableDef("AttributeName",
	             VariableVisibilityType_Enum.TrnContext,
	             "AttributeName",
	             true)]

	[VariableDef("Session")]

	[VariableDef("OutFile")]

	[VariableDef("ColumnTitle",
	             VariableVisibilityType_Enum.TrnContext,
	             "ColumnTitle",
	             true)]

	[VariableDef("PopOverControlsSDT",
	             VariableVisibilityType_Enum.TrnContext,
	             "PopOverControls",
	             true)]

	[VariableDef("PopOverControlsSDTItem",
	             VariableVisibilityType_Enum.TrnContext,
	             "PopOverControlsItem",
	             true)]

	[MethodDef("Refresh",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.TrnContext,
	           "Refresh",
	           false)]

	[MethodDef("OpenPage",
	           MethodType_Enum.Procedure,
	           MethodVisibilityType_Enum.Conditional,
	           "'U_OpenPage'",
	           false)]

	[MethodDef("Start",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.TrnContext,
	           "Start",
	           false)]

	[MethodDef("StartPage",
	           MethodType_Enum.Procedure,
	           MethodVisibilityType_Enum.Conditional,
	           "'U_StartPage'",
	           false)]

	[MethodDef("RefreshPage",
	           MethodType_Enum.Procedure,
	           MethodVisibilityType_Enum.Conditional,
	           "'U_RefreshPage'",
	           false)]

	[MethodDef("ConfirmNo",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.Always,
	           "'ConfirmNo'",
	           true)]

	[MethodDef("UserWizardConfirm",
	           MethodType_Enum.Procedure,
	           MethodVisibilityType_Enum.Conditional,
	           "'U_WizardConfirm'",
	           true)]

	[MethodDef("GlobalWizardConfirm",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.Always,
	           "GlobalEvents.SELDAZO_WizardConfirm",
	           true)]

	[MethodDef("ConfirmYes",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.Always,
	           "'ConfirmYes'",
	           true)]


	//MethodDefinitions for SELDAZO_PopOver
	[MethodDef("PopOverActivateComponent",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.TrnContext,
	           "PopOver_UC.ActivateComponent",
	           true)]

	[MethodDef("PopOverClearComponent",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.TrnContext,
	           "PopOver_UC.ClearComponent",
	           true)]

	//MethodDefinitions for SELDAZO_Modal
	[MethodDef("ConfirmDialogOK",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.Always,
	           "K2BT_ConfirmDialog.OnOKClicked",
	           true)]

	[MethodDef("ConfirmDialogCancel",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.Always,
	           "K2BT_ConfirmDialog.OnCancelClicked",
	           true)]

	[MethodDef("ModalCancelledGlobalEvent",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.TrnContext,
	           "GlobalEvents.K2BT_ModalCancelled",
	           true)]

	[MethodDef("ModalWindowCloseEvent",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.TrnContext,
	           "K2BT_ModalWindow.OnClose",
	           true)]

	[MethodDef("TransactionConfirmedGlobalEvent",
	           MethodType_Enum.Fuction,
	           MethodVisibilityType_Enum.TrnContext,
	           "GlobalEvents.K2BT_ModalConfirmed",
	           true)]

	[ControlDef("ConditionalConfirmDialog",
	            ControlType_Enum.TrnGrid,
	            ControlVisibilityType_Enum.Visible,
	            "K2BT_ConfirmDialog",
	            true)]

	[ControlDef("ModalWebComponent",
	            ControlType_Enum.TrnGrid,
	            ControlVisibilityType_Enum.Visible,
	            "K2BT_ModalWindowComponent",
	            true)]

	[ControlDef("PopOverUserControlName",
	            ControlType_Enum.TrnGrid,
	            ControlVisibilityType_Enum.Visible,
	            "PopOver_UC",
	            true)]

	[ControlDef("PopOverWebComponent",
	            ControlType_Enum.TrnGrid,
	            ControlVisibilityType_Enum.Visible,
	            "PopOver_WC",
	            true)]

	[ControlDef("PopOverSection",
	            ControlType_Enum.TrnGrid,
	            ControlVisibilityType_Enum.Visible,
	            "PopOver_Section",
	            true)]

	[ControlDef("ModalWindow",
	            ControlType_Enum.TrnGrid,
	            ControlVisibilityType_Enum.Visible,
	            "K2BT_ModalWindow",
	            true)]

	[ControlDef("ContextHelpUserControl",
	            ControlType_Enum.TrnGrid,
	            ControlVisibilityType_Enum.Visible,
	            "ContextHelpUserControl",
	            true)]

	[ControlDef("LineSeparatorUserControl",
	            ControlType_Enum.TrnGrid,
	            ControlVisibilityType_Enum.Visible,
	            "LineSeparatorUserControl",
	            true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container",
			ControlType_Enum.TrnGrid,
			ControlVisibilityType_Enum.Visible,
			"Table_LineSeparator_ContextHelp_Container",
			true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{

		#region Custom methods

		// Appends grid setup for every grid from SelectGrids. Each grid's ItemSelected variable
		// gets a title-format assignment and a checkbox title. Grids of type Grid then get a
		// current-page default and a reload flag; WithoutHeader grids get only the reload flag;
		// WithoutBaseTable grids stop there. Remaining grids get action initialization. A GridNode
		// with no Actions property takes a separate path based on its ActionsNode child.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			foreach (BaseGridNode baseGrid in SelectGrids())
			{
				// ItemSelected holds the name of the selection variable. If it were Sel, the next
				// two lines would emit "&Sel.TitleFormat = 1" and a Title assignment whose
				// checkbox calls checkallgrid(event,'Sel').
				string initializeStrings = baseGrid.GetProperty<string>("ItemSelected");
				sb.AppendLine("&" + initializeStrings + ".TitleFormat = 1");
				// The title is built from !-prefixed literals concatenated in the generated
				// language. The variable name appears quoted as the second argument to
				// checkallgrid. These two lines come before the grid-type check, so
				// WithoutBaseTable grids get the checkbox title too.
				sb.AppendLine("&" + initializeStrings + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + initializeStrings + "'\" +  !');\" class=\"\" >'");
				BaseGridNode.GridType_Enum gridType = baseGrid.GridType;

				// Any grid type other than the three tested here skips the branches and goes
				// straight to action initialization below.
				if (gridType == BaseGridNode.GridType_Enum.Grid)
				{
					// The If/EndIf wrapper keeps a page number the variable already holds. Only an
					// empty CurrentPage is set to 1. For example, a panel returning on page 3
					// stays on page 3.
					sb.AppendLine("If &" + baseGrid.GetProperty<string>("CurrentPage") + ".IsEmpty()");
					sb.AppendLine("&" + baseGrid.GetProperty<string>("CurrentPage") + " = 1");
					sb.AppendLine("EndIf");
					sb.AppendLine("&" + baseGrid.GetProperty<string>("Reload") + " = True");
				}
				else if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithoutHeader)
				{
					// WithoutHeader grids get only the reload flag, with no current-page default.
					sb.AppendLine("&" + baseGrid.GetProperty<string>("Reload") + " = True");
				}
				else if (baseGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					// WithoutBaseTable grids skip everything below, so no action initialization or
					// region visibility code is emitted for them.
					continue;
				}

				// This branch applies only to GridNode instances whose Actions property is null.
				// Other BaseGridNode kinds, and GridNodes with an Actions property, continue to
				// the standard-actions path.
				if ((baseGrid is GridNode) && baseGrid.GetProperty<ActionsNode>("Actions") == null)
				{
					// Without the Actions property, the actions come from the first ActionsNode
					// child. A refresh call is emitted only when that child exists and has at
					// least one base action.
					ActionsNode gridActions = baseGrid.GetChildByType<ActionsNode>();
					if (gridActions != null && gridActions.GetBaseActions().Count() > 0)
					{
						// GetValueAsText turns the grid's RefreshGridPanelActions property into
						// the subroutine name placed after "Do".
						sb.AppendLine(string.Format("Do {0}", GeneratorUtils.GetValueAsText(baseGrid, "RefreshGridPanelActions")));
					}
					// The continue runs whether or not the refresh call was emitted. These grids
					// never get the standard-actions subroutine or the region visibility updates.
					continue;
				}

				// The standard-actions subroutine call is emitted before the enabled actions are
				// checked. It appears even when the grid has no enabled standard actions.
				sb.AppendLine("Do " + GeneratorUtils.GetValueAsText(baseGrid, "StandardActionsInitializationSubroutine"));

				// The Actions property is cast to ActionsNode. A null or empty result skips only
				// the region visibility step that follows.
				IEnumerable<IWebFormAction> enabledStandardActions = ((ActionsNode)baseGrid.GetProperty("Actions")).GetEnabledStandardActions();
				if (enabledStandardActions == null || enabledStandardActions.Count() <= 0)
					continue;

				// GetEnabledStandardActions is called again here instead of reusing the value
				// above. The grid appends the region visibility updates that must follow the
				// actions' visibility updates.
				baseGrid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)baseGrid.GetProperty("Actions")).GetEnabledStandardActions());
			}
		}

		// Selects every MultipleSelection element matching the descendant path
		// ".//MultipleSelection". Each node appends its own initialization code to the same
		// builder, in the order SelectElements returns them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			foreach (MultipleSelectionNode item in SelectElements<MultipleSelectionNode>(".//MultipleSelection"))
			{
				item.AppendInitializationCode(sb);
			}
		}

		// Lets every Attribute descendant append its variable or rule assignments. The HTML web
		// panel case differs only by first writing the kill-all-rules comment line. It then
		// returns so the assignments are not emitted twice.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			if (IsHmtlWebPanel())
			{
				// The comment line goes ahead of all attribute assignments, so none of them
				// precede it in the output.
				sb.AppendLine(GeneratorTemplates.KillAllRulesCommentAutogenerated());
				foreach (AttributeNode item in SelectElements<AttributeNode>(".//Attribute"))
				{
					item.AppendVariableOrRuleAssignments(sb);
				}
				// Without this return, HTML web panels would fall through to the second loop and
				// get every attribute assignment twice.
				return;
			}
			foreach (AttributeNode item2 in SelectElements<AttributeNode>(".//Attribute"))
			{
				item2.AppendVariableOrRuleAssignments(sb);
			}
		}

		// Initializes variables in a fixed order: every Variable descendant first, then every
		// SDTVariable descendant. For HTML web panels the kill-all-rules comment line sits between
		// the two groups, not before all of them as in CodeAttributesInitialization.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			foreach (VariableNode item in SelectElements<VariableNode>(".//Variable"))
			{
				item.AppendVariableInitialization(sb);
			}
			// The comment line lands after plain variable initializations and before SDT variable
			// initializations. Moving it changes which group's lines follow it in the generated
			// code.
			if (IsHmtlWebPanel())
			{
				sb.AppendLine(GeneratorTemplates.KillAllRulesCommentAutogenerated());
			}
			// SDT variables are handled after plain variables and after the optional comment line.
			// Each SDTVariableNode writes its own initialization code.
			foreach (SDTVariableNode item2 in SelectElements<SDTVariableNode>(".//SDTVariable"))
			{
				item2.AppendVariableInitialization(sb);
			}
		}

		#endregion
	}
}
