/*
 * Generates initialization source text for a web form by appending lines to a caller-supplied
 * StringBuilder. For each grid it writes a current-page default, setup for hidden controls, a
 * reload flag, calls to action subroutines and, for plain grids, a select-all checkbox column
 * title. The other helpers find MultipleSelection, Attribute, Variable and SDTVariable nodes under
 * this form and let each node append its own definer code. All helpers write to the same builder,
 * so the generated text follows the order in which callers invoke them. The class attributes
 * declare the variables, controls and methods that the form node contributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Security;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils.Disk;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Architecture.UI.Framework;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under the name "WebForm", with Title as its caption property. The
    // VariableDef, ControlDef and MethodDef entries that follow declare the members the form
    // contributes. Some generated names contain an {InternalName} placeholder, such as
    // MultipleFilterItem_{InternalName}, and others are fixed names such as GridState.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.CachedLocal, "ModalEventProgramName", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.CachedLocal, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.CachedGlobal, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.CachedLocal, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.CachedLocal, "ConfirmMessage", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.CachedLocal, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.CachedLocal, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.CachedLocal, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.CachedGlobal, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.CachedLocal, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.CachedLocal, "WizardStepCompleted", true)]
    [ControlDef("PopOverSection", ControlType_Enum.GhostControl, ControlVisibilityType_Enum.WebGenerator, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.GhostControl, ControlVisibilityType_Enum.WebGenerator, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.GhostControl, ControlVisibilityType_Enum.WebGenerator, "PopOver_WC", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.CachedLocal, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.CachedLocal, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.CachedLocal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.CachedLocal, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.CachedLocal, "GridStateKey", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.GhostControl, ControlVisibilityType_Enum.WebGenerator, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.GhostControl, ControlVisibilityType_Enum.WebGenerator, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.GhostControl, ControlVisibilityType_Enum.WebGenerator, "LineSeparatorUserControl", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.CachedGlobal, "LineSeparatorControlsList", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.GhostControl, ControlVisibilityType_Enum.WebGenerator, "ContextHelpUserControl", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.CachedLocal, "HttpRequest", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.CachedLocal, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.CachedLocal, "TrnContextAtt", false)]
    [ControlDef("ModalWindow", ControlType_Enum.GhostControl, ControlVisibilityType_Enum.WebGenerator, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.GhostControl, ControlVisibilityType_Enum.WebGenerator, "K2BT_ModalWindowComponent", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.CachedLocal, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.CachedGlobal, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.CachedLocal, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.CachedLocal, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.CachedGlobal, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.CachedGlobal, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.CachedLocal, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.CachedLocal, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.CachedGlobal, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.CachedLocal, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.CachedLocal, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.CachedLocal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.CachedLocal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.CachedLocal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.CachedLocal, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.CachedLocal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.CachedLocal, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [MethodDef("Start", MethodType_Enum.Global, MethodVisibilityType_Enum.Source, "Start", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Global, MethodVisibilityType_Enum.Editable, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Local, MethodVisibilityType_Enum.Document, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Document, "'U_RefreshPage'", false)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Source, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Source, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Global, MethodVisibilityType_Enum.Editable, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Global, MethodVisibilityType_Enum.Editable, "'ConfirmNo'", true)]
    [MethodDef("Refresh", MethodType_Enum.Global, MethodVisibilityType_Enum.Source, "Refresh", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Global, MethodVisibilityType_Enum.Editable, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Global, MethodVisibilityType_Enum.Editable, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.Source, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Global, MethodVisibilityType_Enum.Source, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Global, MethodVisibilityType_Enum.Source, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("OpenPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Document, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Local, MethodVisibilityType_Enum.Document, "'U_StartPage'", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.CachedGlobal, "MultiRowCurrentIndex", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.CachedLocal, "PopOverSelectedUrl", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.CachedLocal, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.CachedLocal, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.CachedLocal, "AttributeName", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.CachedLocal, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.CachedLocal, "GridColumns", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator
                                                    , IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator
                                                    , ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
                                                    , IPopOverGenerator, IForm
    {
        #region Code Helpers - Initialization

        // Writes one block of statements per grid, in the fixed order listed in the steps below,
        // so statements for one grid are never mixed with those of another. If the form has no
        // grids, nothing is appended.
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            // The grids are handled in the order SelectGrids returns them, and each grid's block
            // is complete before the next grid begins.
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                // The grid's CurrentPage property holds the name of a variable. If it holds
                // "PageNo", the output is "If &PageNo.IsEmpty()", then "&PageNo = 1", then
                // "EndIf", so a page number that is already set is kept.
                sb.AppendLine($"If &{gridNode.GetPropertyValue("CurrentPage")}.IsEmpty()");
                sb.AppendLine($"&{gridNode.GetPropertyValue("CurrentPage")} = 1");
                sb.AppendLine("EndIf");

                // Only grids that have controls get setup code for hidden attribute controls.
                // Other grids skip this step without any output.
                if (gridNode.IsGridWithControls())
                {
                    gridNode.AppendAttributesHiddenControlsInitializationCode(sb);
                }

                BaseGridNode.GridType_Enum gridType = gridNode.GetGridType();
                // The reload flag is set to True only for the WithBaseTable and WithoutBaseTable
                // grid types. No reload line is written for any other grid type.
                if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendLine($"&{gridNode.GetPropertyValue("Reload")} = True");
                }

                // When the grid reports standard-action initialization, the generated code calls
                // the subroutine named by its StandardActionsInitializationSubroutine property.
                if (gridNode.HasStandardActionsInitialization())
                {
                    sb.AppendLine($"Do {gridNode.GetPropertyValue("StandardActionsInitializationSubroutine")}");
                }

                ActionsNode lineSelectorActionsNode = gridNode.GetChildByType<ActionsNode>();
                // The grid-panel actions are refreshed only when three things hold: the grid has a
                // child ActionsNode, that node has at least one action layout, and multiple
                // selection is not disabled. If any of these fails, control passes to the
                // parent-based branch below.
                if (lineSelectorActionsNode != null && lineSelectorActionsNode.ActionLayoutsList.Count() > 0 && !gridNode.IsMultipleSelectionDisabled())
                {
                    sb.AppendLine($"Do {gridNode.GetPropertyValue("RefreshGridPanelActions")}");
                }
                else if (gridNode.Parent != null)
                {
                    // In this branch the grid's parent is cast directly to ActionsNode, and its
                    // enabled standard actions decide whether region visibility updates are
                    // written.
                    IEnumerable<IWebFormAction> actionsToEnable = ((ActionsNode)gridNode.Parent).GetEnabledStandardActions();
                    // A null or empty set of enabled actions means no visibility-update code is
                    // written for this grid.
                    if (actionsToEnable != null && actionsToEnable.Count() > 0)
                    {
                        gridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)gridNode.Parent).GetEnabledStandardActions());
                    }
                }

                // The select-all header is written only for the GridNode type, not for other
                // BaseGridNode kinds. The grid must also show column titles and must not have
                // multiple selection disabled.
                if (gridNode is GridNode && gridNode.ShowColumnTitles() && !gridNode.IsMultipleSelectionDisabled())
                {
                    // ItemSelected holds the name of the selection variable, and that name is used
                    // both in the assignment targets and inside the generated JavaScript call.
                    string itemSelectedName = (string)gridNode.GetPropertyValue("ItemSelected");
                    sb.AppendLine($"&{itemSelectedName}.TitleFormat = 1");
                    // If itemSelectedName is "Sel", the three literals join to form the title
                    // <input name="allbox" type="checkbox" onClick="checkallgrid(event,'Sel');"
                    // class="" >, which ties the header checkbox to that column by name.
                    sb.AppendLine($"&{itemSelectedName}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{itemSelectedName}'\" +  !');\" class=\"\" >'");
                }
            }
        }

        // Each MultipleSelection node found under this form appends its own definer code. The code
        // is written in the order the nodes are returned.
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // The path is written in the ".//" descendant form, so the query is not limited to
            // direct children of this node.
            foreach(MultipleSelectionNode multipleSelectionNode in SelectElements(".//MultipleSelection"))
            {
                multipleSelectionNode.AppenDefinerCode(sb);
            }
        }

        // Starts with a blank line to separate this output from earlier text. Then each Attribute
        // node under the form appends its own definer code.
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            sb.AppendLine();
            foreach (AttributeNode attribute in SelectElements(".//Attribute"))
            {
                attribute.AppenDefinerCode(sb);
            }
        }

        // Appends a blank line, then the definer code of every Variable node, then that of every
        // SDTVariable node. All plain variables therefore come before all SDT variables in the
        // output, whatever their order in the tree.
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            sb.AppendLine();
            foreach (VariableNode node in SelectElements(".//Variable"))
            {
                node.AppenDefinerCode(sb);
            }

            foreach (SDTVariableNode node in SelectElements(".//SDTVariable"))
            {
                node.AppenDefinerCode(sb);
            }
        }

        #endregion
    }
}
