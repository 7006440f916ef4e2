/*
 * Maps the selected pattern-instance node to a numeric help page id and opens the link for that
 * id. Query and Exec both call GetNodePageId on the current BaseElement, and -1 is the shared "no
 * help" value. Query uses it to enable or disable the command, and Exec uses it to decide whether
 * to open anything. The id comes only from the name of the node's specification, plus its parent's
 * name for one case.
 */
using System;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Wizard;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
    /// <summary>
    /// Editor command for pattern instance nodes. It keeps no state of its own, so every call
    /// recomputes the id from BaseElement.
    /// </summary>
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                // The caption comes from the Messages resources, so it follows the resource
                // culture rather than being fixed here.
                return Messages.CmdGetNodeHelp;
            }
        }

        public override Image Image
        {
            get
            {
                // ToBitmap builds a new Bitmap from the icon each time this property is read.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The command is enabled only when a page id exists. Unmapped specification names and
            // the ControlInfoValue nodes yield -1 and leave it disabled.
            int nodePageId = GetNodePageId(BaseElement);
            status.State = nodePageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int nodePageId = GetNodePageId(BaseElement);
            // Exec repeats the lookup instead of relying on Query having run, so a -1 result
            // simply does nothing.
            if (nodePageId != -1)
            {
                // The id is turned into a link string by WikiLinks.GetLinkForPageId, and
                // Process.Start hands that string to the shell to open.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
            }
        }

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // The switch matches the specification name exactly and is case-sensitive. A name
            // differing only in case falls through to -1.
            string specification = baseElement.Specification.Name;
            switch (specification)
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
                // Several cases are stacked so that a node and its Filters or plural variant share
                // one page id.
                case "LineSeparatorFilters":
                case "LineSeparator":
                    return 19917;
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "ColumnsFilters":
                case "Columns":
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
                case "Attribute":
                    // For an "Attribute" node, the parent's specification name picks the page.
                    // Under "Attributes" the result is 20007; under any other parent, such as
                    // "Filter", it is 19988.
                    if (BaseElement.Parent.Specification.Name != "Attributes")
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
                // These two node kinds are matched on purpose but return -1, so the command stays
                // disabled for them.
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

            // Any specification name not listed above, including a new node kind, gets no help
            // page.
            return -1;
        }
    }
}
