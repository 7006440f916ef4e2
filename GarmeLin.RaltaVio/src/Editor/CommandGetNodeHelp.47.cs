/*
 * Adds an editor command that opens a help page for the selected pattern node. Query and Exec both
 * map the node's specification name to a numeric page id through GetNodePageId. Query enables the
 * command only when an id is found. Exec passes the link that LanviRaPatternsConstants.WikiLinks
 * builds for that id to Process.Start. The id is recomputed on every call, so no state is kept
 * between Query and Exec.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;
using GarmeLin.RaltaVio.Resources;
using GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;
using System.Drawing;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		/// <summary>
		/// The menu caption is taken from the localized Messages resources.
		/// </summary>
		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		/// <summary>
		/// Converts the shared help icon to a new bitmap on each read.
		/// </summary>
		public override Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int intPageId = GetNodePageId(BaseElement);
			// -1 is the value GetNodePageId returns when no help page is mapped, so nodes of
			// unknown kinds show a disabled entry.
			status.State = intPageId != -1 ? CommandState.Enabled : CommandState.Disabled;	
		}

		public override void Exec(CommandData cmdData)
		{
			int intPageId = GetNodePageId(BaseElement);
			// Uses the same -1 check as Query, so an unmapped node never starts a process.
			if (intPageId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(intPageId));
		}

		/// <summary>
		/// Returns the page id mapped to the node's specification name, or -1 when none is mapped.
		/// Several names share one id, for example Group and GroupFilters both give 19922.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
				case "Attributes":
					return 20551;
				case "Attribute":
					// An Attribute whose parent is an Attributes node gets 20007, and an Attribute
					// under any other parent gets 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					else
						return 19988;
				case "Event":
					return 20516;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "Variable":
					return 20006;
				case "Prompt":
					return 20487;
				case "PromptInItem":
					return 20481;
				case "Instance":
					return 20569;
				case "Parameters":
					return 20505;
				case "Parameter":
					return 20506;
				case "FixedData":
					return 20485;
				case "TabsFilter":
					return 19924;
				case "Events":
					return 20513;
				case "DataSelector":
					return 20507;
				case "Group":
					return 19922;
				case "GroupFilters":
					return 19922;
				case "AttributesSection":
					return 20582;
				case "Tab":
					return 19978;
				case "AttributesInFormSection":
					return 19925;
				case "FormSection":
					return 20527;
				case "VariableInFormSection":
					return 19986;
				case "WebComponent":
					return 20530;
				case "Order":
					return 20011;
				case "AdvancedFilters":
					return 20593;
				case "FilterAttribute":
					return 20008;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "Modes":
					return 20576;
				case "VariablesDefinition":
					return 20520;
				case "ComboAction":
					return 20557;
				case "Action":
					return 20556;
				case "Actions":
					return 20544;
				case "BusinessComponentDefinition":
					return 20524;
				case "SDTDefinition":
					return 20525;
				case "SDTItemDefinition":
					return 20526;
				case "ActionInCombo":
					return 20556;
				case "VariableDefinition":
					return 20522;
				case "OrderAttribute":
					return 20056;
				case "Orders":
					return 20002;
				case "SimpleOrder":
					return 21037;
				case "PopOver":
					return 21604;
				case "ControlInfo":
					return 20028;
				case "Filter":
					return 20000;
				case "Link":
					return 20492;
				case "ColumnFilters":
					return 19990;
				case "ColumnsFilters":
					return 19923;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "Tabs":
					return 19924;
				case "TabFilter":
					return 19978;
				case "Transaction":
					return 20570;
				case "Arguments":
					return 20414;
				case "InOutParameter":
					return 20506;
				case "InOutParameters":
					return 20505;
				case "Argument":
					return 20430;
						
				// These two names fall through to default, so they get -1 and have no help page.
				case "ControlInfoValue":		
				case "ControlInfoValues":		
				default:
					return -1;
			}
		}
	}
}
