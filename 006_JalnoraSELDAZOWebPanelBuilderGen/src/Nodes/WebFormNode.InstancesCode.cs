using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ServerVisible, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.ServerVisible, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.ServerVisible, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.ServerVisible, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.ServerVisible, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Web, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ServerVisible, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.ServerVisible, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ServerVisible, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ServerVisible, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ServerVisible, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ServerVisible, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Web, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Web, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Web, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Web, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ServerVisible, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Web, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Web, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.ServerVisible, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Web, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ServerVisible, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ServerVisible, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ServerVisible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ServerVisible, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.ServerVisible, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.ServerVisible, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ServerVisible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ServerVisible, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ServerVisible, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ServerVisible, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ServerVisible, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ServerVisible, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ServerVisible, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ServerVisible, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.ServerVisible, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.ServerVisible, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ServerVisible, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ServerVisible, "PopOverSelectedUrl", true)]
    [MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Adjournable, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "Start", false)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Adjournable, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Adjournable, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Adjournable, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "ContextHelpUserControl", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.Web, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Common.IForm
    {
        /// <summary>
        /// Writes the initialization code for every variable and SDT variable found anywhere under
        /// this form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // The leading line break keeps the variable initializations apart from whatever was
            // written before them.
            LineBreak(sb);

            // Regular variables are written before SDT variables, in document order within each
            // kind.
            foreach (VariableNode variableNode in SelectElements(".//Variable"))
                GenVariableNode(variableNode, sb);

            foreach (SDTVariableNode sdtVariableNode in SelectElements(".//SDTVariable"))
                GenSDTVariableNode(sdtVariableNode, sb);
        }

        /// <summary>
        /// Appends paging updates for the given grid to the generated code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Paging code is emitted only for grids bound to a base table that also show paging
            // controls; any other grid mode produces no paging statements at all.
            if (baseGridNode.GridMode == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasPagingControls)
            {
                // When the grid does not track a next page, the load counter and next-page flag
                // are reset before the paging subroutine runs, so the subroutine always sees a
                // first-page state.
                if (!baseGridNode.HasNextPage)
                {
                    sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
                    sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
                }
                // The call is emitted after the resets so that the paging subroutine reads the
                // values just assigned.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
            }
        }

        /// <summary>
        /// Appends the reload of multiple-selection items for the given grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Only multiple selection keeps its items as XML; other selection kinds need no reload
            // and emit nothing.
            if (baseGridNode.RunTimeSelection is MultipleSelectionNode)
            {
                // The items collection is rebuilt from its XML variable, so the XML must already
                // hold the current selection when this line runs.
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.RunTimeSelection.GetVariableName("Items"), baseGridNode.RunTimeSelection.GetVariableName("XMLItems"));
            }
        }

        /// <summary>
        /// Appends the call that hides or shows selectable grid columns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateRunTimeSelection(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Column selection applies only to GridNode; other BaseGridNode kinds are skipped even
            // if they would have hideable columns.
            if (baseGridNode is GridNode && ((GridNode)baseGridNode).AllowColumnSelection)
            {
                ((GridNode)baseGridNode).GetHideableColumns(out IEnumerable<AttributeNode> availableAttributes, out IEnumerable<VariableNode> availableRegularVariable, out IEnumerable<SDTVariableNode> availableSDTVariable);
                // The hide/show subroutine is called only when at least one attribute, regular
                // variable or SDT variable can be hidden, so a grid with column selection but no
                // hideable columns emits no call.
                if (!availableAttributes.IsEmpty() || !availableRegularVariable.IsEmpty() || !availableSDTVariable.IsEmpty())
                {
                    sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("HideShowColumns"));
                }
            }
        }

        /// <summary>
        /// Appends the code that shows or hides the conditional confirmation panel; emits nothing
        /// when the form has no conditional confirmation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeUpdateConditionalConfirmVariables(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                // The confirmation panel is shown only when the generated code has set the flag;
                // the sub-id variable is hidden in that branch so it stays in the page without
                // being displayed to the user.
                sb.AppendFormat("\r\nIf &{0} = True", GetVariableName("ConfirmationRequired"));
                sb.AppendFormat("\r\n\t{0}.Visible = True", GetControlName("TableConditionalConfirm"));
                sb.AppendFormat("\r\n\t&{0}.Visible = False", GetVariableName("ConfirmationSubId"));
                sb.Append("\r\nElse");
                sb.AppendFormat("\r\n\t{0}.Visible = False", GetControlName("TableConditionalConfirm"));
                sb.Append("\r\nEndIf");
            }
        }

        /// <summary>
        /// Appends initialization code for the form's combos.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeInitializeComboActions(StringBuilder sb)
        {
            // Only static combos are initialized here; dynamic combos are left out of this pass.
            foreach (ComboNode comboNode in SelectElements(".//Combo"))
            {
                if (!comboNode.IsDynamic)
                {
                    // Each static combo is initialized for the Refresh event with empty prefix and
                    // suffix strings.
                    sb.Append(comboNode.Initialize("", Event_Type.Refresh, "", null));
                }
            }
        }

        /// <summary>
        /// Appends the permission check for the start event, wrapped in the security open and close
        /// blocks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeCheckAllSecurity(StringBuilder sb)
        {
            string openBlock, closeBlock;

            // Nothing is emitted when no security code applies to the start event handler; the
            // third out value is not needed here.
            if (this.GetSecurityCode("", AbstractSecurityNode.SecurityProperties_Type.EventHandlerStart, out openBlock, out closeBlock, out _))
            {
                // The activity list is created before the open block so the authorization call
                // always receives a fresh list, even when the block wraps it in a condition.
                sb.AppendFormat("\r\n&{0} = new SELDAZOActivityList()", GetVariableName("ActivityList"));
                sb.AppendFormat("\r\n{0}", openBlock);
                sb.AppendFormat("\r\nSELDAZOIsAuthorizedActivityList.Call(&{0})", GetVariableName("ActivityList"));
                sb.AppendFormat("\r\n{0}", closeBlock);
            }
        }
	}
}
