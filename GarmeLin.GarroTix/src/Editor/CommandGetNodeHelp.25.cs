/*
 * Adds a help command to the pattern editor for the selected node. Query and Exec each map the
 * node's Type string to a number through GetNodePageId, where -1 means no help is available. When
 * the number is not -1, Query shows the command as enabled and Exec passes the number to
 * GetLinkForPageId, then starts the returned link.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;


namespace GarmeLin.GarroTix.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => Messages.CmdGetNodeHelp;

        public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();


        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);
			// Returning -1 hides the command entirely rather than greying it out, so nodes without
			// a mapping show no help entry at all.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Invisible;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is worked out again here, and the -1 guard means Exec does nothing for node
            // types that have no entry.
            int pageId = GetNodePageId(BaseElement);

            // The string from GetLinkForPageId is handed to Process.Start, which opens it with the
            // system's default handler.
            if (pageId != -1) Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }


        /// <summary>
        /// Matching uses exact, case-sensitive type strings. Several types share a value, and
        /// ControlInfoValues and ControlInfoValue return -1 just like any type that is not listed.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nodeType = baseElement.Type;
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
					// This reads BaseElement's parent rather than the parameter's, but both
					// callers pass BaseElement, so they are the same node. For example, an
					// Attribute under "Attributes" returns 20007, while an Attribute under any
					// other parent returns 19988.
					if (BaseElement.Parent.Type == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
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
				// Stacked labels make a type and its Filters variant resolve to the same value, so
				// Group and GroupFilters both give 19922.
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
				// Both conversion node types return the same value, 20504.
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
            // This is reached for any type not named in the switch and gives the -1 value that
            // Query and Exec test for.
            return -1;
        }
    }
}
