/*
 * Adds a context-menu command to the pattern instance editor that opens a help page for the
 * selected node. Query and Exec both map the node's Type string to a numeric page id through
 * GetNodePageId, where -1 means no page. Query uses that id to show or hide the command, and Exec
 * passes it to LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and hands the resulting link to
 * the OS shell.
 */
using System;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Patterns.RaltaVio.Resources.Messages.CmdGetNodeHelp;

		public override System.Drawing.Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Nodes without a page get Invisible rather than Disabled, so the command is not shown
			// for them at all.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Invisible;
		}


		public override void Exec(CommandData cmdData)
		{
			// The lookup is repeated here instead of trusting Query, so Exec never starts a
			// process for a node without a page.
			int pageId = GetNodePageId(this.BaseElement);

			if (pageId != -1)
			{
				// Process.Start with a single string asks the shell to open it with the default
				// handler.
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Matching is exact and case-sensitive on the Type string, and any unlisted type falls
			// to -1.
			switch (baseElement.Type)
			{
				case "Modes":
					return 21985;
				case "Transaction":
					return 20570;
				case "Instance":
					return 20569;
				case "Prompt":
					return 20487;
				case "FixedData":
					return 20485;
				case "PromptInItem":
					return 20481;
				case "Link":
					return 20492;
				case "Tabs":
					return 19924;
				case "Tab":
				// Paired cases, such as a node and its Filters variant, share one help page.
				case "TabFilter":
					return 19978;
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				case "Column":
					return 19990;
				case "Group":
				case "GroupFilters":
					return 19922;
				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "FormSection":
					return 20527;
				case "VariablesDefinition":
					return 20520;
				case "VariableDefinition":
					return 20522;
				case "BusinessComponentDefinition":
					return 20524;
				case "SDTDefinition":
					return 20525;
				case "SDTItemDefinition":
					return 20526;
				case "WebComponent":
					return 20530;
				case "InOutParameters":
					return 20505;
				case "InOutParameter":
					return 20506;
				case "DataSelector":
					return 20507;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "Events":
					return 20513;
				case "Event":
					return 20516;
				case "Actions":
					return 20544;
				case "Action":
					return 20556;
				case "ActionGroup":
					return 20557;
				case "Attributes":
					return 20551;
				case "AttributesSection":
					return 20582;
				case "AdvancedFilters":
					return 20593;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Attribute":
					// The same Attribute type has two pages: 20007 when its parent's specification
					// is named "Attributes", otherwise 19988.
					if (baseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "Filter":
					return 20000;
				case "Orders":
					return 20002;
				case "Variable":
					return 20006;
				case "FilterAttribute":
					return 20008;
				case "Order":
					return 20011;
				case "ControlInfo":
					return 20028;
				case "OrderAttribute":
					return 20056;
				case "SimpleOrder":
					return 21037;
				case "PopOver":
					return 21604;
				case "ControlInfoValue":
				case "ControlInfoValues":
					// Listed explicitly but giving the same -1 as default, so these nodes never
					// show the command.
					return -1;

				default:
					break;
			}
			return -1;
		}
	}
}
