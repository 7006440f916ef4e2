/*
 * Builds the initialization part of the generated event code for a web form by appending text to a
 * StringBuilder the caller passes in. Grid setup is written directly here: styling, a paging
 * default, a reload flag, action refresh calls and a multiple-selection header checkbox.
 * Multiple-selection, attribute and variable initialization are handed to each matching descendant
 * node's own method. Each method walks this root node's descendants, so output for a given kind
 * follows the order in which the nodes are returned. The methods share no state besides the
 * builder, and the caller decides the order in which they run.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using LanviRa.Utils;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.UI.Infrastructure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These class-level ControlDef, MethodDef and VariableDef attributes declare the controls,
    // events, subroutines and variables the generator can emit for a web form. The string argument
    // after the visibility value is the name used in generated code, and several of those names
    // embed an {InternalName} token. The visibility enums separate items that are only generated
    // from those a user may also define.
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "Section_CondConf_Dialog_Inner", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyGenerated, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedAlways, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedAndUserDefined, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyGenerated, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "I_ButtonConfirmNo", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Help, ControlVisibilityType_Enum.GeneratedAlways, "PopOver_UC", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedAlways, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedAndUserDefined, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedAndUserDefined, "'U_RefreshPage'", false)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedAlways, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GeneratedAlways, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", VariableVisibilityType_Enum.GeneratedAlways, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", VariableVisibilityType_Enum.GeneratedAlways, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", VariableVisibilityType_Enum.GeneratedAlways, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", VariableVisibilityType_Enum.GeneratedAlways, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", VariableVisibilityType_Enum.OnlyGenerated, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", VariableVisibilityType_Enum.GeneratedAlways, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", VariableVisibilityType_Enum.GeneratedAlways, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GeneratedAlways, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GeneratedAlways, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GeneratedAlways, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GeneratedAlways, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.OnlyGenerated, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.OnlyGenerated, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.OnlyGenerated, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.OnlyGenerated, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GeneratedAlways, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.OnlyGenerated, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", VariableVisibilityType_Enum.OnlyGenerated, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", VariableVisibilityType_Enum.GeneratedAlways, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.OnlyGenerated, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GeneratedAlways, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", VariableVisibilityType_Enum.GeneratedAlways, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GeneratedAlways, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GeneratedAlways, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", VariableVisibilityType_Enum.GeneratedAlways, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", VariableVisibilityType_Enum.GeneratedAlways, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GeneratedAlways, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyGenerated, "Refresh", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.GeneratedAndUserDefined, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyGenerated, "Start", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GeneratedAlways, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GeneratedAlways, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GeneratedAlways, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GeneratedAlways, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GeneratedAlways, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.GeneratedAlways, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.GeneratedAlways, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.GeneratedAlways, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.GeneratedAlways, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.GeneratedAlways, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.GeneratedAlways, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        // NoInlining keeps the JIT from inlining this method. For each grid from SelectGrids, the
        // grid's whole block is written before the next grid starts. Within a block the order is:
        // template styling, paging default, reload flag, standard-actions subroutine call, action
        // refresh or region visibility updates, then the selection header.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            // Settings are read once before the loop and used only for the grid settings label
            // caption. The cast throws InvalidCastException if Part is not a FormDesignerPart.
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

            foreach(BaseGridNode element in this.SelectGrids()) 
            {
                // Only the lighter web template generator gets the back color style and
                // grid-settings lines; other generator values skip straight to the paging default.
                if (this.WebFormGenerator == WebFormGenerators_Enum.GeneXusNetLighterWebTmp)
                {
                    // Writes the literal 3 as the style value for the grid control.
                    sb.AppendFormat("\r\n{0}.BackColorStyle = {1}", element.GetControlName("Grid"), 3);
                    if (element.HasGridSettings)
                    {
                        // The grid-settings content table is emitted as hidden at start.
                        sb.AppendFormat("\r\n{0}.Visible = False", element.GetControlName("GridSettingsContentOuterTable"));
                        // A null or empty CollectionName writes no caption line at all, leaving
                        // the label caption as designed.
                        if (!string.IsNullOrEmpty(settings.CollectionName))
                        {
                            // The caption is emitted as a concatenation of the quoted title and a
                            // "!"-prefixed literal holding a space and the name. For example,
                            // title Rows and name Orders produce: Caption = "Rows" + !" Orders".
                            sb.AppendFormat("\r\n{0}.Caption = \"{1}\" + !\" {2}\"", element.GetControlName("GridSettingsLabel"),
                            settings.CollectionTitle, settings.CollectionName);
                        }
                    }
                }

                // Emits a three-line If block that assigns 1 to the grid's CurrentPage variable
                // when it is empty, so the variable holds 1 on first use. If GetVariableName
                // returns P, the output is "If &P.IsEmpty()", a tab-indented "&P = 1", then
                // "EndIf".
                sb.AppendFormat("\r\nIf &{0}.IsEmpty()", element.GetVariableName("CurrentPage"));
                sb.AppendFormat("\r\n\t&{0} = 1", element.GetVariableName("CurrentPage"));
                sb.Append("\r\nEndIf");

                BaseGridNode.GridType_Enum gridType = element.Type;
                // The Reload variable is set True only for grids with or without a base table; any
                // other grid type gets no reload line.
                if (gridType == BaseGridNode.GridType_Enum.WithBaseTable || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendFormat("\r\n&{0} = True", element.GetVariableName("Reload"));
                }

                // Fragments in this method begin with a line break. Here AppendLine first closes
                // the current line, and the Do line then ends with its own line break.
                if (element.HasStandardActionsInitialization)
                {
                    sb.AppendLine();
                    sb.AppendLine("Do " + element.GetMethodName("StandardActionsInitializationSubroutine"));
                }

                ActionsNode actionsNode = element.GetChildByType<ActionsNode>();
                // A grid that has standard actions and is not a module source calls its
                // RefreshGridPanelActions subroutine. A missing actions node, or one with zero
                // standard actions, emits nothing for actions. GetStandardActions is enumerated by
                // Count() in both conditions.
                if (actionsNode != null && actionsNode.GetStandardActions().Count() > 0 && !element.IsModuleSource())
                {
                    sb.AppendFormat("\r\nDo {0}", element.GetMethodName("RefreshGridPanelActions"));
                }
                else if (actionsNode != null && actionsNode.GetStandardActions().Count() > 0)
                {
                    // This is reached only for module-source grids that have standard actions.
                    // Instead of a subroutine call, they get region visibility update invocations
                    // appended inline. The actions node is fetched again here and cast to
                    // ActionsNode.
                    element.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)element.GetChildByType<ActionsNode>()).GetStandardActions());
                }

                // The select-all header is written only for GridNode instances. Other BaseGridNode
                // types, grids without multiple selection, and module-source grids get none.
                if (element is GridNode && element.HasMultipleSelection && !element.IsModuleSource())
                {
                    // Writes the literal 1 as the title format of the ItemSelected column before
                    // its HTML title is assigned.
                    sb.AppendFormat("\r\n&{0}.TitleFormat = 1", element.GetVariableName("ItemSelected"));
                    // Placeholder {0} is used twice, so the ItemSelected variable name is both the
                    // assignment target and the quoted argument inside onClick. For name S, the
                    // page runs checkallgrid(event,'S'). Placeholder {1} receives string.Empty, so
                    // the checkbox's class attribute is empty.
                    sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", element.GetVariableName("ItemSelected"), string.Empty);
                }
            }
        }

        // Each MultipleSelection node writes its own initialization statement. Unlike the
        // attribute and variable methods, this one adds no leading line break, so separation
        // depends on what each node appends.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // The ".//" path selects MultipleSelection elements at any depth below this node. The
            // foreach casts each result to MultipleSelectionNode, and a result of another type
            // would throw InvalidCastException.
            foreach (MultipleSelectionNode element in this.SelectElements(".//MultipleSelection"))
            {
                element.CheckInitializationStatement(sb);
            }
        }
        
        // Each descendant Attribute node writes its own initialization into the shared builder, in
        // the order SelectElements returns them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // The separating line break is written even when no Attribute nodes exist.
            sb.AppendLine();
            foreach (AttributeNode element in this.SelectElements(".//Attribute"))
            {
                element.CodeInitialization(sb);
            }
        }

        // Plain Variable nodes are processed first and SDTVariable nodes second. All plain
        // variable initializations therefore precede the SDT ones, wherever the nodes sit in the
        // form.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            // The leading line break keeps the first initialization off the end of whatever the
            // caller wrote before, and it is emitted even when there are no variables.
            sb.AppendLine();
            foreach (VariableNode element in this.SelectElements(".//Variable"))
            {
                element.Initialization(sb);
            }
            // SDT variables use a separate descendant query and their own node type. A node
            // matching ".//SDTVariable" that is not an SDTVariableNode would throw
            // InvalidCastException in this cast.
            foreach (SDTVariableNode element in this.SelectElements(".//SDTVariable"))
            {
                element.Initialization(sb);
            }
        }
    }
}
