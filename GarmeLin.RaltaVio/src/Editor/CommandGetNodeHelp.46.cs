/*
 * Adds a pattern-editor command that opens a help link for the selected node. Query and Exec both
 * pass BaseElement to GetNodePageId, which turns the node's specification name into a numeric id,
 * with -1 meaning there is no page. Query disables the command on -1. Exec turns a valid id into a
 * link through LanviRaPatternsConstants.WikiLinks and starts it with Process.Start. No state is
 * kept between calls, so the id is recomputed each time.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common;
using Jalnora.Common.Framework.Commands;

using GarmeLin.RaltaVio.Resources;

using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Specification;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;

		public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		/// <summary>
		/// The id is recomputed on every status query, so enablement follows whichever node
		/// BaseElement refers to at that moment.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);

			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);

			// Exec repeats Query's check instead of relying on the command having been disabled,
			// so on -1 nothing is started.
			if (pageId != -1)
			{
				string link = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);

				Process.Start(link);
			}
		}

		/// <summary>
		/// Matches Specification.Name with an exact, case-sensitive switch. Several names share one
		/// id, such as "Tab" and "TabFilter".
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string name = baseElement.Specification.Name;

			switch (name)
			{
				case "AttributesInFormSection":
					return 19925;
				case "AttributesSection":
                    return 20582;
				case "Attributes":
                    return 20551;
				case "Attribute":
					// "Attribute" is the only name whose id also depends on its parent, so Parent
					// is dereferenced here and must be non-null. Under a node named exactly
					// "Attributes" it yields 20007, and anywhere else 19988.
					if(baseElement.Parent.Specification.Name.Equals("Attributes", StringComparison.Ordinal)) 
						return 20007;
                    else
                        return 19988;
				case "Variable":
					return 20006;
				case "LineSeparatorFilters":
				case "LineSeparator":
					return 19917;
				case "Filter":
					return 20000;
				case "GroupFilters":
				case "Group":
					return 19922;
				case "FilterAttribute":
					return 20008;
				case "ColumnsFilters":
				case "Columns":
					return 19923;
				case "ColumnFilters":
				case "Column":
					return 19990;
				case "TabsFilter":
				case "Tabs":
					return 19924;
				case "Tab":
				case "TabFilter":
					return 19978;
				case "VariableInFormSection":
					return 19986;
				case "Prompt":
					return 20487;
				case "PromptInItem":
					return 20481;
				case "Link":
					return 20492;
				case "WebComponent":
					return 20530;
				case "BusinessComponentDefinition":
					return 20524;
				case "VariablesDefinition":
					return 20520;
				case "Transaction":
					return 20570;
				case "Parameter":
				case "InOutParameter":
					return 20506;
				case "Parameters":
				case "InOutParameters":
					return 20505;
				case "SDTItemDefinition":
					return 20526;
				case "VariableDefinition":
					return 20522;
				case "SDTDefinition":
					return 20525;
				case "SimpleOrder":
					return 21037;
				case "FixedData":
					return 20485;
				case "PopOver":
					return 21604;
				case "Modes":
					return 20576;
				case "Instance":
					return 20569;
				case "AdvancedFilters":
					return 20593;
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
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "Rule":
					return 20511;
				case "Rules":
					return 20510;
				case "ControlInfo":
					return 20028;
				// These two names return -1 explicitly, so the command is disabled for them just
				// as for unlisted names.
				case "ControlInfoValue":
				case "ControlInfoValues":
					return -1;
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				case "DataSelector":
					return 20507;
				case "FormSection":
					return 20527;
				// For example, a node named "Foo" yields -1, so Query disables the command and
				// Exec starts nothing.
				default:
					return -1;
			}
		}
	}
}
