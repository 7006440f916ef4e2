using System;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers.Tracker;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.User, ControlVisibilityType_Enum.Child_Custom, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.User, ControlVisibilityType_Enum.Child_Custom, "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.User, ControlVisibilityType_Enum.Child_Custom, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.User, ControlVisibilityType_Enum.Child_Custom, "K2BT_ConfirmDialog", true)]
    [ControlDef("ModalWindow", ControlType_Enum.User, ControlVisibilityType_Enum.Child_Custom, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.User, ControlVisibilityType_Enum.Child_Custom, "K2BT_ModalWindowComponent", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.User, ControlVisibilityType_Enum.Child_Custom, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.User, ControlVisibilityType_Enum.Child_Custom, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.User, ControlVisibilityType_Enum.Child_Custom, "PopOver_Section", true)]

    [MethodDef("RefreshPage", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("Start", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("OpenPage", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Local, MethodVisibilityType_Enum.Child_Custom, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Local, MethodVisibilityType_Enum.Child_Custom, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Local, MethodVisibilityType_Enum.Child_Custom, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Global, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Local, MethodVisibilityType_Enum.Child_Custom, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Local, MethodVisibilityType_Enum.Child_Custom, "'ConfirmNo'", true)]


    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Child_Custom, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Child_Custom, "ServerNowVariable", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Child_Custom, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Child_Custom, "Message", false)]
    [VariableDef("Guid")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Child_Custom, "HttpRequest", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Child_Custom, "TrnContextAtt", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Child_Custom, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Child_Custom, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Child_Custom, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Child_Custom, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Child_Custom, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Child_Custom, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Child_Custom, "GridStateFilterValue", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Child_Custom, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Child_Custom, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Child_Custom, "TrnContext", false)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Child_Custom, "SavedGridView", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Child_Custom, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Child_Custom, "GridColumnSelectedByDefault", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Child_Custom, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Child_Custom, "GridConfiguration", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Child_Custom, "GridColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Child_Custom, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Child_Custom, "GridColumns", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Child_Custom, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Child_Custom, "PopOverControlsItem", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Child_Custom, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Child_Custom, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Child_Custom, "ModalEventProgramName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Child_Custom, "ColumnTitle", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Child_Custom, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Child_Custom, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Child_Custom, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Child_Custom, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Child_Custom, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Child_Custom, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {

        // Writes the start-up code for every grid on the form, in grid order, appending to sb.
        // Each grid gets at most one switch branch followed by the shared paging block, so lines
        // for one grid are never interleaved with another's.
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            foreach (BaseGridNode node in SelectGrids())
            {
                // Only plain grids re-evaluate region visibility after their enabled standard
                // actions; a grid with no actions, or with none enabled, adds nothing here.
                if (node is GridNode)
                {
                    var actions = node.ChildNodes.OfType<ActionsNode>().FirstOrDefault();
                    if (actions != null && actions.GetEnabledStandardActions().Count() > 0)
                    {
                        node.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, actions.GetEnabledStandardActions());
                    }
                }

                // The generated grid type, not the node class, picks the branch; a type with no
                // case below emits nothing in the switch and still reaches the paging block.
                BaseGridNode.GridType_Enum baseWebControlType = node.GetGeneratedWebGridType();

                switch (baseWebControlType)
                {
                    case BaseGridNode.GridType_Enum.WithBaseTable:

                        // Fetched once here and reused for the event check further down, where a
                        // null result means there are no action events to refresh.
                        ActionsNode actionsNode = node.GetChildByType<ActionsNode>();
                        if (node.ChildNodes.OfType<ActionsNode>().FirstOrDefault() != null)
                        {
                            // Standard action initialisation runs before the reload flag is set,
                            // so the grid's first load sees the actions already set up.
                            sb.AppendLineFormat("Do {0}", node.GetParameterValueAsString("StandardActionsInitializationSubroutine"));
                        }


                        if (node is GridNode)
                        {
                            string itemSelected = (string)node.GetParameterValueAsString("ItemSelected");
                            // Emits a header checkbox as the selection column's title, so one
                            // click toggles every row's checkbox; the column name is passed to
                            // checkallgrid inside quotes so the script can find that column.
                            sb.AppendLine(string.Concat(new string[] { "&", itemSelected, ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'", itemSelected, "'\" +  !');\" class=\"\" >'" }));
                            // TitleFormat 1 makes the title render as HTML, so the checkbox markup
                            // above appears as a control and not as literal text.
                            sb.AppendLineFormat("&{0}.TitleFormat = 1", itemSelected);
                        }
                        // Setting the reload flag makes the grid load on the first refresh after
                        // start.
                        sb.AppendLineFormat("&{0} = True", node.GetParameterValueAsString("Reload"));
                        // The panel actions refresh only when at least one action declares an
                        // event, so grids whose actions have no events get no extra call.
                        if (actionsNode != null && actionsNode.SelectElements<ActionNode>(".//Action/Event").Count() > 0)
                        {
                            sb.AppendLineFormat("Do {0}", node.GetParameterValueAsString("RefreshGridPanelActions"));
                        }
                        break;
                    // A combo grid gets action initialisation and the select-all header only when
                    // paging is enabled; without paging it emits nothing in this branch.
                    case BaseGridNode.GridType_Enum.Combo:
                        if (node.IsPagingEnabled())
                        {
                            if (node.ChildNodes.OfType<ActionsNode>().FirstOrDefault() != null)
                            {
                                sb.AppendLineFormat("Do {0}", node.GetParameterValueAsString("StandardActionsInitializationSubroutine"));
                            }
                            sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{1}'\" +  !');\" class=\"\" >'", node.GetParameterValueAsString("ItemSelected"), node.GetParameterValueAsString("ItemSelected")));
                            sb.AppendLineFormat("&{0}.TitleFormat = 1", node.GetParameterValueAsString("ItemSelected"));

                        }
                        break;
                    // A grid without a base table is reloaded and, when paged, starts on page 1;
                    // unlike the other branches it gets no selection header or action
                    // initialisation here.
                    case BaseGridNode.GridType_Enum.WithoutBaseTable:
                        sb.AppendLine(string.Format("&{0} = True", node.GetParameterValueAsString("Reload")));
                        if (node.IsPagingEnabled())
                        {
                            sb.AppendLine(string.Format("&{0} = 1", node.GetParameterValueAsString("CurrentPage")));
                        }
                        break;
                }

                // Shared by all grid types. The guard on an empty current page keeps a page number
                // that was already set, for example the 1 written above for grids without a base
                // table, so the reset only applies when no page is known.
                if (node.IsPagingEnabled())
                {
                    sb.AppendLineFormat("If &{0}.IsEmpty()", node.GetParameterValueAsString("CurrentPage"));
                    sb.AppendLine("&" + node.GetParameterValueAsString("HasNextPage") + "= False");
                    sb.AppendLine("&" + node.GetParameterValueAsString("LoadCount") + "= 0");
                    // Infinite scrolling has no paging controls to update, so only classic paging
                    // calls the update subroutine.
                    if (!node.IsInfiniteScrollingPaging())
                    {
                        sb.AppendLineFormat("Do {0}", node.GetParameterValueAsString("UpdatePagingControls"));
                    }
                    sb.AppendLine("EndIf");
                }
            }
        }

        /// <summary>
        /// Multiple Selection - Initializes the selected items so they are shown as selected in the grid when loaded
        /// </summary>
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // Each multiple-selection node in the tree writes its own start-up code, so items
            // saved as selected are marked when the grid first loads.
            foreach (MultipleSelectionNode multipleSelection in SelectElements<MultipleSelectionNode>(NodePath.GetDescendantNodeWithType(typeof(MultipleSelectionNode))))
                multipleSelection.AppendInitializationCodeInWebFormCodeParse(sb);
        }

        // Writes start-up assignments for every attribute node in the form tree, in tree order.
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // Master-detail forms need the default structures for their SDT arguments set up
            // first, before any attribute assignment that may use them.
            if (this.IsMasterDetailForm())
            {
                this.InsertDefaultStructureInitializationForSDTArguments(sb);
            }

            foreach (AttributeNode attNode in SelectElements<AttributeNode>(NodePath.GetDescendantNodeWithType(typeof(AttributeNode))))
            {
                attNode.AppendAttInWebFormCodeParse(sb);
            }
        }


        // Plain variables are assigned before SDT variables, so an SDT assignment can read a plain
        // variable but not the other way round.
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            foreach (VariableNode varNode in SelectElements<VariableNode>(NodePath.GetDescendantNodeWithType(typeof(VariableNode))))
            {
                varNode.AppendVarAssigmentInWebFormCodeParse(sb);
            }

            foreach (SDTVariableNode varNode in SelectElements<SDTVariableNode>(NodePath.GetDescendantNodeWithType(typeof(SDTVariableNode))))
            {
                varNode.AppendVarAssigmentInWebFormCodeParse(sb);
            }
        }

        // Emits the paging-controls call only for grids with a base table, or for collection grids
        // with paging enabled; any other grid gets nothing.
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GetGeneratedWebGridType() == BaseGridNode.GridType_Enum.WithBaseTable || (baseGridNode.IsCollection() && baseGridNode.IsPagingEnabled()))
            {
                //Exec UpdatePagingControls
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetParameterValueAsString("UpdatePagingControls"));
            }
        }
    }
}
