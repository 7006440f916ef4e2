/*
 * Provides an editor command that opens a help page for the selected pattern node. GetNodePageId
 * maps the node's type string to a numeric page id. Query uses that id to enable the command only
 * when one exists. Exec turns the same id into a link string and hands it to Process.Start. Both
 * methods redo the mapping on the command's BaseElement each time, so nothing is cached between
 * them, and -1 is the single "no help" marker they share.
 */
using System;
using System.Drawing;
using System.Diagnostics;

using Artech.Common.Framework;
using Artech.Common.Framework.Commands;

using GarmeLin.GarroTix.Resources;

using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;


namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// BaseElement, the node this command acts on, is inherited from PatternEditorCommand rather
    /// than declared here.
    /// </summary>
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => Messages.CmdGetNodeHelp;

        /// <summary>
        /// Each read of this property converts the icon into a new bitmap.
        /// </summary>
        public override Image Image => global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        /// <summary>
        /// Maps a node's Type to a help page id, returning -1 when no page applies. Type is read
        /// with "as string", so a null or non-string Type becomes null, matches no case and falls
        /// through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {

            string nodeID = baseElement.Type as string;

            switch (nodeID)
            {
                case "Instance":
                    return 20477;
                // Several types share one page: Action and ActionInCombo both give 20556, so
                // either node opens the same help.
                case "Action":
                    return 20556;
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;
                case "Argument":
                    return 20430;
                case "Arguments":
                    return 20414;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "Transaction":
                    return 20435;
                case "ParalelTransaction":
                    return 20501;
                // Attribute is the only case that depends on context. It looks at the parent of
                // this.BaseElement rather than of the baseElement argument; both callers pass
                // this.BaseElement, so these are the same object. It returns 20007 when the
                // parent's type is Attributes and 19988 otherwise.
                case "Attribute":
                    {
                        if ((this.BaseElement.Parent.Type as string) == "Attributes")
                        {
                            return 20007;
                        }
                        return 19988;
                    }
                case "Attributes":
                    return 20551;
                case "SDTDefinition":
                    return 20525;
                case "SDTItemDefinition":
                    return 20526;
                case "BusinessComponentDefinition":
                    return 20524;
                case "VariableDefinition":
                    return 20522;
                case "EntityManager":
                    return 20448;
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "Rule":
                    return 20511;
                case "Rules":
                    return 20510;
                case "Columns":
                    return 19923;
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                    return 19990;
                case "ColumnFilter":
                    return 19990;
                case "VariablesDefinition":
                    return 20520;
                case "TabularModes":
                    return 20500;
                case "Modes":
                    return 20496;
                case "TabFilter":
                    return 19978;
                case "Tab":
                    return 19978;
                case "Order":
                    return 20011;
                case "Parameters":
                    return 20505;
                case "Parameter":
                    return 20506;
                case "SimpleOrder":
                    return 21037;
                case "AdvancedFilters":
                    return 20593;
                case "OrderAttribute":
                    return 20056;
                case "Orders":
                    return 20002;
                case "Group":
                    return 19922;
                case "GroupFilters":
                    return 19922;
                case "TabsFilters":
                    return 19924;
                case "Tabs":
                    return 19924;
                case "Link":
                    return 20492;
                case "SubWorkWith":
                    return 20479;
                case "WorkWith":
                    return 20446;
                case "ControlInfo":
                    return 20028;
                // ControlInfoValues and ControlInfoValue are listed but return -1, the same as an
                // unknown type, so the command is disabled on those nodes.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "Events":
                    return 20513;
                case "Event":
                    return 20516;
                case "FormSection":
                    return 20527;
                case "LineSeparator":
                    return 19917;
                case "LineSeparatorFilters":
                    return 19917;
                case "FixedData":
                    return 20485;
                case "PromptInItem":
                    return 20481;
                case "BusinessAnalysisView":
                    return 21393;
                case "UserDefined":
                    return 20541;
                case "Variable":
                    return 20006;
                case "WebComponent":
                    return 20530;
                case "Components":
                    return 20540;
                case "DataSelector":
                    return 20507;
                case "General":
                    return 20480;
                case "LayoutAttributes":
                    return 19925;
                case "AttributesInFormSection":
                    return 19925;
                case "AttributesSection":
                    return 20582;
                case "VariableInFormSection":
                    return 19986;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                case "QueryObject":
                    return 21394;
            }
            // Any type not matched above, including a null one, ends here.
            return -1;
        }

        public override void Exec(CommandData cmdData)
        {
            int index = GetNodePageId(this.BaseElement);
            
            // This guard stops Exec from building a link for -1 even if it is invoked without
            // Query having disabled the command first.
            if (index != -1)
            {
                string helpUrl = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(index);
                // No exception handling surrounds this call, so a failure to start the link
                // propagates to whoever ran the command.
                Process.Start(helpUrl);
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int index = GetNodePageId(this.BaseElement);
            // For example, a node whose Type is Rules maps to 20510, so the command shows as
            // Enabled; a ControlInfoValue node maps to -1, so it is Disabled.
            status.State = (index == -1) ? CommandState.Disabled : CommandState.Enabled;
        }
    }
}
