/*
 * Provides a pattern-editor command that opens a help page for the selected instance node. Query
 * and Exec both turn the node's Type string into a page id through GetNodePageId, where -1 means
 * no page. Query uses that id to enable or disable the command. Exec resolves the id into a link
 * through LanviRaPatternsConstants.WikiLinks and passes the returned string to Process.Start. No
 * state is kept between calls, so each call recomputes the id and the calls can come in any order.
 */
using System;
using Jalnora.Common.Framework.Commands;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using GarmeLin.RaltaVio.Resources;
using System.Text.RegularExpressions;

namespace GarmeLin.RaltaVio.Editor
{
    /// <summary>
    /// Editor command bound to a pattern instance element, whose caption and icon are taken from
    /// resources.
    /// </summary>
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

        public override System.Drawing.Image Image
        {
            // ToBitmap runs on every read of the property, so each caller gets a fresh image.
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // -1 is the value GetNodePageId returns for types without a page, so the command shows
            // as disabled for those nodes.
            int pageId = GetNodePageId(this.BaseElement);
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is recomputed rather than carried over from Query, so the -1 check below
            // still guards Exec if it is called on its own.
            int pageId = GetNodePageId(this.BaseElement);
            if (pageId != -1)
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }

        /// <summary>
        /// Matches the exact, case-sensitive Type name; any name not listed, including one that
        /// differs only in case, falls to default. Some types share an id: Columns and
        /// ColumnsFilters, Tab and TabFilter, Group and GroupFilters, LineSeparator and
        /// LineSeparatorFilters.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            switch (baseElement.Type)
            {
                case "Attributes":
                    return 20551;

                case "Prompt":
                    return 20487;

                case "Link":
                    return 20492;

                case "Modes":
                    return 21985;

                case "FixedData":
                    return 20485;

                case "Transaction":
                    return 20570;

                case "Arguments":
                    return 20414;

                case "Argument":
                    return 20430;

                case "Variable":
                    return 20006;

                case "FormSection":
                    return 20527;

                case "AttributesSection":
                    return 20582;

                case "AttributesInFormSection":
                    return 19925;

                case "VariableInFormSection":
                    return 19986;

                case "AdvancedFilters":
                    return 20593;

                case "InOutParameters":
                    return 20505;

                case "InOutParameter":
                    return 20506;

                case "ColumnsFilters":
                    return 19923;

                case "VariableDefinition":
                    return 20522;

                case "SDTDefinition":
                    return 20525;

                case "Columns":
                    return 19923;

                case "Column":
                    return 19990;

                case "PromptInItem":
                    return 20481;

                case "SDTItemDefinition":
                    return 20526;

                case "BusinessComponentDefinition":
                    return 20524;

                case "VariablesDefinition":
                    return 20520;

                case "Events":
                    return 20513;

                case "TabFilter":
                    return 19978;

                case "Tab":
                    return 19978;

                case "WebComponent":
                    return 20530;

                case "Instance":
                    return 20569;

                case "Tabs":
                    return 19924;

                case "Actions":
                    return 20544;

                case "ActionGroup":
                    return 20557;

                case "Action":
                    return 20556;

                case "Filter":
                    return 20000;

                case "FilterAttribute":
                    return 20008;

                case "DataSelector":
                    return 20507;

                case "Rule":
                    return 20511;

                case "Rules":
                    return 20510;

                // Attribute is the only type whose id depends on where it sits. Under a parent
                // whose specification is named Attributes it gets 20007, anywhere else 19988. This
                // reads this.BaseElement rather than the parameter, which agrees because both
                // callers pass BaseElement.
                case "Attribute":
                    if (this.BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;

                case "Group":
                    return 19922;

                case "ControlInfo":
                    return 20028;

                case "Event":
                    return 20516;

                case "SimpleOrder":
                    return 21037;

                case "Order":
                    return 20011;

                case "Orders":
                    return 20002;

                case "OrderAttribute":
                    return 20056;

                case "LineSeparator":
                    return 19917;

                case "LineSeparatorFilters":
                    return 19917;

                case "GroupFilters":
                    return 19922;

                case "PopOver":
                    return 21604;

                // Sentinel that Query treats as disabled and Exec treats as nothing to open.
                default:
                    return -1;
            }
        }
    }
}
