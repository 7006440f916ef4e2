/*
 * Generates event code for a web form node by combining the form's layout templates with the grids
 * it contains. One method takes the blocks in an event's code that are marked for grids, filters
 * or action regions and appends them once per matching grid. A second method drops those marked
 * blocks and appends whatever unmarked text is left. A third method wraps each layout content
 * element's code for an event in start and end markers. A fourth writes the start-event
 * initialization, optional server date assignments followed by each grid's own statements. All
 * four only append to the StringBuilder they are given and read layout settings through
 * GetLayoutObject.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Properties = Jalnora.SELDAZO.ObjectDesigner.Properties;
using LanviRa.Resources;

using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Common.Collections;

using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Types;
using Properties_ = Jalnora.Elderen.Common.Properties;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Collections;
using Jalnora.Common.ObjectModel.Dependencies;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;

using SELDAZO.Packages.Editors.UI.References;

using Jalnora.SELDAZO.ObjectDesigner.UDM.Dependencies;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes below register the node type together with the variables, controls and
    // methods it declares, each with a visibility and a generated name; a few generated names
    // carry an {InternalName} placeholder.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault")]
    [VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle")]
    [VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName")]
    [VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn")]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage")]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable")]
    [VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey")]
    [VariableDef("GridState", VariableVisibilityType.Public, "GridState")]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT")]
    [VariableDef("WizardData", VariableVisibilityType.Private, "WizardData")]
    [VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted")]
    [VariableDef("InCollection", VariableVisibilityType.Public, "InCollection")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection")]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Public, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem")]
    [VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns")]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn")]
    [VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn")]

    //IV.Confirmation Confirm Events
    [ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "TableConditionalConfirm")]
    [ControlDef("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "Confirm_Hidden_ActionsTable")]

    [VariableDef("ConfirmationSubId",  VariableVisibilityType.Public, "ConfirmationSubId")]
    [VariableDef("ConfirmationRequired",  VariableVisibilityType.Private, "ConfirmationRequired")]

    [MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.UserControlMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Inherited, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "'U_RefreshPage'", false)]

    [MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "'U_WizardConfirm'")]
    [MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.UserControlMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Public, "Refresh", false)]
    [MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.UserControlMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Public, "Start", false)]
    [MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "'U_StartPage'", false)]
    [MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Private, "'U_OpenPage'", false)]

    //IV.Confirmation Events
    [MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.UserControlMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Inherited, "'ConfirmYes'")]
    [MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.UserControlMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Inherited, "'ConfirmNo'")]

    //Control Confirm Events
    [ControlDef("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "I_ButtonConfirmNo")]
    [ControlDef("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "I_ButtonConfirmYes")]
    [ControlDef("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "Section_CondConf_Dialog")]
    [ControlDef("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "Section_CondConf_Dialog_Inner")]

    //Help Controls
    [ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "LineSeparatorUserControl")]
    [ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "ContextHelpUserControl")]

    //PopOver
    [ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "PopOver_Section")]
    [ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "PopOver_WC")]
    [ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType.Public, "PopOver_UC")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl")]
    [MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.UserControlMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Public, "PopOver_UC.ActivateComponent")]
    [MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType.UserControlMethod, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Public, "PopOver_UC.ClearComponent")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem")]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Public, "LineSeparatorControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem")]
    [VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
    [VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
    [VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Public, "MultiRowCurrentIndex")]


    //TrnContext variables.
    [VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
    [VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]

    /*Activity Log - BEGIN*/
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityList", VariableVisibilityType.Public, "ActivityList")]
    [VariableDef("ActivityListItem", VariableVisibilityType.Public, "ActivityListItem")]
    /*Activity Log - END*/
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    #region Initialize*() methods

        #region variables

        // Adds grid-dependent layout code for one event. The method's text is searched for blocks
        // opened by marker comments and closed by //-; the text of each block is passed through
        // every grid's indexer and the result is appended. With no grids nothing is appended, and
        // any marker absent from the text simply yields no blocks.
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // The grid list is queried once here and then enumerated both for the emptiness check
            // and for the loop.
            IEnumerable<BaseGridNode> grids = SelectGrids();

            if (!grids.IsEmpty())
            {
                // Each call builds a new parser on the full method text, so the filter scan on the
                // next line still sees the whole text and not what this scan left behind. Both
                // block lists are parsed once, before the loop, and reused for every grid.
                string[] gridTokens = new BasicParser(currentMethod.ToString()).ParseTextBetweenTokens(new string[] { "//+ If.Grid" }, new string[] { "//-" });
                string[] detailedFilterEmptyRows = new BasicParser(currentMethod.ToString()).ParseTextBetweenTokens(new string[] { "//+ If.Filters" }, new string[] { "//-" });

                foreach (BaseGridNode grid in grids)
                {
                    // Every If.Grid block is emitted once per grid, so two grids and three blocks
                    // append six pieces of code, grouped by grid.
                    foreach (string token in gridTokens)
                    {
                        // The grid's indexer is given the block text, and what it returns is
                        // appended.
                        sb.AppendStandardCode(grid[token]);
                    }

                    // Filter-related code is added only when the grid has a FiltersNode child; a
                    // grid without one gets only its If.Grid blocks and its action region code.
                    var filtersNode = grid.GetChildByType<FiltersNode>();

                    if (filtersNode != null)
                    {
                        // If.Filters blocks are emitted only for grids whose filters include a
                        // detailed filter.
                        if (filtersNode.IncludesDetailedFilter)
                        {
                            foreach (string tokenForDetailedFiltersEmptyRow in detailedFilterEmptyRows)
                                sb.AppendStandardCode(grid[tokenForDetailedFiltersEmptyRow]);
                        }

                        // Layout-specific filter code depends first on the layout offering a
                        // filters region and then on the grid's filter layout. The switch has no
                        // default branch, so a FilterLayout value other than the three listed adds
                        // nothing.
                        if (GetLayoutObject().HasAvailableFiltersRegion)
                        {
                            switch (filtersNode.FilterLayout)
                            {
                                case FilterLayoutEnum.Combined:
                                    {
                                        // The layout maps the logical name CombinedFilters,
                                        // together with the method text, to the code that the
                                        // grid's indexer then receives; the other two cases do the
                                        // same for their own names.
                                        var combinedFilter = GetLayoutObject().GetOutputVariableNameFor("CombinedFilters", currentMethod.ToString());
                                        sb.AppendStandardCode(grid[combinedFilter]);
                                        break;
                                    }
                                case FilterLayoutEnum.OnlyGeneric:
                                    {
                                        var onlyGenericFilter = GetLayoutObject().GetOutputVariableNameFor("OnlyGenericFilter", currentMethod.ToString());
                                        sb.AppendStandardCode(grid[onlyGenericFilter]);
                                        break;
                                    }
                                case FilterLayoutEnum.OnlyDetailed:
                                    {
                                        var onlyDetailedFilter = GetLayoutObject().GetOutputVariableNameFor("OnlyDetailedFilter", currentMethod.ToString());
                                        sb.AppendStandardCode(grid[onlyDetailedFilter]);
                                        break;
                                    }
                            }
                        }
                    }

                    // Action region code is added only for a grid that has an ActionsNode child.
                    var actionsNode = grid.FirstChildByType<ActionsNode>();

                    if (actionsNode != null)
                    {
                        // Each action region offered by the layout is checked on its own, so a
                        // grid contributes code only for those regions where it has at least one
                        // action placed.
                        foreach (string actionRegionName in GetLayoutObject().AvailableActionsRegions)
                        {
                            if (actionsNode.GetActionsWithPosition(actionRegionName).Any())
                            {
                                // The region name is first converted to its HTML control variable
                                // region name, and that name is what the layout looks up.
                                string region = GetLayoutObject().GetOutputVariableNameFor(actionRegionName.GetHTMLControlVariableRegionName(), currentMethod.ToString());
                                sb.AppendStandardCode(grid[region]);
                            }
                        }
                    }
                }
            }
        }

        // Adds the part of an event's layout code that does not depend on grids. A single parser
        // is run over every conditional marker in turn, and whatever text it still holds at the
        // end is appended.
        private void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {
            // Unlike the grid method, this uses one parser for every call, so each parse acts on
            // the text left by the calls before it.
            BasicParser eventCodeParser = new BasicParser(currentMethod.ToString());
            // The returned blocks are ignored; these calls are made only for their effect on the
            // parser's Text, which is read after the loop.
            eventCodeParser.ParseTextBetweenTokens(new string[] { "//+ If.Grid" }, new string[] { "//-" });
            eventCodeParser.ParseTextBetweenTokens(new string[] { "//+ If.Filters" }, new string[] { "//-" });
            // These three markers match the filter layout cases handled per grid, so their blocks
            // are handled here as well.
            eventCodeParser.ParseTextBetweenTokens(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
            eventCodeParser.ParseTextBetweenTokens(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
            eventCodeParser.ParseTextBetweenTokens(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });

            // The action markers come from the layout's region list; a region name R gives the
            // start token //+ If.R, ended by //-.
            foreach (string actionRegionName in GetLayoutObject().AvailableActionsRegions)
            {
                eventCodeParser.ParseTextBetweenTokens(new string[] { $@"//+ If.{ actionRegionName }" }, new string[] { "//-" });
            }

            // Text is whatever the parser holds after all the calls above have run.
            string remainingCode = eventCodeParser.Text;
            // A null or empty remainder appends nothing, not even a blank line.
            if (!remainingCode.IsNullOrEmpty())
            {
                sb.AppendStandardCode(remainingCode);
            }
        }

        #endregion variables

        #region methods

        // Gathers the code that layout content elements define for one event id and appends each
        // non-empty piece between start and end marker comments naming the element's layout and
        // this form's layout. Elements with no code for the event are skipped.
        private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
        {
            // The path .//LayoutContent selects LayoutContent elements at any depth below this
            // node, not only its direct children.
            foreach (LayoutContentNode layoutContentElement in base.SelectElements(".//LayoutContent"))
            {
                string code = layoutContentElement.GetLayoutCode(eventId);

                if (!code.IsNullOrEmpty())
                {
                    // The builder is made to end in a new line first so that the start marker
                    // begins on its own line.
                    sb.EnsureNewLine();
                    // The start and end markers repeat the same two layout names, which makes each
                    // inherited block's boundaries visible in the generated code.
                    sb.AppendStandardCode("//+ Code inherited form layout " + layoutContentElement.LayoutNameString + " " + this.GetLayoutName() + " start");
                    sb.AppendStandardCode(code);
                    sb.AppendStandardCode("//- Code inherited form layout " + layoutContentElement.LayoutNameString + " " + this.GetLayoutName() + " end");
                }
            }
        }

        // Writes the grid initialization for the start event. When a semantic date range filter is
        // included, two assignments come first, and after them each grid writes its own statements
        // in the order SelectGrids returns them.
        private void AppendStartEventGridInitializationCode(StringBuilder sb)
        {
            if (IncludesSemanticDateRangeFilter())
            {
                // Each generated line prefixes the variable name held in the node's property with
                // & and assigns it the result of the named procedure call; the first line is for
                // the date and the second for the date and time.
                sb.AppendStandardCode("&" + this.GetProperty("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
                sb.AppendStandardCode("&" + this.GetProperty("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
            }

            /*Statements To Substitute Reference Variables*/
            foreach (BaseGridNode grid in SelectGrids())
            {
                // Each grid writes its statements straight into the same builder, after any date
                // assignments written above.
                grid.GenerateGridStatements(sb);
            }
        }
        #endregion methods

    #endregion Initialize*() methods
    }
}
