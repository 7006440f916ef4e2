/*
 * Maps the type of the editor's selected pattern node to a numeric help page id, and uses that id
 * both to decide whether the command is available and to open the matching page. Query and Exec
 * each look the id up afresh from the inherited BaseElement through GetNodePageId. A result of -1
 * means no page exists, which disables the command in Query and makes Exec do nothing. The only
 * state read is BaseElement and, for Attribute nodes, its Parent.
 */
using System;
using System.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Util;
using GarmeLin.GarroTix.Resources;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;


namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// The command's availability and its action both depend solely on the type string of the
    /// inherited BaseElement.
    /// </summary>
    internal class CommandGetNodeHelp : PatternEditorCommand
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
            get
            {
                // Calls ToBitmap on the shared HelpIcon resource each time the getter runs rather
                // than keeping a stored image.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        /// <summary>
        /// The id is recomputed from BaseElement on every status query, so nothing is cached
        /// between checks.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int currPageId = GetNodePageId(BaseElement);

            // A "ControlInfoValue" node or any type not listed yields -1, so the command shows as
            // disabled for it.
            if (currPageId != -1)
            {
                status.State = CommandState.Enabled;
            }
            else
            {
                status.State = CommandState.Disabled;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // Exec repeats the lookup instead of relying on Query having disabled the command, so
            // a -1 that reaches here is simply ignored.
            int currPageId = GetNodePageId(BaseElement);

            if (currPageId != -1)
            {
                // The page id is turned into a link string by WikiLinks.GetLinkForPageId, and that
                // string is handed to Process.Start.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(currPageId));
            }
        }

        /// <summary>
        /// Matching uses exact, case-sensitive ordinal comparison of the type string. Several types
        /// deliberately share an id: "Tabs" and "TabsFilters" both return 19924, and "Column" and
        /// "ColumnFilter" both return 19990, so paired node kinds open the same page. Both callers
        /// pass BaseElement, so the Attribute case, which reads this.BaseElement.Parent, inspects
        /// the same node as the parameter.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            switch (baseElement.Type)
            {
                case "Instance":
                    return 20477;

                case "Tabs":
                    return 19924;

                case "Modes":
                    return 20496;

                case "Tab":
                    return 19978;

                case "TabsFilters":
                    return 19924;

                case "Group":
                    return 19922;

                case "GroupFilters":
                    return 19922;

                case "SimpleOrder":
                    return 21037;

                case "LineSeparator":
                    return 19917;

                case "LineSeparatorFilters":
                    return 19917;

                case "Columns":
                    return 19923;

                case "ColumnsFilters":
                    return 19923;

                case "Column":
                    return 19990;

                case "ColumnFilter":
                    return 19990;

                case "FixedData":
                    return 20485;

                case "Link":
                    return 20492;

                case "TabularModes":
                    return 20500;

                case "AttributesInFormSection":
                    return 19925;

                case "VariableInFormSection":
                    return 19986;

                case "LayoutContent":
                    return 20896;

                case "LayoutAttributes":
                    return 19925;

                case "LayoutVariable":
                    return 20899;

                case "GeneXus90WaringInConversion":
                    return 20504;

                case "GeneXus90ErrorToFixInConversion":
                    return 20504;

                case "UserDefined":
                    return 20541;

                case "SubWorkWith":
                    return 20479;

                case "AdvancedFilters":
                    return 20593;

                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;

                case "BusinessAnalysisView":
                    return 21393;

                case "QueryObject":
                    return 21394;

                case "DataSelector":
                    return 20507;

                case "PromptInItem":
                    return 20481;

                case "ParalelTransaction":
                    return 20501;

                case "WorkWith":
                    return 20446;

                case "Events":
                    return 20513;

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

                case "Components":
                    return 20540;

                case "Transaction":
                    return 20435;

                case "EntityManager":
                    return 20448;

                case "Variable":
                    return 20006;

                case "Rules":
                    return 20510;

                case "Rule":
                    return 20511;

                case "Event":
                    return 20516;

                case "General":
                    return 20480;

                case "WebComponent":
                    return 20530;

                case "Attributes":
                    return 20551;

                case "Attribute":
                    // The id depends on where the attribute sits: with an "Attributes" parent the
                    // result is 20007, and under any other parent it is 19988.
                    if (this.BaseElement.Parent.Type == "Attributes")
                        return 20007;
                    else
                        return 19988;

                case "Orders":
                    return 20002;

                case "Order":
                    return 20011;

                case "OrderAttribute":
                    return 20056;

                case "TabFilter":
                    return 19978;

                case "AttributesSection":
                    return 20582;
                case "FilterAttribute":
                    return 20008;

                case "Filter":
                    return 20000;

                case "ControlInfo":
                    return 20028;

                // Returning -1 here gives the same result as the default case, so control-info
                // values and value lists get no help page, while the "ControlInfo" node itself
                // does.
                case "ControlInfoValue":
                    return -1;

                case "ControlInfoValues":
                    return -1;

                case "Action":
                    return 20556;

                case "Actions":
                    return 20544;

                case "ComboAction":
                    return 20557;

                case "ActionInCombo":
                    return 20556;

                case "Arguments":
                    return 20414;

                case "Argument":
                    return 20430;

                case "FormSection":
                    return 20527;

                // Any type string not listed above, including null (which a C# string switch also
                // sends to default), gets -1, so a newly added node type stays disabled until a
                // case is added for it.
                default:
                    return -1;
            }
        }
    }
}
