/*
 * An editor command that opens a help page for the selected pattern instance node. Query and Exec
 * both resolve the node's Type through GetNodePageId, so the command is enabled exactly when Exec
 * would find a page to open. Exec turns the resolved id into a link with
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and passes that link to Process.Start. A
 * result of -1 is the shared "no help available" marker that all three methods test against.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// The label comes from the Messages resources rather than a literal string.
        /// </summary>
        public override global::System.String Text =>  Messages.CmdGetNodeHelp;
        /// <summary>
        /// Expression-bodied, so every read of Image calls ToBitmap on the shared HelpIcon and
        /// returns a new bitmap.
        /// </summary>
        public override global::System.Drawing.Image Image => global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
        /// <summary>
        /// A "Filter" node resolves to 20000, so the command is enabled; "ControlInfoValue" or any
        /// unlisted type resolves to -1, so it is disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status) => status.State = GetNodePageId(BaseElement) != -1 ? CommandState.Enabled : CommandState.Disabled;
        /// <summary>
        /// Exec resolves the page id again instead of relying on an earlier Query result, so it
        /// always works from the current BaseElement.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);
            
            // Repeats Query's test so that a call made while the command is disabled does nothing.
            if (pageId != -1)
            {
                // Only the numeric id is chosen here; building the actual link is left entirely to
                // GetLinkForPageId.
                string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
                Process.Start(url);
            }
        }


        /// <summary>
        /// Matches Type by exact, case-sensitive string comparison. Sibling types often share one
        /// id: "Group" and "GroupFilters" both give 19922. A null Type matches no case and ends at
        /// the final return -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string type = baseElement.Type;

            switch (type)
            {
                // Listed explicitly with -1, the same result as an unmatched type, so help stays
                // disabled for these two.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;
                case "ControlInfo":
                    return 20028;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "PromptInItem":
                    return 20481;
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "Tabs":
                case "TabsFilters":
                    return 19924;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                case "ColumnFilter":
                    return 19990;
                case "FixedData":
                    return 20485;
                case "Link":
                    return 20492;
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
                case "Parameter":
                    return 20506;
                case "Parameters":
                    return 20505;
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
                case "WorkWith":
                    return 20446;
                case "SubWorkWith":
                    return 20479;
                case "DataSelector":
                    return 20507;
                case "General":
                    return 20480;
                case "ParalelTransaction":
                    return 20501;
                case "UserDefined":
                    return 20541;
                case "Components":
                    return 20540;
                case "Transaction":
                    return 20435;
                case "EntityManager":
                    return 20448;
                case "Variable":
                    return 20006;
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
                case "LayoutAttributes":
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                case "GeneXus90ErrorToFixInConversion":
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "AdvancedFilters":
                    return 20593;
                case "SimpleOrder":
                    return 21037;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                case "BusinessAnalysisView":
                    return 21393;
                case "QueryObject":
                    return 21394;
                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;
                case "Instance":
                    return 20477;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Action":
                    return 20556;
                case "ActionGroup":
                    return 20557;
                case "Actions":
                    return 20544;
                case "Attributes":
                    return 20551;
                // The only type whose id depends on context: the parent node's type chooses
                // between two pages. The parent is read through the BaseElement property, and
                // Parent must be non-null or the access throws.
                case "Attribute":
                    {
                        if (BaseElement.Parent.Type == "Attributes")
                        {
                            // An "Attribute" directly under an "Attributes" node gets 20007.
                            return 20007;
                        }

                        // An "Attribute" under a parent of any other type gets 19988.
                        return 19988;
                    }
            }

            // Reached by any type with no case above, giving -1 so Query disables the command and
            // Exec opens nothing.
            return -1;
        }
    }
}
