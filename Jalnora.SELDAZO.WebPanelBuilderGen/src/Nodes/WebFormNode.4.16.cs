/*
 * Builds generated source text for a web form designer node by appending code fragments to a
 * caller-supplied StringBuilder, which is the only state these methods pass between them. Event
 * code is pulled from the layout object's Events part: the method whose header id matches is
 * chosen, its conditional regions are stripped, and then each grid appends its own layout code for
 * the same id. Separately, every layout content node contributes event code wrapped in start and
 * end markers. Start-event code emits server date assignments when a semantic date range filter
 * exists, then each grid's initialization code. Pop-over controls and attribute sections append
 * their own initialization code.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Udm.Framework.Associations;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Architecture.Common.Events;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Expressions;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Attributes;
using LanviRa.Utils.Helpers;
using Artech.Genexus.Common.Parts.WinForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.SDT;
using Artech.Genexus.Common.Helpers.Expressions;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Architecture.Language.Services;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ConversionRules;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the variables, controls and methods this node contributes to the
    // generated object, each with its visibility and generated name. Three variable names carry an
    // {InternalName} placeholder in their generated name. Methods declared as Destination or Event
    // are bound to targets such as global events, control events like
    // K2BT_ConfirmDialog.OnOKClicked, or quoted user events like 'U_StartPage'.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title"
        , InternalNameVisible = false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HtmlOutput, "ConfirmMessage", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.ViewControl, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.ViewControl, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.ViewControl, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.ViewControl, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.ViewControl, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.ViewControl, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.ViewControl, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.ViewControl, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.ViewControl, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HtmlOutput, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.HtmlOutput, "WizardData", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HtmlOutput, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HtmlOutput, "GridStateFilterValue", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.HtmlOutput, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.HtmlOutput, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HtmlOutput, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HtmlOutput, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HtmlOutput, "WizardItemInCollection", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.HtmlOutput, "GridStateKey", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HtmlOutput, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.HtmlOutput, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HtmlOutput, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.HtmlOutput, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HtmlOutput, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.HtmlOutput, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.HtmlOutput, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HtmlOutput, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HtmlOutput, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.HtmlOutput, "GridColumn", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.HtmlOutput, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.HtmlOutput, "ModalEventReturnValues", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HtmlOutput, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.HtmlOutput, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.HtmlOutput, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.HtmlOutput, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HtmlOutput, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HtmlOutput, "PopOverControlsItem", true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HtmlOutput, "PopOverSelectedUrl", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.HtmlOutput, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.HtmlOutput, "AttributeName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.HtmlOutput, "GridConfiguration", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.HtmlOutput, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.HtmlOutput, "GridColumns", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Destination, MethodVisibilityType_Enum.Public, 
        "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Destination, MethodVisibilityType_Enum.Private, 
        "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Destination, MethodVisibilityType_Enum.Private, 
        "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Destination, MethodVisibilityType_Enum.Private, 
        "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, 
        "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Destination, MethodVisibilityType_Enum.Private, 
        "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Destination, MethodVisibilityType_Enum.Public, 
        "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, 
        "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Destination, MethodVisibilityType_Enum.Public, 
        "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, 
        "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, 
        "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Destination, MethodVisibilityType_Enum.Public, 
        "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.HtmlOutput, "ModalEventProgramName", true)]
    [MethodDef("Refresh", MethodType_Enum.Destination, MethodVisibilityType_Enum.Private, 
        "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Destination, MethodVisibilityType_Enum.Public, 
        "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Destination, MethodVisibilityType_Enum.Private, 
        "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Destination, MethodVisibilityType_Enum.Private, 
        "K2BT_ModalWindow.OnClose", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, 
        IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, 
        IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, 
        LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            // Delegates to the shared pop-over helper with this node as the form, so the pop-over
            // code lands at the builder's current position.
            PopOverHelper.AppendPopOverControlsCode(sb, this, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // In XPath terms the leading "//" matches Attributes elements anywhere in the tree,
            // not just below this node as ".//LayoutContent" does. The foreach casts each match to
            // AttributesNode, so a match of another type would throw InvalidCastException.
            foreach (AttributesNode detailedRelatedLevelControlsNode in base.SelectElements("//Attributes"))
            {
                // Sections are appended in the order SelectElements yields them, one
                // initialization block per section.
                AppendAttributesSectionInitializationCode(detailedRelatedLevelControlsNode, sb);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // Without a backing KB object there is no Events part to read, so the form-level step
            // is skipped entirely, but grid code below is still appended.
            if (GetLayoutObject().HasKBObject)
            {
                string layoutEventsCode = GetLayoutObject().KBObject.Parts.Get<EventsPart>().Source;
                // A source that is only whitespace is treated as empty, so nothing is parsed for
                // it.
                if (!string.IsNullOrEmpty(layoutEventsCode.Trim()))
                {
                    // The events source is split into fragments, and the first MethodCode whose
                    // header MethodId equals methodId exactly is taken. The comparison is
                    // case-sensitive string equality. If no fragment matches, the as-cast yields
                    // null.
                    MethodCode eventMethodCode = CodeFragment.GetParsedEventLines(layoutEventsCode)
                        .FirstOrDefault(codeFragment => codeFragment is MethodCode && methodId == (((MethodCode)codeFragment).Header.MethodId)) as MethodCode;
                    // A missing method is not an error; the form simply contributes no layout code
                    // for that event.
                    if (eventMethodCode != null)
                    {
                        AppendUnconditionalEventCodeFromLayout(sb, eventMethodCode);
                    }
                }
            }
            // Grid code always follows the form's own code, so for a given methodId the output
            // order is form first, then each grid in SelectGrids order.
            AppendGridRelatedEventCodeFromLayout(sb, methodId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // Each grid decides for itself whether it has layout code for methodId; this loop only
            // fixes the order.
            foreach (BaseGridNode grid in SelectGrids())
            {
                grid.AppendEventCodeFromLayout(sb, methodId);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // The parser works on the method's raw text, header included.
            BasicParser parser = new BasicParser(currentMethod.RawCode);
            // Each RemoveSentences call pairs a start marker with the closing "//-" marker,
            // dropping blocks that apply only when the form has grids or particular filter
            // combinations. Only code outside all these regions is kept.
            parser.RemoveSentences(new string[]{ "//+ If.Grid" }, new string[]{"//-"});
            parser.RemoveSentences(new string[]{ "//+ If.Filters" }, new string[]{"//-"});
            parser.RemoveSentences(new string[]{ "//+ If.CombinedFilters" }, new string[]{"//-"});
            parser.RemoveSentences(new string[]{ "//+ If.OnlyDetailedFilter" }, new string[]{"//-"});
            parser.RemoveSentences(new string[]{ "//+ If.OnlyGenericFilter" }, new string[]{"//-"});
            // Besides the five fixed markers, one more marker is removed per available actions
            // region of the layout, built by GetConditionalRegionTag, so action-specific blocks
            // are stripped too.
            foreach (string region in GetLayoutObject().AvailableActionsRegions)
            {
                parser.RemoveSentences(new string[]{ GetConditionalRegionTag(region) }, new string[]{"//-"});
            }
            // ParsedText is read only after every removal has been applied.
            string eventSourceWithoutNotCommentedCode = parser.ParsedText;
            // An empty result appends nothing, so a method made only of conditional regions adds
            // no blank line.
            if (!string.IsNullOrEmpty(eventSourceWithoutNotCommentedCode))
            {
                sb.AppendLine(eventSourceWithoutNotCommentedCode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            string layoutEventCode;
            // Only LayoutContent nodes below this node are visited, each contributing its own
            // block for eventId.
            foreach (LayoutContentNode layoutContent in base.SelectElements(".//LayoutContent"))
            {
                // GetEventCode returns an object that is cast to string here; a non-string result
                // would throw InvalidCastException.
                layoutEventCode = (string)GetEventCode(layoutContent, eventId);
                // Whitespace-only code is skipped, so empty layouts add neither code nor markers.
                if (!string.IsNullOrEmpty(layoutEventCode.Trim()))
                {
                    // A blank line keeps the inherited block apart from whatever was appended
                    // before it.
                    sb.AppendLine();
                    // The label joins the layout content's Text directly to this node's Id with no
                    // separator; for example Text "Main" and Id 7 give "Main7". The start and end
                    // lines use the same label, so each block can be matched to its closing
                    // marker.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", string.Concat(layoutContent.Text, ((IDesignerNode)this).Id.ToString())));
                    // The layout code is appended as returned, untrimmed, between the two marker
                    // lines.
                    sb.AppendLine(layoutEventCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", string.Concat(layoutContent.Text, ((IDesignerNode)this).Id.ToString())));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            // The server date and date-time assignments are emitted only when a semantic date
            // range filter is present; otherwise the Start code gets grid initialization alone.
            if (IncludesSemanticDateRangeFilter())
            {
                // The variable name comes from GetVariableName, so if it returns "ServerDate" the
                // emitted line is "&ServerDate = K2BGetCurrentDate.Udp()".
                sb.AppendLine("&" + GetVariableName("ServerDateVariable") + " = K2BGetCurrentDate.Udp()");
                // Same pattern as the line above, but for the date-time variable, assigned from
                // K2BGetCurrentDateTime.Udp().
                sb.AppendLine("&" + GetVariableName("ServerNowVariable") + " = K2BGetCurrentDateTime.Udp()");
            }
            // Grid initialization is appended after the date assignments, one block per grid in
            // SelectGrids order.
            foreach (BaseGridNode grid in SelectGrids())
            {
                grid.AppendInitializationCode(sb);
            }
        }
    }
}
