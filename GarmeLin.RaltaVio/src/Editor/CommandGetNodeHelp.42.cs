/*
 * Provides a context command in the pattern instance editor that opens a help page for the
 * selected node. GetNodePageId maps the node's specification name to a numeric page id, where -1
 * means the node has no page. Query uses that id to show or hide the command. Exec computes the
 * same id again and passes the link built from it to Process.Start, so both agree on which nodes
 * have help.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;

		public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		/// <summary>
		/// Nodes without a page hide the command instead of disabling it. For example, a
		/// ControlInfoValue node yields -1 and its state becomes Invisible.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status) =>
			status.State = GetNodePageId(this.BaseElement) != -1 ? CommandState.Enabled : CommandState.Invisible;

		public override void Exec(CommandData cmdData)
		{
			int itemPageId = GetNodePageId(this.BaseElement);

			// The -1 check is repeated here so that a node without a page never starts a process.
			if (itemPageId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(itemPageId));
		}

		/// <summary>
		/// Matching is exact and case-sensitive on Specification.Name, and any name that is not
		/// listed falls through to -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Specification.Name;
			switch (nodeType)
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

				// Paired names such as LineSeparator and LineSeparatorFilters share one page, so
				// each filter variant reuses the help of its ordinary element.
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
				{
					// Attribute has two pages: one when the parent node's specification is named
					// Attributes, and another for every other parent. This reads the parent of
					// this.BaseElement, which is the element both callers pass in.
					var parentName = this.BaseElement.Parent.Specification.Name;
					if (parentName == "Attributes")
						return 20007;

					return 19988;
				}

				case "Variable":
					return 20006;

				case "Filter":
					return 20000;

				case "FilterAttribute":
					return 20008;

				case "ControlInfo":
					return 20028;

				// These names are listed only to return -1, the same result as an unlisted name,
				// so these nodes get no help command.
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

				case "PopOver":
					return 21604;
			}

			// Reached for every specification name that has no case above.
			return -1;
		}

	}
}
