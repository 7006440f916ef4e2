/*
 * Generates source text for the web form's procedure by appending statements to a caller-supplied
 * StringBuilder. The StringBuilder is the only state the methods share, so each method's output
 * lands wherever the caller's call order puts it. The grid pass visits each grid once and writes
 * that grid's statements in a fixed sequence: style and settings setup, page default, reload flag,
 * actions, then the multi-select header. The remaining methods walk descendant nodes of one kind
 * and let each node append its own code. Paging code is written for a single grid, and only for
 * grids whose type and row mode call for it.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Global;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Gateway;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Base;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers this node as "WebForm", with Title as its caption and the internal name hidden.
    // The ControlDef, MethodDef and VariableDef attributes declare the controls, events,
    // subroutines and variables the node contributes, each with its visibility and generated name.
    // Names such as "SELDAZOFilterValuesSDT_{InternalName}" carry an {InternalName} token in the
    // declared name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        CaptionProperties = "Title",
        InternalNameVisible = false)]

    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]

    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "PopOver_UC.ClearComponent", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]

    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "Start", false)]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    [VariableDef("AttributeName", VariableVisibilityType_Enum.Global, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Global, "ColumnTitle", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Global, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Global, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Global, "ControlsListItem", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Global, "CurrentColumn", true)]

    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Global, "FoundColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Global, "GridColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Global, "GridColumns", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Global, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Global, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Global, "HttpRequest", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Global, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Global, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Global, "LineSeparatorControlsListItem", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Global, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Global, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Global, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Global, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Global, "PopOverSelectedUrl", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Global, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Global, "ServerNowVariable", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Global, "GridColumnSelectedByDefault", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Global, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Global, "TrnContextAtt", false)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Global, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Global, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Global, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Global, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Global, "WizardMainSDT", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Global, "Window", false)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Works through SelectGrids and writes each grid's statements as a contiguous block. Most
        // statements begin with "\r\n", so each one starts on a fresh line after whatever the
        // builder already holds.
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            // Read once before the loop because every grid uses the same settings. The cast
            // requires Part to be a FormDesignerPart; any other type throws InvalidCastException.
            WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                // The back color style and the settings-table setup are emitted only for the
                // Abstract generator. Other generators skip straight to the page default.
                if (WebFormGenerator == WebFormGenerators_Enum.Abstract)
                {
                    sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", gridNode.GetControlName("Grid"), 3));
                    if (gridNode.HasGridSettings)
                    {
                        sb.Append("\r\n" + gridNode.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
                        // The label caption is written only when SelectPageOf is non-empty. For
                        // example, with prompt "Show" and SelectPageOf "rows", the output is
                        // GridSettingsLabel.Caption = "Show" + !" rows". A space is inserted
                        // before SelectPageOf, and both values are copied into the literals
                        // unescaped.
                        if (!string.IsNullOrEmpty(webPanelSettings.SelectPageOf))
                        {
                            sb.Append("\r\n" + gridNode.GetControlName("GridSettingsLabel") + ".Caption = \"" + webPanelSettings.SelectPagePrompt + "\" + !\" " + webPanelSettings.SelectPageOf + "\"");
                        }
                    }
                }

                // The emitted If block gives an empty CurrentPage the value 1, so the first load
                // starts on page 1. A page value that already exists is left unchanged.
                sb.AppendFormat("\r\nIf &{0}.IsEmpty()", gridNode.GetVariableName("CurrentPage"));
                sb.AppendFormat("\r\n\t&{0} = 1", gridNode.GetVariableName("CurrentPage"));
                sb.Append("\r\nEndIf");

                BaseGridNode.GridType_Enum gridType = gridNode.Type;
                // Only grids with or without a base table get Reload set to True. Any other grid
                // type emits nothing here.
                if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendFormat("\r\n&{0} = True", gridNode.GetVariableName("Reload"));
                }

                if (gridNode.HasStandardActions)
                {
                    // AppendLine runs before and after the Do statement, so the statement sits on
                    // its own line. The next "\r\n"-prefixed append therefore begins after an
                    // empty line.
                    sb.AppendLine();
                    sb.AppendLine("Do " + gridNode.GetMethodName("StandardActionsInitializationSubroutine"));
                }

                ActionsNode actionsTable = gridNode.GetChildByType<ActionsNode>();
                // The panel-actions refresh is called only when the grid has a child ActionsNode
                // with at least one action and actions are not suppressed. Otherwise, the else
                // branch falls back to whatever GetActionsNode returns.
                if (actionsTable != null && actionsTable.Actions.Count > 0 && !gridNode.SuppressActions)
                {
                    sb.Append(string.Format("\r\nDo {0}", gridNode.GetMethodName("RefreshGridPanelActions")));
                }
                else if (gridNode.GetActionsNode() != null)
                {
                    IEnumerable<IWebFormAction> standardActions = ((ActionsNode)gridNode.GetActionsNode()).GetStandardActions();
                    // The null check comes first because Count() would throw on a null sequence.
                    // An empty sequence emits nothing.
                    if (standardActions != null && standardActions.Count() > 0)
                    {
                        gridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)gridNode.GetActionsNode()).GetStandardActions());
                    }
                }

                // The header checkbox is emitted only for GridNode instances, not for other
                // BaseGridNode subclasses. It also requires multiple selection to be on and
                // actions not to be suppressed.
                if (gridNode is GridNode && gridNode.HasMultipleSelection && !gridNode.SuppressActions)
                {
                    sb.AppendFormat("\r\n&{0}.TitleFormat = 1", gridNode.GetVariableName("ItemSelected"));
                    // {0} fills both the variable name and the argument to checkallgrid; {1} is
                    // always empty, which leaves the class attribute blank. For the name
                    // ItemSelected, the title becomes !'<input name="allbox" type="checkbox"
                    // onClick="checkallgrid(event,' + !"'ItemSelected'" + !');" class="" >'.
                    sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", gridNode.GetVariableName("ItemSelected"), string.Empty);
                }
            }
        }

        // The ".//" query reaches MultipleSelection nodes at any depth below this node, not only
        // direct children. Each node writes its own code in the order SelectElements yields them.
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            foreach (MultipleSelectionNode controlNode in SelectElements(".//MultipleSelection"))
            {
                // Each node decides what to write, so zero matches leave the builder untouched.
                controlNode.GenerateAttributesCodeMultiSelect(sb);
            }
        }

        // One line break is always appended, even when no Attribute nodes exist. This keeps the
        // following code off the previous statement's line.
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            sb.AppendLine();
            // As with multiple selection, the ".//" query matches Attribute nodes at any depth.
            // Each node appends its own initialization.
            foreach (AttributeNode attributeNode in SelectElements(".//Attribute"))
            {
                attributeNode.GenerateAttributeCode(sb);
            }
        }

        // Writes code for every Variable node first and then for every SDTVariable node. The
        // output is grouped by node kind rather than following the nodes' interleaved order in the
        // tree.
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // A leading line break is written unconditionally, just as in the attribute
            // initialization.
            sb.AppendLine();
            foreach (VariableNode variableNode in SelectElements(".//Variable"))
            {
                variableNode.GenerateVariableCode(sb);
            }
            // This second pass runs after all plain variables, so SDT variable code always follows
            // it.
            foreach (SDTVariableNode sdtVariableNode in SelectElements(".//SDTVariable"))
            {
                sdtVariableNode.GenerateVariableCode(sb);
            }
        }

        // Emits paging code for one grid. The grid must have a base table and be a multiple-row
        // grid; any other grid gets no output.
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.Type == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                if (AreaProxyHelper.IsMultipleRowGrid(baseGridNode))
                {
                    // For a grid with a filter clause, LoadCount and HasNextPage are not reset,
                    // but UpdatePagingControls is still called.
                    if (!AreaProxyHelper.IsGridWithFilterClause(baseGridNode))
                    {
                        // The counter goes back to 0 and HasNextPage to False before the paging
                        // subroutine runs. The generated text has no space before "=", e.g.
                        // "&LoadCount= 0".
                        sb.AppendLine("&" + baseGridNode.GetVariableName("LoadCount") + "= 0");
                        sb.AppendLine("&" + baseGridNode.GetVariableName("HasNextPage") + "= False");
                    }
                    // AppendLine left the builder at a line start, so the "\r\n" prefix puts an
                    // empty line before this Do statement.
                    sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodName("UpdatePagingControls"));
                }
            }
        }
    }
}
