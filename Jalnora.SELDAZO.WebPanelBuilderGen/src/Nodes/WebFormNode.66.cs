using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region WebPanel related Code definition attributes
    
    /// <summary>
    /// User control name in WebPanel.
    /// </summary>
    [ControlDef("PopOverUserControlName",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "PopOver_UC",
                                true)]
    
    /// <summary>
    /// Web component name in WebPanel.
    /// </summary>
    [ControlDef("PopOverWebComponent",
                            ControlType_Enum.Undefined,
                            ControlVisibilityType_Enum.Common,
                            "PopOver_WC",
                            true)]

    /// <summary>
    /// Button name in WebPanel.
    /// </summary>
    [ControlDef("ButtonConfirmNo",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "I_ButtonConfirmNo",
                                true)]

    /// <summary>
    /// Button name in WebPanel.
    /// </summary>
    [ControlDef("ButtonConfirmYes",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "I_ButtonConfirmYes",
                                true)]
    
    /// <summary>
    /// User control name in WebPanel.
    /// </summary>
    [ControlDef("LineSeparatorUserControl",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "LineSeparatorUserControl",
                                true)]

    /// <summary>
    /// User control name in WebPanel.
    /// </summary>
    [ControlDef("ContextHelpUserControl",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "ContextHelpUserControl",
                                true)]

    /// <summary>
    /// Table that contains the LineSeparator and ContextualHelp userControls.
    /// </summary>
    [ControlDef("Table_LineSeparator_ContextHelp_Container",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "Table_LineSeparator_ContextHelp_Container",
                                true)]
    
    /// <summary>
    /// Section that contains the dialog for the ConfirmationAction
    /// </summary>
    [ControlDef("Section_CondConf_Dialog",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "Section_CondConf_Dialog",
                                true)]

    /// <summary>
    /// Inner section of the dialog for the ConfirmationAction
    /// </summary>
    [ControlDef("Section_CondConf_DialogInner",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "Section_CondConf_Dialog_Inner",
                                true)]

    /// <summary>
    /// Hidden actions table of the ConfirmationAction
    /// </summary>
    [ControlDef("Confirm_Hidden_ActionsTable",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "Confirm_Hidden_ActionsTable",
                                true)]
    
    /// <summary>
    /// PopOver section
    /// </summary>
    [ControlDef("PopOverSection",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "PopOver_Section",
                                true)]

    /// <summary>
    /// Table that contains the ConfirmationAction User Control for conditional block
    /// </summary>
    [ControlDef("TableConditionalConfirm",
                                ControlType_Enum.Undefined,
                                ControlVisibilityType_Enum.Common,
                                "TableConditionalConfirm",
                                true)]


    #endregion

    #region WebPanel related Method definition attributes


    /// <summary>
    /// Confirmation No Handler
    /// </summary>
    [MethodDef("ConfirmNo",
                                MethodType_Enum.UserEvent,
                                MethodVisibilityType_Enum.Private,
                                "'ConfirmNo'",
                                true)]
    
    /// <summary>
    /// Confirmation Yes Handler
    /// </summary>
    [MethodDef("ConfirmYes",
                                 MethodType_Enum.UserEvent,
                                 MethodVisibilityType_Enum.Private,
                                 "'ConfirmYes'",
                                 true)]

    /// <summary>
    /// RefreshPages 
    /// </summary>
    [MethodDef("RefreshPage", MethodType_Enum.UserMethod,
                                MethodVisibilityType_Enum.Undefined,
                                "'U_RefreshPage'",
                                false)]

    /// <summary>
    /// Call to the OpenPage
    /// </summary>
    [MethodDef("OpenPage",
                                MethodType_Enum.UserMethod,
                                MethodVisibilityType_Enum.Undefined,
                                "'U_OpenPage'",
                                false)]

    /// <summary>
    /// StartPage method in the web panel.
    /// </summary>    
    [MethodDefAttribute("StartPage", 
                                MethodType_Enum.UserMethod,
                                MethodVisibilityType_Enum.Undefined,
                                "'U_StartPage'",
                                false)]
    
    /// <summary>
    /// PopOverControl
    /// </summary>
    [MethodDef("PopOverActivateComponent",
                                MethodType_Enum.UserEvent,
                                MethodVisibilityType_Enum.Public,
                                "PopOver_UC.ActivateComponent",
                                true)]

    /// <summary>
    /// PopOverControl
    /// </summary>
    [MethodDef("PopOverClearComponent",
                                MethodType_Enum.UserEvent,
                                MethodVisibilityType_Enum.Public,
                                "PopOver_UC.ClearComponent",
                                true)]

    /// <summary>
    /// Global Wizard Confirm Handler
    /// </summary>
    [MethodDef("GlobalWizardConfirm",
                                MethodType_Enum.UserEvent,
                                MethodVisibilityType_Enum.Private,
                                "GlobalEvents.K2B_WizardConfirm",
                                true)]

    /// <summary>
    /// User part Global Wizard Confirm Handler
    /// </summary>
    [MethodDef("UserWizardConfirm",
                                MethodType_Enum.UserMethod,
                                MethodVisibilityType_Enum.Undefined,
                                "'U_WizardConfirm'",
                                true)]
    #endregion

    #region WebPanel related variables definition attributes

    /// <summary>
    /// Message variable in WebPanel.
    /// </summary>
    [VariableDef("Message", VariableVisibilityType_Enum.Common, "Message", false)]

    /// <summary>
    /// TrnContext variable in WebPanel.
    /// </summary>
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Common, "TrnContext", false)]

    /// <summary>
    /// Window variable in WebPanel.
    /// </summary>
    [VariableDef("Window", VariableVisibilityType_Enum.Common, "Window", false)]

    /// <summary>
    /// MultiRowCurrentIndex variable in WebPanel. This variable holds the row number of the reloaded row.
    /// </summary>
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]

    /// <summary>
    /// InCollection variable in WebPanel. This variable holds the value of the grid if it is in a collection or not 
    /// </summary>
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]

    /// <summary>
    /// Variable name variable in WebPanel. This variable holds the internal names of the variables that require to be saved
    /// </summary>
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Common, "TrnContextAtt", false)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Common, "ServerDateVariable", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Common, "ServerNowVariable", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Common, "GridStateFilterValue", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Common, "GridStateKey", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Common, "ConfirmationRequired", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Common, "ConfirmMessage", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Common, "LineSeparatorControlsListItem", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Common, "HttpRequest", false)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Common, "ControlsListItem", true)]
        
    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("WizardData", VariableVisibilityType_Enum.Common, "WizardData", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Common, "ColumnTitle", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Common, "GridColumnSelectedByDefault", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Common, "AttributeName", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Common, "GridColumns", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Common, "CurrentColumn", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Common, "GridColumn", true)]
    
    /// <summary>
    /// Start method in the web panel.
    /// </summary>    
    [MethodDefAttribute("Start",
                               MethodType_Enum.UserEvent,
                               MethodVisibilityType_Enum.Public,
                               "Start",
                               false)]
    
    /// <summary>
    /// Refresh method in the web panel.
    /// </summary>
    [MethodDefAttribute("Refresh",
                               MethodType_Enum.UserEvent,
                               MethodVisibilityType_Enum.Public,
                               "Refresh",
                               false)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Common, "MultipleFilterItem_{InternalName}", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Common, "K2BFilterValuesSDT_{InternalName}", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Common, "K2BFilterValuesSDTItem_{InternalName}", true)]

    /// <summary>
    /// Variable name variable in WebPanel.
    /// </summary>
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Common, "FoundColumn", true)]

    /// <summary>
    /// Wizard step complete variable
    /// </summary>
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Common, "WizardStepCompleted", true)]

    ///<summary>
    ///Wizard item in collection
    ///</summary>
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Common, "WizardItemInCollection", true)]

    ///<summary>
    ///Wizard main SDT
    ///</summary>
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Common, "WizardMainSDT", true)]
    ///<summary>
    ///Wizard item index
    ///</summary>
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Common, "WizardItemIndex", true)]

    ///<summary>
    ///Saved grid view
    ///</summary>
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Common, "SavedGridView", true)]

    /// <summary>
    /// PopOverControls Sdt
    /// </summary>
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Common, "PopOverControls", true)]

    /// <summary>
    /// PopOverControls SdtItem
    /// </summary>
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Common, "PopOverControlsItem", true)]

    /// <summary>
    /// PopOver URL 
    /// </summary>
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Common, "PopOverSelectedUrl", true)]
    #endregion

    #region Dynamic Variables
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    #endregion Dynamic Variables
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
        IHTMLFormProcessor,IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Writes the start-up code for every grid the form holds, one block per grid in the order
        // SelectGrids returns them; a form with no grids writes nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            // Each grid's block is written in a fixed order: page default, reload flag, standard
            // actions, panel actions, then the multiple-selection header. Steps that read state
            // set by earlier ones depend on this order.
            foreach (BaseGridNode baseGridNode in this.SelectGrids())
            {
                // Paging starts at page 1 only when no page was kept, so a CurrentPage value
                // restored before this code runs is left unchanged.
                sb.AppendFormat("\r\nIf &{0}.IsEmpty()", baseGridNode.GetVariableName("CurrentPage"));
                sb.AppendFormat("\r\n\t&{0} = 1", baseGridNode.GetVariableName("CurrentPage"));
                sb.Append("\r\nEndIf");

                BaseGridNode.GridType_Enum gridType = baseGridNode.GetGridType();
                // Reload is set to True only for Grid and WithoutBaseTable grids, so their first
                // load fills the rows; grids of other types skip this flag.
                if (gridType == BaseGridNode.GridType_Enum.Grid || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendFormat("\r\n&{0} = True", baseGridNode.GetVariableName("Reload"));
                }

                // The standard actions subroutine is called only for visible grids, so hidden
                // grids start with no standard actions set up.
                if (baseGridNode.ControlIsVisible)
                {
                    sb.AppendLine();
                    sb.AppendLine("Do " + baseGridNode.GetMethodName("StandardActionsInitializationSubroutine"));
                }

                ActionsNode actionsNode = baseGridNode.GetChildByType<ActionsNode>();
                // Grids with at least one child action, other than combos, refresh their panel
                // actions through the generated subroutine; the else branch covers combos and
                // grids with an empty actions node, which still update region visibility from
                // their standard actions.
                if (actionsNode != null && actionsNode.GetChildrenCount() > 0 && !baseGridNode.IsCombo)
                {
                    sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("RefreshGridPanelActions"));
                }
                else if (baseGridNode.ActionNodes != null)
                {
                    // The standard actions list is read once here for the count test and again for
                    // the call below, so both reads come from the same ActionNodes instance.
                    IEnumerable<IWebFormAction> list = ((ActionsNode)baseGridNode.ActionNodes).GetStandardActions();
                    // With no standard actions there is no visibility update to invoke, so nothing
                    // is written for this grid.
                    if (list != null && list.Count<IWebFormAction>() > 0)
                    {
                        baseGridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)baseGridNode.ActionNodes).GetStandardActions());
                    }
                }

                // Only plain grid nodes that allow multiple selection and are not combos get the
                // select-all header; other grid kinds and combos keep their normal ItemSelected
                // title.
                if (baseGridNode is GridNode && baseGridNode.HasMultipleSelection && !baseGridNode.IsCombo)
                {
                    // TitleFormat 1 makes the column title be rendered as markup rather than text,
                    // which is what lets the next line place a checkbox in the header.
                    sb.AppendFormat("\r\n&{0}.TitleFormat = 1", baseGridNode.GetVariableName("ItemSelected"));
                    // The header checkbox passes the ItemSelected variable name quoted as a
                    // literal to checkallgrid so the client script can find the column; the class
                    // slot is filled with an empty string, so the rendered input carries class="".
                    sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", baseGridNode.GetVariableName("ItemSelected"), String.Empty);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // Visits every MultipleSelection element at any depth below the form, not only the
            // direct children of grids.
            foreach (MultipleSelectionNode multipleSelectionNode in base.SelectElements(".//MultipleSelection"))
            {
                this.CodeMultipleSelectionVariableDependecies(multipleSelectionNode, sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // The leading empty line keeps the attribute code apart from whatever was written just
            // before it.
            sb.AppendLine();
            // Every Attribute element at any depth gets its dependency code, in document order.
            foreach (AttributeNode attributeNode in base.SelectElements(".//Attribute"))
            {
                this.CodeAttributeDependecies(attributeNode, sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // The leading empty line keeps the variable code apart from whatever was written just
            // before it.
            sb.AppendLine();
            // Plain variables are written first and SDT variables after them, so code for an SDT
            // variable may rely on plain variables already being set.
            foreach (VariableNode variableNode in base.SelectElements(".//Variable"))
            {
                this.CodeVariableDependecies(variableNode, sb);
            }
            foreach (SDTVariableNode sdtVariableNode in base.SelectElements(".//SDTVariable"))
            {
                this.CodeSDTVariableDependecies(sdtVariableNode, sb);
            }
        }

        // Writes the paging update for a single grid; the caller supplies the grid and decides
        // where in the event code this goes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Paging controls are updated only for visible grids with a base table; other grids
            // write nothing here.
            if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.ControlIsVisible)
            {
                // When paging is not done on the datastore server, the load counter and the
                // next-page flag are reset first so that UpdatePagingControls starts from an empty
                // page.
                if (!baseGridNode.IsDatastoreServerPaging())
                {
                    sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
                    sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
                }
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
            }
        }

        // Restores the selected items of a grid's multiple selection from their XML copy; grids
        // without a MultipleSelection child write nothing.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            MultipleSelectionNode multipleSelectionNode = baseGridNode.GetChildByType<MultipleSelectionNode>();
            if (multipleSelectionNode != null)
            {
                // Items is rebuilt from XMLItems, so XMLItems must hold the serialized selection
                // before this line runs.
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", multipleSelectionNode.GetVariableName("Items"), multipleSelectionNode.GetVariableName("XMLItems"));
            }
        }
    }
}
