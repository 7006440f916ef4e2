/*
 * Builds the source text of a web form's Start event as one string by appending generated code
 * fragments, in a fixed order, to a single StringBuilder. Code taken from the layout object's
 * events part always comes first. After it, the layout-based branch emits security, grid, wizard,
 * OpenPage, action, confirm, line-separator and attribute-section code. The other branch wraps
 * security, OpenPage and grid start code in a GET-request check and ends by calling StartPage.
 * Layout events code is split into an unconditional part and per-grid parts, with each grid's
 * internal name substituted line by line. The class attributes declare the controls, events,
 * subroutines and variables the generated code refers to by logical name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Collections;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Controls Definitions
    // Controls declared here are looked up later by their first argument, as
    // GetControlName("TableConditionalConfirm") does in the Start event.
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.Unspecified, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.Unspecified, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.Unspecified, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.Unspecified, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.Unspecified, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.Unspecified, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.Unspecified, "ContextHelpUserControl", true)]
    #endregion Controls Definitions
    #region Events Definitions
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.Unspecified, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.Unspecified, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    #endregion Events Definitions
    #region Variables Definitions
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.GridVariables, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.GridVariables, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Unspecified, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Unspecified, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.GridVariables, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Unspecified, "GridState", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GridVariables, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GridVariables, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.GridVariables, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.GridVariables, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GridVariables, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Unspecified, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GridVariables, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Unspecified, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Unspecified, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Unspecified, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GridVariables, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Unspecified, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GridVariables, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GridVariables, "ServerDateVariable", true)]  
    [VariableDef("GridColumn", VariableVisibilityType_Enum.GridVariables, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GridVariables, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.GridVariables, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GridVariables, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GridVariables, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GridVariables, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.GridVariables, "AttributeName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.GridVariables, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GridVariables, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GridVariables, "ServerNowVariable", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.GridVariables, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GridVariables, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.GridVariables, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.GridVariables, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GridVariables, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.GridVariables, "FoundColumn", true)]

    #endregion Variables Definitions
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        #region Methods

        // Produces the whole body of the Start event as text. Every branch ends with the dynamic
        // layout code, so that code always follows the generated initialization.
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            // The flag is read from the instance's root node, not from this node, so it picks the
            // branch for the whole generated object.
            bool isLayoutBased = (Instance.RootNode as WebFormNode).IsLayoutBased;
            StringBuilder buffer = new StringBuilder();

            // Layout event code goes first in both branches, so it comes before any generated
            // initialization.
            AppendEventCodeFromLayout(buffer, "Start");

            if (isLayoutBased)
            {
                AppendMainObjectSecurityCode(buffer);
                AppendInitializeGridRowsPerPageCode(buffer);
                AppendWizardMainStartCode(buffer);
                AppendWizardStepStartCode(buffer);

                // The wizard SDT load comes after the wizard start code and before the OpenPage
                // call, so the generated subroutine runs with the loaded data.
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(buffer);
                }

                // OpenPage is declared above as a public subroutine. Here it is called for every
                // request, with no GET check as in the other branch.
                buffer.AppendLine("Do " + GetMethodName("OpenPage"));

                AppendStartEventGridInitializationCode(buffer);
                AppendStandaloneActionStartEventInitializationCode(buffer);

                buffer.AppendLine();

                // The confirm table starts hidden only when a conditional confirm exists.
                // Otherwise no statement is written for a control that may not be there.
                if (HasConditionalConfirm())
                {
                    buffer.AppendLine(GetControlName("TableConditionalConfirm") + ".Visible=False");
                }

                AppendLineSeparatorUserControlStartCode(buffer);
                AppendAttributesSectionsInitializationCode(buffer);
            }
            else
            {
                // Non-layout branch: the conditional confirm, grids, attributes, multiple
                // selection and variables are set up before the GET block, so they run on every
                // request.
                InitializeConditionalConfirm(buffer);
                CodeGridsInitialization(buffer);
                CodeAttributesInitialization(buffer);
                AppendMultipleSelectionInitializationCode(buffer);
                CodeVariablesInitialization(buffer);
                AppendStandaloneActionStartEventInitializationCode(buffer);

                // The leading CRLF leaves a blank line before the If. Everything until EndIf runs
                // only for GET requests, and that includes the security check and OpenPage.
                buffer.AppendLine(String.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", GetVariableName("HttpRequest")));
                AppendMainObjectSecurityCode(buffer);
                buffer.AppendLine(String.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));
                // Here each grid writes its own start code inside the GET block. The layout branch
                // instead relies on AppendStartEventGridInitializationCode.
                foreach (BaseGridNode node in SelectGrids())
                {
                    node.AppendStartEventInitializationCode(buffer);
                }
                // Append adds no trailing newline, so the following "\r\nDo" starts StartPage on
                // its own line after EndIf, outside the GET check.
                buffer.Append("\r\nEndIf");

                buffer.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
            }

            AppendDynamicLayoutStandardCode(buffer, "Start");

            return buffer.ToString();
        }

        // Visits every Attributes element found by the "//Attributes" selection, in the order it
        // returns them. The foreach cast expects each one to be an AttributesNode.
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            foreach (AttributesNode attsNode in SelectElements("//Attributes"))
            {
                attsNode.AppendInitializationCode(sb);
            }
        }

        // Copies the layout's code for one event (methodId such as "Start") into sb. Nothing is
        // written if the layout type has no events code, if the events source is blank after
        // trimming, or if no parsed method has that id.
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            WebPanel wp = GetLayoutObject().KBObject as WebPanel;

            if (wp.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
            {
                string code = wp.Parts.Get<EventsPart>().Source;
                if (!String.IsNullOrEmpty(code.Trim()))
                {
                    // Only the first parsed method with a matching MethodId is used. If it is not
                    // a MethodCode, the as cast gives null and nothing is written.
                    MethodCode eventCode = CodeFragment.GetParsedEventLines(code).FirstOrDefault(method => method.MethodId == methodId) as MethodCode;

                    if (eventCode != null)
                    {
                        // The unconditional code is written before the grid-related code, so
                        // per-grid blocks always follow the shared lines.
                        AppendUnconditionalEventCodeFromLayout(sb, eventCode);
                        AppendGridRelatedEventCodeFromLayout(sb, eventCode);
                    }
                }
            }
        }

        // Writes, for each grid in SelectGrids order, the layout code meant for grids, filters and
        // action regions. Each line goes through grid.ReplaceInternalName first. With no grids,
        // nothing is written at all.
        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
        {                
            IEnumerable<BaseGridNode> grids = SelectGrids();
            if (!grids.IsEmpty())
            {
                // Both sections are taken once from the method text and reused for every grid. For
                // example, two grids and a three-line "//+ If.Grid" block give six lines, three
                // per grid, each with that grid's name.
                string[] gridBeforeRows = new BasicParser(currentMethod.ToString()).GetSectionBlock(new string[] { "//+ If.Grid" }, new string[] { "//-" });
                // The filters block is opened by "//+ If.Filters" and closed by "//-", the same
                // end marker the grid block uses.
                string[] filterBeforeItems = new BasicParser(currentMethod.ToString()).GetSectionBlock(new string[] { "//+ If.Filters" }, new string[] { "//-" });

                foreach (BaseGridNode grid in grids)  
                {
                    foreach (string line in gridBeforeRows)
                    {
                        sb.AppendLine(grid.ReplaceInternalName(line));
                    }

                    // A grid without a FiltersNode child skips both the filter block and the
                    // filter region code.
                    FiltersNode filters = grid.GetChildByType<FiltersNode>();
                    if (filters != null)
                    {
                        // The filter block lines are written only when the grid has visible
                        // filters. The region code below does not depend on this check.
                        if (filters.HasVisibleFilters)
                        {
                            foreach (string line in filterBeforeItems)
                            {
                                sb.AppendLine(grid.ReplaceInternalName(line));
                            }
                        }
                        // The filter region code is written only when the layout object defines
                        // filter layout regions. It then follows any filter block lines.
                        if (GetLayoutObject().HasFilterLayoutRegions)
                        {
                            // Each of the three FilterLayout values picks its own named region.
                            // Any other value writes nothing for this grid.
                            switch (filters.FilterLayout)
                            {
                                case FilterLayoutEnum.Combined:
                                    {
                                        string line = GetLayoutRegionCode("CombinedFilters", currentMethod.ToString());
                                        sb.AppendLine(grid.ReplaceInternalName(line));
                                        break;
                                    }
                                case FilterLayoutEnum.OnlyGeneric:
                                    {
                                        string line = GetLayoutRegionCode("OnlyGenericFilter", currentMethod.ToString());
                                        sb.AppendLine(grid.ReplaceInternalName(line));
                                        break;
                                    }
                                case FilterLayoutEnum.OnlyDetailed:
                                    {
                                        string line = GetLayoutRegionCode("OnlyDetailedFilter", currentMethod.ToString());
                                        sb.AppendLine(grid.ReplaceInternalName(line));
                                        break;
                                    }
                            }                            
                        }
                    }

                    ActionsNode actions = grid.GetChildByType<ActionsNode>();
                    if (actions != null)
                    {
                        // Regions are visited in the layout's order. The Any check writes a region
                        // at most once per grid, even when several actions name it.
                        foreach (string region in GetLayoutObject().AvailableActionsRegions)
                        {
                            // String.Equals here is an ordinal, case-sensitive match of an
                            // action's RegionName against the layout's region name.
                            if (actions.ChildNodes.Any(item => String.Equals(item.GetPropertyValue<string>("RegionName"), region)))
                            {
                                // The region name is mapped through GetActionsRegionCodeName
                                // before the code lookup, so the name of the code region can
                                // differ from RegionName.
                                string line = GetLayoutRegionCode(GetActionsRegionCodeName(region), currentMethod.ToString());
                                sb.AppendLine(grid.ReplaceInternalName(line));
                            }
                        }
                    }
                }
            }
        }
        #endregion Methods
    }
}
