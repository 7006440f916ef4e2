/*
 * Opens a help page for the pattern element selected in the editor. GetNodePageId maps the
 * element's Type string to a numeric page id, with -1 meaning no help. Query and Exec each repeat
 * that lookup on the current BaseElement. Query enables or disables the command from the result,
 * and Exec passes the link that LanviRaPatternsConstants.WikiLinks.GetLinkForPageId builds for the
 * id to Process.Start.
 */
using System;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Editor command whose target is the inherited BaseElement, so each lookup depends on which
	/// element the editor has set at the time of the call.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
        public override string Text =>  GarmeLin.GarroTix.Resources.Messages.CmdGetNodeHelp;

        public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        /// <summary>
        /// Enables the command exactly when Exec would have a page to open, so a user never gets a
        /// command that does nothing when clicked.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        /// <summary>
        /// Looks up the id again instead of reusing the one from Query, so it acts on the element
        /// current at execution time. The -1 check keeps an unmapped element from reaching
        /// GetLinkForPageId and Process.Start.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);
            if (pageId != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Returns the page id for the element's Type, or -1 when the type has no help page.
        /// Matching is exact and case-sensitive, so any spelling other than the listed labels falls
        /// through to -1. Only the Attribute case reads anything beyond the element's own Type.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string type = baseElement.Type;
            switch (type)
            {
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
                // The same Attribute type gets one of two pages depending on its parent. An
                // attribute whose parent Type is "Attributes" returns 20007, and one under any
                // other parent returns 19988.
                case "Attribute":
                    // Reads the parent's Type for every Attribute element, so this case relies on
                    // the element having a Parent.
                    string text = (string)baseElement.Parent.Type;
                    if (text == "Attributes")
                    {
                        return 20007;
                    }
                    return 19988;
                case "Attributes":
                    return 20551;
                case "ControlInfo":
                    return 20028;
                // These two types are listed but return -1 on purpose, which leaves the command
                // disabled for them just as for unknown types.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "PromptInItem":
                    return 20481;
                // Stacked labels share one page, so a plain node and its matching Filters node,
                // such as Group and GroupFilters, open the same help.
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
                // LayoutAttributes and AttributesInFormSection share page 19925, which is separate
                // from the 20551 page used for the Attributes node.
                case "LayoutAttributes":
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                // Both conversion node types map to the same page, 20504.
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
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
                // Every type not listed above returns -1, so the command stays disabled for it in
                // Query and Exec does nothing.
                default:
                    return -1;
            }
        }

    }

}
