    /*
     * Writes generated-language source text into a caller-supplied StringBuilder for a web form's
     * initialization. The code covers per-grid setup (default current page, reload flag,
     * standard-action initialization and refresh, a select-all header checkbox), load code for
     * descendant attribute, variable, SDT variable and multiple-selection nodes, paging-control
     * refresh for base-table grids, and restoring multiple-selection items from XML. Every method
     * only appends and never clears the builder, so the order in which callers invoke them is the
     * order of the emitted statements. Names of generated variables and subroutines are resolved
     * per node through GetGeneratorObject rather than written literally.
     */
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Jalnora.Common.Helpers;
    using Jalnora.Common.Helpers.Structure;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Collections;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.Common.ObjectDesigner;
    using Jalnora.SELDAZO.WebPanelBuilderGen.EventBuilding;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Layout.Constants;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Attributes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grids;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Visual;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
    using Jalnora.UDM.Framework;
    using Jalnora.UDM.Framework.Common;
    using Jalnora.UDM.Framework.Properties;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
    using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelPatterns.Nodes.Buttons;
    using Jalnora.Core.UI.UDM.Syncronization;
    using LanviRa.Resources;


    namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // These class attributes declare the controls, events and variables the form node contributes
    // to the generated object, each pairing a key with the name it gets there; several variable
    // names embed an {InternalName} token, and the trailing boolean differs between entries.
    [ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "I_ButtonConfirmYes", true)]
    [ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "TableConditionalConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.ObjectImplementation, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.PushButtonEvent, MethodVisibilityType_Enum.NotVisible, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.ObjectImplementation, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.ObjectImplementation, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.PushButtonEvent, MethodVisibilityType_Enum.NotVisible, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.PushButtonEvent, MethodVisibilityType_Enum.PrivateLocalEvent,
        "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.PushButtonEvent, MethodVisibilityType_Enum.PrivateLocalEvent,
        "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.PushButtonEvent, MethodVisibilityType_Enum.NotVisible,
        "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.ObjectImplementation, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "PopOver_UC", true)]
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.PushButton, ControlVisibilityType_Enum.NotVisible, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.NotVisible, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.NotVisible, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.NotVisible, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NotVisible, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NotVisible, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NotVisible, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NotVisible, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.NotVisible, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotVisible, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NotVisible, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.NotVisible, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NotVisible, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.NotVisible, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.NotVisible, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NotVisible, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.NotVisible, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.NotVisible, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.NotVisible, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.NotVisible, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.PushButtonEvent, MethodVisibilityType_Enum.PrivateLocalEvent,
        "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.PushButtonEvent, MethodVisibilityType_Enum.PrivateLocalEvent,
        "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NotVisible, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NotVisible, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.NotVisible, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.NotVisible, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.NotVisible, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NotVisible, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NotVisible, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NotVisible, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NotVisible, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NotVisible, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NotVisible, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, 
        INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm 
    {
        /// <summary>
        /// Code the Grids initialization
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
            // Each grid returned by SelectGrids gets its own consecutive block of statements, in
            // the order the grids are returned.
            foreach (BaseGridNode gridNode in this.SelectGrids())
            {
                // The emitted guard defaults the grid's page variable to the first page only when
                // it is still empty. For a page variable resolving to Grid1CurrentPage, the output
                // is "If &Grid1CurrentPage.IsEmpty()", then "\t&Grid1CurrentPage = 1", then
                // "EndIf".
                sb.AppendFormat("\r\nIf &{0}.IsEmpty()", gridNode.GetGeneratorObject("CurrentPage"));
                sb.AppendFormat("\r\n\t&{0} = 1", gridNode.GetGeneratorObject("CurrentPage"));
                sb.Append("\r\nEndIf");

                // Only the two table-related grid types get their reload flag set to True; any
                // other grid type matches no case and emits nothing here.
                switch (gridNode.GridType)
                {
                    case BaseGridNode.GridType_Enum.WithBaseTable:
                    case BaseGridNode.GridType_Enum.WithoutBaseTable:
                        sb.AppendFormat("\r\n&{0} = True", gridNode.GetGeneratorObject("Reload"));
                        break;
                }

                // The blank line is appended first because the preceding statements start with a
                // line break but do not end with one, so the Do statement would otherwise share a
                // line with them.
                if (gridNode.NeedsInitialization())
                {
                    sb.AppendLine();
                    sb.AppendLine("Do " + gridNode.GetGeneratorObject("StandardActionsInitializationSubroutine"));
                }

                // The first branch needs an actions child that has at least one standard action
                // and a grid that does not use base-table paging; it then calls the grid's
                // action-refresh subroutine.
                ActionsNode actionsNode = gridNode.GetChildByType<ActionsNode>();
                if (actionsNode != null && actionsNode.GetStandardActions().Count() > 0 && !gridNode.IsBaseTablePaging())
                {
                    sb.AppendFormat("\r\nDo {0}", gridNode.GetGeneratorObject("RefreshGridPanelActions"));
                }
                else if (gridNode.GetChildByType(typeof(ActionsNode)) != null)
                {
                    var standardActions = ((ActionsNode)gridNode.GetChildByType(typeof(ActionsNode))).GetStandardActions();
                    if (standardActions != null && standardActions.Count() > 0)
                    {
                        gridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb,
                        ((ActionsNode)gridNode.GetChildByType(typeof(ActionsNode))).GetStandardActions());
                    }
                }

                // The select-all header applies only to grids that are exactly handled as
                // GridNode, have multiple selection and do not use base-table paging; other
                // BaseGridNode kinds get no header checkbox.
                if (gridNode is GridNode && gridNode.HasMultipleSelection() && !gridNode.IsBaseTablePaging())
                {
                    // TitleFormat is set before Title so the column title carries the raw HTML
                    // input emitted on the next line.
                    sb.AppendFormat("\r\n&{0}.TitleFormat = 1", gridNode.GetGeneratorObject("ItemSelected"));
                    // The emitted title is a concatenation of three generated literals, and the
                    // checkbox's onClick passes the selection variable's own name, quoted, to
                    // checkallgrid. For a name of Selected the rendered handler is
                    // checkallgrid(event,'Selected');. The class argument {1} is string.Empty, so
                    // the class attribute comes out empty.
                    sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" + " +
                                    " !');\" class=\"{1}\" >'", gridNode.GetGeneratorObject("ItemSelected"), string.Empty);
                }
            }
        }

        
        // Every MultipleSelection element found anywhere beneath this node appends its own load
        // code in the order SelectElements returns them; with none found, nothing is written.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            foreach (MultipleSelectionNode multipleSelection in this.SelectElements(".//MultipleSelection"))
            {
                multipleSelection.AppendLoadCode(sb);
            }
        }

        /// <summary>
        /// Code the Attribute Initialization 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // The leading line break separates this block from whatever the builder already holds;
            // the ".//" path selects Attribute nodes at any depth, not just direct children.
            sb.AppendLine();
            foreach (AttributeNode attributeNode in this.SelectElements(".//Attribute"))
                attributeNode.AppendLoadCode(sb);
        }

        /// <summary>
        /// Code Variables Initialization
        /// </summary>
        /// <param name="sb">Buffer for generating code</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // Plain variables are written first and SDT variables second, so every plain
            // variable's load code precedes all SDT load code regardless of where the nodes sit in
            // the tree.
            sb.AppendLine();
            foreach (VariableNode variableNode in this.SelectElements(".//Variable"))
                variableNode.AppendLoadCode(sb);

            foreach (SDTVariableNode sdtVarNode in this.SelectElements(".//SDTVariable"))
                sdtVarNode.AppendLoadCode(sb);
        }

        /// <summary>
        /// Code the Paging controls standard action invokation
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Paging controls are refreshed only for WithBaseTable grids that have a next-page
            // node; every other grid type, or a grid without that node, produces no output.
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                if (baseGridNode.IsNextPageNodeExists())
                {
                    // Without an automatic-load node, the load counter and next-page flag are
                    // reset before the refresh call, producing lines such as "&Grid1LoadCount= 0"
                    // and "&Grid1HasNextPage= False". With automatic load, these resets are
                    // skipped.
                    if (!baseGridNode.IsAutomaticLoadNodeExists())
                    {
                        sb.AppendLine("&" + baseGridNode.GetGeneratorObject("LoadCount") + "= 0");
                        sb.AppendLine("&" + baseGridNode.GetGeneratorObject("HasNextPage") + "= False");
                    }
                    // The leading line break keeps the Do statement on its own line even when the
                    // resets were not emitted.
                    sb.AppendFormat("\r\nDo {0}", baseGridNode.GetGeneratorObject("UpdatePagingControls"));
                }
            }
        }

        // Rebuilds the grid's multiple-selection item collection from the XML variable that holds
        // it, by emitting a FromXml call. The "as" cast yields null when there is no such child,
        // and then nothing is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            var multipleSelectionNode = baseGridNode.GetChildByType(typeof(MultipleSelectionNode)) as MultipleSelectionNode;
            if (multipleSelectionNode != null)
            {
                // The Items collection is the target and XMLItems the source, so the statement
                // reads "&Items.FromXml(&XMLItems)" once the generator names are substituted.
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", multipleSelectionNode.GetGeneratorObject("Items"), multipleSelectionNode.GetGeneratorObject("XMLItems"));
            }
        }
    }
}
