/*
 * Offers a pattern-editor command that opens a help page for the selected pattern element. Query
 * and Exec each call GetNodePageId, which maps the element's Type string to a page id and returns
 * -1 when there is no page. Query disables the command on -1. Exec passes the link that
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId builds from the id to Process.Start. Nothing
 * is stored between the two calls, so the mapping runs again on each one.
 */
using System;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        // The constructor RaltaVioEditorHelper calls.
        public CommandGetNodeHelp(PatternInstanceElement onElement) : base(onElement) { }

        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

        /// <summary>
        /// The command is enabled only when the element's Type appears in the switch. Any other
        /// type, including a null Type, gives -1 and leaves it disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);

            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is looked up again here because Query keeps no state for Exec to read.
            int pageId;

            // query status has already checked if the selected element is enabled. Here we only need its page id.
            pageId = GetNodePageId(BaseElement);

            // Without this check, an unmapped element would pass -1 to GetLinkForPageId and open
            // whatever link that produces.
            if (pageId != -1)
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string type;
            type = baseElement.Type;
            // Matching is exact and case-sensitive, so a type that differs only in letter case
            // falls through to default. Several types share an id: Columns and ColumnsFilters both
            // give 19923, LineSeparator and LineSeparatorFilters both give 19917, and Tab and
            // TabFilter both give 19978.
            switch (type)
            {
                case "Prompt":
                    return 20487; 
                case "Transaction":
                    return 20570; 
                case "Modes":
                    return 21985; 
                case "FixedData":
                    return 20485; 
                case "SDTDefinition":
                    return 20525; 
                case "SDTItemDefinition":
                    return 20526; 
                case "BusinessComponentDefinition":
                    return 20524; 
                case "VariableDefinition":
                    return 20522; 
                case "Column":
                    return 19990; 
                case "Columns":
                    return 19923; 
                case "ColumnsFilters":
                    return 19923; 
                case "VariableInFormSection":
                    return 19986; 
                case "LineSeparator":
                    return 19917; 
                case "LineSeparatorFilters":
                    return 19917; 
                case "Group":
                    return 19922; 
                case "Tabs":
                    return 19924; 
                case "Tab":
                    return 19978; 
                case "TabFilter":
                    return 19978; 
                case "Link":
                    return 20492; 
                case "OrderAttribute":
                    return 20056; 
                case "PromptInItem":
                    return 20481; 
                case "VariablesDefinition":
                    return 20520; 
                case "Instance":
                    return 20569; 
                case "WebComponent":
                    return 20530; 
                case "Event":
                    return 20516; 
                case "PopOver":
                    return 21604; 
                case "InOutParameter":
                    return 20506; 
                case "InOutParameters":
                    return 20505; 
                // Attribute is the only case whose result depends on where the element sits. If
                // its parent's specification is named Attributes it returns 20007, and in every
                // other position it returns 19988. The check dereferences Parent, so an Attribute
                // element is expected to have one.
                case "Attribute":
                    if (BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988; 
                case "Action":
                    return 20556; 
                case "Actions":
                    return 20544; 
                case "ActionGroup":
                    return 20557; 
                case "Rule":
                    return 20511; 
                case "Rules":
                    return 20510; 
                case "AttributesSection":
                    return 20582; 
                case "FormSection":
                    return 20527; 
                case "AttributesInFormSection":
                    return 19925; 
                case "Attributes":
                    return 20551; 
                case "AdvancedFilters":
                    return 20593; 
                // GroupFilters reuses Group's 19922, in the same way the other filter variants
                // reuse their base type's id.
                case "GroupFilters":
                    return 19922; 
                case "Orders":
                    return 20002; 
                case "FilterAttribute":
                    return 20008; 
                case "Events":
                    return 20513; 
                case "DataSelector":
                    return 20507; 
                case "ControlInfo":
                    return 20028; 
                case "Order":
                    return 20011; 
                case "Filter":
                    return 20000; 
                case "Arguments":
                    return 20414; 
                case "Argument":
                    return 20430; 
                case "SimpleOrder":
                    return 21037; 
                case "Variable":
                    return 20006; 
                // -1 is the value that both Query and Exec test for to mean "no help page".
                default:
                    return -1; 
            }
        }
    }
}
