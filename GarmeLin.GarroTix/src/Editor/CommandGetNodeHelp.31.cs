/*
 * Shows a help action for the selected node in a pattern instance editor. The action is enabled
 * only when the node's type maps to a help page id, and running it opens the link built from that
 * id. Query and Exec each recompute the id from BaseElement through GetNodePageId, and the value
 * -1 marks a node with no help page.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using System.Drawing;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common;
using System.Diagnostics;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Query and Exec share no stored state: each one looks up the page id again from the current
    /// BaseElement, so the result depends only on that element's Type and, for attributes, its
    /// parent's Type.
    /// </summary>
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdGetNodeHelp;
            }
        }

        public override Image Image
        {
            get
            {
                // ToBitmap creates a new Bitmap from the icon resource each time this property is
                // read.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

		public override void Query(CommandData cmdData, CommandStatus status)
        {
            // A lookup that yields -1 disables the command, so the user cannot run it on a node
            // that has no help page.
            int ret = this.GetNodePageId(this.BaseElement);
            status.State = ret == -1 ? CommandState.Disabled : CommandState.Enabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is looked up again here rather than taken from Query, and the check below
            // means a call made while the command is disabled does nothing.
            int wikiId = GetNodePageId(BaseElement);
            if (wikiId != -1)
            {
                // The link is built from the page id and passed to Process.Start, which opens it
                // with whatever the system uses for that kind of link.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiId));
            }
        }

        /// <summary>
        /// Maps an element's Type string to a page id through an exact, case-sensitive switch.
        /// Several related types share one id, such as "Column" and "ColumnFilter", which both
        /// return 19990. Any type not listed returns -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string type = baseElement.Type;
            switch (type)
            {
                case "Column":
                case "ColumnFilter":
                    return 19990;
                case "SimpleOrder":
                    return 21037;
                case "GeneXus90ErrorToFixInConversion":
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "Argument":
                    return 20430;
                case "Arguments":
                    return 20414;
                case "Instance":
                    return 20477;
                case "EntitySummary":
                    return 21605;
                case "QueryObject":
                    return 21394;
                // These two types are listed but return -1, the same value as an unknown type, so
                // the command stays disabled for them.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;
                case "Attribute":
                    // An attribute's page depends on where it sits: this reads the parent of the
                    // command's BaseElement. For example, an "Attribute" whose parent Type is
                    // "Attributes" returns 20007, and one under any other parent, such as a
                    // filter, falls through to 19988.
                    if (BaseElement.Parent.Type == "Attributes")
                    {
                        return 20007;
                    }
                    return 19988;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                case "SDTDefinition":
                    return 20525;
                case "General":
                    return 20480;
                case "Components":
                    return 20540;
                case "Parameters":
                    return 20505;
                case "Parameter":
                    return 20506;
                case "PromptInItem":
                    return 20481;
                case "FilterAttribute":
                    return 20008;
                case "Attributes":
                    return 20551;
                case "PopOver":
                    return 21604;
                case "Modes":
                    return 20496;
                case "TabularModes":
                    return 20500;
                case "Variable":
                    return 20006;
                case "LayoutVariable":
                    return 20899;
                case "SDTItemDefinition":
                    return 20526;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Tabs":
                case "TabsFilters":
                    return 19924;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "BusinessAnalysisView":
                    return 21393;
                case "Orders":
                    return 20002;
                case "Order":
                    return 20011;
                case "OrderAttribute":
                    return 20056;
                case "VariablesDefinition":
                    return 20520;
                case "VariableDefinition":
                    return 20522;
                case "Link":
                    return 20492;
                case "Action":
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;
                case "AttributesSection":
                    return 20582;
                case "AttributesInFormSection":
                case "LayoutAttributes":
                    return 19925;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "Transaction":
                    return 20435;
                case "ParalelTransaction":
                    return 20501;
                case "UserDefined":
                    return 20541;
                case "VariableInFormSection":
                    return 19986;
                case "LayoutContent":
                    return 20896;
                case "DataSelector":
                    return 20507;
                case "SubWorkWith":
                    return 20479;
                case "WorkWith":
                    return 20446;
                case "EntityManager":
                    return 20448;
                case "BusinessComponentDefinition":
                    return 20524;
                case "FixedData":
                    return 20485;
                case "ControlInfo":
                    return 20028;
                case "Filter":
                    return 20000;
                case "AdvancedFilters":
                    return 20593;
                case "FormSection":
                    return 20527;
                case "WebComponent":
                    return 20530;
                // Every unlisted type, including misspelled or new element types, returns -1,
                // which disables the command.
                default:
                    return -1;
            }
        }
    }
}
