/*
 * Generates source text for a web panel's events by appending statements to a caller-supplied
 * StringBuilder. It covers per-grid setup, initialization of attributes, variables and
 * multiple-selection variables, paging refresh, and restoring selected items. Every statement
 * starts with "\r\n", so each call adds whole lines after whatever the builder already holds, and
 * the order of calls is the order of the emitted code. The declarative attributes on the class
 * list the controls, variables and events the form contributes alongside this text, several of
 * them under names carrying an {InternalName} placeholder. CodeAttributesInitialization and
 * CodeVariablesInitialization both begin with the same multiple-selection initialization.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Design;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Helpers.Reference;
using Artech.Common.Helpers.Errors;

using Artech.Common.Diagnostics;

using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects.ActionGroup;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WinForm;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.Actions;
using Artech.Genexus.Common.Parts.Source;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References.Nodes;
using Artech.Udm.Framework.References.References;
using Artech.Udm.Framework.References.NodeProcessors;
using Artech.Udm.Framework.Exceptions;
using Artech.Udm.Framework.Links.Nodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Artech.Udm.Framework.Properties.BaseTypes;


using Artech.Common.Controls;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.State;
using Artech.UI.Cards2;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.BaseTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Generators;

using Artech.GXplorer.Common;

using LanviRa.Utils;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{  
    // Each ControlDef pairs a key used in this code with the control name given as the fourth
    // argument, such as "ButtonConfirmYes" with "I_ButtonConfirmYes". The controls here cover a
    // conditional-confirm dialog with its hidden actions table, a line separator and context help.
    // The PopOver controls follow further down.
    [ControlDef ("ButtonConfirmYes", ControlType_Enum.ctWebUserControl, ControlVisibilityType_Enum.userControlVisible, "I_ButtonConfirmYes", true)]
    [ControlDef ("ButtonConfirmNo", ControlType_Enum.ctWebUserControl, ControlVisibilityType_Enum.userControlVisible, "I_ButtonConfirmNo", true)]
    [ControlDef ("Section_CondConf_Dialog", ControlType_Enum.ctWebUserControl, ControlVisibilityType_Enum.userControlVisible, "Section_CondConf_Dialog", true)]
    [ControlDef ("Section_CondConf_DialogInner", ControlType_Enum.ctWebUserControl, ControlVisibilityType_Enum.userControlVisible, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef ("TableConditionalConfirm", ControlType_Enum.ctWebUserControl, ControlVisibilityType_Enum.userControlVisible, "TableConditionalConfirm", true)]
    [ControlDef ("Confirm_Hidden_ActionsTable", ControlType_Enum.ctWebUserControl, ControlVisibilityType_Enum.userControlVisible, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("LineSeparatorUserControl",ControlType_Enum.ctWebUserControl,ControlVisibilityType_Enum.userControlVisible, "LineSeparatorUserControl",true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container",ControlType_Enum.ctWebUserControl,ControlVisibilityType_Enum.userControlVisible, "Table_LineSeparator_ContextHelp_Container",true)]
    [ControlDef("ContextHelpUserControl",ControlType_Enum.ctWebUserControl,ControlVisibilityType_Enum.userControlVisible, "ContextHelpUserControl",true)]


    [VariableDef ("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef ("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Hidden, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Hidden, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Hidden, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Hidden, "ConfirmationSubId", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Hidden, "GridState", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Hidden, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Hidden, "InCollection", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef ("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    [MethodDef ("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true)]
    [MethodDef ("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true)]
    [MethodDef ("RefreshPage", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
    [MethodDef ("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [MethodDef ("OpenPage", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
    [MethodDef ("StartPage", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]

    [ControlDef ("PopOverSection", ControlType_Enum.ctWebUserControl, ControlVisibilityType_Enum.userControlVisible, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.ctWebUserControl, ControlVisibilityType_Enum.userControlVisible, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.ctWebUserControl, ControlVisibilityType_Enum.userControlVisible, "PopOver_UC", true)]

    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]

    [NodeDefinition ("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
    {
        
        
        // Loops once over SelectGrids(), and for each grid emits up to five groups of statements
        // in a fixed order: V3Gene-only styling and grid-settings setup, a default for the current
        // page, a reload flag, a call that refreshes panel actions, and a select-all checkbox
        // title. Grid-specific names come from GetControlName, GetPropertyValue and
        // GetSubroutineName, so the emitted code refers to that grid's own controls and variables.
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            // Only assigned through the out parameter in the GridNode branch, and only read inside
            // that branch, so it never carries a value from one grid to the next.
            bool thereIsMultirrow;
            // The designer settings are read once and shared by every grid in the loop.
            WebPanelDesignerSettings btnSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                if (WebFormGenerator == WebFormGenerators_Enum.V3Gene)
                {
                    // The format fills {1} with the integer 3, giving a line such as
                    // "Grid1.BackColorStyle = 3" when GetControlName returns "Grid1".
                    sb.AppendFormat("\r\n{0}.BackColorStyle = {1}", baseGridNode.GetControlName("Grid"), 3);
                    if (baseGridNode.HasGridSettings)
                    {
                        // The outer table of the grid-settings panel is emitted as hidden whenever
                        // the grid has grid settings, whether or not a caption follows.
                        sb.Append("\r\n" + baseGridNode.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
                        // The caption is emitted only when PagingLabelsName is non-empty, and it
                        // joins both labels. For example, HeadersLabelsName "Columns" and
                        // PagingLabelsName "Paging" produce Caption = "Columns" + !" Paging".
                        if (!string.IsNullOrEmpty(btnSettings.PagingLabelsName))
                        {
                            sb.Append("\r\n" + baseGridNode.GetControlName("GridSettingsLabel") + ".Caption = \"" + btnSettings.HeadersLabelsName + "\" + !\" " + btnSettings.PagingLabelsName + "\"");
                        }
                    }
                }

                // The variable name comes from the grid's CurrentPage property. If that name is P,
                // the three lines emit "If &P.IsEmpty()", "&P = 1" and "EndIf", so an unset page
                // becomes page 1 at run time.
                sb.AppendFormat("\r\nIf &{0}.IsEmpty()", baseGridNode.GetPropertyValue("CurrentPage"));
                sb.AppendFormat("\r\n\t&{0} = 1", baseGridNode.GetPropertyValue("CurrentPage"));
                sb.Append("\r\nEndIf");

                // Only the GridTable and WithoutBaseTable layouts get the Reload flag set to True.
                // WithBaseTable grids fall through without it.
                if (baseGridNode.GridLayout == BaseGridNode.GridType_Enum.GridTable || baseGridNode.GridLayout == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendFormat("\r\n&{0} = True", baseGridNode.GetPropertyValue("Reload"));
                }

                ActionsNode actions = baseGridNode.GetChildByType<ActionsNode>();
                // The subroutine call needs a direct ActionsNode child that has at least one
                // LinkNode anywhere below it. Count() > 0 walks every descendant to decide this.
                if (actions != null && actions.GetDescendantsByType<LinkNode>().Count() > 0)
                {
                    // Multirow grids are skipped, so RefreshGridPanelActions is called here only
                    // for single-row grids.
                    if (!baseGridNode.MultirrowGrid)
                    {
                        sb.AppendFormat("\r\nDo {0}", baseGridNode.GetSubroutineName("RefreshGridPanelActions"));
                    }
                }

                // Only GridNode instances are asked about multirow content; other BaseGridNode
                // kinds never get the checkbox title.
                if (baseGridNode is GridNode)
                {
                    // Only the second out value is used; the first and third are discarded.
                    baseGridNode.HasMultirrow(out _, out thereIsMultirrow, out bool _);
                    // The header checkbox is added when the grid reports multirow content but is
                    // not itself a multirow grid.
                    if (thereIsMultirrow && !baseGridNode.MultirrowGrid)
                    {
                        // TitleFormat is set to 1 before the Title is assigned, and the Title is
                        // raw HTML for a checkbox.
                        sb.AppendFormat("\r\n&{0}.TitleFormat = 1", baseGridNode.GetPropertyValue("ItemSelected"));
                        // {0} appears twice: it names the ItemSelected variable whose title is
                        // set, and it is the quoted argument passed to checkallgrid. {1} is filled
                        // with string.Empty, so the class attribute is emitted empty.
                        sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", baseGridNode.GetPropertyValue("ItemSelected"), string.Empty);
                    }
                }
            }
        }

        // Finds MultipleSelection elements anywhere below this node, because the path starts with
        // ".//", and emits each one's initialization in document order. The cast throws
        // InvalidCastException if a matched node is not a MultipleSelectionNode.
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node in SelectElements(".//MultipleSelection"))
            {
                AppendVariableInitializationCode((MultipleSelectionNode)node, sb);
            }
        }

        // Emits multiple-selection initialization first, then one block per Attribute element in
        // the subtree.
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            AppendMultipleSelectionInitializationCode(sb);
            // Each matched node is cast to AttributeNode, so a node of another type under that
            // element name would throw.
            foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node in SelectElements(".//Attribute"))
            {
                AppendAttributeInitializationCode((AttributeNode)node, sb);
            }
        }

        // The output order is fixed: multiple-selection variables, then plain Variable elements,
        // then SDTVariable elements. Both of the later groups go through the
        // AppendVariableInitializationCode overloads chosen by the cast type.
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            AppendMultipleSelectionInitializationCode(sb);
            foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node in SelectElements(".//Variable"))
            {
                AppendVariableInitializationCode((VariableNode)node, sb);
            }
            foreach (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node in SelectElements(".//SDTVariable"))
            {
                AppendVariableInitializationCode((SDTVariableNode)node, sb);
            }
        }

        // Emits code only for WithBaseTable grids that have paging. Any other grid leaves the
        // builder unchanged.
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GridLayout == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasPaging)
            {
                // When the grid is not processed to SQL, LoadCount is reset to 0 and HasNextPage
                // to False before the paging subroutine runs, so the subroutine starts from a
                // cleared count. Grids processed to SQL get only the subroutine call.
                if (!baseGridNode.ProcessToSQL)
                {
                    sb.Append("\r\n&" + baseGridNode.GetPropertyValue("LoadCount") + "= 0");
                    sb.Append("\r\n&" + baseGridNode.GetPropertyValue("HasNextPage") + "= False");
                }
                // Like the two lines above, this call starts on a new line.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetSubroutineName("UpdatePagingControls"));
            }
        }

        // Emits a line only when the grid's selected-item variable is a MultipleSelectionNode. The
        // line is "&Items.FromXml(&XMLItems)", using that node's Items and XMLItems property
        // values, and it rebuilds the selected-items collection from its XML form. For any other
        // variable type, nothing is appended.
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.ItemSelectedVariable is MultipleSelectionNode)
            {
                sb.AppendFormat("\r\n&{0}.FromXml(&{1})", (baseGridNode.ItemSelectedVariable as MultipleSelectionNode).GetPropertyValue("Items"), (baseGridNode.ItemSelectedVariable as MultipleSelectionNode).GetPropertyValue("XMLItems"));
            }
        }
        
       
    }
}
