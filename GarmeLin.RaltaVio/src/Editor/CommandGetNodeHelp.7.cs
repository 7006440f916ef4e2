/*
 * Adds an editor command that opens a help page for the selected pattern element. The element's
 * Type string is mapped to a numeric page id. Query enables the command only when that mapping
 * yields an id. Exec repeats the lookup and starts the link built from that id. Neither method
 * stores state, so each call reads BaseElement afresh and the mapping runs once in Query and again
 * in Exec.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                // The caption comes from the localized Messages resources, so it follows the
                // resource culture rather than a fixed string.
                return Messages.CmdGetNodeHelp;
            }
        }

        public override Image Image
        {
            get
            {
                // Icon.ToBitmap builds a new Bitmap on every read of this property.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int wikiPageId = GetNodePageId(this.BaseElement);

            // The value -1 comes only from the default branch of GetNodePageId, so the command is
            // disabled exactly for element types that have no mapped page.
            status.State = (wikiPageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int wikiPageId = GetNodePageId(this.BaseElement);
            // Checking -1 again here means no link is built for an unmapped type, whatever Query
            // reported earlier.
            if (wikiPageId != -1)
            {
                // The numeric id is turned into a link by WikiLinks.GetLinkForPageId, and
                // Process.Start is handed that string.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiPageId));

            }
        }


        /// <summary>
        /// C# compares string switch labels with ordinal, case-sensitive equality. A type such as
        /// "prompt" or one with extra spaces falls to the default and yields -1. Several element
        /// types can share one id.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {

            switch (baseElement.Type)
            {
                //Pattern
                case "Instance":
                    return 20569;
                case "Transaction":
                    return 20570;

                //Prompt elements
                case "Prompt":
                    return 20487;
                case "PromptInItem":
                    return 20481;
                case "FilterAttribute":
                    return 20008;
                case "ControlInfo":
                    return 20028;
                case "PopOver":
                    return 21604;
                case "VariablesDefinition":
                    return 20520;
                case "VariableDefinition":
                    return 20522;
                case "Variable":
                    return 20006;
                case "SDTDefinition":
                    return 20525;
                case "SDTItemDefinition":
                    return 20526;
                case "Modes":
                    return 21985;
                case "BusinessComponentDefinition":
                    return 20524;
                case "InOutParameters":
                    return 20505;
                case "InOutParameter":
                    return 20506;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                case "Events":
                    return 20513;
                case "Event":
                    return 20516;
                case "Link":
                    return 20492;
                case "WebComponent":
                    return 20530;
                case "AttributesSection":
                    return 20582;
                case "Attributes":
                    return 20551;
                case "OrderAttribute":
                    return 20056;
                case "Attribute":
                    // For "Attribute", the choice is made by the parent's specification name
                    // rather than by the element's own type. Under a parent named "Attributes" the
                    // result is 20007, and under any other parent it is 19988.
                    if (this.BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "FormSection":
                    return 20527;
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "Tabs":
                    return 19924;
                // Stacked labels share one body, so both "Tab" and "TabFilter" return 19978.
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "LineSeparator":
                    return 19917;

                //DataSelection elements
                case "Actions":
                    return 20544;
                case "ActionGroup":
                    return 20557;
                case "Action":
                    return 20556;
                case "DataSelector":
                    return 20507;
                case "Orders":
                    return 20002;
                case "SimpleOrder":
                    return 21037;
                case "Order":
                    return 20011;
                case "AdvancedFilters":
                    return 20593;
                case "Filter":
                    return 20000;
                case "GroupFilters":
                case "Group":
                    return 19922;
                // This returns the same id as "LineSeparator", so both separator kinds open one
                // page.
                case "LineSeparatorFilters":
                    return 19917;

                //Form elements
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                    return 19990;

                //Fixed data elements
                case "FixedData":
                    return 20485;

                //Selector elements
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;

                // -1 is the sentinel for "no help page", and both Query and Exec test for it.
                default:
                    return -1;
            }

        }

    }

}
