/*
 * Adds a pattern editor command that opens a help page for the currently selected pattern instance
 * node, chosen by the node's type. Query and Exec both call GetNodePageId on BaseElement, which
 * maps the type string to an integer page id, with -1 meaning no page. Query uses that result to
 * show or hide the command. Exec turns a valid id into a string through
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and passes it to Process.Start. No state is
 * kept between calls; the id is recomputed from the current element each time.
 */
using System;
using System.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => Messages.CmdGetNodeHelp;
        /// <summary>
        /// A new bitmap is built from the shared help icon on every read of this property, because
        /// ToBitmap is called inside the expression body.
        /// </summary>
        public override System.Drawing.Image Image =>
            Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        /// <summary>
        /// Controls visibility rather than enablement: a node type with no page id hides the
        /// command entirely instead of greying it out.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            var nodePageId = GetNodePageId(BaseElement);
            status.State = nodePageId != -1 ? CommandState.Enabled : CommandState.Invisible;
        }


        /// <summary>
        /// Repeats the lookup instead of relying on Query, so nothing is started for a type without
        /// a page even if Exec is reached directly.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int nodePageId = GetNodePageId(BaseElement);
            if (nodePageId != -1)
            {
                // For example, a "Rule" node yields 20511, which GetLinkForPageId turns into the
                // string that Process.Start receives.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
            }
        }

        /// <summary>
        /// Maps an element type name to a page id through an exact, case-sensitive string switch.
        /// Several types share one id: "Column" and "ColumnFilter" both give 19990, and "Action"
        /// and "ActionInCombo" both give 20556.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            var nodeType = baseElement.Type;
            switch (nodeType)
            {
                case "EntitySummary":
                    return 21605;
                case "Column":
                    return 19990;
                case "UserDefined":
                    return 20541;
                case "Filter":
                    return 20000;
                case "Link":
                    return 20492;
                case "Modes":
                    return 20496;
                case "GroupFilters":
                    return 19922;
                case "VariableInFormSection":
                    return 19986;
                case "Argument":
                    return 20430;
                case "Events":
                    return 20513;
                case "BusinessComponentDefinition":
                    return 20524;
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "FormSection":
                    return 20527;
                case "Actions":
                    return 20544;
                case "FilterAttribute":
                    return 20008;
                case "Parameter":
                    return 20506;
                case "LayoutContent":
                    return 20896;
                case "Instance":
                    return 20477;
                case "WebComponent":
                    return 20530;
                case "Components":
                    return 20540;
                case "ParalelTransaction":
                    return 20501;
                case "Orders":
                    return 20002;
                case "AdvancedFilters":
                    return 20593;
                case "ColumnFilter":
                    return 19990;
                case "LayoutAttributes":
                    return 19925;
                case "Tab":
                    return 19978;
                case "Attributes":
                    return 20551;
                case "LayoutVariable":
                    return 20899;
                case "Order":
                    return 20011;
                case "EntityManager":
                    return 20448;
                case "BusinessAnalysisView":
                    return 21393;
                case "TabsFilters":
                    return 19924;
                case "Variable":
                    return 20006;
                case "ControlInfo":
                    return 20028;
                case "AttributesSection":
                    return 20582;
                case "PopOver":
                    return 21604;
                // ControlInfoValue and ControlInfoValues are listed explicitly but return the same
                // -1 as the default, so the command stays hidden for them.
                case "ControlInfoValue":
                    return -1;
                case "DataSelector":
                    return 20507;
                case "Group":
                    return 19922;
                case "Transaction":
                    return 20435;
                case "SDTDefinition":
                    return 20525;
                case "LineSeparatorFilters":
                    return 19917;
                case "WorkWith":
                    return 20446;
                case "ControlInfoValues":
                    return -1;
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "Action":
                    return 20556;
                case "ActionInCombo":
                    return 20556;
                case "FixedData":
                    return 20485;
                case "QueryObject":
                    return 21394;
                case "Parameters":
                    return 20505;
                case "VariablesDefinition":
                    return 20520;
                case "VariableDefinition":
                    return 20522;
                case "AttributesInFormSection":
                    return 19925;
                case "Arguments":
                    return 20414;
                case "TabFilter":
                    return 19978;
                case "LineSeparator":
                    return 19917;
                case "OrderAttribute":
                    return 20056;
                case "Rule":
                    return 20511;
                // This is the only case whose id depends on context. It reads BaseElement.Parent,
                // which is the parent of the passed element because both callers pass BaseElement.
                // It returns 20007 when that parent's type is "Attributes" and 19988 otherwise.
                case "Attribute":
                    {
                        PatternInstanceElement parentNode = BaseElement.Parent;
                        if (parentNode.Type == "Attributes")
                        {
                            return 20007;
                        }
                        return 19988;
                    }
                case "ComboAction":
                    return 20557;
                case "SubWorkWith":
                    return 20479;
                case "Tabs":
                    return 19924;
                case "Rules":
                    return 20510;
                case "SDTItemDefinition":
                    return 20526;
                case "Columns":
                    return 19923;
                case "ColumnsFilters":
                    return 19923;
                case "PromptInItem":
                    return 20481;
                case "SimpleOrder":
                    return 21037;
                case "Event":
                    return 20516;
                case "TabularModes":
                    return 20500;
                case "General":
                    return 20480;
                // Any type not listed, including a null Type, lands here. The resulting -1 makes
                // Query hide the command and Exec do nothing.
                default:
                    return -1;
            }
        }
    }
}
