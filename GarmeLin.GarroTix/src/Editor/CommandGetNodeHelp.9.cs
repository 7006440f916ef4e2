/*
 * Adds a help command to the pattern instance editor. For the selected element, it looks up a help
 * page number from the element's Type string and enables the command only when a number exists.
 * When run, it turns that number into a link and starts it. Query and Exec each repeat the lookup
 * against BaseElement, so the enabled state and the opened page come from the same mapping without
 * any state kept between calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PatternEditors;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => Messages.CmdGetNodeHelp;
        /// <summary>
        /// The icon resource is converted to a new bitmap on every read of Image.
        /// </summary>
        public override System.Drawing.Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        /// <summary>
        /// A result of -1 from the lookup disables the command, so only element types with a mapped
        /// page show it as available.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);
            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = -1;

            pageId = GetNodePageId(this.BaseElement);

            // This check keeps the -1 sentinel from ever being turned into a link.
            if (pageId != -1)
            {
                // GetLinkForPageId builds the link string from the page number, and Process.Start
                // launches it.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// The match is an exact, case-sensitive comparison against Type. Any unmapped type,
        /// including a null Type, falls through the switch to -1. Several types share a page, for
        /// example "Columns" and "ColumnsFilters" both give 19923, and "Tab" and "TabFilter" both
        /// give 19978.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            switch (baseElement.Type)
            {
                case "BusinessComponentDefinition": return 20524;
                case "Arguments": return 20414;
                case "Argument": return 20430;
                case "Filter": return 20000;
                case "Orders": return 20002;
                case "Order": return 20011;
                case "OrderAttribute": return 20056;
                // The result depends on the parent: under a parent whose Type is "Attributes" it
                // returns 20007, otherwise 19988. The parent is read from this.BaseElement, which
                // is the same element passed in by both callers. Parent must be non-null for
                // Attribute elements.
                case "Attribute":
                    if (this.BaseElement.Parent.Type == "Attributes")
                        return 20007;
                    return 19988;
                case "ActionGroup": return 20557;
                case "Action": return 20556;
                case "SDTDefinition": return 20525;
                case "SDTItemDefinition": return 20526;
                case "Parameters": return 20505;
                case "Parameter": return 20506;
                case "VariablesDefinition": return 20520;
                case "VariableDefinition": return 20522;
                case "TabFilter": return 19978;
                case "Variable": return 20006;
                case "LineSeparatorFilters": return 19917;
                case "ColumnsFilters": return 19923;
                case "GroupFilters": return 19922;
                case "FixedData": return 20485;
                case "DataSelector": return 20507;
                case "Modes": return 21984;
                // Both conversion node types map to the same page, 20504.
                case "GeneXus90ErrorToFixInConversion": return 20504;
                case "GeneXus90WaringInConversion": return 20504;
                case "Actions": return 20544;
                case "EntityManager": return 20448;
                case "QueryObject": return 21394;
                case "Columns": return 19923;
                case "Column": return 19990;
                case "Link": return 20492;
                case "Event": return 20516;
                case "Rules": return 20510;
                case "Rule": return 20511;
                case "AdvancedFilters": return 20593;
                case "LineSeparator": return 19917;
                case "TabularModes": return 20500;
                case "FormSection": return 20527;
                case "WebComponent": return 20530;
                case "AttributesInFormSection": return 19925;
                case "VariableInFormSection": return 19986;
                case "ControlInfo": return 20028;
                case "LayoutContent": return 20896;
                case "LayoutAttributes": return 19925;
                case "LayoutVariable": return 20899;
                case "AttributesSection": return 20582;
                case "General": return 20480;
                case "Events": return 20513;
                case "Components": return 20540;
                case "Attributes": return 20551;
                case "UserDefined": return 20541;
                case "ColumnFilter": return 19990;
                case "TabsFilters": return 19924;
                case "WorkWith": return 20446;
                case "ParalelTransaction": return 20501;
                case "SubWorkWith": return 20479;
                case "Transaction": return 20435;
                case "PopOver": return 21604;
                case "BusinessAnalysisView": return 21393;
                case "EntitySummary": return 21605;
                case "Tab": return 19978;
                case "Tabs": return 19924;
                case "FilterAttribute": return 20008;
                case "SimpleOrder": return 21037;
                case "Instance": return 20477;
                case "PromptInItem": return 20481;
                case "Group": return 19922;
            }
            // -1 is the "no help page" sentinel that both Query and Exec test for.
            return -1;
        }
    }
}
