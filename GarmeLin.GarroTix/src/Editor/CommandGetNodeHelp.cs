/*
 * Opens the wiki help page for the selected pattern node. GetNodePageId maps the node's Type
 * string to a page id and returns -1 for any type it does not list. Query disables the command on
 * -1. Exec builds the link through LanviRaPatternsConstants.WikiLinks and hands it to
 * Process.Start, which opens it with the shell's default handler.
 */
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {

        public CommandGetNodeHelp(Artech.Packages.Patterns.Objects.PatternInstanceElement onElement)
            : base(onElement)
        {
        }
        /// <summary>
        /// The menu label comes from the resource messages and does not vary by node type.
        /// </summary>
        public override string Text => GarmeLin.GarroTix.Resources.Messages.CmdGetNodeHelp;

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Query and Exec each compute the id afresh from BaseElement, so the state and the
            // opened page follow the element's current Type.
            var pageId = GetNodePageId(BaseElement);
            // Disabled is used here instead of None, which the other commands in this folder set
            // when they do not apply.
            status.State = pageId == -1 ? 
                                CommandState.Disabled : 
                                CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            var pageId = GetNodePageId(BaseElement);
            // Exec repeats the -1 check, so an unknown type never reaches the link builder even if
            // Exec runs without a prior Query.
            if (pageId != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Returns the pageId of the wiki where the documentation of the node is.
        /// </summary>
        private int GetNodePageId(Artech.Packages.Patterns.Objects.PatternInstanceElement baseElement)
        {
            // Matching is exact and case-sensitive on Type: "WorkWith" has a case, while
            // "workWith" falls to the default and yields -1.
            switch (baseElement.Type)
            {
                case "Instance":
                    return 20477;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Action":
                    return 20556;
                case "ActionGroup":
                    return 20557;
                case "Actions":
                    return 20544;
                case "Attribute":
                    // Attribute is the only case that depends on context: under an Attributes
                    // parent it gets one page, under any other parent a different one. It reads
                    // BaseElement.Parent rather than the parameter; both callers pass BaseElement,
                    // so the two are the same node.
                    return BaseElement.Parent.Type == "Attributes" ?
                               20007 :
                               19988;
                case "Attributes":
                    return 20551;
                case "ControlInfo":
                    return 20028;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "PromptInItem":
                    return 20481;
                // Grouped labels share one page, so a layout node and its Filters variant (Group
                // and GroupFilters, Tabs and TabsFilters, and so on) open the same help.
                case "GroupFilters":
                case "Group":
                    return 19922;
                case "TabsFilters":
                case "Tabs":
                    return 19924;
                case "TabFilter":
                case "Tab":
                    return 19978;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                case "ColumnFilter":
                    return 19990;
                case "FixedData":
                    return 20485;
                case "Link":
                    return 20492;
                case "Modes":
                    return 21984;
                case "TabularModes":
                    return 20500;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "Parameter":
                    return 20506;
                case "Parameters":
                    return 20505;
                case "VariablesDefinition":
                    return 20520;
                case "SDTItemDefinition":
                    return 20526;
                case "BusinessComponentDefinition":
                    return 20524;
                case "VariableDefinition":
                    return 20522;
                case "SDTDefinition":
                    return 20525;
                case "WorkWith":
                    return 20446;
                case "SubWorkWith":
                    return 20479;
                case "DataSelector":
                    return 20507;
                case "General":
                    return 20480;
                case "ParalelTransaction":
                    return 20501;
                case "UserDefined":
                    return 20541;
                case "Components":
                    return 20540;
                case "Transaction":
                    return 20435;
                case "EntityManager":
                    return 20448;
                case "Variable":
                    return 20006;
                case "Rule":
                    return 20511;
                case "Rules":
                    return 20510;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "FormSection":
                    return 20527;
                case "WebComponent":
                    return 20530;
                case "AttributesSection":
                    return 20582;
                case "LayoutAttributes":
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                // Both conversion message node types lead to a single page.
                case "GeneXus90ErrorToFixInConversion":
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "AdvancedFilters":
                    return 20593;
                case "SimpleOrder":
                    return 21037;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                case "BusinessAnalysisView":
                    return 21393;
                case "QueryObject":
                    return 21394;
                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;
                case "CalendarView":
                    return 22535;
                case "Calendar":
                    return 22536;
                // -1 is the sentinel tested by Query and Exec; a node type gets help only once it
                // has its own case in this switch.
                default:
                    return -1;
            }
        }

    }
}
