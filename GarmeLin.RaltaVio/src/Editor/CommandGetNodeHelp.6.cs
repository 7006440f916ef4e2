/*
 * Adds a help command to the pattern editor that maps the selected instance element's Type string
 * to a numeric page id and starts a process on the link built from that id. Query and Exec both
 * call GetNodePageId on BaseElement, so the command is enabled exactly when the lookup finds an
 * id. The value -1 marks an element with no help page. Exec repeats the lookup rather than relying
 * on Query, so it does nothing harmful if invoked while the command would be disabled.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.RaltaVio.Resources;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                // The label is taken from the Messages resource, so changing it means editing that
                // resource rather than this class.
                return Messages.CmdGetNodeHelp;
            }
        }

        public override Image Image
        {
            get
            {
                // ToBitmap builds a new Bitmap from the icon on every read of this property.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }

        }



        /// <summary>
        /// The id is recomputed on every query, so the enabled state follows whichever element is
        /// current when the host asks.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);

            if (pageId != -1)
                status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;

        }

        public override void Exec(CommandData cmdData)
        {
            int pageId;

            // The lookup is repeated here instead of being cached from Query, because the selected
            // element may have changed between the two calls.
            pageId = GetNodePageId(this.BaseElement);

            if (pageId == -1)       // not a valid strait-jacket node
                return;
            // The page id becomes a link only at this point, and Process.Start receives whatever
            // string GetLinkForPageId returns for it.
            Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }


        /// <summary>
        /// The match is on the exact, case-sensitive Type string. A null Type matches no case and,
        /// like any unlisted type, falls through to -1. Several types share one id: for example,
        /// Columns and ColumnsFilters both give 19923, and Tab and TabFilter both give 19978.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string elementType = baseElement.Type;

            switch (elementType)
            {
                case "Action":
                    return 20556;   // AC Action

                case "ActionGroup":
                    return 20557;

                case "Actions":
                    return 20544;   // AC Actions

                case "AdvancedFilters":
                    return 20593;   // AC AdvancedFilters

                case "Arguments":
                    return 20414;   // AC Arguments

                case "Argument":
                    return 20430;   // AC Argument

                case "Attribute":
                    // Attribute is the only type whose id depends on context. If the parent's
                    // specification is named Attributes, the result is 20007; under any other
                    // parent it is 19988. The parent is read from this.BaseElement, which is the
                    // same element both callers pass in.
                    if (this.BaseElement.Parent.Specification.Name == "Attributes")
                    {
                        return 20007;
                    }
                    return 19988;   // Col/Filter_Attributes

                case "AttributesInFormSection":
                    return 19925;   // DT Header Attributes

                case "AttributesSection":
                    return 20582;   // AC AttributesSection

                case "Attributes":
                    return 20551;

                case "BusinessComponentDefinition":
                    return 20524; // BC Definition 

                case "ColumnsFilters":
                    return 19923;   // Col/Filter_ColumnsFilters

                case "Columns":
                    return 19923;

                case "Column":
                    return 19990;

                case "Orders":
                    return 20002;

                case "Order":
                    return 20011;

                case "OrderAttribute":
                    return 20056;

                case "VariablesDefinition":
                    return 20520;   // Variables

                case "Variable":
                    return 20006;   // Variable

                case "VariableDefinition":
                    return 20522;   // Variable

                case "VariableInFormSection":
                    return 19986;

                case "LineSeparatorFilters":
                    return 19917;

                case "LineSeparator":
                    return 19917;

                case "Link":
                    return 20492;

                case "Transaction":
                    return 20570;

                case "FilterAttribute":
                    return 20008;

                case "Filter":
                    return 20000;   // Attribute Filter

                case "FixedData":
                    return 20485;   // Variables Fixed Data Prompt

                case "FormSection":
                    return 20527;

                case "GroupFilters":
                    return 19922;

                case "Group":
                    return 19922;

                case "Instance":
                    return 20569;

                case "InOutParameters":
                    return 20505;   // Web Services Parameters

                case "InOutParameter":
                    return 20506;   // Web Services Parameter

                case "Modes":
                    return 21985;

                case "Prompt":
                    return 20487; 

                case "PopOver":
                    return 21604;  // Auxiliary PopOver

                case "PromptInItem":
                    return 20481;  

                case "Rules":
                    return 20510;

                case "Rule":
                    return 20511;

                case "SDTDefinition":
                    return 20525;

                case "SDTItemDefinition":
                    return 20526;

                case "SimpleOrder":
                    return 21037;  

                case "TabFilter":
                    return 19978;

                case "Tabs":
                    return 19924;

                case "Tab":
                    return 19978;

                case "WebComponent":
                    return 20530;

                case "Events":
                    return 20513;

                case "Event":
                    return 20516;

                case "DataSelector":
                    return 20507;

                case "ControlInfo":
                    return 20028;

            }
            // This is the sentinel that both Query and Exec test for, so a new element type needs
            // its own case above or its command stays disabled.
            return -1;
        }    
    }

}
