/*
 * Offers a pattern editor command that opens a help page chosen by the current element's type.
 * Query and Exec both map BaseElement to a numeric page id through GetNodePageId. Query enables
 * the command only when that id is not -1. Exec builds a link from the same id and starts it with
 * Process.Start. Because both use one mapping, a type that yields -1 is shown disabled and also
 * does nothing if Exec runs.
 */
using System;
using Jalnora.Common.Helpers;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.SELDAZO.Common.Helpers;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdGetNodeHelp;
            }
        }

        public override System.Drawing.Image Image
        {
            // Converts the shared HelpIcon resource with ToBitmap each time the property is read.
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The state depends only on whether the element type has a page id: a "Column" node
            // gives 19990 and is enabled, while an unlisted type gives -1 and is disabled.
            int finalValue = GetNodePageId(this.BaseElement);

            if (finalValue != -1)
                status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;

        }

        public override void Exec(CommandData cmdData)
        {
            int finalValue;
            finalValue = GetNodePageId(this.BaseElement);
            
            // The id is checked again here, so Exec on an unmapped type starts nothing even if
            // Query was not consulted first.
            if (finalValue != -1)
            {
                // GetLinkForPageId turns the id into a link string, and that string is passed to
                // Process.Start.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(finalValue));
            }                
        }

        /// <summary>
        /// Maps the element's type name to a help page id, or -1 where no page applies. The match
        /// is exact and case-sensitive on baseElement.Type.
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
                // Stacked case labels share one id, so an element and its filter variant open the
                // same page.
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
                // Attribute is the only type whose id also depends on context. It reads
                // this.BaseElement rather than the baseElement parameter, and returns 20007 when
                // the parent's specification is named "Attributes", otherwise 19988.
                case "Attribute":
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
                // ControlInfoValues and ControlInfoValue are matched but return -1, so Query
                // disables the command for them just as it does for an unknown type.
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
            // Any type not matched above falls through to -1, including a null Type, since a
            // switch on a null string takes no case.
            return -1;
        }
    }
}
