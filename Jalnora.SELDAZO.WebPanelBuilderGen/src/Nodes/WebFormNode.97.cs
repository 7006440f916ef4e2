/*
 * Generates source text for a web form and appends it to a StringBuilder. The generated code
 * covers an authorization check, per-grid start-up lines, initialization of multiple-selection,
 * attribute and variable nodes, paging resets, and restoring the multiple-selection items. Each
 * method walks this node's descendants and asks each one for its assigned control, variable or
 * method name, then writes generated statements that use those names. The only state they share is
 * the builder passed in and this node's properties. Each method appends at the end, so the order
 * in which a caller invokes them fixes the order of the emitted blocks.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Core.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.SmartDevices.Grids;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common.Exceptions;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.External;
using LanviRa.SDT;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.Common.Helpers.TypeConverter;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.Controls.Attributes;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using LanviRa.Responsive;
using Jalnora.Common.Collections;
using LanviRa.Responsive.WCF;
using Jalnora.SELDAZO.ObjectDesigner.Packages;
using Jalnora.SELDAZO.ObjectDesigner.SmartDevices.Leds;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using SELDAZO.Packages.HTMLFormContent.LayoutManager;
using Jalnora.UIPatterns.Management;
using SELDAZO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Models;
using LanviRa.NodeVariableNameGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.MultipleFilter;
using LanviRa.Ens;
using SELDAZO.Security;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, MethodDef and VariableDef attribute pairs a name used in this class with a
    // name string for the generated object, plus a type enum, a visibility enum and a boolean
    // flag; a few strings, such as SELDAZOFilterValuesSDT_{InternalName}, carry an {InternalName}
    // placeholder.
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTML, ControlVisibilityType_Enum.Imperative, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTML, ControlVisibilityType_Enum.Imperative, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.HTML, ControlVisibilityType_Enum.Imperative, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.HTML, ControlVisibilityType_Enum.Imperative, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTML, ControlVisibilityType_Enum.Imperative, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTML, ControlVisibilityType_Enum.Imperative, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Imperative, "ContextHelpUserControl", true)]

    [MethodDef("ConfirmNo", MethodType_Enum.Generated, MethodVisibilityType_Enum.Imperative, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Generated, MethodVisibilityType_Enum.Imperative, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.PostConstructor, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.PostConstructor, "'U_RefreshPage'", false)]

    [ControlDef("TableConditionalConfirm", ControlType_Enum.HTML, ControlVisibilityType_Enum.Imperative, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.HTML, ControlVisibilityType_Enum.Imperative, "LineSeparatorUserControl", true)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Generated, MethodVisibilityType_Enum.Imperative, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.PostConstructor, "'U_WizardConfirm'", true)]


    [NodeDefinition(NodeTypes.WebForm, false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = DesignPropertyNames.Title)]
    [VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Imperative, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Imperative, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Imperative, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Imperative, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Imperative, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Imperative, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Imperative, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Imperative, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true), VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true), VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true), VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true), VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Generated, MethodVisibilityType_Enum.Event, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.PostConstructor, "'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.Generated, MethodVisibilityType_Enum.Event, "Start", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        /// <summary>
        /// Emits an If block that calls SELDAZONotAuthorized when SELDAZOIsAuthorizedActivityName
        /// returns False, passing entity, transaction, activity type and activity name plus
        /// &amp;PgmName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendMainObjectSecurityCode(StringBuilder sb)
        {
            // The block is skipped only when all three names are empty; if any one is set, the
            // check is emitted and the empty ones go in as empty strings, e.g. EntityName
            // "Customer" with the other two empty still yields the If.
            if (string.IsNullOrEmpty(this.ActivityName) && string.IsNullOrEmpty(this.TransactionName) && string.IsNullOrEmpty(this.EntityName))
                return;
            // StandardActivityType is written without quotes after "SELDAZOStandardActivityType.",
            // so it must hold a member name of that type in the generated language.
            sb.NL("If (SELDAZOIsAuthorizedActivityName.Udp(!\"{0}\",!\"{1}\", SELDAZOStandardActivityType.{2}, !\"{3}\" , &PgmName) = False)", EntityName, TransactionName, StandardActivityType, ActivityName);
            sb.NL("SELDAZONotAuthorized.Call(!\"{0}\", !\"{1}\", SELDAZOStandardActivityType.{2}, \"{3}\", &PgmName)", EntityName, TransactionName, StandardActivityType, ActivityName);
            sb.NL("EndIf");
        }

        /// <summary>
        /// Writes per-grid start-up code for every grid returned by SelectGrids: mobile-only
        /// styling, default page number, forced reload for some grid types, a call to the
        /// panel-actions refresh, and a select-all checkbox title.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            // The settings are read once, outside the loop; the cast throws InvalidCastException
            // if Part is not a FormDesignerPart.
            WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
            foreach (BaseGridNode gridNode in this.SelectGrids())
            {
                // Styling and grid-settings lines are emitted only for the jQueryMobile generator;
                // every other generator skips straight to the paging default.
                if (WebFormGenerator == WebFormGenerators_Enum.jQueryMobile)
                {
                    sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", gridNode.GetControlAssignedName("Grid"), 3));
                    if (gridNode.HasGridSettings())
                    {
                        // The settings panel table is hidden at start; the label caption is set
                        // only when a caption detail exists.
                        sb.Append("\r\n" + gridNode.GetControlAssignedName("GridSettingsContentOuterTable") + ".Visible = False");
                        if (!string.IsNullOrEmpty(settings.GridSettingsCaptionDetail))
                        {
                            // With caption "Settings" and detail "(cols)", the generated line is
                            // Label.Caption = "Settings" + !" (cols)", because the detail sits
                            // after a literal space inside the !" string.
                            sb.Append("\r\n" + gridNode.GetControlAssignedName("GridSettingsLabel") + ".Caption = \"" + settings.GridSettingsCaption + "\" + !\" " + settings.GridSettingsCaptionDetail + "\"");
                        }
                    }
                }

                // CurrentPage is set to 1 only when it is empty, so a value it already holds is
                // left unchanged.
                sb.AppendFormat("\r\nIf &{0}.IsEmpty()", gridNode.GetVariableAssignedName("CurrentPage"));
                sb.AppendFormat("\r\n\t&{0} = 1", gridNode.GetVariableAssignedName("CurrentPage"));
                sb.Append("\r\nEndIf");

                BaseGridNode.GridType_Enum gridType = gridNode.GridType();
                // Grids whose type is Undefined or WithoutBaseTable get their Reload variable set
                // to True; WithBaseTable grids get no such line.
                if (gridType == BaseGridNode.GridType_Enum.Undefined || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendFormat("\r\n&{0} = True", gridNode.GetVariableAssignedName("Reload"));
                }

                ActionsNode refresherActionsNode = gridNode.GetChildByType<ActionsNode>();
                // The Do call for RefreshGridPanelActions is emitted only when the grid has an
                // ActionsNode child with at least one child of its own and the grid is not free
                // style.
                if (refresherActionsNode != null && refresherActionsNode.ChildCount > 0 && !gridNode.IsFreeStyle())
                {
                    sb.Append(string.Format("\r\nDo {0}", gridNode.GetMethodAssignedName("RefreshGridPanelActions")));
                }

                // Only GridNode instances get the select-all header; other BaseGridNode kinds skip
                // this block.
                if (gridNode is GridNode)
                {
                    // Of the three out values, only the second, whether the grid has selection, is
                    // used.
                    gridNode.HasMultirrow(out _, out bool hasSelection, out _);
                    if (hasSelection && !gridNode.IsFreeStyle())
                    {
                        sb.AppendFormat("\r\n&{0}.TitleFormat = 1", gridNode.GetVariableAssignedName("ItemSelected"));
                        // {0} appears twice in the format, so the ItemSelected variable name is
                        // both the target and the quoted argument to checkallgrid; {1} is
                        // string.Empty, so the input gets class="".
                        sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", gridNode.GetVariableAssignedName("ItemSelected"), string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to every MultipleSelection descendant, which appends its own initialization
        /// code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            foreach (MultipleSelectionNode multipleSelectionNode in SelectElements(".//MultipleSelection"))
                multipleSelectionNode.AppendInitializationCode(sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // A blank line is written even when no Attribute descendants exist.
            sb.AppendLine();
            // Each attribute node found anywhere below this node gets its fill-description code
            // from AppendFillDescription.
            foreach (AttributeNode attributeNode in SelectElements(".//Attribute"))
                AppendFillDescription(attributeNode, sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // As in the attribute pass, a blank line always comes first.
            sb.AppendLine();

            // All plain variables are initialized before any SDT variable, so generated SDT
            // initialization follows every plain variable's initialization in the output.
            foreach (VariableNode variableNode in SelectElements(".//Variable"))
                this.CodeVariableInit(variableNode, sb);

            foreach (SDTVariableNode variableNode in SelectElements(".//SDTVariable"))
                this.CodeSDTVarInit(variableNode, sb);
        }

        /// <summary>
        /// Writes paging updates for one grid; only a grid with a base table and paging enabled
        /// gets any output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GridType() == BaseGridNode.GridType_Enum.WithBaseTable)
            {
                if (baseGridNode.HasPaging())
                {
                    // LoadCount is reset to 0 and HasNextPage to False only for classic paging;
                    // for infinite scrolling both keep their values and only UpdatePagingControls
                    // is called.
                    if (!baseGridNode.UsesInfiniteScrolling())
                    {
                        sb.NL("&" + baseGridNode.GetVariableAssignedName("LoadCount") + "= 0");
                        sb.NL("&" + baseGridNode.GetVariableAssignedName("HasNextPage") + "= False");
                    }
                    sb.AppendFormat("\r\nDo {0}", baseGridNode.GetMethodAssignedName("UpdatePagingControls"));
                }
            }
        }

        /// <summary>
        /// Restores the multiple-selection collection of one grid from its XML variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // The type test is also false when GetMultipleSelectionNode returns null, so grids
            // without a multiple-selection node emit nothing.
            if (baseGridNode.GetMultipleSelectionNode() is MultipleSelectionNode)
            {
                // The generated line is &Items.FromXml(&XMLItems), using the two assigned variable
                // names of that selection node.
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", baseGridNode.GetMultipleSelectionNode().GetVariableAssignedName("Items"), baseGridNode.GetMultipleSelectionNode().GetVariableAssignedName("XMLItems"));
            }
        }
    }
}
