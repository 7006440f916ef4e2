/*
 * Builds generated event source text for a web form node by appending to a StringBuilder that the
 * caller owns and later reads. One helper feeds a method's event code through a BasicParser with a
 * series of "//+ If.X" … "//-" marker pairs and appends whatever text is left. Another appends
 * each descendant layout's code for a given event id, wrapped in start and end marker lines. A
 * third appends grid initialization code, first adding two server date assignments when a semantic
 * date range filter is present. None of the helpers returns a value; their only output is what
 * they append to the builder.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ColumnDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.Localization;
using Jalnora.SELDAZO.ObjectDesigner.Common.Validations;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.DesignerNodeDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridClasses;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Utils;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using static Jalnora.SELDAZO.ObjectDesigner.Utils.GenerationHelper;
using System.Runtime.CompilerServices;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys GetVariableName uses below, ServerDateVariable and ServerNowVariable, are declared
    // in these attributes, each with a generated name. Some generated names contain an
    // {InternalName} token, and other attributes declare controls and methods the same way.
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDefAttribute("Session")]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("Guid")]
    [VariableDefAttribute("OutFile")]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [ControlDefAttribute("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [ControlDefAttribute("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.MetodoInterno, MethodVisibilityType_Enum.NotUserAccesible, "'U_WizardConfirm'", true)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [MethodDefAttribute("OpenPage", MethodType_Enum.MetodoInterno, MethodVisibilityType_Enum.NotUserAccesible, "'U_OpenPage'", false)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [MethodDefAttribute("Refresh", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [MethodDefAttribute("StartPage", MethodType_Enum.MetodoInterno, MethodVisibilityType_Enum.NotUserAccesible, "'U_StartPage'", false)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.MetodoInterno, MethodVisibilityType_Enum.NotUserAccesible, "'U_RefreshPage'", false)]
    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [MethodDefAttribute("Start", MethodType_Enum.CampoDummy, MethodVisibilityType_Enum.Private, "Start", false)]
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Appends the event code of currentMethod after running it through SelectCodeBetween with
        // one marker pair at a time. The result comes from the parser's ParsedText, read once
        // after the last call.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // The parser is built from the EventCode string, so currentMethod.EventCode itself is
            // never changed. Only the parser's text is worked on.
            BasicParser eventCode = new BasicParser(currentMethod.EventCode);
            // These five fixed pairs run first, in this order, on the same parser instance: Grid,
            // Filters, CombinedFilters, OnlyDetailedFilter and OnlyGenericFilter. Every pair ends
            // with the bare "//-" marker.
            eventCode.SelectCodeBetween(new string[] { "//+ If.Grid" }, new string[] { "//-" });
            eventCode.SelectCodeBetween(new string[] { "//+ If.Filters" }, new string[] { "//-" });
            eventCode.SelectCodeBetween(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
            eventCode.SelectCodeBetween(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
            eventCode.SelectCodeBetween(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
            // The layout supplies further region names, and each becomes a start marker by
            // prefixing "//+ If.". For example, a region named Export gives "//+ If.Export". If
            // AvailableActionsRegions is empty, only the five fixed pairs above are applied.
            foreach (string eventargumentregion in GetLayoutObject().AvailableActionsRegions)
            {
                eventCode.SelectCodeBetween(new string[] { "//+ If." + eventargumentregion }, new string[] { "//-" });
            }
            string typedEventCode = eventCode.ParsedText;
            // An empty or whitespace-only result appends nothing at all, not even a blank line.
            // Any other text is added with a trailing newline.
            if (!String.IsNullOrWhiteSpace(typedEventCode))
            {
                sb.AppendLine(typedEventCode);
            }
        }

        // Collects the code that each LayoutContent element below this node provides for eventId.
        // It visits them in the order SelectElements returns them and appends one marked block per
        // layout.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {            
            foreach (LayoutContentNode layout in this.SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                // Layouts with no code, or only whitespace, for this event are skipped entirely.
                // They add no blank line and no markers.
                string codeEvent = layout.GetLayoutEventCode(eventId);
                if (String.IsNullOrWhiteSpace(codeEvent))
                    continue;
                // The blank line keeps each inherited block apart from whatever the builder
                // already holds. The two marker lines carry the layout's InternalName. For
                // example, a layout named Main produces "//+ Code inherited form layout Main
                // start" and "//- Code inherited form layout Main end" around its code.
                sb.AppendLine();
                sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layout.InternalName));
                sb.AppendLine(codeEvent);
                sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layout.InternalName));
            }
        }

        // Appends the grid setup text. When IncludesSemanticDateRangeFilter is true, it first
        // appends two assignments that capture the server's current date and date-time. After that
        // it adds each grid's code in the order SelectGrids yields the grids.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            if (IncludesSemanticDateRangeFilter())
            {
                // The variable name comes from GetVariableName with the attribute key and is
                // prefixed with "&". If that call returns ServerDateVariable, the emitted line
                // reads "&ServerDateVariable = SELDAZOGetCurrentDate.Udp()". The next line follows
                // the same pattern for the date-time value.
                sb.AppendLine("&" + GetVariableName("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
                sb.AppendLine("&" + GetVariableName("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
            }
            // The grids are walked through an explicit enumerator. Each grid goes to
            // AppendGridCode together with the same builder, so grid code lands after the date
            // lines. With no grids, only the date lines, if any, are appended.
            IEnumerator<BaseGridNode> gridsCollection = SelectGrids().GetEnumerator();
            while (gridsCollection.MoveNext())
            {
                AppendGridCode(gridsCollection.Current, sb);
            }
        }
    }
}
