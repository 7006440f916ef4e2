/*
 * Offers an editor command that finds a help page for the selected pattern node and opens its
 * link. The node's Type string is mapped to a fixed page id by GetNodePageId, with -1 meaning no
 * page is known. Query and Exec both call that lookup on BaseElement. Query uses it to enable or
 * disable the command, and Exec uses it again to build and start the link. Exec recomputes the id
 * itself, so it does not depend on Query having run first.
 */
using System;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// Menu caption, read from the resource string CmdGetNodeHelp.
        /// </summary>
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

        /// <summary>
        /// Converts the shared help icon to a Bitmap on every read, so each caller gets a separate
        /// image object.
        /// </summary>
        public override Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        /// <summary>
        /// Enables the command only for node types that GetNodePageId maps to a page, so nodes
        /// without help show it disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int id = GetNodePageId(this.BaseElement);

            status.State = id == -1 ? CommandState.Disabled : CommandState.Enabled;
        }

        /// <summary>
        /// Repeats the lookup rather than trusting the earlier Query result, because the selected
        /// element may have changed since then.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int wikiPageId;
            // The loop body always leaves on its first pass: it breaks when there is no page id,
            // and it returns after starting the link otherwise.
            do
            {
                wikiPageId = GetNodePageId(this.BaseElement);

                if (wikiPageId == -1)
                {
                    break;
                }

                // GetLinkForPageId turns the numeric id into a link string, and Process.Start
                // hands that string to the system to open.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiPageId));
                return;
            }
            while (true);
        }

        /// <summary>
        /// Maps a node's Type to a page id by exact, case-sensitive string comparison. Several
        /// related types share one id; for example, "Tab" and "TabFilter" both return 19978.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string element = baseElement.Type;

            // A null Type matches no case and falls through to the final return of -1.
            switch (element)
            {
                case "Instance":
                    return 20477;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Action":
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;
                // Attribute is the only case whose result depends on context. It reads the Type of
                // this.BaseElement's parent, not the parameter's parent, and returns 20007 under
                // an "Attributes" parent or 19988 under any other parent.
                case "Attribute":
                    if (this.BaseElement.Parent.Type == "Attributes")
                    {
                        return 20007;
                    }
                    return 19988;
                case "Attributes":
                    return 20551;
                case "ControlInfo":
                    return 20028;
                // These two types are listed explicitly but return -1, so Query disables the
                // command for them just as it does for unlisted types.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;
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
                    return 20496;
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
                case "AttributesInFormSection":
                case "LayoutAttributes":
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
            }

            // Any Type not listed above gets -1, the value that Query and Exec treat as "no help
            // page".
            return -1;
        }
    }
}
