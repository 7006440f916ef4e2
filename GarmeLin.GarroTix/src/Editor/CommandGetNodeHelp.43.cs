/*
 * Offers a help command on pattern editor elements that opens a help page chosen by the selected
 * element's type. GetNodePageId maps the element's Type string to a numeric page id, or -1 when
 * none is known. Query uses that id to enable or disable the command. Exec computes the id again
 * and, when it is not -1, passes the string that GetLinkForPageId builds from it to Process.Start.
 * Both methods read the inherited BaseElement, so each call reflects the element current at that
 * moment.
 */
using System;
using System.Drawing;

using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.GarroTix.Resources;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
        public override string Text => Messages.CmdGetNodeHelp;

        public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		/// <summary>
		/// Marks the command Enabled only for element types that have a page id, so unmapped types
		/// show it greyed out instead of opening nothing.
		/// </summary>
		public override void  Query(CommandData cmdData, CommandStatus status)
		{
			int nodeId = GetNodePageId(this.BaseElement);
			status.State = nodeId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

        public override void  Exec(CommandData cmdData)
		{           
			int nodeId = GetNodePageId(this.BaseElement);
            // Exec keeps this check itself instead of relying on Query having disabled the
            // command, so a call on an unmapped element does nothing.
            if (nodeId != -1)
            {
                // Process.Start receives whatever string GetLinkForPageId returns for the id, and
                // the shell decides how to open it.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeId));
            }
		}

        /// <summary>
        /// Maps an element type name to a page id; several related names share one id, and -1 means
        /// no help page.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nodeValue = baseElement.Type;
            // A null Type matches no case label, so it falls through to default and yields -1,
            // which disables the command.
            switch (nodeValue)
            {
                // Stacked labels share one id, so a filter variant such as "TabFilter" opens the
                // same page as "Tab".
                case "TabFilter":
                case "Tab":
                    return 19978;
                case "TabularModes":
                    return 20500;
                case "Parameter":
                    return 20506;
                case "DataSelector":
                    return 20507;
                case "GroupFilters":
                case "Group":
                    return 19922;
                case "VariableDefinition":
                    return 20522;
                case "Variable":
                    return 20006;
                case "BusinessComponentDefinition":
                    return 20524; 
                case "OrderAttribute":
                    return 20056;
                case "SubWorkWith":
                    return 20479;
                case "TabsFilters":
                case "Tabs":
                    return 19924;
                case "AttributesSection":
                    return 20582;
                case "Link":
                    return 20492;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "WebComponent":
                    return 20530;
                case "GeneXus90ErrorToFixInConversion":
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "FixedData":
                    return 20485;
                case "SDTDefinition":
                    return 20525;
                case "EntityManager":
                    return 20448;
                case "WorkWith":
                    return 20446;
                case "SDTItemDefinition":
                    return 20526;
                case "ColumnsFilters":
                case "Columns":
                    return 19923;
                case "BusinessAnalysisView":
                    return 21393;
                case "VariablesDefinition":
                    return 20520;
                case "FilterAttribute":
                    return 20008;
                case "Filter":
                    return 20000;
                case "ColumnFilter":
                case "Column":
                    return 19990;
                case "AttributesInFormSection":
                case "LayoutAttributes":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "Parameters":
                    return 20505;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;                
                case "Instance":
                    return 20477;
                case "General":
                    return 20480;
                case "PromptInItem":
                    return 20481;
                case "Action":
                case "ActionInCombo":
                    return 20556;
                case "Actions":
                    return 20544;
                case "Modes":
                    return 20496;
                case "Components":
                    return 20540;
                case "UserDefined":
                    return 20541;
                case "Transaction":
                    return 20435;
                case "ParalelTransaction":
                    return 20501;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "SimpleOrder":
                    return 21037;
                case "AdvancedFilters":
                    return 20593;
                case "EntitySummary":
                    return 21605;
                case "PopOver":
                    return 21604;
                case "ControlInfo":
                    return 20028;
                // These two types return -1 explicitly, which keeps the command disabled for them
                // just as for unknown types.
                case "ControlInfoValue":
                    return -1;
                case "ControlInfoValues":
                    return -1;
                case "Attributes":
                    return 20551;
                case "Attribute":
                    // "Attribute" is the only type whose id also depends on the parent element's
                    // Type. An attribute directly under an "Attributes" node gets 20007, and any
                    // other parent gives 19988. For example, a Transaction's Attributes child
                    // holding an Attribute yields 20007. This branch expects the element to have a
                    // parent that is a PatternInstanceElement.
                    if (((this.BaseElement as PatternInstanceElement).Parent as PatternInstanceElement).Type == "Attributes")
                        return 20007;
                    else
                        return 19988;

				case "QueryObject":
					return 21394;
                case "ComboAction":
                    return 20557;
                case "FormSection":
                    return 20527;
				case "LayoutContent":
					return 20896;
				case "LayoutVariable":
					return 20899;
                // Any type not listed, including new element types, returns -1 until a case is
                // added here.
                default:
                    return -1;
            }
        }
    }
}
