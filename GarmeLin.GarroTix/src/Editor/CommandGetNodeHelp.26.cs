/*
 * Opens a help page for whichever pattern instance node the editor has selected. A fixed table
 * maps the node's Type string to a numeric page id, and -1 means the node has no page. Query uses
 * that result to enable or disable the command, and Exec uses it to build a link and open it. Both
 * methods recompute the id from BaseElement on every call, so no state is kept between the status
 * check and the run.
 */
namespace GarmeLin.GarroTix.Editor
{
    using System;
    using Artech.Common.Framework.Commands;
    using Artech.Packages.Patterns.Custom;
    using GarmeLin.GarroTix.Resources;
    using Jalnora.SELDAZO.Common.Helpers;

    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// The caption and the icon both come from resource classes, and the icon is converted to a
        /// new bitmap each time Image is read.
        /// </summary>
        public override string Text => Messages.CmdGetNodeHelp;

        public override System.Drawing.Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The command is enabled only when the selected node's type has an entry in the table;
            // any unmapped type yields -1 and leaves it disabled.
            int page = GetNodePageId(BaseElement);
            status.State = page != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // This repeats the -1 check from Query, so running Exec on a node without a mapping
            // does nothing instead of building a link for -1.
            int page = GetNodePageId(BaseElement);
            if (page != -1)
            {
                // The link for the page id is passed to Process.Start, which leaves opening it to
                // whatever handler the system has for that address.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(page));
            }
        }

        /// <summary>
        /// A plain lookup from the node's Type to a page id that returns -1 for any type not
        /// listed. A null Type also gives -1, because a switch on a null string matches none of
        /// these case labels.
        /// </summary>
        private int GetNodePageId(Jalnora.Packages.Patterns.Objects.PatternInstanceElement baseElement)
        {
            string type = baseElement.Type;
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
                    // This is the only entry that depends on context. An Attribute whose parent's
                    // Type is "Attributes" gets 20007, and one under any other parent gets 19988.
                    // The parent is read through the BaseElement property, not the baseElement
                    // argument; both callers here pass BaseElement, so they refer to the same
                    // node.
                    if (BaseElement.Parent.Type != "Attributes")
                        return 19988;
                    return 20007;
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
                // A type and its Filters counterpart share one page here, and the Tabs, Tab,
                // Columns, Column and LineSeparator pairs below follow the same pattern; for
                // example, "Tab" and "TabFilter" both give 19978.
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
                case "AttributesInFormSection":
                case "LayoutAttributes":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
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
            }

            // This is the fallback for every unlisted type, and both callers read -1 as meaning
            // there is no help page.
            return -1;
        }
    }
}
