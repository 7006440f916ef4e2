/*
 * Opens a help page for the selected pattern-editor node. Query and Exec both call GetNodePageId
 * on BaseElement, which maps the node's specification name to a numeric page id, or -1 when there
 * is none. Query enables the command only for a real id. Exec repeats the same lookup and passes
 * the link built from that id to Process.Start, so the two stay consistent.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using Jalnora.Common.Framework.Help;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Entities;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Packages.Patterns.Specification;

using BuildIn = Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	/// <summary>
	/// Editor command whose label and icon come from resources; its enabled state and action depend
	/// only on the current BaseElement.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.RaltaVio.Resources.Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void	Query(CommandData cmdData, CommandStatus status)
		{
			int id = GetNodePageId(BaseElement);
			// Any -1 from the lookup, whether an unknown name or an explicitly excluded one,
			// disables the command.
			status.State = id != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void	Exec(CommandData cmdData)
		{
			// The lookup runs again here rather than relying on Query having run, and the -1 guard
			// keeps a link from being built without a page.
			int id = GetNodePageId(BaseElement);
			if (id != -1)
			{
				System.Diagnostics.Process.Start(BuildIn.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(id));
			}
		}

		/// <summary>
		/// Exact, case-sensitive match on the specification name. Some names share a page:
		/// LineSeparator and LineSeparatorFilters both give 19917.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string type = baseElement.Specification.Name;
			switch (type)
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
					// Only Attribute also depends on context: under a parent named "Attributes" it
					// gives 20007, and under any other parent it gives 19988.
					if (baseElement.Parent.Specification.Name == "Attributes")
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
				case "ControlInfoValue":
				case "ControlInfoValues":
					// These names return -1 explicitly, which leaves the command disabled for
					// them.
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
			// Any name not listed above also gives -1.
			return -1;
		}
	}
}
