/*
 * Adds an editor command that takes the selected pattern element, finds a help page number from
 * the name of the element's specification, and opens the link built from that number. Query and
 * Exec both call GetNodePageId on BaseElement. As a result, the command is enabled exactly when
 * Exec has a page to open. Both methods read -1 as "no page": Query disables the command and Exec
 * does nothing.
 */
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    /// <summary>
    /// The command's text and icon come from its two property overrides. Its enabled state and its
    /// action depend only on BaseElement.
    /// </summary>
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Resources.Messages.CmdGetNodeHelp; }
        }

        public override Image Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The page id is worked out again on every status query, so the enabled state follows
            // whichever element is selected at that moment.
            int nodeId = GetNodePageId(BaseElement);
            status.State = nodeId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            // The lookup is repeated here instead of relying on an earlier Query. The -1 check
            // still skips elements that have no page.
            int wikiNodeId = GetNodePageId(BaseElement);
            if (wikiNodeId != -1)
            {
                // WikiLinks.GetLinkForPageId turns the page id into a link string, which is passed
                // to Process.Start. That call launches it and returns without waiting.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiNodeId));
            }
        }

        /// <summary>
        /// Maps an element's specification name to a page id, with -1 meaning none. Some pairs of
        /// names share one page, such as a plain element and its Filters or Filter variant.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // baseElement and its Specification must not be null. The switch compares strings
            // exactly, so the match is case-sensitive.
            string baseElementName = baseElement.Specification.Name;
            switch (baseElementName)
            {
                case "Instance":
                    return 20569;
                case "Transaction":
                    return 20570;
                case "Prompt":
                    return 20487;
                case "Modes":
                    return 20576;
                case "FixedData":
                    return 20485;
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                case "ColumnFilters":
                    return 19990;
                case "Tabs":
                case "TabsFilter":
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
                case "Parameter":
                case "InOutParameter":
                    return 20506;
                case "Parameters":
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
                // Attribute is the only case that also checks the parent. An Attribute whose
                // parent's specification is named Attributes returns 20007, and an Attribute under
                // any other parent returns 19988. Parent must not be null here.
                case "Attribute":
                    if (baseElement.Parent.Specification.Name == "Attributes")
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
                // These two names are listed with an explicit -1, so the command is disabled for
                // them, the same as for names with no case.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "Action":
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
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
            // Any name without a case ends here, and so does a null name, since a string switch
            // matches no case constant for null.
            return -1;
        }
    }
}
