/*
 * An editor command that opens a help page for the selected pattern-instance node. It maps the
 * node's specification name to a numeric page id. Query enables the command only when an id
 * exists, and Exec turns the id into a link through WikiLinks.GetLinkForPageId and passes it to
 * Process.Start. Both methods recompute the id from BaseElement, so nothing is stored between
 * them, and both cast BaseElement to PatternInstanceElement.
 */
using System.Drawing;
using System.Diagnostics;

using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;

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
			// Icon.ToBitmap builds a new Bitmap on every read of this property.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId((PatternInstanceElement)BaseElement);
			// A page id of -1 means the node has no help page, so the command is shown disabled.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId((PatternInstanceElement)BaseElement);
			// The check is repeated here so Exec never passes the -1 value to GetLinkForPageId.
			if (pageId == -1)
				return;
			Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		/// <summary>
		/// Several names share one id: "Group" and "GroupFilters" both give 19922, and "Parameter"
		/// and "InOutParameter" both give 20506. Names not listed, and the ControlInfoValues and
		/// ControlInfoValue entries, give -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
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
					// This reads BaseElement, not the parameter, which is the same element for
					// both callers. An attribute whose parent is named "Attributes" gets 20007,
					// and one under any other parent gets 19988.
					if (((PatternInstanceElement)BaseElement).Parent.Specification.Name != "Attributes")
						return 19988;
					return 20007;
				case "Variable":
					return 20006;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
					// These nodes are listed explicitly with -1, so the command stays disabled for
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
				case "PopOver":
					return 21604;
				default:
					return -1;
			}
		}
	}
}
