/*
 * Adds a pattern editor command that opens a help page for the current pattern node. Query and
 * Exec both pass BaseElement to GetNodePageId, which maps the node's Type string to a numeric page
 * id, or -1 when there is no page. Query uses that id to enable or disable the command. Exec turns
 * a valid id into a link through LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and passes it
 * to Process.Start. No state is kept between calls, so each call looks up the id again from the
 * current BaseElement.
 */
using System;
using System.Diagnostics;
using GarmeLin.GarroTix.Resources;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;


namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Text and Image supply the command's label and icon, while Query and Exec read the inherited
    /// BaseElement.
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

        public override System.Drawing.Image Image
        {
            get
            {
                // Each read converts the help icon to a new bitmap instead of returning a cached
                // one.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int nodePageId = GetNodePageId(BaseElement);
            // The command is disabled for any node whose type has no page, which covers both
            // unlisted types and the types that map to -1.
            status.State = (nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int nodePageId = GetNodePageId(BaseElement);
            // Exec repeats the lookup rather than relying on Query having run first, so -1 never
            // reaches GetLinkForPageId, and for a node without a page the call does nothing.
            if (nodePageId != -1)
            {
                // The link string is handed to Process.Start directly as the thing to start.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
            }
        }

        /// <summary>
        /// Matching compares the Type string exactly, so case matters. A null Type matches no case
        /// and falls through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nodeType = baseElement.Type;
            // Several types share one id, so related node kinds open the same page. For example,
            // Action and ActionInCombo both give 20556, and Group and GroupFilters both give
            // 19922.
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
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;
                // Attribute is the only case that also reads the parent's Type. An Attribute whose
                // parent Type is "Attributes" maps to 20007, and any other Attribute maps to
                // 19988.
                case "Attribute":
                    {
                        if (baseElement.Parent.Type == "Attributes")
                            return 20007;
                        return 19988;
                    }
                case "Attributes":
                    return 20551;
                case "ControlInfo":
                    return 20028;
                // These two types are listed but return -1, the same result as an unknown type, so
                // Query disables the command for them.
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
                case "Group":
                    return 19922;
                case "GroupFilters":
                    return 19922;
                case "Tabs":
                    return 19924;
                case "TabsFilters":
                    return 19924;
                case "Tab":
                    return 19978;
                case "TabFilter":
                    return 19978;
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
                    return 19925;
                case "LayoutAttributes":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                    return 19917;
                case "LineSeparatorFilters":
                    return 19917;
                // Both conversion node types map to the same id, 20504.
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
            }
            // Reached for any Type not listed above, which disables the command in Query and makes
            // Exec do nothing.
            return -1;
        }
    }
}
