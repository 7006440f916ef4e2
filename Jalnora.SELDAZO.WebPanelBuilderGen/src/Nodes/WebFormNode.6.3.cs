/*
 * Builds fragments of generated event source for the web form by appending text to a StringBuilder
 * that the caller passes in, reading only properties of this node and of its descendant or grid
 * nodes. Attribute and variable initialization is delegated to each matching descendant node,
 * which writes its own text. The remaining helpers emit conditional snippets: paging resets and
 * the paging subroutine call, reloading multiple-selection items from XML, applying saved grid
 * configuration, showing or hiding the confirm dialog, and initializing combo action groups. None
 * of these methods stores anything on the node. The order in which the caller invokes them is the
 * order their text appears in the builder.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ContextualHelp;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare what this root node contributes to the generated object: the node
	// definition with its icon and the Title caption property, plus named variables, user controls
	// and events or subroutines. Each VariableDef and ControlDef pairs a key with an ExternalName.
	// Most are External=true, but Message, HttpRequest, Window, TrnContext and TrnContextAtt are
	// External=false. The MethodDef entries for Start and Refresh are typed as events, while
	// StartPage, RefreshPage and OpenPage are user subroutines whose names appear in quotes.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("Session")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.GeneratedPublic, ExternalName="ActivityList", External=true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.GeneratedPublic, ExternalName="ActivityListItem", External=true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Generated, ExternalName="WizardMainSDT", External=true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Generated, ExternalName="WizardData", External=true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Generated, ExternalName="MultipleFilterItem_{InternalName}", External=true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Generated, ExternalName="AttributeName", External=true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Generated, ExternalName="GridColumns", External=true)]
	[VariableDef("Guid")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Generated, ExternalName="SavedGridView", External=true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Generated, ExternalName="FoundColumn", External=true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Generated, ExternalName="K2BFilterValuesSDT_{InternalName}", External=true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Generated, ExternalName="K2BFilterValuesSDTItem_{InternalName}", External=true)]
	[VariableDef("OutFile")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Generated, ExternalName="ServerNowVariable", External=true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Generated, ExternalName="ServerDateVariable", External=true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.GeneratedPublic, ExternalName="GridState", External=true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Generated, ExternalName="GridStateKey", External=true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Generated, ExternalName="GridStateFilterValue", External=true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Generated, ExternalName="CurrentColumn", External=true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Generated, ExternalName="ColumnTitle", External=true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Generated, ExternalName="GridColumn", External=true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Generated, ExternalName="GridColumnSelectedByDefault", External=true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Generated, ExternalName="GridConfiguration", External=true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Generated, ExternalName="ConfirmationRequired", External=true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.GeneratedPublic, ExternalName="ConfirmationSubId", External=true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.GeneratedPublic, ExternalName="InCollection", External=true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Generated, ExternalName="PopOverSelectedUrl", External=true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Generated, ExternalName="WizardItemIndex", External=true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Generated, ExternalName="WizardItemInCollection", External=true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Generated, ExternalName="WizardStepCompleted", External=true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Generated, ExternalName="ModalWindowOrigin", External=true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Generated, ExternalName="ModalEventReturnValues", External=true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Generated, ExternalName="ModalEventProgramName", External=true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Generated, ExternalName="ConfirmMessage", External=true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Generated, ExternalName="Message", External=false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Generated, ExternalName="HttpRequest", External=false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Generated, ExternalName="Window", External=false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Generated, ExternalName="TrnContext", External=false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Generated, ExternalName="TrnContextAtt", External=false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.GeneratedPublic, ExternalName="MultiRowCurrentIndex", External=true)]
	[ControlDef("ModalWindow", ControlType_Enum.View, ControlVisibilityType_Enum.GeneratedPublic, ExternalName="K2BT_ModalWindow", External=true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.View, ControlVisibilityType_Enum.GeneratedPublic, ExternalName="K2BT_ModalWindowComponent", External=true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.View, ControlVisibilityType_Enum.GeneratedPublic, ExternalName="K2BT_ConfirmDialog", External=true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.View, ControlVisibilityType_Enum.GeneratedPublic, ExternalName="PopOver_UC", External=true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.View, ControlVisibilityType_Enum.GeneratedPublic, ExternalName="PopOver_WC", External=true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Generated, ExternalName="PopOverControls", External=true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Generated, ExternalName="PopOverControlsItem", External=true)]
	[ControlDef("PopOverSection", ControlType_Enum.View, ControlVisibilityType_Enum.GeneratedPublic, ExternalName="PopOver_Section", External=true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.View, ControlVisibilityType_Enum.GeneratedPublic, ExternalName="LineSeparatorUserControl", External=true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.GeneratedPublic, ExternalName="LineSeparatorControlsList", External=true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Generated, ExternalName="LineSeparatorControlsListItem", External=true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.View, ControlVisibilityType_Enum.GeneratedPublic, ExternalName="ContextHelpUserControl", External=true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.View, ControlVisibilityType_Enum.GeneratedPublic, ExternalName="Table_LineSeparator_ContextHelp_Container", External=true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.GeneratedPublic, ExternalName="ControlsList", External=true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Generated, ExternalName="ControlsListItem", External=true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedPublic, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedPublic, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedPublic, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedPublic, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedPublic, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
			IVariablesGenerator,
			IMethodsGenerator,
			IWebFormGenerator,
			IRulesGenerator,
			IVariablesDefinitionGenerator,
			Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
			INodeGetDefaultValue,
			IAbstractWebFormGenerator,
			ISelectWebFormGenerator,
			INodeIsVisibleProperty,
			ILanviRaPreview,
			LayoutNodes.IHTMLFormProcessor,
			IDynamicVariablesGenerator,
			IPopOverGenerator,
			IForm
	{
		//*****************************************************************
		//** Variables Generation
		//*****************************************************************
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			// The leading blank line keeps the emitted block from running into whatever the caller
			// appended just before it.
			sb.AppendLine();
			// The ".//Attribute" selector matches Attribute nodes at any depth below this node,
			// not only direct children, so attributes nested inside grids or groups are included.
			// Each node appends its own text, in the order the selector returns them.
			foreach (AttributeNode attributeNode in SelectElements<AttributeNode>(".//Attribute"))
			{
				attributeNode.VariableGeneration(sb);
			}
		}

        // Emits the form's variable initialization after a separating blank line, using the same
        // descendant selection as the attribute pass.
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            sb.AppendLine();
            // Two separate passes mean every plain Variable node's text comes out before any
            // SDTVariable node's text, even if the two kinds are interleaved in the tree.
            foreach (VariableNode variableNode in SelectElements<VariableNode>(".//Variable"))
            {
                variableNode.VariableGeneration(sb);
            }
            foreach (SDTVariableNode sdtVariableNode in SelectElements<SDTVariableNode>(".//SDTVariable"))
            {
                sdtVariableNode.VariableGeneration(sb);
            }
        }

        // Produces output only for a grid that has a base table and icon paging enabled; any other
        // grid adds nothing to the builder.
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.IconPagingEnabled)
            {
                // Enhanced grids skip the counter reset and only get the subroutine call. For a
                // grid whose LoadCount and HasNextPage names are A and B, a non-enhanced grid
                // emits "&A= 0" and "&B= False" before the Do line.
                if (!IsGridEnhanced(baseGridNode))
                {
                    sb.AppendLine("&" + baseGridNode.LoadCount + "= 0");
                    sb.AppendLine("&" + baseGridNode.HasNextPage + "= False");
                }
                // The line break is written before "Do" and not after it, so the next text
                // appended to the builder continues on the same line unless that text begins with
                // a line break itself.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.UpdatePagingControls);
            }
        }

        // Emits a single FromXml call only when the grid's select column is a multiple-selection
        // column. That call loads the Items variable from the XML held in the XMLItems variable.
        // For any other select column, or when the `as` cast yields null, nothing is written.
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            MultipleSelectionNode multipleSelectionNode = baseGridNode.SelectColumn as MultipleSelectionNode;
            if (multipleSelectionNode != null)
            {
                sb.AppendLine("&" + baseGridNode.SelectColumn.Items + ".FromXml(&" + baseGridNode.SelectColumn.XMLItems + ")");
            }
        }

        // Emits the call to the grid's ApplyGridConfiguration subroutine only for a GridNode with
        // EnableGridStateChild set. Other BaseGridNode kinds never get it.
        protected void AppendApplyGridConfigurationInvokation(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // The `as` cast runs only after the `is` test has succeeded, so it cannot be null at
            // this point.
            if ((baseGridNode is GridNode) && (baseGridNode as GridNode).EnableGridStateChild)
            {
                sb.AppendLine("Do " + baseGridNode.ApplyGridConfiguration);
            }
        }

        // Writes nothing unless HasConditionalConfirm() holds.
        protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                // The emitted If block shows the confirm dialog and hides the ConfirmationSubId
                // variable when ConfirmationRequired is True. Otherwise it only hides the dialog
                // and leaves ConfirmationSubId's visibility as it was.
                sb.AppendLine("If &" + this.ConfirmationRequired + " = True");
                sb.AppendLine(this.ConditionalConfirmDialog + ".Visible = True");
                // ConfirmationSubId is declared as a variable, so it is written with the "&"
                // prefix, unlike the dialog control on the line above.
                sb.AppendLine("&" + this.ConfirmationSubId + ".Visible = False");
                sb.AppendLine("Else");
                sb.AppendLine(this.ConditionalConfirmDialog + ".Visible = False");
                sb.AppendLine("EndIf");
            }
        }

        // Visits every ActionGroup below this node at any depth and initializes only the groups
        // that report themselves as combos. Non-combo groups contribute nothing.
        protected void CodeInitializeComboActions(StringBuilder sb)
        {
            foreach (ActionGroupNode actionGroupNode in SelectElements<ActionGroupNode>(".//ActionGroup"))
            {
                if (actionGroupNode.IsCombo())
                {
                    // Each combo's initialization text is requested for the Refresh event, with
                    // both string arguments empty. Append adds no line break of its own, so any
                    // separation between consecutive combos must come from the text that
                    // Initialize returns.
                    sb.Append(actionGroupNode.Initialize("", Event_Type.Refresh, ""));
                }
            }
        }
        //*****************************************************************
	}
}
