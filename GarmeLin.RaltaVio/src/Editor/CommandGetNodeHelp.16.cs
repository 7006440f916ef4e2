/*
 * Adds an editor command that turns the selected pattern element's type into a number and, when a
 * match is found, passes the link built from that number to Process.Start. Query and Exec both
 * call GetNodePageId on the same BaseElement. The command is therefore enabled exactly when Exec
 * would start a process, and -1 serves as the shared "no match" value.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.RaltaVio.Resources;
using System.Diagnostics;
using System.Drawing;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		public override Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		/// <summary>
		/// The command is enabled only when the element's type maps to a value other than -1. For
		/// example, "ControlInfoValue" or any unlisted type leaves it disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int page = GetNodePageId(base.BaseElement);
			status.State = (page != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		/// <summary>
		/// Exec repeats the lookup instead of relying on Query, so a direct call on an unmapped
		/// element does nothing.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			int page = GetNodePageId(base.BaseElement);
			if (page != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(page));
			}
		}

		/// <summary>
		/// Matching uses the exact, case-sensitive type string, and any type not listed falls
		/// through to default.
		/// </summary>
		private int GetNodePageId(Jalnora.Packages.Patterns.Objects.PatternInstanceElement baseElement)
		{
			switch (baseElement.Type)
			{
				case "Prompt":
					return 20487;
				case "Attribute":
					// An "Attribute" element gets one of two values depending on its parent's
					// specification name. This line reads base.BaseElement, not the parameter, but
					// both callers pass that same object.
					if (base.BaseElement.Parent.Specification.Name != "Attributes")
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
				// ControlInfoValue and ControlInfoValues return -1, like default, so the command
				// stays disabled for them.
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
				case "ActionGroup":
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
				case "Modes":
					return 21985;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "Instance":
					return 20569;
				case "Transaction":
					return 20570;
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
				case "FormSection":
					return 20527;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				// Some types share a value, such as both line separator types or Tab and
				// TabFilter, so they open the same link.
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "ColumnsFilters":
					return 19923;
				case "Tab":
					return 19978;
				case "Tabs":
					return 19924;
				case "TabFilter":
					return 19978;
				case "GroupFilters":
					return 19922;
				case "Group":
					return 19922;
				case "FixedData":
					return 20485;
				case "SimpleOrder":
					return 21037;
				case "Rule":
					return 20511;
				case "Rules":
					return 20510;
				case "InOutParameters":
					return 20505;
				case "InOutParameter":
					return 20506;
				case "WebComponent":
					return 20530;
				case "Link":
					return 20492;
				case "PopOver":
					return 21604;
				case "PromptInItem":
					return 20481;
				case "Events":
					return 20513;
				case "Event":
					return 20516;
				case "AttributesSection":
					return 20582;
				case "Attributes":
					return 20551;
				case "ControlInfoValues":
					return -1;
				default:
					return -1;
			}
		}
	}
}
