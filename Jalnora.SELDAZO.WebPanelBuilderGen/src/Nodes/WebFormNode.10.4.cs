/*
 * Emits lines of generated event source into StringBuilder buffers for a web form root node. The
 * text covers rows-per-page setup for grids, line separator start code, refresh calls that reload
 * user-loaded structured data, and wizard start code. Grid, attribute, line separator and wizard
 * nodes are found by path queries over the node tree. Each helper only appends to the buffer it is
 * given, so the caller decides where in the start or refresh routine the text lands. Parameter
 * lists for two global event subroutines are also supplied here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Packages.CrossPlatform;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.SDTLayout;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Serializers;
using Jalnora.SELDAZO.Packages.Editors.UI.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Expressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.Common.Packages.SDTUpdate;
using Jalnora.SELDAZO.Common.Serializers;
using Jalnora.SELDAZO.Common.VariableNaming;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDTEditor.Domains;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef attribute registers a named variable, control or
    // subroutine for the generated form, with the generated name as the third argument.
    // GetMethodParameters matches the names "TransactionConfirmedGlobalEvent" and
    // "ModalCancelledGlobalEvent" as literal strings, so renaming either entry here must also be
    // done there.
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "K2BT_ConfirmDialog")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn")]
    [VariableDef("Session")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.DoNotModify, "MultiRowCurrentIndex")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.DoNotModify, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.DoNotModify, "ActivityListItem")]
    [ControlDef("ModalWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindowComponent")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.DoNotModify, "InCollection")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT")]
    [VariableDef("GridState", VariableVisibilityType_Enum.DoNotModify, "GridState")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.DoNotModify, "ConfirmationSubId", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal , "ServerDateVariable")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName")]
    [VariableDef("Guid")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue")]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.DoNotModify, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl")]
    [VariableDef("OutFile")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}")]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "PopOver_UC")]
    [ControlDef("ModalWindow", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "K2BT_ModalWindow")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.DoNotModify, "LineSeparatorControlsList")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "PopOver_WC")]
    [ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "PopOver_Section")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRuntime, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ConfirmNo", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "'ConfirmYes'")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRuntime, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRuntime, "PopOver_UC.ClearComponent")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("StartPage", MethodType_Enum.CommandBlocks, MethodVisibilityType_Enum.UserOnly, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.CommandBlocks, MethodVisibilityType_Enum.UserOnly, "'U_WizardConfirm'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.Internal, "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef("Refresh", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRuntime, "Refresh", false)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRuntime, "PopOver_UC.ActivateComponent")]
    [MethodDef("Start", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRuntime, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.DesignAndRuntime, "K2BT_ModalWindow.OnClose")]
    [MethodDef("OpenPage", MethodType_Enum.CommandBlocks, MethodVisibilityType_Enum.UserOnly, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.CommandBlocks, MethodVisibilityType_Enum.UserOnly, "'U_RefreshPage'", false)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator ,IForm
    {
        // For each grid that lets the user pick rows per page, appends a call that loads a stored
        // value into the grid's RowsPerPage variable and sets RowsPerPageLoaded. It then appends a
        // guard that falls back to RowsPerPageReal when nothing was loaded. Grids without
        // AllowSelectRowsPerPage get no lines at all.
        void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
        {
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                if (baseGridNode.AllowSelectRowsPerPage)
                {
                    // For example, a grid named Grid1 whose variables are RPP1 and Loaded1 yields
                    // SELDAZOLoadRowsPerPage.Call(&PgmName, !"Grid1", &RPP1, &Loaded1).
                    sb.AppendLine($"SELDAZOLoadRowsPerPage.Call(&PgmName, !\"{ baseGridNode.Grid}\", &{ baseGridNode.RowsPerPage}, &{ baseGridNode.RowsPerPageLoaded})");
                    sb.AppendLine("If not &" + baseGridNode.RowsPerPageLoaded);
                    // RowsPerPageReal is written without an ampersand, so its text goes in as it
                    // stands rather than as a variable reference. With RPP1 and 10 this yields
                    // &RPP1 = 10.
                    sb.AppendLine(StringUtil.Format("&{0} = {1}", baseGridNode.RowsPerPage, baseGridNode.RowsPerPageReal));
                    sb.AppendLine("EndIf");
                    // This copy comes after the fallback, so the grid settings variable receives
                    // the final value whether it was loaded or defaulted.
                    if (baseGridNode.IncludeGridSettings && baseGridNode.GridSettingsIncludeRowsPerPage)
                    {
                        sb.AppendLine("&" + baseGridNode.GridSettingsRowsPerPage + " = &" + baseGridNode.RowsPerPage);
                    }
                    // Only grids of type WithBaseTable or SDTGrid get their Rows property set.
                    // Other grid types keep the value only in the variable.
                    if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable || baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    {
                        sb.AppendLine(baseGridNode.Grid + ".Rows = &" + baseGridNode.RowsPerPage);
                    }
                }
            }
        }

        // Line separator code is produced only when WebFormGenerator is Any; for any other
        // generator nothing is appended.
        void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
        {
            if (this.WebFormGenerator == WebFormGenerators_Enum.Any)
            {
                // The path starts with "//", so every LineSeparator element in the tree is
                // visited, not only direct children of this node. The explicit enumerator with
                // Dispose in finally behaves the same as a foreach loop.
                IEnumerator<LineSeparatorNode> enumerator = this.SelectElements<LineSeparatorNode>("//LineSeparator").GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        LineSeparatorNode LineSeparatorNode = enumerator.Current;

                        // Each node's text comes from the separator generator, in the order the
                        // query returns the nodes.
                        WebForm_LineSeparatorNodeGenerator.GenerateCode(LineSeparatorNode, sb);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }
        }

        // Appends a Do call to the load subroutine of each Attributes element below this node that
        // has an SDT and whose Output passes IsTrueOrNull. The check lets an Output left unset
        // count the same as true.
        void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
        {
            // The leading "." in the path limits the search to descendants of this node.
            foreach (AttributesNode atts in this.SelectElements<AttributesNode>(".//Attributes"))
            {
                if (atts.SDT != null && LanviRa.Utils.IsTrueOrNull(atts.Output))
                {
                    sbRefresh.AppendLine("Do " + atts.UserSDTLoad);
                }
            }
        }

        // Only SDT grids that the user loads get refresh code; any other grid leaves sbRefresh
        // unchanged.
        void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid && baseGridNode.UserLoadsSDT)
            {
                // The blank line separates this grid's block from whatever the buffer already
                // holds.
                sbRefresh.AppendLine();
                sbRefresh.AppendLine(@"Do " + baseGridNode.UserSDTLoad);
                // Collection grids that are not flex grids need the extra lines from
                // AppendRefreshCodeForGridsBasedOnSDTNotFlex, which run after the load call.
                if (baseGridNode.IsCollection && !baseGridNode.IsFlexGrid)
                {
                    AppendRefreshCodeForGridsBasedOnSDTNotFlex(baseGridNode, sbRefresh);
                }
            }
        }

        // Builds the parameter list text for the two modal global events. For example, with
        // variables named ProgName and RetVals, the confirmed event yields "&ProgName, &RetVals"
        // and the cancelled event yields "&ProgName".
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // The explicit conversion turns the attribute into the method name that is matched
            // against the cases below.
            string methodName = (string)method;

            switch (methodName)
            {
                case "TransactionConfirmedGlobalEvent":
                    return "&" + this.ModalEventProgramName + ", &" + this.ModalEventReturnValues;

                case "ModalCancelledGlobalEvent":
                    return "&" + this.ModalEventProgramName;
            }
            // Returning null for every other method means no parameter list is supplied for it.
            return null;
        }

        // This returns false for every method, whichever one is passed in.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Appends the wizard's start code only when a WizardMain node exists; otherwise the buffer
        // is left untouched.
        void AppendWizardMainStartCode(StringBuilder sb)
        {
            WizardMainNode wizard = this.GetWizardMainNode();

            if (wizard != null)
            {
                WizardMainNodeGenerator.GenerateCode(wizard, sb);
            }
        }

        // This counts WizardMain nodes anywhere in the tree. GetWizardMainNode returns just one of
        // them, so callers can use this count to detect more than one.
        internal int GetWizardNodesQuantity()
        {
            return this.SelectElements<WizardMainNode>("//WizardMain").Count();
        }

        internal WizardMainNode GetWizardMainNode()
        {
            // The as-cast yields null when the selected node is absent or is not a WizardMainNode.
            // That null is what AppendWizardMainStartCode checks before generating anything.
            WizardMainNode wizard1 = this.SelectNode("//WizardMain") as WizardMainNode;
            return wizard1;
        }
    }
}
