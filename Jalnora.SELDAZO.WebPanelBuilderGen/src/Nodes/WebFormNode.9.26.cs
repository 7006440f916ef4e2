/*
 * Builds the event source text of a generated web form by combining code blocks from a layout
 * method template with per-grid context. Marked blocks in the template (grid, filter,
 * filter-layout and actions-region sections) are expanded once for each grid that qualifies,
 * through GetParsedEventCodeFromContainer. Everything outside those markers is copied once as it
 * stands. Layout contents found under the node add their expanded code for a given event id,
 * framed by inherited-code messages. The Start event gets optional server date assignments plus
 * each grid's own start code. Every method here appends into a StringBuilder supplied by the
 * caller and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.SDTs;
using Jalnora.SELDAZO.Common.Helpers.XmlSerializeWrapper;
using Jalnora.SELDAZO.Common.Helpers.XmlSerializeWrapper.WebComponentEntities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using GeneXus.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes register the node as "WebForm", with its caption taken from the Title
    // property. They declare the variables, methods and controls the node adds to the generated
    // object: each gives a key used inside the node, a visibility and a generated name, and some
    // generated names contain an {InternalName} token. Keys such as "ServerDateVariable" are what
    // GetVariableName receives later in this file.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Structured, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Protected, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Structured, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Structured, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Structured, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// Gets the layout content portion of the layout events which we expect to see in each layout. This is the part of the sections that contains the
        /// condiering of Standard/Multirow filters and events (Grid.Load, Grid.OnLineValID,... )
        /// </summary>
        /// <param name="sb">The code is genearted in this code builder.</param>
        /// <param name="currentMethod">The method for which the content is generated.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // Both marker searches run over the full text of currentMethod. gridPart and
            // filterPart hold the array of blocks found between their opening marker and the next
            // "//-". Each block is later parsed once per grid, not once overall.
            IEnumerable<BaseGridNode> grids;
            string[] gridPart;
            string[] filterPart;
            filterPart = new BasicParser(currentMethod.ToString()).GetBetweenLimits(new string[] { "//+ If.Filters" }, new string[] { "//-" });

            gridPart = new BasicParser(currentMethod.ToString()).GetBetweenLimits(new string[] { "//+ If.Grid" }, new string[] { "//-" });

            // With no grids, nothing is appended, so the marked blocks of the template produce no
            // output from this method; the unmarked remainder is emitted by
            // AppendUnconditionalEventCodeFromLayout instead.
            grids = this.SelectGrids();
            if (!grids.IsEmpty())
            {
                // Example: with two grids and one If.Grid block, that block is appended twice,
                // each copy parsed by GetParsedEventCodeFromContainer against its own grid.
                foreach (var grid in grids)
                {
                    foreach (string gridEvent in gridPart)
                    {
                        sb.AppendLine(this.GetParsedEventCodeFromContainer(grid, gridEvent));
                    }
                    // A grid without a FiltersNode child gets neither the If.Filters blocks nor a
                    // layout block, but the actions section below still runs for it.
                    FiltersNode filtersNode = grid.GetChildByType<FiltersNode>();
                    if (filtersNode != null)
                    {
                        // The If.Filters blocks depend only on WantsSafeFilters, independently of
                        // the layout switch that follows.
                        if (filtersNode.WantsSafeFilters)
                        {
                            foreach (string gridEvent in filterPart)
                            {
                                sb.AppendLine(GetParsedEventCodeFromContainer(grid, gridEvent));
                            }
                        }
                        // The layout block is chosen by FiltersLayout from four named template
                        // blocks; a layout value outside these four cases matches nothing and adds
                        // no code. Example: FiltersInDialog looks up the CombinedFilters block and
                        // appends it once for this grid.
                        if (grid.IsFilterSupportedGrid())
                        {
                            string eventCode;
                            FilterLayoutEnum layout = filtersNode.FiltersLayout;
                            switch (layout)
                            {
                                case FilterLayoutEnum.FiltersInDialog:
                                    eventCode = (string)EventsCodeFinder.FindParsedEventCode("CombinedFilters", currentMethod.ToString());
                                    sb.AppendLine(GetParsedEventCodeFromContainer(grid, eventCode));
                                    break;
                                case FilterLayoutEnum.InGlobalSectionOnlyGenericFilter:
                                    eventCode = (string)EventsCodeFinder.FindParsedEventCode("OnlyGenericFilter", currentMethod.ToString());
                                    sb.AppendLine(GetParsedEventCodeFromContainer(grid, eventCode));
                                    break;
                                case FilterLayoutEnum.InGlobalSectionOnlyDetailedFilters:
                                    eventCode = (string)EventsCodeFinder.FindParsedEventCode("OnlyDetailedFilter", currentMethod.ToString());
                                    sb.AppendLine(GetParsedEventCodeFromContainer(grid, eventCode));
                                    break;
                                // The event name "OnlyOffSectionFilter" is among the blocks
                                // removed in AppendUnconditionalEventCodeFromLayout, so its text
                                // appears only here, once per grid.
                                case FilterLayoutEnum.InSideSection:
                                    eventCode = (string)EventsCodeFinder.FindParsedEventCode("OnlyOffSectionFilter", currentMethod.ToString());
                                    sb.AppendLine(GetParsedEventCodeFromContainer(grid, eventCode));
                                    break;
                            }
                        }
                    }

                    // Actions are emitted per region: a region's block is appended only if this
                    // grid has at least one action positioned there. A grid with actions in just
                    // one of three available regions therefore yields one block.
                    ActionsNode actionsNode = (ActionsNode)grid.GetChildByType<ActionsNode>();
                    if (actionsNode != null)
                    {
                        foreach (string regionName in this.GetLayoutObject().AvailableActionsRegions)
                        {
                            if (!actionsNode.GetActionsWithPosition(regionName).Any())
                                continue;

                            string eventCode;
                            // The region name itself is the key looked up in the template, so only
                            // template blocks named after an available region are reached here.
                            eventCode = (string)EventsCodeFinder.FindParsedEventCode(regionName, currentMethod.ToString());

                            sb.AppendLine(GetParsedEventCodeFromContainer(grid, eventCode));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the layout content portion of the layout events that remains once the grid, filter and actions region sections are removed.
        /// </summary>
        /// <param name="sb">The code is genearted in this code builder.</param>
        /// <param name="currentMethod">The method for which the content is generated.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // A single parser instance is used so the removals accumulate. The result is the
            // template minus every block that AppendGridRelatedEventCodeFromLayout expands per
            // grid, with the marker lines removed as well.
            BasicParser parser = new BasicParser(((string)currentMethod.ToString()));

            /*Remove the parts of the section about filters. They have been already been considerated by now.*/
            parser.RemoveBetweenLimitsIncluding(new string[] { "//+ If.Grid" }, new string[] { "//-" });
            parser.RemoveBetweenLimitsIncluding(new string[] { "//+ If.Filters" }, new string[] { "//-" });
            // All four filter-layout blocks are dropped whatever layout any grid uses, because the
            // chosen one is already emitted per grid. Leaving them in would repeat their text once
            // more, without being parsed against any grid.
            parser.RemoveBetweenLimitsIncluding(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
            parser.RemoveBetweenLimitsIncluding(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
            parser.RemoveBetweenLimitsIncluding(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
            parser.RemoveBetweenLimitsIncluding(new string[] { "//+ If.OnlyOffSectionFilter" }, new string[] { "//-" });
            // Region blocks are located by LayoutNode.CONTENT_PREFIX followed by the region name.
            // They are removed for every available region, whether or not any grid has actions
            // there.
            foreach (string regionName in this.GetLayoutObject().AvailableActionsRegions)
            {
                parser.RemoveBetweenLimitsIncluding(new string[] { LayoutNode.CONTENT_PREFIX + regionName }, new string[] { "//-" });
            }

            string payload = parser.GetString();
            // An empty remainder adds nothing, not even a blank line.
            if (!String.IsNullOrEmpty(payload))
            {
                sb.AppendLine(payload);
            }
        }

        // Gathers code for eventId from each LayoutContent node returned by the ".//LayoutContent"
        // query on this node. Each non-blank result is appended between start and end messages
        // that carry the content's FullLink and this object's full name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            foreach (LayoutContentNode layoutContent in this.SelectElements(".//LayoutContent"))
            {
                string payload;
                payload = (string)layoutContent.GetExpandedCodeEx(eventId);
                // Null, empty or whitespace-only expansions are skipped, so a content with no code
                // for this event leaves no start or end messages in the output.
                if (string.IsNullOrWhiteSpace(payload))
                {
                    continue;
                }

                // The leading empty line keeps each framed block apart from whatever sb already
                // holds.
                sb.AppendLine();
                sb.AppendLine(Messages.LayoutCodeInheritedStart(layoutContent.FullLink, this.GetObjectDescriptor().FullName));
                sb.AppendLine(payload);
                sb.AppendLine(Messages.LayoutCodeInheritedEnd(layoutContent.FullLink, this.GetObjectDescriptor().FullName));
            }
        }

        // Writes the grid-related part of the Start event: the optional server date assignments
        // come first, followed by each grid's own start code in the order SelectGrids returns the
        // grids.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            // The two assignments are emitted once for the whole form, not per grid, and only when
            // IncludesSemanticDateRangeFilter is true. GetVariableName maps each declared key to
            // its generated name, giving lines of the form "&<name> =
            // SELDAZOGetCurrentDate.Udp()".
            if (IncludesSemanticDateRangeFilter())
            {
                sb.AppendLine("&" + GetVariableName("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
                sb.AppendLine("&" + GetVariableName("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
            }
            // The as cast requires every selected grid to implement IStartEventGeneratorGrid; each
            // grid writes its code directly into sb.
            foreach (var grid in this.SelectGrids())
            {
                (grid as IStartEventGeneratorGrid).AppendMainStartGridCode(sb);
            }
        }
    }
}
