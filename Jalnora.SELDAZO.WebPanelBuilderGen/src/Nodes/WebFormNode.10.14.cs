/*
 * Builds generated event source text by appending lines to a StringBuilder that the caller
 * supplies and owns. For the Start event, it may first emit server date and time assignments, then
 * lets each grid add its own start code. Layout-inherited event code is found by event id in the
 * layout object's events part, stripped of its marker-delimited conditional sections and appended,
 * followed by each grid's layout code. When there is no layout object, only the grid portion is
 * produced. A separate path walks LayoutContent elements and wraps each one's non-blank event code
 * in start and end marker comments, so the order of calls decides the order of the output.
 */
using System;
using System.Linq;
using System.Text;
using LanviRa.Utils.Helpers;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Items;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Actions;
using Jalnora.Common.Framework.Selection;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Triggers;
using Jalnora.Common.Helpers.TriggersDesigner;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.WCF;
using Jalnora.Architecture.Common.Proxies;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Helpers.References;
using Jalnora.Architecture.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Helpers.Types;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Types;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop.GeneratorHandling;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Repeater;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.ContextHelp;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Web Form node generator.
    /// Generates code for web forms and grids
	/// </summary>
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]

    [VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("Guid")]

    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("OutFile")]

	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]

	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]

	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]

	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]

	[VariableDef("ActivityLogProperties")]

    [VariableDef("Session")]

    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]

    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]

    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    
    [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]

    [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]

    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]

    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]

    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]

    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]

    [MethodDef("PopOverClearComponent", MethodType_Enum.Event,
        MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]

    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.LocalIUserControl, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.LocalIUserControl, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.LocalIUserControl, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.LocalIUserControl, ControlVisibilityType_Enum.None, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.LocalIUserControl, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.LocalIUserControl, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]

	[ControlDef("PopOverSection", ControlType_Enum.LocalIUserControl, ControlVisibilityType_Enum.None, "PopOver_Section", true)]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.LocalIUserControl, ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.LocalIUserControl, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]

    // Web Form
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IDynamicVariablesGenerator,
        IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, Common.Helpers.PopOver.IPopOverGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IForm
    {
        // Writes the Start event's grid initialization code. The date and time assignments come
        // first, and only when IncludesSemanticDateRangeFilter reports a date-range filter. Every
        // grid's start code follows them, so those assignments always precede grid code in the
        // output.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals")]
        void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            // Search for UltimateFilters and with date or datetime filters to initialize variable
            if (IncludesSemanticDateRangeFilter())
            {
                // For example, if GetVariableName resolves to ServerDateVariable, this emits the
                // line "&ServerDateVariable = SELDAZOGetCurrentDate.Udp()". The "&" prefix marks
                // the name as a variable in the generated language.
                sb.AppendLine("&" + GetVariableName("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
                // Same pattern for the date-time variable. Both assignments are emitted together,
                // never just one of them.
                sb.AppendLine("&" + GetVariableName("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
            }
            
            // Grids append in the order SelectGrids yields them, all into the same builder. If
            // there are no grids, only the date lines (if any) are written.
            foreach (var grid in SelectGrids())
                grid.GenerateStartEventCode(sb);
        }

        // Appends the inherited body of the event whose parsed Id equals methodId, then the
        // grid-related layout code for the same id. Whether or not the layout yields anything, the
        // grid portion is always appended last.
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2141:TransparentMethodsMustNotReferenceCriticalCode")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            /* No Builder layout has been defined, only grid related code is inherited */
            if (GetLayoutObject() == null)
            {
                // Without a layout object, grid code is still contributed. The early return keeps
                // the code below from using the null layout.
                AppendGridRelatedEventCodeFromLayout(sb, methodId);
                return;
            }

            /* Otherwise, inheritance of code is permitted*/
            var eventsPart = GetLayoutObject().Parts.Get<EventsPart>();
            // A layout with no events part contributes nothing of its own, and control falls
            // through to the grid code.
            if (eventsPart != null)
            {
                string eventCode = eventsPart.Source;
                // A blank or whitespace-only events source skips parsing entirely.
                if (!LanviRa.Utils.Helpers.StringHelper.IsWhiteSpace(eventCode.ToString()))
                {
                    // Splits the events source into parsed items so that one event can be picked
                    // out by its id.
                    var parsedEvents = CodeFragment.GetParsedEventLines(eventCode);

                    // Takes the first item whose Id matches. If no item matches, or the match is
                    // not a MethodCode, the "as" cast yields null and no layout body is appended.
                    MethodCode evt = parsedEvents.FirstOrDefault(n => (n.Id == methodId)) as MethodCode;

                    if (evt != null)
                    {
                        // Only the part of the event that survives region stripping is written, so
                        // a layout event made up entirely of conditional sections adds nothing.
                        AppendUnconditionalEventCodeFromLayout(sb, evt);
                    }
                }
            }

            // Runs on every path with a layout object, so grid output always comes after the
            // layout's own event body.
            AppendGridRelatedEventCodeFromLayout(sb, methodId);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // The parser works on the event's text, obtained through an explicit string conversion
            // of the MethodCode. Each RemoveRegion call drops a section that begins at the given
            // start marker and ends at the "//-" marker, leaving the text outside it.
            LanviRa.Utils.Helpers.BasicParser bp = new LanviRa.Utils.Helpers.BasicParser((string)currentMethod);

            // If "Grid"
            bp.RemoveRegion(new[] { "//+ If.Grid" }, new[] { "//-" });
            // If "Filters"
            bp.RemoveRegion(new[] { "//+ If.Filters" }, new[] { "//-" });
            // If Combined Filters (Generic/Detailed)
            bp.RemoveRegion(new[] { "//+ If.CombinedFilters" }, new[] { "//-" });
            // If Detailed Filter
            bp.RemoveRegion(new[] { "//+ If.OnlyDetailedFilter" }, new[] { "//-" });
            // If Generic Filter
            bp.RemoveRegion(new[] { "//+ If.OnlyGenericFilter" }, new[] { "//-" });

            // Each action region start marker the layout declares is also removed up to its "//-"
            // end marker. Trim makes surrounding whitespace in the declared marker irrelevant to
            // matching.
            foreach (string layoutActRegion in GetLayoutObject().AvailableActionsRegions)
            {
                bp.RemoveRegion(new[] { layoutActRegion.Trim() }, new[] { "//-" });
            }

            // Converting the parser back to a string yields the text left after all removals.
            string eventCode = (string)bp;

            // If nothing but whitespace remains, no line is appended, not even a blank one.
            if (LanviRa.Utils.Helpers.StringHelper.IsWhiteSpace(eventCode)) return;
            sb.AppendLine(eventCode);
        }

        // Delegates layout-inherited code to each grid for the given event id. Each grid decides
        // what, if anything, it writes.
        void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            foreach (var grid in this.SelectGrids())
            {
                grid.GenerateEventCodeFromLayout(sb, methodId);
            }
        }
        // Collects event code from every LayoutContent element under this node for the event
        // eventId. Blocks appear in the order the elements are selected.
        void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            // The ".//LayoutContent" path selects LayoutContent elements at any depth below this
            // node, not only direct children.
            foreach (LayoutContentNode lcn in base.SelectElements(".//LayoutContent"))
            {
                // The event code for eventId is converted to a string before testing whether it is
                // blank.
                string eventCode = (string) lcn.GetEventCode(eventId);

                // Elements with no code, or only whitespace, produce no output at all, including
                // no markers.
                if (!LanviRa.Utils.Helpers.StringHelper.IsWhiteSpace(eventCode))
                {
                    // A blank line separates each inherited block from whatever precedes it in the
                    // builder.
                    sb.AppendLine();
                    // For a layout id of L1, the block reads "//+ Code inherited form layout L1
                    // start", then the code, then "//- Code inherited form layout L1 end". It uses
                    // the same "//+" and "//-" bracketing as the region markers handled above.
                    sb.AppendLine("//+ Code inherited form layout " + lcn.LayoutId + " start");
                    sb.AppendLine(eventCode);
                    sb.AppendLine("//- Code inherited form layout " + lcn.LayoutId + " end");
                }
            }
        }
    }
}
