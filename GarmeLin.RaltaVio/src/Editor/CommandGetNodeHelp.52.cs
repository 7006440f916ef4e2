/*
 * Offers a pattern-editor command that maps the selected element's specification name to a numeric
 * page id and, when there is one, passes the link built from that id to Process.Start. Query and
 * Exec each call GetNodePageId on BaseElement on their own, so the command appears only for
 * element kinds that have an id. The value -1 is the shared "no page" result that both methods
 * test.
 */
using System;
using Jalnora.Common.Framework.Commands;
using GarmeLin.RaltaVio.Resources;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers;
using System.Diagnostics;

namespace GarmeLin.RaltaVio.Editor
{
    /// <summary>
    /// Keeps no state of its own; everything it reports is worked out on demand from the inherited
    /// BaseElement.
    /// </summary>
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }
        public override System.Drawing.Image Image
        {
            // Converts the help icon with ToBitmap on every read instead of caching the result.
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pointedPageId = GetNodePageId(this.BaseElement);

            // Hidden rather than Disabled, so elements without a page do not show the entry at
            // all; for example, a "ControlInfoValue" node yields -1 and is hidden, while a "Rule"
            // node yields 20511 and is enabled.
            status.State = (pointedPageId != -1)? CommandState.Enabled : CommandState.Hidden;
        }

        public override void Exec(CommandData cmdData)
        {
            int pointedPageId = GetNodePageId(this.BaseElement);
            // Repeats Query's test, so Exec does nothing for an element without an id even if it
            // is invoked without a prior Query.
            if (pointedPageId!=-1)
            {
                // GetLinkForPageId turns the id into a string and Process.Start receives it; no
                // exception from either call is caught here.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pointedPageId));
            }
        }

        /// <summary>
        /// Chooses by exact, case-sensitive match on the specification name, and several names
        /// share one id; for example, "Tab" and "TabFilter" both give 19978.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            String type = baseElement.Specification.Name;
            switch (type)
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
                case "LineSeparatorFilters":
                case "LineSeparator":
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
                case "TabsFilter":
                case "Tabs":
                    return 19924;
                case "TabFilter":
                case "Tab":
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
                case "Parameter":
                    return 20506;
                case "InOutParameters":
                case "Parameters":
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
                    // The only case that looks past the element's own name: it reads the parent's
                    // specification name, giving 20007 under an "Attributes" parent and 19988
                    // under any other parent.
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
                // These two names are listed but return -1, the same as unlisted names, so Query
                // hides the command for them.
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
            // Fallback for any name not matched above; -1 is the sentinel that both Query and Exec
            // compare against.
            return -1;
        }
    }
}
