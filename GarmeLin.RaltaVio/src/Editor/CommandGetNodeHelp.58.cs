/*
 * Offers a help command in the pattern editor that opens a help page for the selected pattern
 * node. Query and Exec each call GetNodePageId on the command's BaseElement. That method maps the
 * element's specification name to a page number, and -1 means no help page. Query uses the result
 * to enable or disable the command. Exec turns the number into a link through
 * LanviRaPatternsConstants.WikiLinks and passes that link to Process.Start.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System.Drawing;
using Artech.Packages.Patterns.Objects;
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// The menu caption comes from the message resources, and the icon is converted to a new
        /// bitmap each time the Image property is read.
        /// </summary>
        public override string Text { get { return Resources.Messages.CmdGetNodeHelp; } }
        public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }
        /// <summary>
        /// The command is enabled only when the selected element's specification name maps to a
        /// page number, so nodes without help show it disabled rather than hidden.
        /// </summary>
        public override void Query(CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);
            if (pageId != -1)
                status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The page number is looked up again here rather than taken from Query, so the -1
            // check still guards the launch if Exec is reached on its own.
            int pageId = GetNodePageId(this.BaseElement);
            if (pageId != -1)
            {
                string strHelpLink = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
                // Process.Start receives whatever string GetLinkForPageId builds for the number.
                Process.Start(strHelpLink);
            }
        }

        /// <summary>
        /// Mostly the element's specification name alone decides the result, so sibling node kinds
        /// such as "Tab" and "TabFilter" share one page number. Names not listed fall to the
        /// default and return -1, which disables the command.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string specName = baseElement.Specification.Name;
            switch (specName)
            {
                case "Instance":
                    return 20569;
                case "Transaction":
                    return 20570;
                case "Modes":
                    return 20576;
                case "FormSection":
                    return 20527;
                case "AttributesSection":
                    return 20582;
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "FixedData":
                    return 20485;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "Link":
                    return 20492;
                case "WebComponent":
                    return 20530;
                case "Events":
                    return 20513;
                case "Event":
                    return 20516;
                case "AdvancedFilters":
                    return 20593;
                case "SimpleOrder":
                    return 21037;
                case "Prompt":
                    return 20487;
                case "Column":
                case "ColumnFilters":
                    return 19990;
                case "Orders":
                    return 20002;
                case "Order":
                    return 20011;
                case "OrderAttribute":
                    return 20056;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Actions":
                    return 20544;
                case "Action":
                    return 20556;
                case "DataSelector":
                    return 20507;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Attributes":
                    return 20551;
                // This is the one case that also looks at the parent node. An "Attribute" whose
                // parent specification is "Attributes" returns 20007, and an "Attribute" under any
                // other parent returns 19988.
                case "Attribute":
                    // The parent's specification is read here, so this case needs
                    // baseElement.Parent to be set.
                    if (baseElement.Parent.Specification.Name == "Attributes")
                    {
                        return 20007;
                    }
                    else return 19988;
                case "Variable":
                    return 20006;
                case "InOutParameters":
                case "Parameters":
                    return 20505;
                case "InOutParameter":
                case "Parameter":
                    return 20506;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                //Prompt in Items
                case "PromptInItem":
                    return 20481;
                case "TabsFilter":
                case "Tabs":
                    return 19924;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                // "ActionInCombo" returns the same number as "Action" (20556), so both open the
                // same page.
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "VariablesDefinition":
                    return 20520;
                case "VariableDefinition":
                    return 20522;
                case "BusinessComponentDefinition":
                    return 20524;
                case "SDTItemDefinition":
                    return 20526;
                case "SDTDefinition":
                    return 20525;
                case "ControlInfo":
                    return 20028;
                // These two names are listed explicitly but return -1, the same as the default, so
                // the command stays disabled for them.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;
                default:
                    return -1;
            }
        }
    }
}
