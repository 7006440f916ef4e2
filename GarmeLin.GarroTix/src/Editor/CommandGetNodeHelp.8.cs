/*
 * Adds an editor command that opens a help page for the selected pattern node. GetNodePageId maps
 * the node's Type string, and for one type also its parent's Type, to a numeric page id, with -1
 * meaning no page. Query and Exec both call it on the same BaseElement. Query enables the command
 * only when an id exists, and Exec opens the link built from that id.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using GarmeLin.GarroTix;
using GarmeLin.GarroTix.Resources;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Gets its label and icon from resources and works on the node exposed by the base class as
    /// BaseElement.
    /// </summary>
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// Label shown for the command, read from the localized Messages resource on each access.
        /// </summary>
        public override string Text
        {
            get
            {
                return Messages.CmdGetNodeHelp;
            }
        }

        /// <summary>
        /// Builds a new bitmap from the shared help icon on each access.
        /// </summary>
        public override Image Image
        {
            get
            {
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); 
            }
        }

        /// <summary>
        /// Recomputes the id on every query, so the enabled state follows the node's current Type
        /// with no caching.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);

            // For example, a node of Type "Rule" maps to 20511 and enables the command, while an
            // unlisted Type maps to -1 and disables it.
            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        /// <summary>
        /// Looks the id up again instead of trusting that Query ran first, so a call on a node with
        /// no mapping does nothing.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int nodePageId = GetNodePageId(this.BaseElement);

            if (nodePageId != -1)
            {
                // The id is turned into a link string by LanviRaPatternsConstants.WikiLinks, and
                // that string is handed to Process.Start.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
            }
        }

        /// <summary>
        /// Returns a page id for the node's Type, or -1 when the Type has no case here; -1 is the
        /// sentinel that Query and Exec test for.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            String type = baseElement.Type;

            // Matching is an exact, case-sensitive string comparison, so a Type that differs only
            // in letter case falls through to -1.
            switch (type)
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
                    // The same Type gets a different page depending on context: with a parent of
                    // Type "Attributes" it maps to 20007, and under any other parent it maps to
                    // 19988. The check reads this.BaseElement rather than the parameter, and both
                    // callers pass the same element.
                    if (this.BaseElement.Parent.Type == "Attributes")
                    {
                        return 20007;
                    }
                    return 19988;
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
                // Stacked labels share one page, so a node and its filter variant open the same
                // help.
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "Tabs":
                case "TabsFilters":
                    return 19924;
                case "Tab":
                case "TabFilter":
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
                // These two conversion-message Types are separate cases, yet both return 20504.
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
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
            }
            // Reached by any Type with no case above, including a null Type, which matches no
            // label.
            return -1;
        }
    }
}
