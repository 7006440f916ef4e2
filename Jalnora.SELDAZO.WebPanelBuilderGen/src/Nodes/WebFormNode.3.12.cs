/*
 * Builds generated source text for a web form's initialization sections, appending lines to a
 * caller-supplied StringBuilder. Each method walks the node tree (grids, attributes, variables,
 * multiple-selection nodes) and emits statements whose variable and subroutine names come from
 * each child node's property values via GetPropertyValue. Variable references are written with an
 * "&" prefix, and "Do X" lines invoke subroutine X by name. Whatever these methods emit ends up in
 * the StringBuilder in the same order the calls are made. The methods emit code but do not change
 * the nodes they read.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Entities;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Common.Properties;
    using Artech.Core.Common;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.Providers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.BalloonLabelNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.GridNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.MultipleSelectionNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.ViewModelXmlGeneration;
    using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelSaveKeyAndValueNodes;
    using Artech.Udm.Framework;
    using LanviRa.Provider;
    using LanviRa.Resources;
    using lg = Artech.Common.Properties.Resources;
    using msg = LanviRa.Resources.Messages;

    // The attributes register this node as "WebForm", with its caption taken from the Title
    // property, and declare the variables, methods and controls it contributes, each with a
    // visibility kind and a target name. Three VariableDef names contain the {InternalName}
    // placeholder, so they differ per node instance; all other declared names are fixed strings.
    // The MethodDef entries map logical names such as OpenPage or ConfirmYes to event or
    // subroutine names like "'U_OpenPage'" or "K2BT_ConfirmDialog.OnOKClicked".
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InMethodSignature, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InMethodSignature, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.InMethodSignature, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InMethodSignature, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InMethodSignature, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.InMethodSignature, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.OutMethodSignature, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.InMethodSignature, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InMethodSignature, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.InMethodSignature, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InMethodSignature, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InMethodSignature, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.InMethodSignature, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InMethodSignature, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList",
        VariableVisibilityType_Enum.OutMethodSignature,
        "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InMethodSignature, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.OutMethodSignature, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.OutMethodSignature, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.OutMethodSignature, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InMethodSignature, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.OutMethodSignature, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.InMethodSignature, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.InMethodSignature, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.OutMethodSignature, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList",
        VariableVisibilityType_Enum.OutMethodSignature,
        "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InMethodSignature, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.InMethodSignature, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InMethodSignature, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InMethodSignature, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InMethodSignature, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InMethodSignature, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.InMethodSignature, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.InMethodSignature, "ModalWindowOrigin", true)]
    [MethodDef("Refresh", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Client, MethodVisibilityType_Enum.GeneXusDefined, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "Start", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.InMethodSignature, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.InMethodSignature, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.InMethodSignature, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.InMethodSignature, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.InMethodSignature, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InMethodSignature, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.InMethodSignature, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.InMethodSignature, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.InMethodSignature, "ColumnTitle", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Server, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Designer, "K2BT_ModalWindow", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Designer, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Designer, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Designer, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Designer, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Designer, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Designer, "PopOver_Section", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Designer, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Designer, "Table_LineSeparator_ContextHelp_Container", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Client, MethodVisibilityType_Enum.GeneXusDefined, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Client, MethodVisibilityType_Enum.GeneXusDefined, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Client, MethodVisibilityType_Enum.GeneXusDefined, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Server, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InMethodSignature, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InMethodSignature, "PopOverControlsItem", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        
        #region Protected Methods
        // Emits startup code for every grid returned by SelectGrids, choosing the statements by
        // GridTypeProperty. Grids with a base table get their page reset and a refresh or reload
        // decision. Grids without a base table get standard-action setup and region visibility
        // updates. Any other grid emits code only when it is a GridNode, which gets a select-all
        // checkbox header. Other grid kinds produce no output.
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            foreach(BaseGridNode dataGridNode in this.SelectGrids())
            {
                // The type is read once per grid so that every branch below tests the same value.
                BaseGridNode.GridType_Enum gridType = dataGridNode.GridTypeProperty;
  
                if (gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                // The page variable's name comes from the grid's CurrentPage property. For
                // example, if that property were "GridCurrentPage", this line would emit
                // "&GridCurrentPage = 1".
                sb.AppendLine("&" + dataGridNode.GetPropertyValue("CurrentPage") + " = 1");
                    if (dataGridNode.RefreshGridOnAfterInit)
                    {
                        // When the grid is configured to refresh after init, the refresh
                        // subroutine is called unconditionally. The placeholder is filled with the
                        // RefreshGridPanelActions subroutine name.
                        sb.AppendLineTabulated("Do {0}".With(dataGridNode.GetPropertyValue("RefreshGridPanelActions")));
                    }
                    else
                    {
                        // Otherwise an If/Else/Endif block is emitted. An empty page variable sets
                        // the grid's Reload flag to True, and a non-empty one calls the refresh
                        // subroutine. These five appends must stay in this order to form a valid
                        // block.
                        sb.AppendLineTabulated("If &" + dataGridNode.GetPropertyValue("CurrentPage") + ".IsEmpty()");
                        sb.AppendLinesTabulated("&" + dataGridNode.GetPropertyValue("Reload") + " = True");
                        sb.AppendLine("Else");                       
                        sb.AppendLineTabulated("Do " + dataGridNode.GetPropertyValue("RefreshGridPanelActions"));
                        sb.AppendLine("Endif");                       
                    }
                }
                else if( gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    // The actions node is fetched in two ways here. This one is the child of type
                    // ActionsNode, used for the Count check below. The second is the grid's
                    // Actions property, cast to ActionsNode, used to list enabled standard
                    // actions.
                    ActionsNode actionsNode = dataGridNode.GetChildByType<ActionsNode>();
                    // The null-conditional call leaves standardActions null when Actions is null.
                    // That skips the initialization call instead of throwing.
                    IEnumerable<IWebFormAction> standardActions = ((ActionsNode)dataGridNode.Actions)?.GetEnabledStandardActions();
                    // The initialization subroutine is called only if at least one standard action
                    // is enabled. With zero enabled actions, no "Do" line is emitted.
                    if (standardActions != null && standardActions.Count() > 0)
                    {
                        sb.AppendLinesTabulated("Do " + dataGridNode.GetPropertyValue("StandardActionsInitializationSubroutine"));
                    }
                    // Region visibility updates are appended only when the child actions node
                    // exists and has at least one child. The enabled standard actions are passed
                    // again, and that argument may be null when Actions is null.
                    if (actionsNode != null && actionsNode.Count != 0)
                    {
                        dataGridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)dataGridNode.Actions)?.GetEnabledStandardActions());
                    }
                }
                else if (dataGridNode is GridNode)
                {
                    // The ItemSelected property names the grid's selection column variable. Its
                    // Title is set to generated HTML for an "allbox" checkbox whose onClick calls
                    // checkallgrid with that column name quoted. For example, with "Sel" the click
                    // handler text becomes checkallgrid(event,'Sel').
                    string itemSelected = (string)dataGridNode.GetPropertyValue("ItemSelected");
                    sb.AppendLineTabulated("&" + itemSelected + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + itemSelected + "'\" +  !');\" class=\"\" >'");
                }
            }
            
        }
        // Emits attribute startup code in two passes over every descendant Attribute node
        // (".//Attribute" matches any depth). The first pass runs only when IsUseBusinessComponent
        // is SDT, and appends per-attribute initialization between GenerationWarning and
        // EndGenerationWarning markers. The second pass always runs and adds grid-state handling
        // for each attribute, outside the markers.
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            if (this.IsUseBusinessComponent == Business_Component_Enum.SDT)
            {
                AppendCodeGenerationWarning(sb, "GenerationWarning");
                foreach (var attributeNode in this.SelectElements<AttributeNode>(".//Attribute"))
                {
                    this.CodeAttributeInitialization(attributeNode, sb);
                }
                AppendCodeGenerationWarning(sb, "EndGenerationWarning");

            }

            // This loop is separate from the one above, so all grid-state code follows the marked
            // block rather than being interleaved attribute by attribute.
            foreach (var item in this.SelectElements<AttributeNode>(".//Attribute"))
            {
                AppendGridStateAttributesManagement(item, sb);
            }
        }

        // Emits variable startup code in a fixed order. Grid column variables come first. Then
        // each descendant Variable node's initialization is written between the generation-warning
        // markers. Last, each SDTVariable node is initialized using its own InternalName, after
        // the closing marker.
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // Grid column variables are emitted before the opening marker, so they sit outside the
            // marked region.
            this.CodeGridColumnsVariablesInitialization(sb);
            AppendCodeGenerationWarning(sb, "GenerationWarning");

            foreach (var variableNode in this.SelectElements<VariableNode>(".//Variable"))
            {
                this.CodeVariableInitialization(variableNode, sb);
            }
            AppendCodeGenerationWarning(sb, "EndGenerationWarning");

            // SDT variables are handled by CodeInitialization with the node's InternalName as the
            // target name. They are emitted after EndGenerationWarning, not inside the marked
            // block.
            foreach (var SDTVariableNode in this.SelectElements<SDTVariableNode>(".//SDTVariable"))
            {
                this.CodeInitialization(SDTVariableNode, sb, SDTVariableNode.InternalName);
            }
        }

        // Emits the paging update for one grid, depending on the form's layout flags.
        // Extended-main or multi-grid forms call the grid's UpdatePagingControls subroutine. Forms
        // using the principal WW grid reset one paging variable directly. If none of the flags is
        // set, nothing is written.
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // This check runs first, so a form that has both this flag and IsGridPrincipalWWGrids
            // set takes this branch only.
            if (this.IsExtendedGridMain || this.IsWithMultipleGrids)
            {
                // The leading "\r\n" puts an empty line before the "Do" statement in the output.
                sb.AppendLine("\r\nDo {0}".With(baseGridNode.GetPropertyValue("UpdatePagingControls")));
            }
            else if (this.IsGridPrincipalWWGrids)
            {
                // With a base table, the grid's HasNextPage variable is set to False. Without one,
                // its LoadCount variable is set to 0. For example, a LoadCount property of
                // "GridLoadCount" yields "&GridLoadCount= 0".
                if (baseGridNode.GridTypeProperty == BaseGridNode.GridType_Enum.WithBaseTable)
                {
                    sb.AppendLineTabulated("&" + baseGridNode.GetPropertyValue("HasNextPage") + "= False");
                }
                else
                {
                    sb.AppendLineTabulated("&" + baseGridNode.GetPropertyValue("LoadCount") + "= 0");
                }
            }
        }
        #endregion Protected Methods
        #region Multiple Selection

        // Asks each descendant MultipleSelection node, in tree order, to append its own
        // initialization code. With no such nodes, nothing is written.
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            foreach(MultipleSelectionNode multipleSelectionNode in this.SelectElements<MultipleSelectionNode>(".//MultipleSelection"))
            {
                multipleSelectionNode.AppendInitializationCode(sb);
            }
        }
        #endregion
    }
}
