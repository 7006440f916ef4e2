/*
 * Builds initialization code for a generated web form as text, writing it into a StringBuilder
 * supplied by the caller. The class attributes declare the variables, events, subroutines and
 * controls the form carries, each with a visibility and the name it gets in the generated code.
 * Grid setup walks every grid from SelectGrids and writes paging defaults, reload flags, action
 * subroutine calls and a select-all header. Other methods write attribute, variable, SDT variable
 * and multiple-selection setup, paging control updates, and code that restores selected items from
 * XML. None of them returns anything, so the order of the lines in the output is set by the order
 * in which the caller invokes them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, VariableDef and ControlDef gives an element a name on the node side, then
    // its kind and visibility, then the name it takes in the generated source; entries that give
    // only a name use the attribute's other constructor.
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PUBLIC, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PUBLIC, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PUBLIC, "'U_OpenPage'", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PRIVATE, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PRIVATE, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PRIVATE, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PRIVATE, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PRIVATE, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.PRIVATE, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.DOMAIN, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.PRIVATE, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PRIVATE, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.PRIVATE, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PRIVATE, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PRIVATE, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.PRIVATE, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PRIVATE, "ConfirmMessage", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PUBLIC, "ContextHelpUserControl", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.DOMAIN, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PRIVATE, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.DOMAIN, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.DOMAIN, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.DOMAIN, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PRIVATE, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.DOMAIN, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.PRIVATE, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.PRIVATE, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.DOMAIN, "MultiRowCurrentIndex", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PUBLIC, "LineSeparatorUserControl", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.DOMAIN, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsListItem", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PUBLIC, "Table_LineSeparator_ContextHelp_Container", true)]

    [VariableDef("HttpRequest", VariableVisibilityType_Enum.PRIVATE, "HttpRequest", false)]

    [VariableDef("Guid")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PRIVATE, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PRIVATE, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PRIVATE, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PRIVATE, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.PRIVATE, "GridColumn", true)]

    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.SHARED, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("ModalWindow", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PUBLIC, "K2BT_ModalWindowComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.SHARED, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PRIVATE, "ModalWindowOrigin", true)]

    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.SHARED, "Refresh", false)]

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.SHARED, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.SHARED, "Start", false)]

    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PUBLIC, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.K2B_WizardConfirm", true)]

    [ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PUBLIC, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PUBLIC, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.PUBLIC, "PopOver_WC", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PRIVATE, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PRIVATE, "ModalEventProgramName", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.SHARED, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.SHARED, "PopOver_UC.ActivateComponent", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.PRIVATE, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.PRIVATE, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.PRIVATE, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PRIVATE, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.PRIVATE, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.PRIVATE, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.PRIVATE, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PRIVATE, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PRIVATE, "PopOverControlsItem", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // For each grid it writes, in this order: a default page of 1, region visibility updates,
        // a Reload flag, standard-action and panel-action subroutine calls, visibility updates
        // that depend on the enabled standard actions, and a select-all header for multiple
        // selection.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                // These three lines form one If block, so a page already held in the variable is
                // kept. For example, if GetVariableName("CurrentPage") returns
                // "Grid1_CurrentPage", the output is "If &Grid1_CurrentPage.IsEmpty()",
                // "&Grid1_CurrentPage = 1", "EndIf".
                sb.AppendLine("If &" + baseGridNode.GetVariableName("CurrentPage") + ".IsEmpty()");
                sb.AppendLine("&" + baseGridNode.GetVariableName("CurrentPage") + " = 1");
                sb.AppendLine("EndIf");
                // Region visibility updates are written only for grids that report visibility
                // conditions, so grids without such conditions add no lines here.
                if (baseGridNode.HasRegionVisibilityConditions())
                {
                    baseGridNode.AppendRegionVisiblityUpdatesInvokation(sb);
                }
                BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
                // Only these two grid types get "Reload = True"; a grid of any other type is set
                // up without that line.
                if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendLine("&" + baseGridNode.GetVariableName("Reload") + " = True");
                }
                // The subroutine name comes from GetSubName, so the Do call names the subroutine
                // that belongs to this grid.
                if (baseGridNode.HasStandardActionsInitialization())
                {
                    sb.AppendLine("Do " + baseGridNode.GetSubName("StandardActionsInitializationSubroutine"));
                }
                ActionsNode someActions = baseGridNode.GetChildByType<ActionsNode>();
                // The null check covers grids with no ActionsNode child. An ActionsNode with no
                // children, or a free-style grid, also skips the RefreshGridPanelActions call.
                if (someActions != null && someActions.Children.Count > 0 && !baseGridNode.IsFreeStyle())
                {
                    sb.AppendLine(string.Format("Do {0}", baseGridNode.GetSubName("RefreshGridPanelActions")));
                }
                if (baseGridNode.GetStandardActionsNode() != null)
                {
                    // The cast assumes the standard actions node is an ActionsNode; any other type
                    // throws InvalidCastException at run time.
                    IEnumerable<IWebFormAction> enabledStandardActions = ((ActionsNode)baseGridNode.GetStandardActionsNode()).GetEnabledStandardActions();
                    // A null or empty result writes nothing. Count() walks the whole sequence, and
                    // the call below asks GetEnabledStandardActions for the actions a second time.
                    if (enabledStandardActions != null && enabledStandardActions.Count() > 0)
                    {
                        baseGridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)baseGridNode.GetStandardActionsNode()).GetEnabledStandardActions());
                    }
                }
                // The type test limits this to GridNode instances, so other BaseGridNode
                // subclasses never get the select-all header, even when they have multiple
                // selection.
                if (baseGridNode is GridNode && baseGridNode.HasMultipleSelection() && !baseGridNode.IsFreeStyle())
                {
                    // The variable name is used twice: once as the variable whose title is set,
                    // and once, in single quotes, as the argument passed to checkallgrid in the
                    // browser.
                    string itemSelected = baseGridNode.GetVariableName("ItemSelected");
                    // TitleFormat is set before Title, so the title text below is set on a
                    // variable whose format has already been changed.
                    sb.AppendLine("&" + itemSelected + ".TitleFormat = 1");
                    // The title is written as a concatenation expression in the generated
                    // language. For itemSelected "X" the output is: &X.Title = !'<input
                    // name="allbox" type="checkbox" onClick="checkallgrid(event,' + !"'X'" +
                    // !');" class="" >', which yields a checkbox whose click calls
                    // checkallgrid(event,'X').
                    sb.AppendLine("&" + itemSelected + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + itemSelected + "'\" +  !');\" class=\"\" >'");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // The ".//MultipleSelection" path matches MultipleSelection elements at any depth
            // below this node. Each match goes to the overload that takes a single node, in the
            // order the selection returns them.
            foreach (MultipleSelectionNode multipleSelectionNode in base.SelectElements<MultipleSelectionNode>(".//MultipleSelection"))
            {
                AppendMultipleSelectionInitializationCode(multipleSelectionNode, sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // The leading blank line separates the attribute initializations from whatever the
            // StringBuilder already holds.
            sb.AppendLine();

            // ".//Attribute" selects descendant Attribute elements at any depth, not just direct
            // children.
            foreach (AttributeNode variable in base.SelectElements<AttributeNode>(".//Attribute"))
            {
                CodeAttributeInitialization(variable, sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // The blank line keeps variable initializations apart from the preceding output.
            sb.AppendLine();

			// Plain variables are written before SDT variables, so every Variable initialization
			// comes before any SDTVariable initialization in the output.
			foreach (VariableNode variable in base.SelectElements<VariableNode>(".//Variable"))
			{
				CodeVariableInitialization(variable, sb);
			}

            foreach (SDTVariableNode sdtVariable in base.SelectElements<SDTVariableNode>(".//SDTVariable"))
            {
                CodeSDTVariableInitialization(sdtVariable, sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb , BaseGridNode baseGridNode)
        {
            // Paging code is written only for WithBaseTable grids that have paging; any other grid
            // leaves the StringBuilder unchanged.
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                if (baseGridNode.HasPaging())
                {
                    // A grid that does not keep its paging state gets LoadCount reset to 0 and
                    // HasNextPage set to False before the controls update, so the update sees a
                    // fresh first page; a grid that keeps its state goes straight to the update.
                    if (!baseGridNode.KeepsPagingState())
                    {
                        // No space goes before "=", so a grid variable named "G_LoadCount"
                        // produces "&G_LoadCount= 0".
                        sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
                        sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
                    }
                    // The line begins with CRLF and does not end with one, so anything the caller
                    // appends next lands on the same line unless it starts with a line break.
                    sb.AppendFormat("\r\nDo {0}", baseGridNode.GetSubName("UpdatePagingControls"));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Only a MultipleSelectionNode leads to output. Any other selection node, or none,
            // writes nothing.
            if (baseGridNode.GetSelectionNode() is MultipleSelectionNode)
            {
                string itemSelected = baseGridNode.GetSelectionNode().GetVariableName("Items");
                string itemsXml = baseGridNode.GetSelectionNode().GetVariableName("XMLItems");
                // The emitted line loads the Items collection from the XMLItems variable. For
                // names "Grid1_Items" and "Grid1_XMLItems" it reads
                // "&Grid1_Items.FromXml(&Grid1_XMLItems)".
                sb.AppendLine("&" + itemSelected + ".FromXml(&" + itemsXml + ")");
            }
        }
    }
}
