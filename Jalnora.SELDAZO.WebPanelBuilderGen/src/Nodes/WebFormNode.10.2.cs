/*
 * Part of the WebFormNode class. Its attributes declare the controls, variables and events the
 * generated web panel relies on, and two helpers append text in the generated panel's language to
 * a StringBuilder. InitializeContextualDefaults emits one block per grid whose filters need
 * contextual-default code. Each block builds a fresh transaction context, fills it through
 * ContextualDefault, and stores it under the grid's table name. AppendActionGroupVisibilityUpdates
 * emits a visibility-update call for each action group outside a grid, and it does so only under
 * the KFC generator.
 */
using System;

using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs a key used by the node code with the name of a control, variable or
    // event in the generated panel. Method and variable entries also set a visibility level, and
    // method entries add an event kind.
    [ControlDefAttribute(@"ModalWebComponent", ControlType_Enum.Static, ControlVisibilityType_Enum.Normal, @"K2BT_ModalWindowComponent")]
    [ControlDefAttribute(@"ModalWindow", ControlType_Enum.Static, ControlVisibilityType_Enum.Normal, @"K2BT_ModalWindow")]
    [ControlDefAttribute(@"Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Static, ControlVisibilityType_Enum.Normal, @"Table_LineSeparator_ContextHelp_Container")]
    [ControlDefAttribute(@"ContextHelpUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Normal, @"ContextHelpUserControl")]
    [ControlDefAttribute(@"LineSeparatorUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Normal, @"LineSeparatorUserControl")]
    [ControlDefAttribute(@"PopOverWebComponent", ControlType_Enum.Static, ControlVisibilityType_Enum.Normal, @"PopOver_WC")]
    [ControlDefAttribute(@"PopOverUserControlName", ControlType_Enum.Static, ControlVisibilityType_Enum.Normal, @"PopOver_UC")]
    [ControlDefAttribute(@"PopOverSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Normal, @"PopOver_Section")]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, @"GridColumnSelectedByDefault")]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, @"GridColumn")]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDefAttribute("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
    [VariableDefAttribute("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start")]
    [VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventProgramName")]
    [VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventReturnValues")]
    [MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.IdentityPublic, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.IdentityPublic, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh")]
    [NodeDefinition("WebForm", false, @"WebPanel", InternalNameVisible = false, CaptionProperties = @"Title")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [ControlDefAttribute(@"ConditionalConfirmDialog", ControlType_Enum.Static, ControlVisibilityType_Enum.Normal, @"K2BT_ConfirmDialog")]
    [MethodDef("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.IdentityPublic, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Any, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Any, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.IdentityPublic, "'U_RefreshPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Any, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Any, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Any, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerDateVariable")]
    [VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SavedGridView")]
    [VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemIndex")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardData")]
    [VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerNowVariable")]
    [VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
    [VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
    [VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardMainSDT")]
    [VariableDef("HttpRequest")]
    [VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
    [VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "AttributeName")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
    [VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmMessage")]
    [VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
    [VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
    [VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "FoundColumn")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
    [VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControls")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]
    public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Common.IForm
    {
        // Emits the code that prepares one transaction context for each grid that needs contextual
        // defaults. A grid whose filters need none adds no text, so a form with no such grids
        // leaves the builder unchanged.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeContextualDefaults(StringBuilder sb)
        {
            // Grids are visited in the order SelectGrids yields them, and the emitted blocks
            // follow that same order.
            foreach (var grid in SelectGrids())
            {
                // GetAllFilters is called again further down when the block is filled. Both calls
                // must see the same filters, or the check and the emitted assignments would
                // disagree.
                if (Jalnora.SELDAZO.Common.ContextualDefault.CodeRequired(grid.GetAllFilters()))
                {
                    // The blank line and the comment line keep each grid's block readable in the
                    // generated source. The comment line names the table the block is for.
                    sb.AppendLine();
                    sb.AppendLine($"// Set context for transaction {grid.TableName()}");
                    // Recreating the context at the start of every block stops values set for one
                    // grid from leaking into the context of the next grid.
                    sb.AppendLine($"{TrnContext} = new()");
                    // The caller URL joins the request's script name, a question-mark literal and
                    // the query string. For example, a script name of /app/panel and a query
                    // string of a=1 give /app/panel?a=1.
                    sb.AppendLine($"{TrnContext}.CallerUrl = {HttpRequest}.ScriptName + !\"?\" + {HttpRequest}.QueryString");
                    // Sets the return mode to CallerObject, so the transaction works with the
                    // caller object built here rather than another mode.
                    sb.AppendLine($"{TrnContext}.ReturnMode = SELDAZOTrnReturnMode.CallerObject");
                    // ContextualDefault appends the per-filter assignments that fill the context.
                    // This happens after the header lines, because those assignments build on the
                    // fresh context created above.
                    Jalnora.SELDAZO.Common.ContextualDefault.InitializeTrnContext(grid.GetAllFilters(), KB, sb);
                    // Registering the context comes last, so the stored context already holds the
                    // caller URL, the return mode and every filter value set above.
                    sb.AppendLine($"SELDAZOSetTrnContextByName(!\"{grid.TableName()}\", &TrnContext)");
                }
            }
        }
        // Appends refresh-time calls that recompute the visibility of form-level action groups.
        // Nothing is emitted when the form uses any generator other than KFC.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
        {
            // Only the KFC generator gets these calls. Every other generator returns at once and
            // leaves sbRefresh untouched.
            if (WebFormGenerator != WebFormGenerators_Enum.KFC)
            {
                return;
            }
            // The path .//ActionGroup matches action groups nested at any depth under this node.
            // The filter then drops groups that sit anywhere inside a grid node.
            foreach (var actionGroupNode in SelectElements<ActionGroupNode>(".//ActionGroup")
                .Where(g => !g.IsInsideParentType<BaseGridNode>()))
            {
                // Each remaining group gets one call named after the group. For example, a group
                // whose NodeName is Actions1 produces Do Actions1UpdateVisibility.
                sbRefresh.AppendLine($"Do {actionGroupNode.NodeName()}UpdateVisibility");
            }
        }
    }
}
