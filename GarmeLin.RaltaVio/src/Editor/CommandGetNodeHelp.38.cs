/*
 * Offers a help command for the selected node in the pattern editor. The node's specification name
 * is mapped to a numeric help page id, and -1 means no page. Query uses that id to enable or
 * disable the command. Exec turns the id into a link through the constants helper and launches it.
 * Both methods recompute the id from BaseElement, so they keep no state between calls.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// The menu caption comes from the localized Messages resources.
        /// </summary>
        public override string Text { get { return Messages.CmdGetNodeHelp; } }
        /// <summary>
        /// Each read of this property converts the shared help icon into a new Bitmap.
        /// </summary>
        public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

        /// <summary>
        /// The command is enabled only when the current node's type maps to a page. A
        /// ControlInfoValue node, for example, yields -1 and leaves the command disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        /// <summary>
        /// The lookup is repeated here rather than trusting that Query ran first, so a node without
        /// a page does nothing.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(this.BaseElement);
            if (pageId != -1)
            {
                // The page id is handed to the wiki link helper, and the returned string is passed
                // directly to Process.Start.
                string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
                Process.Start(url);
            }
        }

        /// <summary>
        /// Matching is an exact, case-sensitive comparison on the specification name. Several names
        /// share one page: "Group" and "GroupFilters" both return 19922. Any name not listed falls
        /// to the default of -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string typeName = baseElement.Specification.Name;
            switch (typeName)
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
                // Attribute is the only case that also reads the parent node. Under a parent named
                // "Attributes" it returns 20007, and under any other parent it returns 19988.
                case "Attribute":
                    if (baseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    else
                        return 19988;
                case "Variable":
                    return 20006;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "ControlInfo":
                    return 20028;
                // These two names are listed explicitly but return -1, the same as the default, so
                // the command stays disabled for them.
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
                // Unlisted node types get -1, which keeps Query disabled and makes Exec do
                // nothing.
                default:
                    return -1;
            }
        }
    }
}
