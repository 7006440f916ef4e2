/*
 * Maps the selected pattern element to a help page. The element's specification name is looked up
 * in a fixed table to get a page id. Query uses that id to enable or disable the command, and Exec
 * turns it into a link and opens it. Both recompute the id from BaseElement, so they agree as long
 * as the element is unchanged between calls. An id of -1 marks elements with no help page.
 */
using System;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Helpers.Errors;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;

namespace GarmeLin.RaltaVio.Editor
{
	/// <summary>
	/// Editor command with a help icon and localized text, whose enablement depends on the current
	/// pattern element.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			// Each read of this property builds a new bitmap from the icon.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);

			// The command is disabled exactly when the lookup yields -1, which covers unknown
			// specification names and the two control-info value nodes.
			status.State = pageId == -1 ? CommandState.Disabled : CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			// Repeats the -1 check so Exec does not rely on the state Query set.
			if (pageId != -1)
			{
				string urlLink = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				// Passes the link to Process.Start, which opens it with whatever the system
				// associates with that link.
				Process.Start(urlLink);
			}
		}

		/// <summary>
		/// Several specification names share one page; for example, "Tab" and "TabFilter" both give
		/// 19978.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string elementSpecName = baseElement.Specification.Name;

			switch (elementSpecName)
			{
				case "FilterAttribute":
					return 20008;
				case "Group":
				case "GroupFilters":
					return 19922;
				case "Tab":
				case "TabFilter":
					return 19978;
				case "Tabs":
				case "TabsFilter":
					return 19924;
				case "Column":
				case "ColumnFilters":
					return 19990;
				case "Link":
					return 20492;
				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;
				case "Prompt":
					return 20487;
				case "PromptInItem":
					return 20481;
				case "VariablesDefinition":
					return 20520;
				case "FixedData":
					return 20485;
				case "VariableInFormSection":
					return 19986;
				case "AttributesInFormSection":
					return 19925;
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "Rule":
					return 20511;
				case "Rules":
					return 20510;
				case "Modes":
					return 20576;
				case "Orders":
					return 20002;
				case "Order":
					return 20011;
				case "SimpleOrder":
					return 21037;
				case "OrderAttribute":
					return 20056;
				case "Parameters":
				case "InOutParameters":
					return 20505;
				case "Parameter":
				case "InOutParameter":
					return 20506;
				case "SDTDefinition":
					return 20525;
				case "SDTItemDefinition":
					return 20526;
				case "Action":
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Actions":
					return 20544;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
				case "ControlInfoValue":
					return -1;
				case "DataSelector":
					return 20507;
				case "PopOver":
					return 21604;
				case "AttributesSection":
					return 20582;
				case "Attributes":
					return 20551;
				// "Attribute" is the only case that also looks at the parent: under an
				// "Attributes" node it gives 20007, and anywhere else 19988.
				case "Attribute":
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "Filter":
					return 20000;
				case "AdvancedFilters":
					return 20593;
				case "WebComponent":
					return 20530;
				case "BusinessComponentDefinition":
					return 20524;
				case "Transaction":
					return 20570;
				case "Instance":
					return 20569;
				case "FormSection":
					return 20527;
				case "Variable":
					return 20006;
				case "VariableDefinition":
					return 20522;
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				// Any name not listed lands here, so a new element kind stays disabled until a
				// case is added for it.
				default:
					return -1;
			}
		}
	}
}
