/*
 * Writes initialization code for the generated web form, one line of target-language code at a
 * time, into a StringBuilder that the caller supplies. The grid, multiple-selection, attribute and
 * variable methods each walk a set of descendant nodes and either emit lines directly or let each
 * node append its own code. The methods never call one another, so the calling code decides the
 * order of the blocks in the output. Within a block, the output follows the order in which
 * SelectGrids or SelectElements returns the nodes. CodeUpdatePagingControls works on a single grid
 * and adds paging refresh code only for grids that have a base table and paging controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.OutputFilesManager;
using Jalnora.SELDAZO.Common.Helpers.MovingBetweenPrograms;
using Jalnora.Udm.Framework;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers.MainControls;
using Jalnora.SELDAZO.Common.Helpers.DynamicHidden;
using Jalnora.SELDAZO.Common.Helpers.DebugTools;
using Jalnora.SELDAZO.Common.Helpers.Licensing;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator; //Para usar los XX.Def 
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.UI.WinFormDebugger;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.MainControls.MasterPage;
using Jalnora.SELDAZO.Common.Helpers.Messages;
using Jalnora.SELDAZO.Common.Reflection;
using Jalnora.SELDAZO.Common.AbstractsHandler;

#region LanviRa Metadata
using LanviRa.Metadata;
using LanviRa.Resources;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers.Tracker;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.Deploy.Xml;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.UI.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
#endregion
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef attribute pairs a logical key with a generated
	// name and a visibility kind. Some of them pass a trailing false argument. Four of the names
	// hold an {InternalName} placeholder instead of a fixed text.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InternalForm, "WizardStepCompleted")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InternalForm, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InternalForm, "FoundColumn")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InternalForm, "PopOverControlsItem")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.InternalForm, "ModalWindowOrigin")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InternalForm, "MultipleFilterItem_{InternalName}")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InternalForm, "GridColumns")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InternalForm, "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InternalForm, "AttributeName")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InternalForm, "WizardItemInCollection")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InternalForm, "WizardItemIndex")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.InternalForm, "SavedGridView")]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InternalForm, "ColumnTitle")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InternalForm, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InternalForm, "WizardMainSDT")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Component, ControlVisibilityType_Enum.hidden, "K2BT_ModalWindowComponent")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InternalForm, "GridColumnSelectedByDefault")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.InternalForm, "GridConfiguration")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InternalForm, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InternalForm, "GridColumn")]
	[ControlDef("ModalWindow", ControlType_Enum.Component, ControlVisibilityType_Enum.hidden, "K2BT_ModalWindow")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Procedure, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Procedure, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Procedure, "PopOver_UC.ClearComponent")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.DynamicValue, MethodVisibilityType_Enum.PublicInMethods, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Procedure, "PopOver_UC.ActivateComponent")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Procedure, "K2BT_ModalWindow.OnClose")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ToCode, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InternalForm, "ControlsListItem")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InternalForm, "ConfirmMessage")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Component, ControlVisibilityType_Enum.hidden, "K2BT_ConfirmDialog")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ToCode, "ConfirmationSubId")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InternalForm, "ConfirmationRequired")]
	[MethodDef("OpenPage", MethodType_Enum.DynamicValue, MethodVisibilityType_Enum.PublicInMethods, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ToCode, "ActivityListItem")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Procedure, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ToCode, "ActivityList")]
	[MethodDef("StartPage", MethodType_Enum.DynamicValue, MethodVisibilityType_Enum.PublicInMethods, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("RefreshPage", MethodType_Enum.DynamicValue, MethodVisibilityType_Enum.PublicInMethods, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ToCode, "LineSeparatorControlsList")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Component, ControlVisibilityType_Enum.hidden, "PopOver_WC")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Procedure, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Component, ControlVisibilityType_Enum.hidden, "PopOver_UC")]
	[VariableDef("GridState", VariableVisibilityType_Enum.ToCode, "GridState")]
	[ControlDef("PopOverSection", ControlType_Enum.Component, ControlVisibilityType_Enum.hidden, "PopOver_Section")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.InternalForm, "ModalEventProgramName")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InternalForm, "WizardData")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.InternalForm, "ModalEventReturnValues")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InternalForm, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InternalForm, "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InternalForm, "ServerDateVariable")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InternalForm, "GridStateKey")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Component, ControlVisibilityType_Enum.hidden, "ContextHelpUserControl")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Component, ControlVisibilityType_Enum.hidden, "Table_LineSeparator_ContextHelp_Container")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InternalForm, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Component, ControlVisibilityType_Enum.hidden, "LineSeparatorUserControl")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InternalForm, "LineSeparatorControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ToCode, "MultiRowCurrentIndex")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InternalForm, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InternalForm, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.InternalForm, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ToCode, "InCollection")]
	[VariableDef("Window", VariableVisibilityType_Enum.InternalForm, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InternalForm, "PopOverControls")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
        IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{

        // Emits the per-grid start-up code for every grid that SelectGrids returns. Each grid's
        // block is written completely before the next grid begins, so all of a grid's lines stay
        // together in the output.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb) {
            // If GetProperty("CurrentPage") returns PageVar, the first three lines are "If
            // &PageVar.IsEmpty()", "&PageVar = 1" and "EndIf". A value that is already set stays
            // as it is, and an empty one starts at page 1.
            foreach(BaseGridNode grid in SelectGrids()) {
                AddCodeLine(sb, "If &" + grid.GetProperty("CurrentPage") + ".IsEmpty()");
                AddCodeLine(sb, "&" + grid.GetProperty("CurrentPage") + " = 1");
                AddCodeLine(sb, "EndIf" );
                // The dynamic-hidden initialization is delegated to the grid itself, and only when
                // the grid reports that it has such a table.
                if (grid.HasDynamicHiddenTable) {
                    grid.CodeDynamicHiddenInitialization(sb);
                }
                // This test uses DynamicHiddenTable_Type alone and does not depend on
                // HasDynamicHiddenTable. Both table types, with and without a base table, set the
                // Reload flag to True. Any other enum value emits no Reload line.
                BaseGridNode.GridType_Enum dynamicHiddenType = grid.DynamicHiddenTable_Type;
                if ((dynamicHiddenType == BaseGridNode.GridType_Enum.WithBaseTable) || (dynamicHiddenType == BaseGridNode.GridType_Enum.WithoutBaseTable)) {
                    AddCodeLine(sb, "&" + grid.GetProperty("Reload") + " = True");
                }
                // This emits only a call to the subroutine. The grid's
                // HasStandardActionsInitialization flag is what decides whether the call appears.
                if (grid.HasStandardActionsInitialization) {
                    AddCodeLine(sb, "Do " + grid.GetInternalName("StandardActionsInitializationSubroutine"));
                }
                // User-defined actions on a grid that is not nested produce a call to the
                // RefreshGridPanelActions subroutine. The else branch handles the remaining cases:
                // nested grids, grids whose ActionsNode child has no user-defined actions, and
                // grids where GetChildByType finds nothing but GetActionsNode still returns a
                // node.
                ActionsNode actionsNode = grid.GetChildByType<ActionsNode>();
                if ((actionsNode != null) && (actionsNode.GetUserDefinedActions().Count() > 0) && !grid.IsNestedGrid) {
                    AddCodeLine(sb, string.Format("Do {0}", grid.GetInternalName("RefreshGridPanelActions")));
                } else if (grid.GetActionsNode() != null) {
                    // Region visibility update code is appended only when the enabled standard
                    // actions are non-null and non-empty. The call then asks GetActionsNode for
                    // that list a second time.
                    IEnumerable<IWebFormAction> gridActions = grid.GetActionsNode().GetEnabledStandardActions();
                    if( (gridActions != null) && (gridActions.Count() > 0) )
                        grid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, grid.GetActionsNode().GetEnabledStandardActions());
                }
                // The header checkbox applies only to GridNode instances, not to other
                // BaseGridNode subclasses, and only to grids that are not nested and have multiple
                // selection. For example, with an ItemSelected name of Sel, the TitleFormat is set
                // to 1. The Title becomes a concatenated expression that renders a checkbox named
                // allbox, and its onClick calls checkallgrid(event,'Sel').
                if ((grid is GridNode) && grid.HasMultipleSelection && !grid.IsNestedGrid) {
                    // The variable name is read once and then reused in both emitted lines and
                    // inside the onClick argument, so all three always refer to the same variable.
                    string itemSelected = grid.GetProperty("ItemSelected");
                    AddCodeLine(sb, "&" + itemSelected + ".TitleFormat = 1");
                    AddCodeLine(sb, "&" + itemSelected + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" +
                        itemSelected + "'\" +  !');\" class=\"\" >'");
                }
            }
        }

        // Every MultipleSelection node at any depth below this node writes its own initialization.
        // When there are no such nodes, nothing is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb) {            
            foreach(MultipleSelectionNode multipleSelectionNode in SelectElements<MultipleSelectionNode>(".//MultipleSelection"))
                multipleSelectionNode.CodeInitialization(sb);
        }

        // Starts with a blank line to separate this block from earlier output. Then each Attribute
        // descendant, at any depth, appends its own initialization. When there are no attributes,
        // only the blank line is written.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb) {
            sb.AppendLine();
            foreach(AttributeNode att in SelectElements<AttributeNode>(".//Attribute"))                                
                att.CodeInitialization(sb);
        }

        // After a leading blank line, all plain Variable nodes are initialized first and all
        // SDTVariable nodes after them. Every SDT initialization therefore comes after the last
        // plain variable's code.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb) {
            sb.AppendLine();
            foreach(VariableNode var in SelectElements<VariableNode>(".//Variable"))                
                var.CodeInitialization(sb);

            foreach(SDTVariableNode var in SelectElements<SDTVariableNode>(".//SDTVariable"))                
                var.CodeInitialization(sb);
        }

        // Emits code only for grids whose DynamicHiddenTable_Type is WithBaseTable and that report
        // paging controls. Every other grid leaves the builder unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode) {
            if ((baseGridNode.DynamicHiddenTable_Type == BaseGridNode.GridType_Enum.WithBaseTable) && baseGridNode.HasPagingControls()) {
                // The counter and next-page flag are reset to 0 and False only when the grid can
                // fill itself automatically. Grids that cannot fill automatically skip the reset
                // but still get the subroutine call below.
                if (!baseGridNode.CantFillAutomatically()) {
                    AddCodeLine(sb, "&" + baseGridNode.GetProperty("LoadCount")  + "= 0");
                    AddCodeLine(sb, "&" + baseGridNode.GetProperty("HasNextPage")  + "= False");
                }
                // This line is written with AppendFormat and a leading line break instead of
                // AddCodeLine. The call therefore starts on a new line, and no line break is added
                // after it.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetInternalName("UpdatePagingControls"));
            }
        }
	}
}
