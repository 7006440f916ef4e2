/*
 * Offers a help command in the pattern editor that opens a wiki page for the selected pattern
 * node. The status query and the execution both look up a page id from the name of the node's
 * specification, and -1 means no page is known. Query enables or disables the command by that id,
 * so the command runs only for nodes with a mapped page. Exec repeats the lookup, passes the id to
 * the wiki link helper, and starts the resulting link with Process.Start.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using System;
using System.Diagnostics;
using System.Drawing;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// The menu caption comes from the localized message resources.
        /// </summary>
        public override string Text => Resources.Messages.CmdGetNodeHelp;
        /// <summary>
        /// The icon is converted to a new bitmap each time this property is read.
        /// </summary>
        public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        /// <summary>
        /// Greys out the command for any node whose specification name has no mapped page, such as
        /// ControlInfoValue or a name the switch does not list.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageID = GetNodePageId(BaseElement);
            status.State = pageID == -1 ? CommandState.Disabled : CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is looked up again instead of relying on Query having run, so Exec does
            // nothing for a node that maps to -1.
            int pageID = GetNodePageId(BaseElement);
            if (pageID != -1)
                Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageID));
        }

        /// <summary>
        /// Maps a node to its help page id by the exact, case-sensitive name of its specification.
        /// Several names share one id: TabsFilter and Tabs both give 19924, Parameter and
        /// InOutParameter both give 20506, and Column and ColumnFilters both give 19990.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string elementName = baseElement.Specification.Name;

            switch (elementName)
            {
                case "Instance":
                    return 20569;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                case "Prompt":
                    return 20487;
                case "Transaction":
                    return 20570;
                case "Modes":
                    return 20576;
                case "ColumnsFilters":
                    return 19923;
                case "TabsFilter":
                    return 19924;
                case "Tabs":
                    return 19924;
                case "TabFilter":
                    return 19978;
                case "ColumnFilters":
                    return 19990;
                case "GroupFilters":
                    return 19922;
                case "AdvancedFilters":
                    return 20593;
                case "SimpleOrder":
                    return 21037;
                case "DataSelector":
                    return 20507;
                case "Group":
                    return 19922;
                case "PromptInItem":
                    return 20481;
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "PopOver":
                    return 21604;
                case "Tab":
                    return 19978;
                case "Link":
                    return 20492;
                case "VariablesDefinition":
                    return 20520;
                case "WebComponent":
                    return 20530;
                case "BusinessComponentDefinition":
                    return 20524;
                case "SDTDefinition":
                    return 20525;
                case "SDTItemDefinition":
                    return 20526;
                case "VariableDefinition":
                    return 20522;
                case "Parameter":
                    return 20506;
                case "Parameters":
                    return 20505;
                case "InOutParameter":
                    return 20506;
                case "InOutParameters":
                    return 20505;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "FormSection":
                    return 20527;
                case "LineSeparator":
                    return 19917;
                case "Attributes":
                    return 20551;
                case "Action":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;
                case "Orders":
                    return 20002;
                case "Order":
                    return 20011;
                case "OrderAttribute":
                    return 20056;
                case "AttributesSection":
                    return 20582;
                case "Columns":
                    return 19923;
                case "Column":
                    return 19990;
                case "Filter":
                    return 20000;
                case "ActionInCombo":
                    return 20556;
                case "ControlInfo":
                    return 20028;
                // These two names are listed explicitly with -1, so they behave exactly like
                // unlisted names and keep the command disabled.
                case "ControlInfoValue":
                    return -1;
                case "ControlInfoValues":
                    return -1;
                case "FixedData":
                    return 20485;
                // This is the only case that depends on context, because it also reads the
                // parent's specification name. An Attribute directly under an Attributes node gets
                // 20007, while one under any other parent gets 19988.
                case "Attribute":
                    if (baseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "Argument":
                    return 20430;
                case "Arguments":
                    return 20414;
                case "Variable":
                    return 20006;
                case "FilterAttribute":
                    return 20008;
                case "LineSeparatorFilters":
                    return 19917;
                // Any unlisted name returns -1, which Query turns into a disabled command and Exec
                // treats as nothing to open.
                default:
                    return -1;
            }
        }
    }
}
