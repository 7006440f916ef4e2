/*
 * Builds initialization code for the form as text lines in a caller-supplied StringBuilder,
 * covering its grids, multiple-selection elements, attributes and variables. Grid setup is written
 * directly here from each grid's property values and child actions node. The other three methods
 * find descendant nodes with a path query and let each node append its own code. The only state
 * they share is the StringBuilder, so the order in which the methods are called sets the order of
 * the generated code.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Helpers.CodeElementSyntax;
using Jalnora.Common.Helpers.ExpressionParser;
using Jalnora.Udm.Framework;
using Jalnora.Common.Structure.DataTypes;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The NodeDefinition attribute registers this node as "WebForm" with "Title" as its caption
    // property. The VariableDef, MethodDef and ControlDef attributes that follow declare the named
    // variables, events and user controls the node provides. A few of these names, such as the
    // filter values SDT ones, carry an {InternalName} placeholder, so each form gets its own copy.
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.App, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.App, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.App, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.App, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "PopOver_WC", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Attribute, MethodVisibilityType_Enum.PublicExternal, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.App, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.App, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Attribute, MethodVisibilityType_Enum.PublicExternal, "'U_RefreshPage'", false)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "K2BT_ConfirmDialog", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.App, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "LineSeparatorUserControl", true)]
    [MethodDef("OpenPage", MethodType_Enum.Attribute, MethodVisibilityType_Enum.PublicExternal, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Attribute, MethodVisibilityType_Enum.PublicExternal, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.App, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "ContextHelpUserControl", true)]
    [VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.UserControl, "K2BT_ModalWindowComponent", true)]
    [MethodDef("Refresh", MethodType_Enum.App, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.App, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.App, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.App, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDefAttribute("Session")]
    [VariableDefAttribute("Guid")]
    [VariableDefAttribute("OutFile")]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode,IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue,IAbstractWebFormGenerator,ISelectWebFormGenerator,INodeIsVisibleProperty,ILanviRaPreview, IHTMLFormProcessor, ObjectDesigner.Interop.IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region FormCommandsVariables

        // Writes the start-up code for every grid returned by SelectGrids, one block per grid, in
        // that order. Each block resets the paging, runs the grid's own custom code, marks the
        // grid for reload when needed, and wires up actions. Grids that use multiple selection
        // also get a check-all header.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

            foreach (BaseGridNode grid in SelectGrids())
            {
                // The generated block only sets the current-page variable to 1 when it is empty,
                // so a page number that is already set is kept. If the CurrentPage property holds
                // "Page1", the output is "If &Page1.IsEmpty()", then "&Page1 = 1", then "EndIf".
                sb.AppendLine("If &" + grid.GetPropertyValue("CurrentPage") + ".IsEmpty()");
                sb.AppendLine("&" + grid.GetPropertyValue("CurrentPage") + " = 1");
                sb.AppendLine("EndIf");
                // The grid's custom code goes after the page default and before the reload flag,
                // so it can read the current page but cannot override the reload set below.
                if (grid.HasCustomInitialization())
                {
                    grid.AppendCustomInitialization(sb);
                }
                // Only grids of type WithoutBaseTable or StructureType get their Reload variable
                // set to True. Every other grid type falls through the switch and emits nothing
                // here.
                BaseGridNode.GridType_Enum gridType = grid.GetGridType();
                switch (gridType)
                {
                    case BaseGridNode.GridType_Enum.WithoutBaseTable:
                    case BaseGridNode.GridType_Enum.StructureType:
                        sb.AppendLine("&" + grid.GetPropertyValue("Reload") + " = True");
                        break;
                }
                // The standard-actions subroutine is called by name, using the value of the grid's
                // StandardActionsInitializationSubroutine property.
                if (grid.HasStandardActionsInitialization())
                {
                    sb.AppendLine("Do " + grid.GetPropertyValue("StandardActionsInitializationSubroutine"));
                }
                // The refresh-actions subroutine is called only when the grid has an actions node
                // with at least one action and is not in the master page. If either condition
                // fails but an actions node still exists, the else branch below handles it.
                ActionsNode actions = grid.GetChildByType<ActionsNode>();
                if (actions != null && actions.GetActions().Count() > 0 && !grid.IsInMasterPage())
                {
                    sb.AppendLine("Do " + grid.GetPropertyValue("RefreshGridPanelActions"));
                }
                else if (grid.GetChildByType<ActionsNode>() != null)
                {
                    // A null list of enabled standard actions counts the same as an empty one. In
                    // both cases no region-visibility update is written.
                    bool bHasStandardActions = false;
                    var enabledActions = ((ActionsNode)grid.GetChildByType<ActionsNode>()).GetEnabledStandardActions();
                    if (enabledActions != null)
                    {
                        bHasStandardActions = enabledActions.Count() > 0;
                    }
                    if (bHasStandardActions)
                    {
                        // GetEnabledStandardActions is called a second time here to pass the list
                        // into the grid. This relies on the second call returning the same
                        // non-empty set that the count check just saw.
                        grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)grid.GetChildByType<ActionsNode>()).GetEnabledStandardActions());
                    }
                }
                // The check-all header is added only when the grid is a GridNode, not some other
                // BaseGridNode kind, uses multiple selection, and is not in the master page.
                if (grid is GridNode && grid.HasMultipleSelection() && !grid.IsInMasterPage())
                {
                    string sItemSelected = (string)grid.GetPropertyValue("ItemSelected");
                    sb.AppendLine("&" + sItemSelected + ".TitleFormat = 1");
                    // The title is built from three concatenated literals so that the selection
                    // variable's name appears in single quotes inside the onClick handler. For an
                    // ItemSelected value of "Sel", the header's click calls
                    // checkallgrid(event,'Sel'). TitleFormat is set to 1 on the line before.
                    sb.AppendLine("&" + sItemSelected + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + sItemSelected + "'\" +  !');\" class=\"\" >'");
                }
            }
        }

        // Lets every MultipleSelection node anywhere below the form write its own initialization
        // code, in the order the query returns them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // The ".//" query matches descendants at any depth, not only direct children. The cast
            // assumes every match is a MultipleSelectionNode; a match of another type would throw
            // InvalidCastException.
            foreach (BaseDesignerNode element in SelectElements(".//MultipleSelection"))
            {
                MultipleSelectionNode multipleSelector = (MultipleSelectionNode)element;
                multipleSelector.AppendInitializationCode(sb);
            }
        }

        // Lets every Attribute node below the form append its own initialization code, each one
        // deciding for itself what to write.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // The blank line separates this block from whatever the StringBuilder already holds.
            // It is written even when the form has no attributes.
            sb.AppendLine();
            foreach (BaseDesignerNode element in SelectElements(".//Attribute"))
            {
                AttributeNode attNode = (AttributeNode)element;
                attNode.AppendInitializationCode(sb);
            }
        }

        // Writes variable initialization in two passes, first for plain Variable nodes and then
        // for SDTVariable nodes. Within each pass, nodes are taken in the order the query returns
        // them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            sb.AppendLine();
            // The two queries are separate, so every plain variable's code comes before any SDT
            // variable's code. Reordering the loops changes the order of the generated lines.
            foreach (BaseDesignerNode element in SelectElements(".//Variable"))
            {
                VariableNode varNode = (VariableNode)element;
                varNode.AppendInitializationCode(sb);
            }
            // SDTVariable elements are matched by their own element name, not by the Variable
            // query above. This relies on each element name mapping to the node type cast below; a
            // mismatch would throw InvalidCastException.
            foreach (BaseDesignerNode element in SelectElements(".//SDTVariable"))
            {
                SDTVariableNode varNode = (SDTVariableNode)element;
                varNode.AppendInitializationCode(sb);
            }
        }
        #endregion
    }
}
