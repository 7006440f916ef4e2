/*
 * Opens a help page for the selected node in the pattern editor. Query and Exec both map the
 * node's specification name through GetNodePageId to a numeric page id, where -1 means there is no
 * page. Query uses that id to enable or disable the command, and Exec turns it into a link and
 * starts it. The lookup runs again on every call.
 */
using System;
using Jalnora.Packages.Patterns.Objects;
using PM = GarmeLin.RaltaVio.Resources.Messages;
using Resources = Jalnora.SELDAZO.Common.Resources;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return PM.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			// The resource is cast to an Icon, and a new bitmap is made from it each time this
			// property is read.
			get { return ((System.Drawing.Icon)Resources.HelpIcon).ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodeHelpId = GetNodePageId(this.BaseElement);
			// The command is enabled only when the name maps to a page id, so an unknown name, or
			// one mapped to -1, disables it.
			status.State = (nodeHelpId != -1 ? CommandState.Enabled : CommandState.Disabled);

		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);

			// The id is checked again because Exec recomputes it and does not rely on Query having
			// run.
			if(pageId != -1)
			{
				// The constants helper builds a link from the id, and Process.Start asks the
				// system to open that link.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Names are matched exactly and case-sensitively; some pairs, such as a section and its
		/// Filters variant, share one page.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement) 
		{
			string name = baseElement.Specification.Name;
			switch (name)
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
					// An Attribute node gets 20007 when its parent is named Attributes and 19988
					// under any other parent.
					if (!this.BaseElement.Parent.Specification.Name.Equals("Attributes"))
					{
						return 19988;
					}
					else
					{
						return 20007;
					}
				case "Variable":
					return 20006;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "ControlInfo":
					return 20028;
				// These two names return -1 explicitly, which disables the command just as an
				// unknown name does.
				case "ControlInfoValues":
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
				case "PopOver":
					return 21604;
				default:
					{
						break;
					}
			}
			return -1;
		}
	}
}
