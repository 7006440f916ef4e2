/*
 * Adds a help command to the pattern editor that maps the selected element's specification name to
 * a numeric page id and opens the link built from that id. Query and Exec each recompute the id
 * from BaseElement. The command is hidden for any element without a page, and Exec does nothing
 * for it. -1 is the shared "no page" value that both methods check.
 */
using System;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			// The icon is converted to a new bitmap on every read of this property.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = GetNodePageId(BaseElement);
			// The state is Invisible rather than disabled, so the entry disappears entirely for
			// elements that have no mapped page.
			status.State = nodePageId != -1 ? CommandState.Enabled : CommandState.Invisible;
		}

		public override void Exec(CommandData cmdData)
		{
			int nodePageId = GetNodePageId(BaseElement);

			// Repeats Query's check so that an element without a page never reaches Process.Start.
			if (nodePageId != -1)
			{
				// Hands the link string to Process.Start, which launches it in a separate process
				// without waiting for it.
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}

		/// <summary>
		/// Matches the specification name exactly and case-sensitively. Filter variants such as
		/// "GroupFilters" share the page of their base node. Any unknown name falls through to -1.
		/// </summary>
		private int GetNodePageId(Packages.Patterns.Objects.PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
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
				case "InOutParameter":
				case "Parameter":
					return 20506;
				case "InOutParameters":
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
				// This name maps to two pages: an Attribute whose parent specification is named
				// "Attributes" yields 20007, and any other parent yields 19988.
				case "Attribute":
					if (BaseElement.Parent.Specification.Name == "Attributes")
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
				case "ControlInfoValue":
					// These names are listed explicitly but return the same -1 as unknown names,
					// so Query hides the command for them.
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
				case "PopOver":
					return 21604;
			}
			return -1;
		}
	}
}
