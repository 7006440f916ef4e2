/*
 * Builds pieces of generated event code for a web form node by appending text lines to a
 * StringBuilder passed in by the caller. The methods here are one part of the partial WebFormNode
 * class. One walks the form's grids and emits start-up lines for each: page number, reload flag,
 * action panels and a select-all checkbox header. Others hand each descendant attribute, variable,
 * SDT variable or multiple-selection node the same builder so that node can append its own
 * initialization code. One emits paging-control updates for a single grid. Nothing is returned, so
 * the text lands in the builder in the order the caller makes the calls. Variable and subroutine
 * names come from each grid's descendant default values instead of fixed strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Artech.Architecture.UI.Framework.Nodes;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
using LanviRa;
using Jalnora.SELDAZO.ObjectDesigner.UDM.ActionResolver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
        // Registers the node as "WebForm", with an icon from the LanviRa resources and a caption
        // taken from its Title property. The VariableDef, ControlDef and MethodDef attributes
        // declare, by key, the variables, controls, events and subroutines linked to this form.
        // Each gives a visibility and the name used in the generated object. Names such as
        // "MultipleFilterItem_{InternalName}" carry an {InternalName} placeholder in the template,
        // so one key can map to a different name per node. Some entries give only a key.
        [NodeDefinition("WebForm", false,
                        "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false,
                        CaptionProperties = "Title")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "PopOverControls", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ObjectLevel, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "PopOverSelectedUrl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Guid")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "PopOverControlsItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ObjectLevel, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "SavedGridView", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "GridConfiguration", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "ModalWindowOrigin", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "ModalEventProgramName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "ModalEventReturnValues", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ObjectLevel, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ObjectLevel, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Session")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ObjectLevel, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ObjectLevel, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindow", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WebComponent, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindowComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ObjectLevel, "GridState", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'U_WizardConfirm'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OutFile")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ObjectLevel, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.FormLevel, "Window", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
            IMethodsGenerator,
            IWebFormGenerator, IRulesGenerator,
            IVariablesDefinitionGenerator,
            IGetCommands,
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
        // NoInlining keeps each of these generator methods as its own call frame, so the JIT never
        // merges it into its caller. The same attribute sits on every method below.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            // For each grid, the lines are emitted in a fixed order: default page, data provider
            // associations, reload flag, standard-actions subroutine, then either the action-panel
            // refresh or region visibility updates. Only GridNode instances then go on to the
            // multiple-selection header. If SelectGrids yields nothing, nothing is appended.
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                // The page is set to 1 only when the variable is still empty, so a value it
                // already holds is kept. For a grid whose CurrentPage default is
                // "CurrentPage_Grid1", the three lines read "If &CurrentPage_Grid1.IsEmpty()",
                // "&CurrentPage_Grid1 = 1" and "EndIf". The "&" prefix marks a variable in the
                // generated code.
                sb.AppendLine("If &" + baseGridNode.GetDescendantDefaultValue<string>("CurrentPage") + ".IsEmpty()");
                sb.AppendLine("&" + baseGridNode.GetDescendantDefaultValue<string>("CurrentPage") + " = 1");
                sb.AppendLine("EndIf");

                // The grid writes its own association lines into the same builder, right after the
                // page guard, and only when it reports having any.
                if (baseGridNode.HasDataProviderOutputAssociations())
                    baseGridNode.SetDataProviderOutputAssociations(sb);

                // The grid type is read once and compared twice. Only the Default and
                // WithoutBaseTable types get the Reload = True line. A WithBaseTable grid gets no
                // reload line here.
                BaseGridNode.GridType_Enum grdType = baseGridNode.GetGridType();
                if (grdType == BaseGridNode.GridType_Enum.Default || grdType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                    sb.AppendLine("&" + baseGridNode.GetDescendantDefaultValue<string>("Reload") + " = True");

                // "Do" followed by a name calls that subroutine in the generated code. The
                // subroutine name also comes from the grid's descendant defaults.
                if (baseGridNode.HasStandardActionsInitialization())
                    sb.AppendLine("Do " + baseGridNode.GetDescendantDefaultValue<string>("StandardActionsInitializationSubroutine"));

                // The first branch needs three things: an actions child found by type, at least
                // one node under it, and grid actions that are not hidden. When they all hold, a
                // single call to the grid's action-panel refresh subroutine is emitted. Otherwise
                // the else branch runs. That covers an empty actions node and hidden grid actions
                // too, as long as GetActionsNode still returns something.
                ActionsNode anActions = baseGridNode.GetChildByType<ActionsNode>();
                if (anActions != null && anActions.Nodes.Count > 0 && !baseGridNode.HidesGridActions())
                    sb.AppendLine(String.Format("Do {0}", baseGridNode.GetDescendantDefaultValue<string>("RefreshGridPanelActions")));
                else if (baseGridNode.GetActionsNode() != null)
                {
                    // This branch expects GetActionsNode to return an ActionsNode, since the cast
                    // throws InvalidCastException for any other type. Only the enabled standard
                    // actions are passed on to the visibility update.
                    IEnumerable<IWebFormAction> enabledStandardActions = ((ActionsNode)baseGridNode.GetActionsNode()).GetEnabledStandardActions();
                    // A null result or an empty sequence appends nothing. Count() enumerates the
                    // sequence to test for at least one action, and the list is fetched again to
                    // pass to the grid.
                    if (enabledStandardActions != null && enabledStandardActions.Count() > 0)
                        baseGridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)baseGridNode.GetActionsNode()).GetEnabledStandardActions());
                }

                // The remaining step applies only to GridNode. Any other BaseGridNode subclass
                // skips to the next grid here, after its earlier lines are already written.
                if (!(baseGridNode is GridNode))
                    continue;

                // The select-all header is emitted only when the grid allows multiple selection
                // and does not hide its actions. Hidden actions leave the checkbox column title
                // untouched.
                if (baseGridNode.IsMultipleSelectionEnabled && !baseGridNode.HidesGridActions())
                {
                    // The name of the grid's item-selected variable is read once and used three
                    // times: as the variable whose TitleFormat and Title are set, and inside the
                    // checkbox's script call.
                    string varItemSelected = baseGridNode.GetDescendantDefaultValue<string>("ItemSelected");
                    sb.AppendLine("&" + varItemSelected + ".TitleFormat = 1");
                    // Three literals are joined in the generated expression, each prefixed with
                    // "!". The middle literal uses double quotes so it can hold single quotes. If
                    // the variable is named "ItemSelected", the title becomes the HTML <input
                    // name="allbox" type="checkbox" onClick="checkallgrid(event,'ItemSelected');"
                    // class="" >, so the script call receives the variable name as a string.
                    sb.AppendLine("&" + varItemSelected + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + varItemSelected + "'\" +  !');\" class=\"\" >'");
                }
            }
        }

        // Finds every MultipleSelection element at any depth below this node, using the ".//"
        // relative descendant path. Each one is handed the shared builder. With no matches,
        // nothing is appended, not even a blank line.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            foreach (MultipleSelectionNode mult in base.SelectElements<MultipleSelectionNode>(@".//MultipleSelection"))
            {
                // Each node writes its own initialization lines, so the form adds no separators
                // between them. Output follows the order in which SelectElements returns the
                // nodes.
                mult.AppendMultipleSelectionInitializationCode(sb);
            }
        }

        // Lets every Attribute descendant append its own initialization code to the shared
        // builder.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // A blank line is written first, even when no attributes exist, so this block always
            // starts on a fresh line after whatever the builder already holds.
            sb.AppendLine();
            // The ".//Attribute" path matches attribute nodes at any depth below the form, not
            // just direct children.
            foreach (AttributeNode att in base.SelectElements<AttributeNode>(@".//Attribute"))
            {
                att.AppendAttributeInitializationCode(sb);
            }
        }

        // Emits the initialization of plain variables and SDT variables in two passes over the
        // descendants.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // As with attributes, a leading blank line is written even when no variables are
            // found.
            sb.AppendLine();

            // All plain Variable nodes are written before any SDTVariable node. In the output,
            // every plain-variable line therefore comes ahead of the SDT-variable lines, whatever
            // their order in the tree.
            foreach (VariableNode att in base.SelectElements<VariableNode>(@".//Variable"))
                att.AppendVariableInitializationCode(sb);

            // SDT variables go through a separate element path and a separate append method on
            // their own node type.
            foreach (SDTVariableNode att in base.SelectElements<SDTVariableNode>(@".//SDTVariable"))
                att.AppendSDTVariableInitializationCode(sb);
        }

        // Emits paging-control updates for one grid, supplied by the caller, into the shared
        // builder. Any other grid setup is handled elsewhere in the class.
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Both conditions must hold: a WithBaseTable grid, and elements and page count loaded
            // dynamically. Any other grid type, or a static load, appends nothing at all.
            if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.ElementsListAndPageCountAreDynamicallyLoaded())
            {
                // The counter reset runs only when the page count is not calculated on load. A
                // grid that calculates it on load goes straight to the subroutine call and keeps
                // its count and next-page flag.
                if (!baseGridNode.PageCountIsCalculatedOnLoad())
                {
                    // These lines come out with no space before "=". For a LoadCount default of
                    // "LoadCount_Grid1" the text is "&LoadCount_Grid1= 0", followed by the
                    // HasNextPage flag set to False.
                    sb.AppendLine("&" + baseGridNode.GetDescendantDefaultValue<string>("LoadCount") + "= 0");
                    sb.AppendLine("&" + baseGridNode.GetDescendantDefaultValue<string>("HasNextPage") + "= False");
                }

                // The call starts with its own line break and ends without one. Whatever the
                // caller appends next continues on the same line as "Do ..." unless it first
                // starts a new line.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetDescendantDefaultValue<string>("UpdatePagingControls"));
            }
        }
    }
}
