/*
 * Generates event source text for a web form node by appending lines to a shared StringBuilder
 * that the caller owns. One method writes Start-event setup: each grid's own start code, then date
 * or date-time variable assignments when the form has semantic range filters. Another gathers the
 * unconditional code that each nested LayoutContent returns for a given event id and wraps every
 * non-blank block in //+ and //- marker comments. A third takes a method's code, strips every
 * section guarded by an //+ If. marker, and appends what remains. All three only append text, so
 * the order in which callers invoke them sets the order of the generated lines.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Methodology;
using Artech.Common.Helpers;
using Artech.Core.UI.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.NodeDescriptors.Interop;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Properties.Logics;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Properties.Attributes;

using LanviRa.ObjectStructure.BaseClasses.ExportStructure;
using LanviRa.Resources;

using LanviRa.Utils;
using LanviRa.Utils.UI;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Common;
using Jalnora.SELDAZO.Common.Helpers.Common.Details;
using Jalnora.SELDAZO.Common.Helpers.KBParts;
using Jalnora.SELDAZO.Common.Helpers.KBParts.Interactions;
using Jalnora.SELDAZO.Common.Helpers.KBParts.ResourceEmbedder;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverWizard;
using Jalnora.SELDAZO.Common.Select;
using Jalnora.SELDAZO.Common.UI.Generic;
using Jalnora.SELDAZO.Common.UI.Generic.BaseClasses;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicLayouts.ContentDescriptor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.GeneratorListeners;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.KBParts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.KBParts.Search;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Interop.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layouts;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Components;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Components.ColumnWalker;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.EntityView;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Units;
using Jalnora.SELDAZO.WebPanelBuilderGen.Units.Form;
using Jalnora.SELDAZO.WebPanelBuilderGen.Units.VirtualEntity;
using Jalnora.SELDAZO.WebPanelBuilderGen.Units.WebComponent;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Components.IColumns;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Components.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Components.Grid.BaseComponent;
using Jalnora.SELDAZO.Common.Connectors;
using Jalnora.SELDAZO.Common.Wizard;
using Jalnora.SELDAZO.ObjectDesigner.ObjectStructureGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers.KBParts.AllowedEntity;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Headers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.KBParts.TextBlock;
using Jalnora.SELDAZO.WebPanelBuilderGen.Help;
using Jalnora.SELDAZO.ObjectDesigner.UI.UserControls;
using Jalnora.SELDAZO.Common.Instrumentation;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Components.Grid.ComposedComponents.Layers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.KBParts.VirtualEntity;
using Jalnora.SELDAZO.Common.Structure.Variables;
using Jalnora.SELDAZO.ObjectDesigner.ObjectStructureGeneration.Variables;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common.Properties.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Source.Rules;
using Jalnora.SELDAZO.Common.Rules;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Web form root node whose class attributes register the node kind, automatic variables,
    // controls and event methods. Several variable names contain {InternalName}, as in
    // SELDAZOFilterValuesSDT_{InternalName}, so those names vary with the node's internal name.
    // The appender methods below write their results into a StringBuilder passed in by the caller
    // and return nothing.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties="Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.AutomaticPrivate, "Window", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.AutomaticPrivate, "HttpRequest", false)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("Message", VariableVisibilityType_Enum.AutomaticPrivate, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.AutomaticPrivate, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.AutomaticPrivate, "TrnContextAtt", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.AutomaticPrivate, "PopOverControls", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.AutomaticPrivate, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.AutomaticPrivate, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.AutomaticPrivate, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.AutomaticPrivate, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.AutomaticPrivate, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.AutomaticPrivate, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.AutomaticPrivate, "GridColumns", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.AutomaticPrivate, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.AutomaticPrivate, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.AutomaticPrivate, "WizardItemInCollection", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.AutomaticPrivate, "ConfirmationRequired", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.AutomaticPrivate, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.AutomaticPrivate, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.AutomaticPrivate, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.AutomaticPrivate, "GridStateFilterValue", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.AutomaticPrivate, "WizardMainSDT", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.AutomaticPublic, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.AutomaticPrivate, "WizardData", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.AutomaticPublic, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.AutomaticPublic, "ActivityListItem", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.AutomaticPrivate, "WizardStepCompleted", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.AutomaticPrivate, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.AutomaticPrivate, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.AutomaticPrivate, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.AutomaticPublic, "ConfirmationSubId", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.AutomaticPublic, "MultiRowCurrentIndex", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.AutomaticPrivate, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.AutomaticPrivate, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.AutomaticPrivate, "ModalEventProgramName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.AutomaticPrivate, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.AutomaticPrivate, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.AutomaticPrivate, "GridColumn", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.AutomaticPrivate, "MultipleFilterItem_{InternalName}", true)]

    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.AutomaticPublic, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.AutomaticPrivate, "ControlsListItem", true)]

    [VariableDef("InCollection", VariableVisibilityType_Enum.AutomaticPublic, "InCollection", true)]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.AutomaticPublic, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.AutomaticPrivate, "LineSeparatorControlsListItem", true)]

    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.AutomaticPublic, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Normal, ControlVisibilityType_Enum.AutomaticPublic, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.AutomaticPublic, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Normal, ControlVisibilityType_Enum.AutomaticPublic, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Normal, ControlVisibilityType_Enum.AutomaticPublic, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.AutomaticPublic, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.AutomaticPublic, "PopOver_Section", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.AutomaticPublic, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.AutomaticPublic, "ContextHelpUserControl", true)]

    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("Start", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Internal, "Refresh", false)]

    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.EventUserDefinedInternal, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]

    [MethodDef("ConfirmNo", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]

    [MethodDef("ConfirmDialogOK", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventStandardInternal, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("OpenPage", MethodType_Enum.EventUserDefinedInternal, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.EventUserDefinedInternal, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.EventUserDefinedInternal, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        // Appends Start-event setup to sb: first every grid's own start code, then the server date
        // and date-time assignments. The two date lines are independent, so a form with both kinds
        // of range filter gets both, and a form with neither gets only grid code.
        void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            // Grids are visited in the order SelectGrids yields them, so each grid's block appears
            // in the output in that order. With no grids, the loop adds nothing.
            foreach(BaseGridNode grid in SelectGrids())
            {
                // Each grid writes directly into the same builder, so its text lands between the
                // previous grid's text and whatever follows.
                grid.GenerateStartEventCode(sb);
            }
            // Runs only when the form includes a semantic date range filter, so the date variable
            // is assigned only for forms that need it.
            if (IncludesSemanticDateRangeFilter())
            {
                // Builds a line such as "&ServerDateVariable = SELDAZOGetCurrentDate.Udp()". The
                // variable name is read from the node's "ServerDateVariable" property, not
                // hard-coded.
                sb.AppendLine(String.Concat("&", base.GetProperty<string>("ServerDateVariable"), " = SELDAZOGetCurrentDate.Udp()"));
            }
            // Date-time counterpart of the check above, tested separately so it does not depend on
            // the date filter.
            if (IncludesSemanticDateTimeRangeFilter())
            {
                // For example, if the ServerNowVariable property holds "Now", the generated line
                // is "&Now = SELDAZOGetCurrentDateTime.Udp()". The & prefix marks the value as a
                // variable reference in the generated code.
                sb.AppendLine(String.Concat("&", base.GetProperty<string>("ServerNowVariable"), " = SELDAZOGetCurrentDateTime.Udp()"));
            }
        }

        // Collects, for one event id, the code each LayoutContent node contributes unconditionally
        // and appends it to sb. Each block is wrapped in a start and end marker naming its layout
        // content, so the generated source shows where inherited code begins and ends. Blocks that
        // are empty or only whitespace add nothing, not even the markers.
        void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            // The path .//LayoutContent reads, in XPath terms, as descendant LayoutContent
            // elements at any depth below this node. This lets nested layout contents contribute
            // as well.
            foreach (LayoutContentNode layoutContent in SelectElements(".//LayoutContent"))
            {
                // The event id passed by the caller selects which event's code each layout content
                // returns.
                string initializationLogic = layoutContent.GetLayoutUnconditionalEventCode(eventId);
                // The check is made on the trimmed text, so a block made only of spaces or line
                // breaks is treated as empty and skipped. The untrimmed text is what gets
                // appended.
                if (!String.IsNullOrEmpty(initializationLogic.Trim()))
                {
                    // Adds a blank line before each inherited block to separate it from the
                    // preceding output.
                    sb.AppendLine();
                    // For a layout content named Header, this writes "//+ Code inherited form
                    // layout Header start". Only the {0} placeholder appears in the format string,
                    // so only the content's name is shown.
                    sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.GetPropertyValue(LayoutContentNode.Properties.Name), GetPropertyValue(Properties.LAYOUT.Name)));
                    // Append adds no line break of its own. The end marker that follows starts on
                    // a new line only if the inherited text already ends with one.
                    sb.Append(initializationLogic);
                    // Closing marker that pairs with the start marker above, again naming only the
                    // layout content.
                    sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.GetPropertyValue(LayoutContentNode.Properties.Name), GetPropertyValue(Properties.LAYOUT.Name)));
                }
            }
        }
        // Appends the part of currentMethod's code that sits outside every conditional section. It
        // passes the full method text to a BasicParser, asks it to remove each region that opens
        // with an //+ If.<name> marker and closes at //-, and writes out what remains. The
        // inherited-code markers from AppendDynamicLayoutStandardCode begin with "//+ Code", not
        // "//+ If.", so they do not match any of these removal markers.
        void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // The parser works on a copy of the method's code taken here. Every removal call below
            // changes that parser's text before Parse produces the result.
            BasicParser actionsParser = new BasicParser(currentMethod.GetCode());
            // The five fixed sections are removed first: grid, filters, combined filters,
            // detailed-only filter and generic-only filter. All of them close at the same //-
            // marker.
            actionsParser.RemoveSectionsFromTo("//+ If.Grid", "//-");
            actionsParser.RemoveSectionsFromTo("//+ If.Filters", "//-");
            actionsParser.RemoveSectionsFromTo("//+ If.CombinedFilters", "//-");
            actionsParser.RemoveSectionsFromTo("//+ If.OnlyDetailedFilter", "//-");
            actionsParser.RemoveSectionsFromTo("//+ If.OnlyGenericFilter", "//-");
            // The action region names come from the layout object, so the set of removed sections
            // depends on the layout in use and is not fixed in this code.
            foreach (var actionRegion in this.GetLayoutObject().AvailableActionsRegions)
            {
                // For example, a region named Insert leads to removing sections that open with
                // "//+ If.Insert" and close at //-.
                actionsParser.RemoveSectionsFromTo("//+ If." + actionRegion, "//-");
            }
            // Parse returns the text left after all the removals, and that text becomes the
            // unconditional code.
            string sActions = actionsParser.Parse();
            // Unlike the check in AppendDynamicLayoutStandardCode, this one does not trim. Text
            // made only of whitespace is therefore still appended.
            if (!String.IsNullOrEmpty(sActions))
            {
                // AppendLine ends the appended code with a line break, so whatever the caller
                // writes next starts on its own line.
                sb.AppendLine(sActions);
            }
        }
    }
}
