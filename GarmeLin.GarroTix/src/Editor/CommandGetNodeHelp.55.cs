/*
 * Maps the type of the pattern element under the editor's current node to a numeric help page id,
 * and opens the link built from that id. Query and Exec each recompute the id from BaseElement on
 * their own, so the enabled state and the action always agree. The value -1 means no help page: it
 * disables the command in Query, and Exec does nothing.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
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
                // The resource is converted each time the getter is read, so every caller gets its
                // own image.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        /// <summary>
        /// The command is offered only for element types that map to a page id. Any unmapped type
        /// gets -1 and shows as disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int id = GetNodePageId(this.BaseElement);
            status.State = (id != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is looked up again rather than cached, so it reflects the element selected at
            // the moment of execution.
            int pageId = GetNodePageId(this.BaseElement);
            // This repeats Query's check so that a call without a prior Query, or after the node
            // changed, cannot build a link from -1.
            if (pageId != -1)
            {
                // The link string from GetLinkForPageId is handed to Process.Start, which asks the
                // operating system to open it. Any failure to start it is not caught here.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Returns the page id for the element's Type string, or -1 when there is none. Several
        /// related types share one id, for example "Group" and "GroupFilters" both give 19922.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string elementType = baseElement.Type;

            // Matching is exact and case-sensitive, so a Type of "instance" falls through to -1.
            switch (elementType)
            {
                case "Instance":
                    return 20477;
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "Action":
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;
                case "Parameter":
                    return 20506;
                case "Parameters":
                    return 20505;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "SimpleOrder":
                    return 21037;
                case "Rule":
                    return 20511;
                case "Rules":
                    return 20510;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "PromptInItem":
                    return 20481;
                case "SDTItemDefinition":
                    return 20526;
                case "SDTDefinition":
                    return 20525;
                case "BusinessComponentDefinition":
                    return 20524;
                case "FilterAttribute":
                    return 20008;
                case "Filter":
                    return 20000;
                case "GeneXus90ErrorToFixInConversion":
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "ControlInfo":
                    return 20028;
                // These two types are listed on purpose with -1, so the command stays disabled for
                // them even though they are known element types.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;
                case "UserDefined":
                    return 20541;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "QueryObject":
                    return 21394;
                case "General":
                    return 20480;
                case "Components":
                    return 20540;
                // "Attribute" is the only case whose result depends on context rather than on the
                // type alone.
                case "Attribute":
                    // This reads the parent from this.BaseElement, not from the baseElement
                    // parameter. The two are the same object in both callers. For example, an
                    // attribute whose parent is "Attributes" gives 20007, while one under any
                    // other parent type gives 19988.
                    if (this.BaseElement.Parent.Type == "Attributes")
                        return 20007;
                    return 19988;
                case "Attributes":
                    return 20551;
                case "AttributesSection":
                    return 20582;
                case "Modes":
                    return 20496;
                case "TabularModes":
                    return 20500;
                case "Variable":
                    return 20006;
                case "VariableDefinition":
                    return 20522;
                case "VariablesDefinition":
                    return 20520;
                case "LayoutVariable":
                    return 20899;
                case "VariableInFormSection":
                    return 19986;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                case "ColumnFilter":
                    return 19990;
                case "Tabs":
                case "TabsFilters":
                    return 19924;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "AdvancedFilters":
                    return 20593;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                case "FormSection":
                    return 20527;
                case "LayoutContent":
                    return 20896;
                case "LayoutAttributes":
                case "AttributesInFormSection":
                    return 19925;
                case "Link":
                    return 20492;
                case "WorkWith":
                    return 20446;
                case "SubWorkWith":
                    return 20479;
                case "EntityManager":
                    return 20448;
                case "WebComponent":
                    return 20530;
                case "ParalelTransaction":
                    return 20501;
                case "Transaction":
                    return 20435;
                case "FixedData":
                    return 20485;
                case "DataSelector":
                    return 20507;
                case "BusinessAnalysisView":
                    return 21393;
            }

            // This is reached for any Type not named in the switch, with the same result as the
            // explicit -1 cases.
            return -1;
        }
    }
}
