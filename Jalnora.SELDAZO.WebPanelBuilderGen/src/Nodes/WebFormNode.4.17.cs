/*
 * Builds pieces of generated event source code for the web form node by appending text to a
 * caller-supplied StringBuilder. Each helper selects child nodes (attribute sections, grids or
 * layout contents) and either appends text itself or hands each node, with the same builder, to an
 * overload that takes that node. Event code taken from the layout is looked up by method id, has
 * its marked regions run through a parser, and is followed by grid-related code for that id. The
 * Start helper writes the server date and time assignments before the per-grid initialization. The
 * only state the helpers share is the builder, so the caller's call order decides the order of the
 * generated lines.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Data;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Preview;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Connections;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Design;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.WWObjects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WinForm;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Architecture.Common.Objects.Metadata;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Types;
using Jalnora.Common.Helpers.Cryptography;
using Jalnora.Architecture.Common.Helpers;

using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.WorkWithSteps;
using Jalnora.SELDAZO.RestServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Components;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicLayout;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Bootstrap;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the variables, events, commands and controls this node contributes to
    // the generated object. The first argument of each VariableDef is the id and Name is the
    // generated name, and the two can differ: StepCompleted is named WizardStepCompleted,
    // SelectedByDefault is named GridColumnSelectedByDefault, and ContextualHelpControlsList is
    // named ControlsList. Some Names also embed the {InternalName} token, such as
    // MultipleFilterItem_{InternalName}. A few VariableDefs, such as Session, Guid and OutFile,
    // give only an id.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, Name = "PopOverSelectedUrl", GenerateAccessMethod = true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, Name = "CurrentColumn", GenerateAccessMethod = true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, Name = "AttributeName", GenerateAccessMethod = true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, Name = "GridConfiguration", GenerateAccessMethod = true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, Name = "FoundColumn", GenerateAccessMethod = true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, Name = "ConfirmMessage", GenerateAccessMethod = true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, Name = "ServerNowVariable", GenerateAccessMethod = true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, Name = "WizardData", GenerateAccessMethod = true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, Name = "ServerDateVariable", GenerateAccessMethod = true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Instance, Name = "GridState", GenerateAccessMethod = true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, Name = "GridStateFilterValue", GenerateAccessMethod = true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, Name = "WizardStepCompleted", GenerateAccessMethod = true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, Name = "SavedGridView", GenerateAccessMethod = true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, Name = "WizardItemIndex", GenerateAccessMethod = true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, Name = "WizardMainSDT", GenerateAccessMethod = true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, Name = "WizardItemInCollection", GenerateAccessMethod = true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, Name = "GridStateKey", GenerateAccessMethod = true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, Name = "LineSeparatorControlsListItem", GenerateAccessMethod = true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, Name = "HttpRequest", GenerateAccessMethod = false)]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Instance, Name = "LineSeparatorControlsList", GenerateAccessMethod = true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Instance, Name = "ControlsList", GenerateAccessMethod = true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, Name = "ControlsListItem", GenerateAccessMethod = true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Instance, Name = "MultiRowCurrentIndex", GenerateAccessMethod = true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, Name = "TrnContext", GenerateAccessMethod = false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, Name = "TrnContextAtt", GenerateAccessMethod = false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, Name = "Message", GenerateAccessMethod = false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Instance, Name = "InCollection", GenerateAccessMethod = true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, Name = "Window", GenerateAccessMethod = false)]
    [VariableDef("ActivityLogProperty")]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, Name = "ConfirmationRequired", GenerateAccessMethod = true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Instance, Name = "ActivityListItem", GenerateAccessMethod = true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Instance, Name = "ConfirmationSubId", GenerateAccessMethod = true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, Name = "GridColumnSelectedByDefault", GenerateAccessMethod = true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, Name = "GridColumn", GenerateAccessMethod = true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, Name = "GridColumns", GenerateAccessMethod = true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Instance, Name = "ActivityList", GenerateAccessMethod = true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, Name = "ModalWindowOrigin", GenerateAccessMethod = true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, Name = "ModalEventReturnValues", GenerateAccessMethod = true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, Name = "ModalEventProgramName", GenerateAccessMethod = true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, Name = "MultipleFilterItem_{InternalName}", GenerateAccessMethod = true)] 
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, Name = "SELDAZOFilterValuesSDT_{InternalName}", GenerateAccessMethod = true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, Name = "SELDAZOFilterValuesSDTItem_{InternalName}", GenerateAccessMethod = true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, Name = "ColumnTitle", GenerateAccessMethod = true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, Name = "PopOverControls", GenerateAccessMethod = true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, Name = "PopOverControlsItem", GenerateAccessMethod = true)]

    [VariableDef("Session")]

    [VariableDef("Guid")]
    [VariableDef("OutFile")]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", GenerateBeforeDo = true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", GenerateBeforeDo = true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", GenerateBeforeDo = true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", GenerateBeforeDo = true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Command, MethodVisibilityType_Enum.Instance, "'U_WizardConfirm'", GenerateBeforeDo = true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", GenerateBeforeDo = true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", GenerateBeforeDo = true)]
    [MethodDef("RefreshPage", MethodType_Enum.Command, MethodVisibilityType_Enum.Instance, "'U_RefreshPage'", GenerateBeforeDo = false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", GenerateBeforeDo = true)]
    [MethodDef("OpenPage", MethodType_Enum.Command, MethodVisibilityType_Enum.Instance, "'U_OpenPage'", GenerateBeforeDo = false)]
    [MethodDef("StartPage", MethodType_Enum.Command, MethodVisibilityType_Enum.Instance, "'U_StartPage'", GenerateBeforeDo = false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", GenerateBeforeDo = true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", GenerateBeforeDo = false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", GenerateBeforeDo = true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", GenerateBeforeDo = false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", GenerateBeforeDo = true)]
    

    [ControlDef("PopOverSection", ControlType_Enum.ActualControl, ControlVisibilityType_Enum.Shared, "PopOver_Section", GenerateObject = true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.ActualControl, ControlVisibilityType_Enum.Shared, "PopOver_UC", GenerateObject = true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.ActualControl, ControlVisibilityType_Enum.Shared, "PopOver_WC", GenerateObject = true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ActualControl, ControlVisibilityType_Enum.Shared, "Table_LineSeparator_ContextHelp_Container", GenerateObject = true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.ActualControl, ControlVisibilityType_Enum.Shared, "K2BT_ConfirmDialog", GenerateObject = true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.ActualControl, ControlVisibilityType_Enum.Shared, "LineSeparatorUserControl", GenerateObject = true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.ActualControl, ControlVisibilityType_Enum.Shared, "ContextHelpUserControl", GenerateObject = true)]
    [ControlDef("ModalWindow", ControlType_Enum.ActualControl, ControlVisibilityType_Enum.Shared, "K2BT_ModalWindow", GenerateObject = true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.ActualControl, ControlVisibilityType_Enum.Shared, "K2BT_ModalWindowComponent", GenerateObject = true)]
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

        // NoInlining keeps this method, like every helper here, from being inlined by the JIT, so
        // it always runs as its own stack frame.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // Unlike the ".//LayoutContent" query in AppendDynamicLayoutStandardCode, this path
            // has no leading dot. Each AttributesNode found appends its code to the same builder,
            // in the order SelectElements returns the nodes. If none are found, nothing is
            // written.
            foreach (AttributesNode attributesNode in base.SelectElements("//Attributes"))
            {
                AppendAttributesSectionInitializationCode(attributesNode, sb);
            }
        }

        // Appends the layout's code for the event identified by methodId, then the grid-related
        // code for the same id. The layout part is skipped when there is no layout object or no
        // layout event text. The grid part is appended in every case.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            if (this.GetLayoutObject() != null)
            {
                // The layout events come back as one block of text, which is parsed into fragments
                // below. A null, empty or whitespace-only result skips the parse entirely.
                string layoutEvents = this.GetLayoutEvents();
                if (!String.IsNullOrWhiteSpace(layoutEvents))
                {
                    // Takes the first fragment whose FragmentId matches methodId under
                    // EqualsIgnoreCase, so an id of "Start" would match a fragment "START". If the
                    // match is not a MethodCode, the "as" cast gives null and the case is handled
                    // like no match at all.
                    MethodCode mHandleCtrlClick = CodeFragment.GetParsedEventLines(layoutEvents).FirstOrDefault((codeFragment) => codeFragment.FragmentId.EqualsIgnoreCase(methodId)) as MethodCode;

                    if (mHandleCtrlClick != null)
                    {
                        // This call relies on GetLayoutObject being non-null, which the check
                        // above guarantees on this path.
                        this.AppendUnconditionalEventCodeFromLayout(sb, mHandleCtrlClick);
                    }
                }
            }
            // This sits outside the layout check, so grid event code is still emitted for forms
            // without a layout object.
            this.AppendGridRelatedEventCodeFromLayout(sb, methodId);
        }

        // Hands each grid returned by SelectGrids to the overload that takes a grid node. The grid
        // output follows the order SelectGrids returns, and no grids means nothing is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            foreach (BaseGridNode grid in this.SelectGrids())
            {
                this.AppendGridRelatedEventCodeFromLayout(grid, sb, methodId);
            }
        }

        // Passes the full body of the matched layout method through a BasicParser. Each
        // ExtractBlock call receives a "//+ If.<name>" start marker and the "//-" end marker. What
        // remains in the parser after these calls is appended.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // The parser works on its own copy of the body text, so the MethodCode fragment itself
            // is only read here.
            BasicParser parser = new BasicParser(currentMethod.GetFullBody());

            // The three filter regions (CombinedFilters, OnlyDetailedFilter and OnlyGenericFilter)
            // are each handled with a separate call, before the action regions.
            parser.ExtractBlock(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
            parser.ExtractBlock(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
            parser.ExtractBlock(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });

            // GetLayoutObject is called again without a null check. The region names come from the
            // layout's AvailableActionsRegions, so an action region named "Insert" would use the
            // start marker "//+ If.Insert".
            foreach (string actionRegion in GetLayoutObject().AvailableActionsRegions)
            {
                parser.ExtractBlock(new string[] { "//+ If." + actionRegion }, new string[] { "//-" });
            }

            // The Grid and Filters regions are processed last, after the filter-specific and
            // action regions.
            parser.ExtractBlock(new string[] { "//+ If.Grid" }, new string[] { "//-" });
            parser.ExtractBlock(new string[] { "//+ If.Filters" }, new string[] { "//-" });

            // The parser is read after all ExtractBlock calls so that the appended text reflects
            // every one of them.
            string fullBody = parser.GetFullBody();

            // If the parser leaves a null, empty or whitespace-only body, nothing is written, not
            // even an empty line.
            if (!String.IsNullOrWhiteSpace(fullBody))
            {
                sb.AppendLine(fullBody);
            }
        }

        // Collects, for every LayoutContent below this node, the code that content defines for
        // eventId under the "Recurso" definition. Each piece is wrapped in start and end marker
        // comments that carry the full name of the content's dynamic layout container.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            // The leading dot in ".//LayoutContent" differs from the "//Attributes" query above.
            // Each matching content is handled in turn, so blocks from several layouts are
            // appended one after another.
            foreach (LayoutContentNode content in SelectElements<LayoutContentNode>(".//LayoutContent"))
            {
                // A content that has no code for this event yields a null or whitespace-only
                // value. That content adds neither markers nor a blank line.
                var eventCode = content.GetObjectByDefinition<InternalEventDefNode>("Recurso", eventId);
                if (!string.IsNullOrWhiteSpace(eventCode))
                {
                    // The blank line keeps each inherited block apart from whatever the builder
                    // already holds.
                    sb.AppendLine();
                    // The start and end lines both use the container's full name, so each block in
                    // the output can be matched back to the layout that contributed it.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", content.GetDynamicLayoutContainer().GetFullName()));
                    sb.AppendLine(eventCode);
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", content.GetDynamicLayoutContainer().GetFullName()));
                }
            }
        }

        // Emits the Start event assignments for the server date and time, then each grid's
        // initialization code. The emitted lines use the generated language's "&name =
        // Procedure.Udp()" syntax, and the variable names come from GetVariableName with the ids
        // declared on the class.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            // The server date variable is assigned only when IncludesSemanticDateRangeFilter
            // reports such a filter. In every other case this line is absent.
            if (this.IncludesSemanticDateRangeFilter())
            {
                sb.AppendLine("&" + this.GetVariableName("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
                
            }
            // This assignment has no condition, so the server date-time variable is set in every
            // generated Start event. It is written before any grid code, so grid initialization
            // that follows can already use the variable.
            sb.AppendLine("&" + this.GetVariableName("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
                            
            // The per-grid overload receives the same builder. Each grid's code therefore follows
            // the date and time lines, in the order returned by SelectGrids.
            foreach (BaseGridNode grid in this.SelectGrids())
            {
                this.AppendStartEventGridInitializationCode(grid, sb);
            }
        }
    }
}
