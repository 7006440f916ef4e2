/*
 * Writes generated source text into a caller-supplied StringBuilder for the initialization and
 * paging parts of a web form. Each method walks the form's descendant nodes (grids, attributes,
 * variables, SDT variables, multiple-selection controls) and either hands the builder to that
 * node's own emit method or writes lines itself. The emitted lines are If/EndIf blocks, "Do
 * <subroutine>" calls and assignments, with variable names taken from node properties and prefixed
 * by "&". The methods only append, so the caller decides the order in which the sections appear
 * and shares one builder across them.
 */
using System;
using System.Collections;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These class attributes declare the controls, events and variables the node contributes to
    // the generated form, each pairing a logical name with the name used in generated code.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Normal, ControlVisibilityType_Enum.Code, "TableConditionalConfirm", true)]

    [MethodDef("Start", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Web, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Web, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Ui, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Ui, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Ui, "'U_OpenPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ControlEvent, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ControlEvent, "'ConfirmYes'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Ui, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.ControlEvent, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Web, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Web, "PopOver_UC.ClearComponent", true)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Normal, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Normal, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Web, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Web, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Web, "Window", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Web, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Web, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Web, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Web, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Web, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Normal, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Normal, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Normal, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Web, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Web, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Normal, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Web, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Web, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Normal, "LineSeparatorControlsList", true)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Normal, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Web, "ControlsListItem", true)]

    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Web, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Web, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Web, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Web, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Web, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Web, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Web, "GridColumn", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Web, "MultipleFilterItem_{InternalName}", true)]

    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Web, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Web, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Web, "FoundColumn", true)]

    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Web, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Web, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Web, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Web, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Web, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Web, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Web, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Web, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IWebFormGenerator, IVariablesGenerator, IMethodsGenerator,
                                       IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
                                       INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // NoInlining keeps this method as its own call frame under the JIT. For each grid it emits
        // a page default, an optional reload flag, an optional standard-actions subroutine call,
        // action refresh or region visibility updates, and, for multi-row grids, a select-all
        // checkbox column title.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeGridsInitialization(StringBuilder sb)
        {
            ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

            // Grids are handled in the order SelectGrids returns them, one block per grid; with no
            // grids, no text is appended.
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                // With a CurrentPage property of "GCurPage" this emits "If &GCurPage.IsEmpty()",
                // "\t&GCurPage = 1", "EndIf", so page 1 is set only when no page value is present
                // yet.
                sb.AppendFormat("\r\n" + "If &{0}.IsEmpty()", baseGridNode.GetPropertyValueString("CurrentPage"));
                sb.AppendFormat("\r\n\t" + "&{0} = 1", baseGridNode.GetPropertyValueString("CurrentPage"));
                sb.Append("\r\nEndIf");

                // Only SDT grids and grids without a base table get their Reload variable set to
                // True here; WithBaseTable grids skip this line.
                BaseGridNode.GridType_Enum gridType = baseGridNode.GridType;
                if (gridType == BaseGridNode.GridType_Enum.SDT || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
                {
                    sb.AppendFormat("\r\n" + "&{0} = True", baseGridNode.GetPropertyValueString("Reload"));
                }
                // The bare AppendLine ends the current line, because the preceding appends start
                // with "\r\n" and leave no trailing break.
                if (baseGridNode.StandardActionsInitializationValid())
                {
                    sb.AppendLine();
                    // The subroutine name comes from the property's raw Value, not from
                    // GetPropertyValueString as the variable names above do.
                    sb.AppendLine("Do " + baseGridNode.GetProperty("StandardActionsInitializationSubroutine").Value);
                }

                // The first branch requires a direct ActionsNode child with at least one standard
                // action on a grid that is not a child grid; in every other case, child grids
                // included, the else branch consults GetActionsNode instead.
                ActionsNode standardActionsNode = baseGridNode.GetChildByType<ActionsNode>();
                if (standardActionsNode != null && standardActionsNode.GetStandardActions().Count() > 0 && !baseGridNode.IsChildGrid())
                {
                    sb.Append(String.Format("\r\nDo {0}", baseGridNode.GetProperty("RefreshGridPanelActions").Value));
                }
                else if (baseGridNode.GetActionsNode() != null)
                {
                    // isValidAction stays false when GetStandardActions returns null, so a null
                    // list and an empty list both skip the visibility update.
                    bool isValidAction = false;
                    ActionsNode actionsNode = baseGridNode.GetActionsNode();
                    IEnumerable<IWebFormAction> standardActions = actionsNode.GetStandardActions();
                    if (standardActions != null)
                        isValidAction = (standardActions.Count() > 0);

                    if (isValidAction)
                    {
                        // The grid appends the region visibility update calls that follow its
                        // actions' visibility update, given a fresh call to GetStandardActions.
                        baseGridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, actionsNode.GetStandardActions());
                    }
                }

                // The type check limits this to GridNode instances; other BaseGridNode kinds, and
                // child grids, never get the select-all header.
                if (baseGridNode is GridNode && baseGridNode.MultiRowAttValid() && !baseGridNode.IsChildGrid())
                {
                    // TitleFormat is set to 1 before the Title is assigned markup text.
                    sb.AppendFormat("\r\n" + "&{0}.TitleFormat = 1", baseGridNode.GetPropertyValueString("ItemSelected"));
                    // {0} appears twice, once as the variable and once quoted inside the onClick
                    // argument, and {1} is String.Empty, so the class attribute is empty; for
                    // ItemSelected "Sel" the title ends with "checkallgrid(event,' + !\"'Sel'\" +
                    // !');\" class=\"\" >'".
                    sb.AppendFormat("\r\n" + "&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", baseGridNode.GetPropertyValueString("ItemSelected"), String.Empty);
                }
            }
        }

        // Every MultipleSelection element found is asked to append its own selection code; this
        // method adds no text of its own.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
        {
            // In XPath style the ".//" prefix matches MultipleSelection elements nested at any
            // depth below this node.
            foreach (MultipleSelectionNode multipleSelectionControl in SelectElements(".//MultipleSelection"))
            {
                multipleSelectionControl.AppendMultipleSelectionSelectCode(sb);
            }
        }

        // Attribute nodes write their own initialization lines in the order SelectElements yields
        // them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeAttributesInitialization(StringBuilder sb)
        {
            // The leading break is written even when no Attribute elements exist, so the builder
            // always grows by at least "\r\n".
            sb.Append("\r\n");
            foreach (AttributeNode attribute in SelectElements(".//Attribute"))
            {
                attribute.CodeAttributeInitialization(sb);
            }
        }

        // Emits initialization for plain Variable nodes and then SDT variable nodes, each node
        // writing its own lines.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeVariablesInitialization(StringBuilder sb)
        {
            sb.Append("\r\n");
            foreach (VariableNode variable in SelectElements(".//Variable"))
            {
                variable.CodeVariableInitialization(sb);
            }
            // The separate loop places every SDTVariable initialization after all Variable
            // initializations, however the two kinds are interleaved in the tree.
            foreach (SDTVariableNode variable in SelectElements(".//SDTVariable"))
            {
                variable.CodeVariableInitialization(sb);
            }
        }

        // Emits paging refresh code only for grids that have a base table and pagination; other
        // grids produce no text.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
        {
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasPagination())
            {
                // Grids without infinite scrolling get LoadCount reset to 0 and HasNextPage set to
                // False before the paging subroutine runs; infinite-scrolling grids keep their
                // current values.
                if (!baseGridNode.IsInfiniteScrolling())
                {
                    // The text has no space before "=", so a LoadCount variable "GLoad" produces
                    // "&GLoad= 0".
                    sb.AppendLine("&" + baseGridNode.GetPropertyValueString("LoadCount") + "= 0");
                    sb.AppendLine("&" + baseGridNode.GetPropertyValueString("HasNextPage") + "= False");
                }
                // The UpdatePagingControls subroutine call is emitted for both scrolling modes.
                sb.AppendFormat("\r\nDo {0}", baseGridNode.GetProperty("UpdatePagingControls").Value);
            }
        }

        // Emits one line that refills the multiple-selection item collection from its XML
        // variable, if the grid's selection is a multiple selection.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // A null selection node or any other selection type fails the type test, so nothing is
            // appended.
            if (baseGridNode.GetSelectionNode() is MultipleSelectionNode)
            {
                // With Items "SelItems" and XMLItems "SelXml" this emits
                // "&SelItems.FromXml(&SelXml)", rebuilding the collection from its serialized
                // form.
                sb.AppendFormat("\r\n" + "&{0}.FromXml(&{1})", baseGridNode.GetSelectionNode().GetPropertyValueString("Items"), baseGridNode.GetSelectionNode().GetPropertyValueString("XMLItems"));
            }
        }
    }
}
