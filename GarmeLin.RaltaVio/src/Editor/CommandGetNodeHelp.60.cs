/*
 * Offers a help command in the pattern editor for the selected element. It is enabled only when
 * the element's specification name maps to a page id, and running it opens the link built from
 * that id. Query and Exec each compute the id again from the current BaseElement and share no
 * state, so the enabled state and the action always follow the element selected at the time of the
 * call.
 */
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.RaltaVio.Resources;
using Artech.Packages.Patterns.Custom;
using System;
using System.Diagnostics;
using System.Drawing;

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
			// ToBitmap creates a new Bitmap from the icon on every read of this property.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// A result of -1 means no help page exists for the element, so the command is shown
			// disabled.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Exec checks for -1 again because it may be called without a prior Query.
			if (pageId != -1)
			{
				// The id is passed to GetLinkForPageId, and the returned string is started as a
				// process by the system shell.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(Packages.Patterns.Objects.PatternInstanceElement baseElement)
		{
			// The match is exact and case-sensitive. Several names share one id, for example
			// "Columns" and "ColumnsFilters" both give 19923.
			switch(baseElement.Specification.Name)
			{
				case "Orders":
					return 20002;
				case "TabsFilter":
					return 19924;
				case "AttributesSection":
					return 20582;
				case "InOutParameters":
					return 20505;
				case "ColumnsFilters":
					return 19923;
				case "Columns":
					return 19923;
				case "Prompt":
					return 20487;
				case "GroupFilters":
					return 19922;
				case "Tabs":
					return 19924;
				// Stacked labels map both names to the same id.
				case "TabFilter":
				case "Tab":
					return 19978;
				case "Attributes":
					return 20551;
				case "Attribute":
					// An "Attribute" gets 20007 when its parent's specification is "Attributes",
					// and 19988 under any other parent.
					if (this.BaseElement.Parent.Specification.Name != "Attributes")
					{
						return 19988;
					}
					return 20007;
				case "PromptInItem":
					return 20481;
				case "Parameters":
					return 20505;
				case "Order":
					return 20011;
				case "SimpleOrder":
					return 21037;
				case "OrderAttribute":
					return 20056;
				case "Group":
					return 19922;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "FormSection":
					return 20527;
				case "Parameter":
				case "InOutParameter":
					return 20506;
				case "DataSelector":
					return 20507;
				case "Filter":
					return 20000;
				case "AdvancedFilters":
					return 20593;
				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;
				case "FilterAttribute":
					return 20008;
				case "ColumnFilters":
				case "Column":
					return 19990;
				case "ControlInfo":
					return 20028;
				case "Instance":
					return 20569;
				case "Link":
					return 20492;
				case "SDTItemDefinition":
					return 20526;
				case "SDTDefinition":
					return 20525;
				case "Transaction":
					return 20570;
				case "Variable":
					return 20006;
				case "VariableDefinition":
					return 20522;
				case "BusinessComponentDefinition":
					return 20524;
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "Action":
					return 20556;
				case "WebComponent":
					return 20530;
				case "VariablesDefinition":
					return 20520;
				case "Actions":
					return 20544;
				case "Arguments":
					return 20414;
				case "Modes":
					return 20576;
				case "FixedData":
					return 20485;
				case "Argument":
					return 20430;
				case "ComboAction":
					return 20557;
				case "ActionInCombo":
					return 20556;
				default:
					// Any name not listed gives -1, which disables the command.
					return -1;
			}
		}
	}
}
