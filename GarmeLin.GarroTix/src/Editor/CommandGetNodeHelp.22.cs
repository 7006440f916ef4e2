/*
 * Adds a pattern editor command that opens a help page for the selected pattern node. Query and
 * Exec both pass BaseElement to GetNodePageId, which maps the node's type string to a numeric page
 * id, with -1 meaning no page. Query enables the command only when the id is not -1. Exec turns
 * the id into a link with LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and hands it to
 * Process.Start. Nothing is cached between calls, so the lookup runs again on every Query and
 * every Exec.
 */
using System;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using System.Diagnostics;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Drawing;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Whether the command is available, and what it opens, both depend on the type of the element
    /// the command acts on.
    /// </summary>
    class CommandGetNodeHelp: PatternEditorCommand
    {
        public override string Text => GarmeLin.GarroTix.Resources.Messages.CmdGetNodeHelp;
        /// <summary>
        /// Icon.ToBitmap creates a new Bitmap each time this property is read.
        /// </summary>
        public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        /// <summary>
        /// Node types that have no page are disabled here. Examples are "ControlInfoValue" and any
        /// type not in the switch, since both give -1.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int wikiPageId = GetNodePageId(BaseElement);
            status.State = wikiPageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is looked up again instead of relying on Query. The -1 check below therefore
            // still keeps Process.Start from running for an unmapped type, even if Exec is called
            // while the command would be disabled.
            int wikiPageId = GetNodePageId(BaseElement);
            if (wikiPageId != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiPageId));
            }
        }

        /// <summary>
        /// Returns -1 as the marker for "no help page"; any other result is a page id passed to
        /// GetLinkForPageId. The result comes from the switch alone, except for the "Attribute"
        /// case, which also looks at the parent node.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string elementType = baseElement.Type;
            switch (elementType)
            {
                case "Actions":
                    return 20544;
                case "Action":
                    return 20556;
                case "ActionGroup":
                    return 20557;
                // Stacked labels fall through to one shared return. Here both layout attribute
                // nodes get 19925, and the Tab, Tabs, Columns, Column, Group and LineSeparator
                // cases pair each node with its filter variant in the same way.
                case "LayoutAttributes":
                case "AttributesInFormSection":
                    return 19925;
                case "ControlInfo":
                    return 20028;
                // These two types are listed explicitly but give the same -1 as the default
                // branch, so the command stays disabled on them.
                case "ControlInfoValue":
                    return -1;
                case "ControlInfoValues":
                    return -1;
                case "DataSelector":
                    return 20507;
                case "FilterAttribute":
                    return 20008;
                case "Filter":
                    return 20000;
                case "General":
                    return 20480;
                case "Instance":
                    return 20477;
                case "Link":
                    return 20492;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                case "EntityManager":
                    return 20448;
                case "Parameters":
                    return 20505;
                case "Parameter":
                    return 20506;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                case "PromptInItem":
                    return 20481;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "Attributes":
                    return 20551;
                case "VariableDefinition":
                    return 20522;
                case "VariablesDefinition":
                    return 20520;
                case "SDTItemDefinition":
                    return 20526;
                case "BusinessComponentDefinition":
                    return 20524;
                case "SDTDefinition":
                    return 20525;
                case "WorkWith":
                    return 20446;
                case "SubWorkWith":
                    return 20479;
                case "QueryObject":
                    return 21394;
                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                case "BusinessAnalysisView":
                    return 21393;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "Tabs":
                case "TabsFilters":
                    return 19924;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                case "ColumnFilter":
                    return 19990;
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "TabularModes":
                    return 20500;
                case "WebComponent":
                    return 20530;
                case "FormSection":
                    return 20527;
                case "AttributesSection":
                    return 20582;
                case "VariableInFormSection":
                    return 19986;
                case "ParalelTransaction":
                    return 20501;
                case "Components":
                    return 20540;
                case "Variable":
                    return 20006;
                case "UserDefined":
                    return 20541;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Transaction":
                    return 20435;
                case "Modes":
                    return 21984;
                case "FixedData":
                    return 20485;
                // This is the only case that looks beyond the node's own type. It reads
                // BaseElement.Parent and returns 20007 when the parent's type is "Attributes", and
                // 19988 under any other parent.
                case "Attribute":
                    if (BaseElement.Parent.Type == "Attributes")
                    {
                        return 20007;
                    }
                    return 19988;
                case "GeneXus90ErrorToFixInConversion":
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "AdvancedFilters":
                    return 20593;
                case "SimpleOrder":
                    return 21037;
                // Any type string not matched above, including a misspelled or newly added type,
                // ends here, and Query disables the command for it.
                default:
                    return -1;
            }
        }
    }
}
