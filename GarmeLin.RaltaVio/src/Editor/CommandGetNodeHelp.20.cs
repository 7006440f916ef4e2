/*
 * Adds a context-menu help command to the pattern editor that opens a help page for the selected
 * element. GetNodePageId maps the element's type string to a numeric page id, with -1 meaning no
 * page exists. Query and Exec each repeat that lookup independently. Query enables the command
 * only when an id exists, and Exec turns the id into a link and opens it.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Drawing;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text { get { return GarmeLin.RaltaVio.Resources.Messages.CmdGetNodeHelp; } }
        public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

        /// <summary>
        /// Enabled state depends only on whether the selected element's type has a page id, so
        /// unknown types show the command greyed out.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int nodePageId = GetNodePageId(this.BaseElement);
            status.State = (nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int nodePageId = GetNodePageId(this.BaseElement);
            // Exec repeats the lookup instead of relying on Query having disabled the command, so
            // a -1 id simply returns without opening anything.
            if (nodePageId == -1)
            {
                return;
            }
            // Process.Start is given the link string for the page id, so the system's default
            // handler for that link opens it.
            Process.Start((string)LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
        }

        /// <summary>
        /// Returns the page id for an element's type, or -1 when the type has no page. Matching is
        /// an exact, case-sensitive comparison on the type string, so any spelling not listed falls
        /// to the default.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string elementType = (string)baseElement.Type;
            switch (elementType)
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
                // Some layout types share one page with their filter-section variant, so
                // "LineSeparator" and "LineSeparatorFilters" both give 19917.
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
                // "Attribute" is the one type whose page depends on its context. If the parent
                // element's specification name is "Attributes", the id is 20007. Any other parent,
                // such as a form section, gives 19988.
                case "Attribute":
                    if (this.BaseElement.Parent.Specification.Name != "Attributes")
                    {
                        return 19988;
                    }
                    return 20007;
                case "Variable":
                    return 20006;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "ControlInfo":
                    return 20028;
                // "ControlInfoValues" and "ControlInfoValue" deliberately return -1, which leaves
                // the command disabled for them even though their parent "ControlInfo" has a page.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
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
                // Any type not listed, including an empty type string, yields -1, so Query
                // disables the command and Exec does nothing.
                default:
                    return -1;
            }
        }
    }
}
