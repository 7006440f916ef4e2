/*
 * Offers a help command for the selected pattern node. Query and Exec each look up a page id from
 * the current BaseElement's specification name through GetNodePageId, with -1 marking node types
 * that have no page. Query enables the command only for a real id. Exec turns the id into a link
 * with WikiLinks.GetLinkForPageId and passes it to Process.Start. Nothing is cached, so the lookup
 * runs again on every call.
 */
using System.Diagnostics;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdGetNodeHelp; } }

		public override Image Image
		{
			get
			{
				// A new bitmap is made from the shared help icon each time this property is read.
				var baseImage = Jalnora.SELDAZO.Common.Resources.HelpIcon;
				return baseImage.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// This lookup also runs in Exec, and a result of -1 disables the command.
			var pageId = GetNodePageId(BaseElement);
			if (pageId == -1)
			{
				status.State = CommandState.Disabled;
			}
			else
			{
				status.State = CommandState.Enabled;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			var ep = GetNodePageId(BaseElement);
			// Exec computes the id again on its own, so it repeats the -1 check before building a
			// link.
			if (ep != -1)
			{
				var wikiLink = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(ep);
				Process.Start(wikiLink);
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive. Paired names such as "Group" and "GroupFilters"
		/// share one page. "ControlInfoValues", "ControlInfoValue" and any name not listed return
		/// -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			var stringHashItemType = baseElement.Specification.Name;

			switch (stringHashItemType)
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
				case "LineSeparatorFilters":
				case "LineSeparator":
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
				case "TabsFilter":
				case "Tabs":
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
					// This reads the parent of the BaseElement property, not the parameter, though
					// both callers pass BaseElement. An "Attribute" node directly under an
					// "Attributes" node gets 20007, and one under any other parent gets 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
					{
						return 20007;
					}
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
					return -1;
			}
		}
	}
}
