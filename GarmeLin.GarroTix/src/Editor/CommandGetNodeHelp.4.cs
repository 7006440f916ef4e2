/*
 * Maps the type of the selected pattern instance element to a help page number and opens the link
 * built from that number. Query and Exec both call GetNodePageId on BaseElement. An element whose
 * type has no mapping yields -1, which disables the command in Query and makes Exec do nothing. A
 * known page number is passed to LanviRaPatternsConstants.WikiLinks.GetLinkForPageId, and the
 * resulting string is handed to Process.Start.
 */
using System;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using System.Drawing;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Editor command that shows help for whichever element is its BaseElement. It keeps no state
    /// of its own, so each Query and Exec call works out the page number again.
    /// </summary>
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        #region Properties

        /// <summary>
        /// Menu caption, read from the localized Messages resources on each access.
        /// </summary>
        public override string Text
        {
            get
            {

                    return Messages.CmdGetNodeHelp;

            }
        }

        /// <summary>
        /// Converts the shared help icon with ToBitmap on every get rather than caching the result.
        /// </summary>
        public override System.Drawing.Image Image
        {
            get
            {

                    return global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Enables the command only when the element's type has a page number. A result of -1 is
        /// the marker for an element with no help page.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);
            status.State = pageId == -1 ? CommandState.Disabled : CommandState.Enabled;
        }

        /// <summary>
        /// Repeats the lookup instead of relying on an earlier Query, so calling Exec on an
        /// unmapped element opens nothing.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int pageId = this.GetNodePageId(this.BaseElement);
            if (pageId != -1)
            {
                // The page number is the only input to the link. Because -1 is excluded just
                // above, GetLinkForPageId is never asked for the marker value.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Matches the element's Type string exactly, including case. Unlisted types, and types
        /// that differ only in case, fall through to -1. Several types share a page: Columns and
        /// ColumnsFilters both give 19923, and Tab and TabFilter both give 19978.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string type = baseElement.Type;
            // A null Type matches no case, so it also ends at -1.
            switch (type)
            {
                case "WorkWith":
                    return 20446;
                case "SubWorkWith":
                    return 20479;
                case "General":
                    return 20480;
                case "EntityManager":
                    return 20448;
                case "Transaction":
                    return 20435;
                case "ParalelTransaction":
                    return 20501;
                case "DataSelector":
                    return 20507;
                case "UserDefined":
                    return 20541;
                case "Components":
                    return 20540;
                case "ColumnsFilters":
                    return 19923;
                case "FilterAttribute":
                    return 20008;
                case "Columns":
                    return 19923;
                case "Column":
                    return 19990;
                case "ColumnFilter":
                    return 19990;
                case "AttributesInFormSection":
                    return 19925;
                case "LayoutAttributes":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "GroupFilters":
                    return 19922;
                case "Group":
                    return 19922;
                case "Tabs":
                    return 19924;
                case "TabsFilters":
                    return 19924;
                case "Tab":
                    return 19978;
                case "TabFilter":
                    return 19978;
                case "LineSeparator":
                    return 19917;
                case "LineSeparatorFilters":
                    return 19917;
                case "Link":
                    return 20492;
                case "Parameters":
                    return 20505;
                case "Parameter":
                    return 20506;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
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
                // The conversion error type and the conversion warning type both point to the same
                // page, 20504.
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "ControlInfo":
                    return 20028;
                case "Filter":
                    return 20000;
                case "Attributes":
                    return 20551;
                case "BusinessAnalysisView":
                    return 21393;
                case "QueryObject":
                    return 21394;
                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;
                case "FormSection":
                    return 20527;
                case "WebComponent":
                    return 20530;
                case "AttributesSection":
                    return 20582;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                case "Rule":
                    return 20511;
                case "Rules":
                    return 20510;
                case "Action":
                    return 20556;
                case "Actions":
                    return 20544;
                case "ActionGroup":
                    return 20557;
                case "SimpleOrder":
                    return 21037;
                case "AdvancedFilters":
                    return 20593;
                case "PromptInItem":
                    return 20481;
                case "FixedData":
                    return 20485;
                // Attribute is the only type whose page depends on its context. Directly under a
                // parent of type Attributes it yields 20007; under any other parent it yields
                // 19988.
                case "Attribute":
                    // Reads the parent through this.BaseElement rather than through the parameter.
                    // Both callers pass BaseElement, so the two refer to the same element.
                    if (this.BaseElement.Parent.Type != "Attributes")
                    {
                        return 19988;
                    }
                    return 20007;
                case "Modes":
                    return 21984;
                case "TabularModes":
                    return 20500;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "Variable":
                    return 20006;
                case "Argument":
                    return 20430;
                case "Arguments":
                    return 20414;
                case "Instance":
                    return 20477;
            }
            // Marker value that Query checks to disable the command and that Exec checks to skip
            // opening a link.
            return -1;
        }

        #endregion
    }
}
