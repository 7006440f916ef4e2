/*
 * Adds an editor command that opens a help page for the selected pattern node. Query and Exec each
 * call GetNodePageId on the current BaseElement, which maps the node's type string to a numeric
 * page id, or to -1 when no page applies. Query enables the command only when an id exists, and
 * Exec launches the link built from that id. No result is kept between the two calls, so the
 * lookup runs again each time.
 */
using System;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.ExternalLinks;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using System.Diagnostics;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdGetNodeHelp; }
        }

        /// <summary>
        /// Converts the shared help icon to a new bitmap on each read of the property.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        /// <summary>
        /// The enabled state comes from the same lookup that Exec uses, so the command shows as
        /// available exactly when Exec would open a page.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);

            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The lookup is repeated rather than trusting Query, because the selected element may
            // have changed since the state was last queried.
            int pageId = GetNodePageId(BaseElement);

            // With -1 there is no page to open, so Exec quietly does nothing instead of building a
            // link from an invalid id.
            if (pageId == -1) return;

            // Process.Start hands the link string to the operating system shell, which opens it
            // with the default handler.
            System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }

        /// <summary>
        /// Maps a node type name to a help page id. Matching is exact and case-sensitive, and any
        /// type not listed here falls through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nodeType = baseElement.Type;
            switch (nodeType)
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
                // Some types share one page, so a layout element and its "Filters" variant both
                // map to the same id; here both give 19917.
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
                // The result depends on where the node sits. An Attribute whose parent
                // specification is named "Attributes" gives 20007, and any other parent gives
                // 19988.
                case "Attribute":
                    if (BaseElement.Parent.Specification.Name != "Attributes")
                        return 19988;
                    return 20007;
                case "Variable":
                    return 20006;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "ControlInfo":
                    return 20028;
                // These two types are listed on purpose but still give -1, so the command stays
                // disabled for them, just as for unknown types.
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
            }
            // -1 is the "no page" value that both Query and Exec test for.
            return -1; //Nothing
        }
    }
}
