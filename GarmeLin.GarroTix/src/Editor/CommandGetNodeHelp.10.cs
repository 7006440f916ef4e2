/*
 * Adds a help command to the pattern editor that opens a wiki page for the selected pattern node.
 * The node's Type string is mapped to a numeric page id by a fixed switch, and -1 means no page is
 * known. Query uses that id to either enable the command or hide it entirely. Exec repeats the
 * lookup, turns the id into a link through WikiLinks.GetLinkForPageId and hands the link to the
 * operating system to open. No state is kept between calls, and each call reads BaseElement
 * afresh.
 */
using System;
using System.Drawing;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// Label shown for the command, read from the resources message table.
        /// </summary>
        public override string Text
        {
            get
            {
                return Patterns.GarroTix.Resources.Messages.CmdGetNodeHelp;
            }
        }
        /// <summary>
        /// Icon built by converting the shared help icon resource to a bitmap each time the
        /// property is read.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get
            {
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        /// <summary>
        /// Called by the command framework to decide how the command appears. An unmapped node type
        /// hides the command rather than greying it out, so it only shows on nodes that have a help
        /// page.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageid = GetNodePageId(this.BaseElement);
            status.State = (pageid != -1 ? CommandState.Enabled : CommandState.Hidden);
        }
        /// <summary>
        /// The lookup is repeated here instead of relying on Query, so an Exec on an unmapped node
        /// does nothing rather than building a link from -1.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int pageid = GetNodePageId(this.BaseElement);

            if (pageid != -1)
            {
                // Process.Start given a link string lets the shell open it, normally in the
                // default browser.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageid));
            }
        }

        /// <summary>
        /// Returns the page id for the node's Type, or -1 for any type not listed. Matching is
        /// exact and case-sensitive, as for any C# string switch. Several types share an id: for
        /// example, "Columns" and "ColumnsFilters" both give 19923, and "Tab" and "TabFilter" both
        /// give 19978.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {

            string baseType = baseElement.Type;
            switch (baseType)
            {
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "EntityManager":
                    return 20448;
                // This is the only case that depends on context. An "Attribute" whose parent's
                // Type is "Attributes" yields 20007, and any other "Attribute" yields 19988. The
                // check reads this.BaseElement rather than the parameter, and in both shown
                // callers they are the same element.
                case "Attribute":
                    if (this.BaseElement.Parent.Type == "Attributes")
                        return 20007;
                    return 19988;
                case "Attributes":
                    return 20551;
                case "Action":
                    return 20556;
                case "Actions":
                    return 20544;
                case "Modes":
                    return 21984;
                case "TabularModes":
                    return 20500;
                case "General":
                    return 20480;
                case "Instance":
                    return 20477;
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "LineSeparator":
                    return 19917;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                // Shares page 20504 with "GeneXus90WaringInConversion" above.
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "WorkWith":
                    return 20446;
                case "SubWorkWith":
                    return 20479;
                case "Transaction":
                    return 20435;
                case "ParalelTransaction":
                    return 20501;
                case "BusinessComponentDefinition":
                    return 20524;
                // Two stacked labels share one return, so both "AttributesInFormSection" and
                // "LayoutAttributes" give 19925.
                case "AttributesInFormSection":
                case "LayoutAttributes":
                    return 19925;
                case "FixedData":
                    return 20485;
                case "AttributesSection":
                    return 20582;
                case "VariableInFormSection":
                    return 19986;
                case "Link":
                    return 20492;
                case "Components":
                    return 20540;
                case "UserDefined":
                    return 20541;
                case "Parameter":
                    return 20506;
                case "ControlInfo":
                    return 20028;
                case "Parameters":
                    return 20505;
                case "FormSection":
                    return 20527;
                case "Events":
                    return 20513;
                case "Event":
                    return 20516;
                case "WebComponent":
                    return 20530;
                case "SDTItemDefinition":
                    return 20526;
                case "SDTDefinition":
                    return 20525;
                case "VariablesDefinition":
                    return 20520;
                case "VariableDefinition":
                    return 20522;
                case "Variable":
                    return 20006;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                case "PopOver":
                    return 21604;
                case "QueryObject":
                    return 21394;
                case "Orders":
                    return 20002;
                case "Order":
                    return 20011;
                case "Columns":
                    return 19923;
                case "Column":
                    return 19990;
                case "ColumnsFilters":
                    return 19923;
                case "ColumnFilter":
                    return 19990;
                case "ActionGroup":
                    return 20557;
                case "BusinessAnalysisView":
                    return 21393;
                case "EntitySummary":
                    return 21605;
                case "SimpleOrder":
                    return 21037;
                case "OrderAttribute":
                    return 20056;
                case "Tab":
                    return 19978;
                case "Group":
                    return 19922;
                case "Tabs":
                    return 19924;
                case "TabFilter":
                    return 19978;
                case "TabsFilters":
                    return 19924;
                case "LineSeparatorFilters":
                    return 19917;
                case "PromptInItem":
                    return 20481;
                case "GroupFilters":
                    return 19922;
                case "FilterAttribute":
                    return 20008;
                case "Filter":
                    return 20000;
                case "AdvancedFilters":
                    return 20593;
                case "DataSelector":
                    return 20507;
                // Sentinel that Query and Exec both read as "no help page": Query hides the
                // command and Exec skips opening a link.
                default: return -1;
            }


        }
    }
}
