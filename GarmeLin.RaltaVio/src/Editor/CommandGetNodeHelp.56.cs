/*
 * Offers a pattern editor command that opens a help page for the selected element. Query and Exec
 * each look up a page id from the element's specification name through GetNodePageId, where -1
 * means no help page exists. Query uses that id to enable or disable the command, and Exec turns
 * it into a link with LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and launches it with
 * Process.Start.
 */
namespace GarmeLin.RaltaVio.Editor
{
	using System;
	using System.Diagnostics;
	using Artech.Common.Framework.Commands;
	using Jalnora.SELDAZO.Common.Helpers;
	internal class CommandGetNodeHelp : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text
		{
			 get
			{
				return GarmeLin.RaltaVio.Resources.Messages.CmdGetNodeHelp;
			}
		}
		
		public override System.Drawing.Image Image
		{
			 get
			{
				return (Jalnora.SELDAZO.Common.Resources.HelpIcon).ToBitmap();
			}
		}
		
		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			// The id is looked up again on every query, so the command's state follows whichever
			// element is current, and a result of -1 disables it.
			int nodeHelpId = GetNodePageId(BaseElement);
			status.State = ((nodeHelpId != -1) ? CommandState.Enabled : CommandState.Disabled);
		}
		
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			// The lookup is repeated here instead of relying on Query, so Exec does nothing when
			// no page id exists.
			int nodeHelpId = GetNodePageId(BaseElement);
			if (nodeHelpId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeHelpId));
			}
		}
		
		private int GetNodePageId(Jalnora.Packages.Patterns.Objects.PatternInstanceElement baseElement)
		{
			// Matching is exact and case-sensitive on the specification name; unlisted names fall
			// through to -1. Several names share a page, for example "Group" and "GroupFilters"
			// both give 19922.
			string elemSpecName = baseElement.Specification.Name;
			switch (elemSpecName)
			{
				case "Instance":
					return 20569;
				case "Transaction":
					return 20570;
				case "Prompt":
					return 20487;
				case "Modes":
					return 20576;
				case "FixedData":
					return 20485;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "Group":
					return 19922;
				case "GroupFilters":
					return 19922;
				case "Columns":
					return 19923;
				case "ColumnsFilters":
					return 19923;
				case "Column":
					return 19990;
				case "ColumnFilters":
					return 19990;
				case "Tabs":
					return 19924;
				case "TabsFilter":
					return 19924;
				case "Tab":
					return 19978;
				case "TabFilter":
					return 19978;
				case "Link":
					return 20492;
				case "PromptInItem":
					return 20481;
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
				case "InOutParameter":
					return 20506;
				case "Parameter":
					return 20506;
				case "InOutParameters":
					return 20505;
				case "Parameters":
					return 20505;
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
				case "Attributes":
					return 20551;
				case "Attribute":
					// The page depends on the parent: under an "Attributes" parent the result is
					// 20007, under any other parent it is 19988. The direct cast throws if the
					// parent is not a PatternInstanceElement.
					if (((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)BaseElement.Parent).Specification.Name == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Variable":
					return 20006;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
					// These two names are listed but return -1, so the command stays disabled for
					// them.
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "OrderAttribute":
					return 20056;
				case "Action":
					return 20556;
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Actions":
					return 20544;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "DataSelector":
					return 20507;
				case "AdvancedFilters":
					return 20593;
				case "SimpleOrder":
					return 21037;
			}
			// Any specification name not matched above reaches this line and gets -1.
			return -1;
		}
}
}
