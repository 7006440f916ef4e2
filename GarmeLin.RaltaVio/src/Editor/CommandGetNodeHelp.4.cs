/*
 * Adds an editor command that turns the selected pattern node's type into a help page id, passes
 * that id to LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and starts the returned string as
 * a process. Query and Exec both call GetNodePageId on the same BaseElement, so the command is
 * enabled for exactly the node types it can open. A result of -1 marks an unsupported type in both
 * places.
 */
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => GarmeLin.RaltaVio.Resources.Messages.CmdGetNodeHelp;

        /// <summary>
        /// ToBitmap creates a new Bitmap from the icon each time this property is read.
        /// </summary>
        public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        /// <summary>
        /// Runs the same lookup as Exec and disables the command when it yields -1, for example for
        /// a node whose Type matches none of the listed cases.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int page = GetNodePageId(this.BaseElement);
            status.State = (page == -1) ? CommandState.Disabled : CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int page = GetNodePageId(this.BaseElement);
            // Re-checks the sentinel so that -1 is never handed to the link helper, even if Exec
            // is called while Query would report the command as disabled.
            if (page != -1)
            {
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(page));
            }
        }

        /// <summary>
        /// Matches the element's Type string against the cases by exact, case-sensitive comparison
        /// and returns a fixed page id. Some aliases share one id; for example, "Group" and
        /// "GroupFilters" both return 19922. A null Type matches no case and falls through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string ct = baseElement.Type;
            switch (ct)
            {
                case "Instance":
                    return 20569;
                case "Transaction":
                    return 20570;
                case "Prompt":
                    return 20487;
                case "Modes":
                    return 21985;
                case "FixedData":
                    return 20485;
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                case "GroupFilters":
                case "Group":
                    return 19922;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                    return 19990;
                case "Tabs":
                    return 19924;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "Link":
                    return 20492;
                case "PromptInItem":
                    return 20481;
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
                case "InOutParameter":
                    return 20506;
                case "InOutParameters":
                    return 20505;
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
                case "Attributes":
                    return 20551;
                case "Attribute":
                    // Attribute is the only type whose id depends on context. It reads the
                    // specification name of this.BaseElement's parent, which is the same element
                    // both callers pass in. An Attribute directly under an "Attributes" node gives
                    // 20007, and any other parent gives 19988.
                    if (this.BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "Variable":
                    return 20006;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "ControlInfo":
                    return 20028;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "Action":
                    return 20556;
                case "ActionGroup":
                    return 20557;
                case "Actions":
                    return 20544;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "DataSelector":
                    return 20507;
                case "AdvancedFilters":
                    return 20593;
                case "SimpleOrder":
                    return 21037;
                case "PopOver":
                    return 21604;
            }
            // This -1 is the "no help page" sentinel that both Query and Exec test for.
            return -1;
        }
    }
}
