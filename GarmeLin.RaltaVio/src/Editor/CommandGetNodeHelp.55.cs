/*
 * Adds a help command to the pattern editor that opens a wiki page for the selected pattern node.
 * Query and Exec both map the node's specification name to a page id through GetNodePageId. The
 * command is shown only for node types that have a page, and Exec opens the link built from that
 * id; -1 means "no help page" throughout.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;
using GarmeLin.RaltaVio.Resources;
using System;
using System.Diagnostics;
using System.Drawing;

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
			// A new bitmap is created from the shared help icon each time this property is read.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);

			// Hided rather than Disabled, so node types without a help page do not show the
			// command at all.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Hided;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);

			// Guards against -1 so no link is built for node types that have no page.
			if (pageId != -1)
			{
				string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				// The link string built from the page id is passed straight to Process.Start.
				Process.Start(url);
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Matching is on the exact, case-sensitive specification name; any name not listed
			// falls to the default case and yields -1.
			string type = baseElement.Specification.Name;
			switch (type)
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
				// A type and its Filters variant share one page id, so both open the same help
				// page.
				case "LineSeparatorFilters":
					return 19917;
				case "Group":
				case "GroupFilters":
					return 19922;
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				case "Column":
				case "ColumnFilters":
					return 19990;
				case "Tabs":
				case "TabsFilter":
					return 19924;
				case "Tab":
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
				case "Parameter":
				case "InOutParameter":
					return 20506;
				case "Parameters":
				case "InOutParameters":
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
					// One specification name maps to two pages: an Attribute whose parent node is
					// named "Attributes" gets one id, and any other parent gets the other.
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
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
					// ControlInfoValues and ControlInfoValue are listed yet return -1, so they
					// hide the command just like unlisted names.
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
				default:
					break;
			}

			// Reached only through the default case.
			return -1;
		}
	}
}
