/*
 * Builds event source text for a web form by merging code from three places: the layout object's
 * Events part, the LayoutContent nodes, and each grid node. AppendEventCodeFromLayout finds the
 * first parsed event whose trigger matches the event id with an empty condition. It runs that
 * event through BasicParser section extraction, appends the result, and then passes the same id to
 * every grid. AppendDynamicLayoutStandardCode wraps each layout content node's code for an event
 * in start and end marker comments. AppendStartEventGridInitializationCode writes Start-time date
 * assignments and then each grid's initialization. Every method writes into a caller-supplied
 * StringBuilder, so the order of calls sets the order of the emitted code.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Helpers.TypeHandlers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.ObjectEditor;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using Objeto = Artech.Genexus.Common.Objects;
using Parts = Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper.Extensions;
using Artech.Architecture.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The third argument of each VariableDef, ControlDef and MethodDef is the name used in
    // generated code, and it can differ from the id, for example SelectedByDefault maps to
    // GridColumnSelectedByDefault. Method names follow GeneXus event syntax: quoted names for user
    // events, Control.Event for control events and GlobalEvents.Name for global events.
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Session")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [MethodDef("Start", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Predefined, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDefAttribute("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDefAttribute("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
        IVariablesDefinitionGenerator,
        IGetCommands,
        INodeGetDefaultValue,
        IAbstractWebFormGenerator,
        ISelectWebFormGenerator,
        INodeIsVisibleProperty,
        ILanviRaPreview,
        IHTMLFormProcessor,
        IDynamicVariablesGenerator,
        IPopOverGenerator,
        IForm
    {

        // Appends the layout's own code for the event named by methodId, if there is any, and then
        // always appends the grid nodes' code for the same event.
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // Stays null when there is no layout object, when the source is blank, or when no
            // event matches, and in each of those cases nothing from the layout events is
            // appended.
            MethodCode currentEvent = null;

            // When there is no layout object, the whole block is skipped, but the grid step below
            // still runs.
            if (GetLayoutObject() != null)
            {
                // Reads the raw source text of the Events part that belongs to the layout's KB
                // object.
                string eventSource = GetLayoutObject().KBObject.Parts.Get<Parts.EventsPart>().Source;

                if (!string.IsNullOrWhiteSpace(eventSource))
                {
                    // FirstOrDefault means only the first matching event counts, so if several
                    // events share the same unconditional trigger, the later ones are ignored.
                    currentEvent = CodeFragment.GetParsedEventLines(eventSource).FirstOrDefault(
                        delegate (CodeFragment code)
                        {
                            // Fragments that are not MethodCode, for example other parsed lines,
                            // are rejected before their triggers are checked.
                            return code is MethodCode && (code as MethodCode).Triggers.Exists(
                                delegate (AnonymousEventTrigger t)
                                {
                                    // The condition must equal the empty string exactly, so a
                                    // trigger with any condition text is not matched, and neither
                                    // is one whose Condition is null.
                                    return t.Event == methodId && t.Condition == "";
                                });
                        }) as MethodCode;

                    if (currentEvent != null)
                    {
                        AppendUnconditionalEventCodeFromLayout(sb, currentEvent);
                    }
                }
            }
            // Runs outside the layout checks, so grid event code is emitted even when the form has
            // no layout object or the layout has no matching event.
            AppendGridRelatedEventCodeFromLayout(sb, methodId);
        }

        // Each grid from SelectGrids appends in turn to the same builder, so grid code follows the
        // form-level code in the order the grids are returned.
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                gridNode.AppendEventCodeFromLayout(sb, methodId);
            }
        }

        // Turns the matched event back into text, runs a BasicParser over it, and appends whatever
        // data the parser holds after the section calls.
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            BasicParser bp = new BasicParser(currentMethod.ToString());
            // Each call names a start marker and the closing "//-" marker; no return value is
            // kept, so only the parser state read later by GetData affects the output.
            bp.GetSectionContent(new string[] { "//+ If.Grid" }, new string[] { "//-" });
            bp.GetSectionContent(new string[] { "//+ If.Filters" }, new string[] { "//-" });
            bp.GetSectionContent(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
            bp.GetSectionContent(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
            bp.GetSectionContent(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
            // Adds one marker per region the layout offers, so a region named "Top" gives the
            // start marker "//+ Region.Top".
            foreach (string region in GetLayoutObject().AvailableActionsRegions)
            {
                bp.GetSectionContent(new string[] { "//+ Region." + region }, new string[] { "//-" });
            }

            // GetData is read only after all the section calls, so it reflects every marker pair
            // handled above.
            string currentContent = bp.GetData();
            // An empty result appends nothing, not even a blank line.
            if (!string.IsNullOrEmpty(currentContent))
            {
                sb.AppendLine(currentContent);
            }
        }

        // Emits every LayoutContent node's code for eventId, each wrapped in a pair of start and
        // end comment markers that name the layout alias.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            // The XPath ".//LayoutContent" selects matching descendants at any depth under this
            // node, not only direct children.
            foreach (LayoutContentNode node in SelectElements(".//LayoutContent"))
            {
                string layoutContent = node.GetCodeForEvent(eventId);
                // Nodes with no code, or only whitespace, for this event produce no markers at
                // all, which keeps empty blocks out of the output.
                if (string.IsNullOrWhiteSpace(layoutContent))
                {
                    continue;
                }

                // The blank line separates each inherited block from whatever was appended before
                // it.
                sb.AppendLine();
                // The "//+" and "//-" prefixes use the same marker style that the section
                // extraction above looks for, and the layout alias is resolved against the current
                // layout object.
                sb.AppendLine(PluginHelper.FormatMessage("//+ Code inherited form layout {0} start", node.GetLayoutAlias(GetLayoutObject())));
                sb.AppendLine(layoutContent);
                sb.AppendLine(PluginHelper.FormatMessage("//- Code inherited form layout {0} end", node.GetLayoutAlias(GetLayoutObject())));
            }
        }

        // Writes the Start-event initialization: date variable assignments first, then each grid's
        // own initialization code in SelectGrids order.
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            // The date variables are only assigned when IncludesSemanticDateRangeFilter reports
            // such a filter; otherwise only grid code is emitted.
            if (IncludesSemanticDateRangeFilter())
            {
                // Each line is an assignment to "&" plus the name that GetVariableName resolves
                // for the id; if that name is ServerDateVariable, the line reads
                // "&ServerDateVariable = SELDAZOGetCurrentDate.Udp()".
                sb.AppendLine("&" + GetVariableName("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
                sb.AppendLine("&" + GetVariableName("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
            }
            // Runs whether or not the date lines were written, and each grid appends to the same
            // builder after them.
            foreach (BaseGridNode gridNode in SelectGrids())
                gridNode.AppendStartEventInitializationCode(sb);
        }
    }
}
