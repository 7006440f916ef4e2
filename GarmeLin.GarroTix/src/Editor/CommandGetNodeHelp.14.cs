/*
 * Provides an editor command that opens a help page for the selected pattern node. Query and Exec
 * both pass BaseElement to GetNodePageId. Query enables the command only when a page id is found.
 * Exec turns that id into a link with LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and
 * launches it through Process.Start. The command keeps no state of its own, so each call works the
 * id out again from the current element.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;
		public override System.Drawing.Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The -1 result marks a type with no mapping, so the command is disabled for any node
			// whose Type is not listed below.
			status.State = (GetNodePageId(BaseElement) != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// The id is looked up again rather than relying on an earlier Query, so the -1 check
			// below still stops the launch if Exec runs for an unmapped node.
			int nodeId = GetNodePageId(BaseElement);

			if (nodeId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeId));
		}

		/// <summary>
		/// Matches the element's Type against exact, case-sensitive string constants; any Type not
		/// listed, null included, falls through to -1. Several related types share one id: "Group"
		/// and "GroupFilters" both return 19922, and "Tab" and "TabFilter" both return 19978.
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
					// An Attribute's result depends on its parent. When the parent's Type is
					// "Attributes" it returns 20007, and under any other parent it returns 19988.
					return BaseElement.Parent.Type != "Attributes" ? 19988 : 20007;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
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
				// Both of these conversion types return the same id, 20504.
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

			return -1;      //So we disable in the status of the command the option '?'
		}
	}
}
