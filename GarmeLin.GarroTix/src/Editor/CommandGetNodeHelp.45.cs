/*
 * Supplies a pattern editor command that opens a wiki help page for the selected pattern instance
 * node. Query and Exec both call GetNodePageId on BaseElement, which maps the node's Type string
 * to a page id, or to -1 when there is none. In Query, -1 disables the command. In Exec, -1 skips
 * the launch; any other id goes to LanviRaPatternsConstants.WikiLinks.GetLinkForPageId, and the
 * resulting link is passed to Process.Start. Text and Image give the menu label and icon.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Editor command whose availability and action both depend only on the Type of the element it
    /// is bound to.
    /// </summary>
    class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// Label comes from the localized Messages resource, so it follows the resource culture.
        /// </summary>
        public override string Text
        {
            get
            {
                return Messages.CmdGetNodeHelp;
            }
        }

        /// <summary>
        /// ToBitmap builds a new Bitmap from the shared help icon each time this property is read.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get
            {
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        /// <summary>
        /// Runs the same lookup as Exec, so the command is enabled for exactly the node types that
        /// Exec can open a page for.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int linkToDisplay = GetNodePageId(this.BaseElement);

            // -1 is the lookup's "no page" sentinel, so those nodes show the command disabled.
            status.State = linkToDisplay != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is looked up again instead of reusing the one from Query, so it reflects
            // BaseElement as it is when the command runs.
            int nodeHelperLinkToDisplay = GetNodePageId(this.BaseElement);
            // The guard repeats Query's check, so nothing is launched if Exec is reached for a
            // node with no page.
            if (nodeHelperLinkToDisplay != -1)
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeHelperLinkToDisplay));
        }

        /// <summary>
        /// Get the node page ID for the wiki help
        /// </summary>
        /// <returns>page id or -1 if the node doesn't have any page id</returns>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // A C# string switch compares ordinally and is case-sensitive, so a type differing
            // only in case falls to the default and yields -1.
            string elementType = baseElement.Type;
            switch (elementType)
            {
                case "VariablesDefinition":
                    return 20520;
                case "EntityManager":
                    return 20448;
                case "WorkWith":
                    return 20446;
                // Several types share one page. Both GeneXus90 conversion types map to 20504, Tabs
                // and TabsFilters to 19924, and Action and ActionInCombo to 20556.
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "Parameter":
                    return 20506;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "UserDefined":
                    return 20541;
                case "Components":
                    return 20540;
                case "Transaction":
                    return 20435;
                case "Variable":
                    return 20006;
                case "SDTDefinition":
                    return 20525;
                case "VariableDefinition":
                    return 20522;
                case "BusinessComponentDefinition":
                    return 20524;
                case "Instance":
                    return 20477;
                case "SDTItemDefinition":
                    return 20526;
                // The id depends on the parent node. An Attribute whose parent's Type is
                // "Attributes" gets 20007, and an Attribute under any other parent, such as a
                // filter node, gets 19988. The parent is read from this.BaseElement, which is the
                // element both callers pass in, and is cast to PatternInstanceElement.
                case "Attribute":
                    if (((PatternInstanceElement)this.BaseElement.Parent).Type != "Attributes")
                        return 19988;
                    else
                        return 20007;
                case "Parameters":
                    return 20505;
                case "Actions":
                    return 20544;
                case "Action":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "ActionInCombo":
                    return 20556;
                case "ControlInfo":
                    return 20028;
                // These two control-info types are listed explicitly but return -1, so they behave
                // like unknown types and leave the command disabled.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "QueryObject":
                    return 21394;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "PromptInItem":
                    return 20481;
                case "TabsFilters":
                    return 19924;
                case "Tabs":
                    return 19924;
                case "Tab":
                    return 19978;
                case "GroupFilters":
                    return 19922;
                case "Group":
                    return 19922;
                case "ColumnsFilters":
                    return 19923;
                case "Columns":
                    return 19923;
                case "ColumnFilter":
                    return 19990;
                case "FixedData":
                    return 20485;
                case "Column":
                    return 19990;
                case "Link":
                    return 20492;
                case "Modes":
                    return 20496;
                case "TabularModes":
                    return 20500;
                case "SimpleOrder":
                    return 21037;
                case "OrderAttribute":
                    return 20056;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "SubWorkWith":
                    return 20479;
                case "General":
                    return 20480;
                case "ParalelTransaction":
                    return 20501;
                case "BusinessAnalysisView":
                    return 21393;
                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;
                case "TabFilter":
                    return 19978;
                case "VariableInFormSection":
                    return 19986;
                case "Argument":
                    return 20430;
                case "Arguments":
                    return 20414;
                case "AttributesInFormSection":
                    return 19925;
                case "AttributesSection":
                    return 20582;
                case "FormSection":
                    return 20527;
                case "WebComponent":
                    return 20530;
                case "Attributes":
                    return 20551;
                case "LayoutContent":
                    return 20896;
                case "LayoutAttributes":
                    return 19925;
                case "LayoutVariable":
                    return 20899;
                case "DataSelector":
                    return 20507;
                case "LineSeparatorFilters":
                    return 19917;
                case "LineSeparator":
                    return 19917;
                case "AdvancedFilters":
                    return 20593;
                // Every type not listed, including new pattern node types, gets -1 and so has no
                // help page.
                default:
                    return -1;

            }
        }
    }
}
