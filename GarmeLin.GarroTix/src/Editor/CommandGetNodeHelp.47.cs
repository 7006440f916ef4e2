/*
 * Offers a pattern editor command that opens a help page for the selected node. Query and Exec
 * each turn the node's Type string into a page id through GetNodePageId, where -1 means no help
 * page. Query uses that id to enable or disable the command. Exec repeats the lookup and starts a
 * process on the link built from the id only when a page exists. The lookup keeps no state, so the
 * two calls give the same answer for the same node.
 */
using System;

using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Common.Services;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// The command's behaviour depends only on BaseElement's Type and, for attributes, on the Type
	/// of its parent.
	/// </summary>
	class CommandGetNodeHelp : PatternEditorCommand
	{
        /// <summary>
        /// The menu caption is read from the localized message resources on each get.
        /// </summary>
        public override string Text
        {
            get
            {
                return Resources.Messages.CmdGetNodeHelp;
            }
        }
        /// <summary>
        /// Builds a bitmap from the shared help icon each time the property is read.
        /// </summary>
        public override System.Drawing.Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }
        /// <summary>
        /// Greys the command out instead of hiding it when the node type has no help page, so it
        /// stays visible on every node.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {                    
            int pageId = GetNodePageId(this.BaseElement);
            status.State = (pageId != -1
                ? CommandState.Enabled
                : CommandState.Disabled);
        }

        /// <summary>
        /// The lookup is repeated here rather than trusting Query's result, so running Exec on an
        /// unmapped node does nothing.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(this.BaseElement);
            if (pageId != -1)
                System.Diagnostics.Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));

        }

        /// <summary>
        /// Maps a node type name to a help page id, or -1 when there is none. String cases are
        /// matched exactly and case-sensitively. A null Type falls through to default and yields
        /// -1. Several related types share one page id.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string type = (string)baseElement.Type;
            switch (type)
            {
                case "Instance":
                    return 20477;
                // The result depends on the parent node. For an Attribute whose parent's Type is
                // "Attributes", the method returns 20007. For any other parent it returns 19988.
                case "Attribute":
                    if ((string)this.BaseElement.Parent.Type == "Attributes")
                        return 20007;
                    return 19988;
                case "Attributes":
                    return 20551;
                case "ControlInfo":
                    return 20028;
                // These value nodes are listed explicitly with -1, the same result as default, so
                // the command is disabled on them.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Action":
                    return 20556;
                // ActionInCombo shares Action's page id, just as each "...Filters" or "...Filter"
                // variant further down shares the id of its plain counterpart, for example
                // GroupFilters and Group both give 19922.
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "PromptInItem":
                    return 20481;
                case "Group":
                    return 19922;
                case "GroupFilters":
                    return 19922;
                case "Tabs":
                    return 19924;
                case "TabsFilters":
                    return 19924;
                case "Tab":
                    return 19978;
                case "TabFilter":
                    return 19978;
                case "Columns":
                    return 19923;
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                    return 19990;
                case "ColumnFilter":
                    return 19990;
                case "FixedData":
                    return 20485;
                case "Link":
                    return 20492;
                case "Modes":
                    return 20496;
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
                    return 19925;
                case "LayoutAttributes":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                    return 19917;
                case "LineSeparatorFilters":
                    return 19917;
                // Both conversion-message node types open the same page.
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
                // Any type not listed, including a name that differs only in letter case, gets -1
                // and leaves the command disabled.
                default:
                    return -1;
            }

        }
	}
}
