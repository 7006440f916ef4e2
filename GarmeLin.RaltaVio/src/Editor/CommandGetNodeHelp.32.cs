/*
 * Offers a pattern editor command that opens the help page for the selected node. Query and Exec
 * both map the node's specification name to a help page id through GetNodePageId, where -1 means
 * no page. Query uses that result to enable or disable the command. Exec computes the id again,
 * turns it into a link with the statically imported GetLinkForPageId and hands the link to
 * Process.Start.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;
using GarmeLin.RaltaVio.Resources;
using GarmeLin.RaltaVio.Specification;
using GarmeLin.WorkWithDevices.Specification;
using LanviRa.Utils.Helpers;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using static Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks;

namespace GarmeLin.RaltaVio.Editor
{
	#pragma warning disable CS1591
	
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text { get { return Resources.Messages.CmdGetNodeHelp; } }		
		public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }
		/// <summary>
		/// The command is enabled only when the node maps to a real page id, so any name that falls
		/// through to -1 shows as disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int helpPageId = GetNodePageId(BaseElement);
			status.State = (helpPageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}
		/// <summary>
		/// The id is looked up again here rather than kept from Query, and the -1 check repeats so
		/// that nothing is launched for nodes without help.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			int helpPageId = GetNodePageId(BaseElement);
			if(helpPageId !=-1)
				Process.Start(GetLinkForPageId(helpPageId));
		}
		/// <summary>
		/// Matches the exact, case-sensitive specification name against fixed page ids. Several
		/// names share one id, such as Tabs and TabsFilter or Column and ColumnFilters, so those
		/// nodes open the same page.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeName = baseElement.Specification.Name;
			switch (nodeName)
			{
				case "PopOver":
					return 21604;

				case "VariableInFormSection":
					return 19986;

				case "Action":
					return 20556;

				case "ActionInCombo":
					return 20556;

				case "ComboAction":
					return 20557;

				case "Actions":
					return 20544;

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

				case "FixedData":
					return 20485;

				case "Event":
					return 20516;

				case "Events":
					return 20513;

				case "LineSeparatorFilters":
					return 19917;

				case "LineSeparator":
					return 19917;

				case "FormSection":
					return 20527;

				case "ControlInfo":
					return 20028;

				case "ColumnFilters":
					return 19990;

				case "Column":
					return 19990;

				case "ColumnsFilters":
					return 19923;

				case "Columns":
					return 19923;

				// These names are listed but still return -1, which leaves the command disabled
				// for them just as for names that match no case.
				case "ControlInfoValues":
					return -1;

				case "ControlInfoValue":
					return -1;

				case "Modes":
					return 20576;

				case "Rules":
					return 20510;

				case "Rule":
					return 20511;

				case "Filter":
					return 20000;

				case "FilterAttribute":
					return 20008;

				case "InOutParameter":
					return 20506;

				case "Parameter":
					return 20506;

				case "InOutParameters":
					return 20505;

				case "Parameters":
					return 20505;

				case "OrderAttribute":
					return 20056;

				case "Order":
					return 20011;

				case "Orders":
					return 20002;

				case "SimpleOrder":
					return 21037;

				case "GroupFilters":
					return 19922;

				case "Group":
					return 19922;

				case "Arguments":
					return 20414;

				case "Argument":
					return 20430;

				case "Variable":
					return 20006;

				case "WebComponent":
					return 20530;

				case "VariablesDefinition":
					return 20520;

				case "VariableDefinition":
					return 20522;

				case "SDTDefinition":
					return 20525;

				case "SDTItemDefinition":
					return 20526;

				case "AdvancedFilters":
					return 20593;

				case "BusinessComponentDefinition":
					return 20524;

				case "PromptInItem":
					return 20481;

				case "AttributesInFormSection":
					return 19925;

				case "AttributesSection":
					return 20582;

				case "Attributes":
					return 20551;

				// The only case that depends on context: it looks at the parent through the
				// BaseElement property rather than the parameter. Under a parent named Attributes
				// it returns one page, and anywhere else it returns another.
				case "Attribute":
					if (BaseElement.Parent.Specification.Name == "Attributes")
					{
						return 20007;
					}
					return 19988;

				case "Transaction":
					return 20570;

				case "Instance":
					return 20569;

				case "Prompt":
					return 20487;

				case "DataSelector":
					return 20507;

				default:
					break;
			}
		    
			// Reached for every name that has no case.
			return -1;
		}
	}
	#pragma warning restore CS1591		
}
