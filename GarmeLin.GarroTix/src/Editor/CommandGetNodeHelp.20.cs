/*
 * Looks up a help page for the selected pattern instance node and opens it. Query and Exec each
 * read BaseElement as a PatternInstanceElement and pass it to GetNodePageId, which maps the node's
 * type string to a numeric page id. Query enables the command only when an id is found, and Exec
 * turns the id into a link through LanviRaPatternsConstants.WikiLinks and starts it as a process.
 * The value -1 is the shared "no page" marker, so a node whose type maps to -1 is greyed out and
 * nothing is opened.
 */
using System;
using System.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

        public override System.Drawing.Image Image
        {
            // Icon.ToBitmap builds a new Bitmap on every read of this property, so each caller
            // receives its own image.
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(Common.Framework.Commands.CommandData cmdData, CommandStatus status)
        {
            // GetNodePageId reads Type on its argument with no null check, so BaseElement is
            // expected to be a PatternInstanceElement whenever the command is queried.
            int helpPage = GetNodePageId(this.BaseElement as PatternInstanceElement);
            // For example, a "ControlInfoValue" node maps to -1 and the command is disabled, while
            // an "Instance" node maps to 20477 and it is enabled.
            status.State = helpPage != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement ele = this.BaseElement as PatternInstanceElement;
            // The id is computed again here rather than carried over from Query, so Exec stays
            // consistent with the element as it is now.
            int helpPage = GetNodePageId(ele);
            // This guard keeps Exec from building a link for -1 if it runs while the command is
            // disabled.
            if (helpPage != -1)
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpPage));
        }

        /// <summary>
        /// Returns a page id for each known node type, or -1 both for types not listed and for the
        /// ControlInfoValues and ControlInfoValue types.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // The switch compares strings exactly and is case-sensitive, so a type written as
            // "instance" falls through to the -1 at the end.
            string nodeType = (string)baseElement.Type;
            switch (nodeType)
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
                case "Attribute":
                    // This branch reads the parent of this.BaseElement rather than of the
                    // baseElement argument. The two are the same object for both callers, and the
                    // parent is cast directly, so it must itself be a PatternInstanceElement.
                    PatternInstanceElement parent = (PatternInstanceElement)((PatternInstanceElement)this.BaseElement).Parent;
                    // For example, an Attribute whose parent type is "Attributes" gets 20007,
                    // while an Attribute under any other parent type gets 19988.
                    if ((string)parent.Type == "Attributes")
                        return 20007;
                    return 19988;
                case "Attributes":
                    return 20551;
                case "ControlInfo":
                    return 20028;
                // These two types are listed explicitly so that they disable the command instead
                // of getting a page.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "PromptInItem":
                    return 20481;
                // Labels that are stacked together share one page, so "GroupFilters" and "Group"
                // both give 19922.
                case "GroupFilters":
                case "Group":
                    return 19922;
                case "TabsFilters":
                case "Tabs":
                    return 19924;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "ColumnsFilters":
                case "Columns":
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
                case "LineSeparatorFilters":
                case "LineSeparator":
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
            }
            // Any type that matches no case ends up here and disables the command.
            return -1;
        }
    }
}
