/*
 * Adds an editor command that opens a help page for the selected pattern node. Query and Exec both
 * turn the node's Type string into a page id through GetNodePageId. A result of -1 means there is
 * no help page, so Query disables the command and Exec does nothing. Otherwise Exec builds a link
 * for that id and starts it as a process.
 */
using System;
using Jalnora.Packages.Patterns.Objects;
using System.Drawing;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			// Converts the icon to a new bitmap on every get.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled only when the node's type maps to a page id.
			int pageId = GetNodePageId(this.BaseElement);

			if (pageId == -1)
				status.State = CommandState.Disabled;
			else
				status.State = CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Exec checks again instead of relying on Query having disabled the command, so -1 is
			// never turned into a link.
			if (pageId != -1)
			{
				// LanviRaPatternsConstants.WikiLinks turns the id into a link string, which is
				// passed to Process.Start.
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Type;
			// Matching on Type is exact and case-sensitive. Several types share a page: "Tab" and
			// "TabFilter" both give 19978, and "Group" and "GroupFilters" both give 19922.
			switch (nodeType)
			{
				case "FormSection":
					return 20527;
				case "Column":
					return 19990;
				case "PromptInItem":
					return 20481;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "Group":
					return 19922;
				case "LineSeparator":
					return 19917; // Prompt with LineSeparator
				case "LineSeparatorFilters":
					return 19917;
				case "Columns":
					return 19923;
				case "ColumnsFilters":
					return 19923;
				case "GroupFilters":
					return 19922;
				case "TabFilter":
					return 19978; // Tab with TabFilter
				case "AdvancedFilters":
					return 20593;
				case "Instance":
					return 20569;
				case "Transaction":
					return 20570;
				case "InOutParameters":
					return 20505;
				case "InOutParameter":
					return 20506;
				case "DataSelector":
					return 20507;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "FixedData":
					return 20485; // Prompt with fixed data
				case "SDTDefinition":
					return 20525;
				case "VariablesDefinition":
					return 20520;
				case "VariableDefinition":
					return 20522;
				case "BusinessComponentDefinition":
					return 20524;
				case "SDTItemDefinition":
					return 20526;
				case "Order":
					return 20011;
				case "SimpleOrder":
					return 21037;
				case "Orders":
					return 20002;
				case "OrderAttribute":
					return 20056;
				case "Events":
					return 20513;
				case "Event":
					return 20516;
				// These two types are listed by name but give the same -1 as unknown types, so the
				// command is disabled for them.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "ControlInfo":
					return 20028;
				case "PopOver":
					return 21604;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "Actions":
					return 20544;
				case "ActionGroup":
					return 20557;
				case "Action":
					return 20556;
				case "Attributes":
					return 20551;
				case "Link":
					return 20492;
				case "Modes":
					return 21985; // Displaying Multiple Prompts per Row
				case "Variable":
					return 20006;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "AttributesInFormSection":
					return 19925; // Prompt in RadioButton
				case "Attribute":
					// "Attribute" is the only type whose id depends on its parent. Under a parent
					// whose specification is named "Attributes" it gives 20007; under any other
					// parent it gives 19988.
					if (baseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					else
						return 19988; // Promted from list
				case "VariableInFormSection":
					return 19986; // Prompt with search action on Variables 
				case "Prompt":
					return 20487;
				case "AttributesSection":
					return 20582;
				case "WebComponent":
					return 20530;
				// Any type not listed returns -1, which disables the command.
				default:
					return -1;

			}

		}
	}
}
