/*
 * Adds a pattern editor command that maps the selected element's specification name to a numeric
 * page id and opens the link built from that id. Query and Exec both call GetNodePageId on
 * BaseElement, so the command is enabled exactly when Exec would start a process. -1 is the shared
 * value for "no help page".
 */
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.RaltaVio.Resources;
using System.Diagnostics;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp:PatternEditorCommand
	{
		public override string Text
		{ get { return Messages.CmdGetNodeHelp; } }

		public override Image Image
		{ get { return global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

		/// <summary>
		/// The id is worked out again on each status query, so the enabled state follows whichever
		/// element is current.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (GetNodePageId(BaseElement) != -1)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Disabled;
		}

		/// <summary>
		/// The -1 check is repeated here because Exec does not depend on Query having run first.
		/// The string from GetLinkForPageId is passed straight to Process.Start.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);

			if (pageId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		/// <summary>
		/// Matching is on the exact, case-sensitive specification name. Some related names share
		/// one id; for example, Group and GroupFilters both return 19922.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
				case "Instance":
					return 20569;
				case "Prompt":
					return 20487;
				case "FilterAttribute":
					return 20008;
				case "Filter":
					return 20000;
				case "Group":
				case "GroupFilters":
					return 19922;
				case "Link":
					return 20492;
				case "PromptInItem":
					return 20481;
				case "Transaction":
					return 20570;
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				case "Attributes":
					return 20551;
				case "AttributesSection":
					return 20582;
				case "Attribute":
					// Attribute is the only case that also checks the parent of BaseElement: under
					// an Attributes node it returns 20007, and anywhere else it returns 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "SimpleOrder":
					return 21037;
				case "BusinessComponentDefinition":
					return 20524;
				case "ColumnFilters":
				case "Column":
					return 19990;
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				case "Tabs":
				case "TabsFilter":
					return 19924;
				case "TabFilter":
				case "Tab":
					return 19978;
				case "LineSeparatorFilters":
				case "LineSeparator":
					return 19917;
				case "WebComponent":
					return 20530;
				case "FixedData":
					return 20485;
				case "AttributesInFormSection":
					return 19925;
				case "FormSection":
					return 20527;
				case "VariableInFormSection":
					return 19986;
				case "ControlInfo":
					return 20028;
				// These names are listed but return -1, so the command stays disabled for them,
				// just as for unknown names.
				case "ControlInfoValues":
				case "ControlInfoValue":
					return -1;
				case "VariablesDefinition":
					return 20520;
				case "VariableDefinition":
					return 20522;
				case "SDTItemDefinition":
					return 20526;
				case "SDTDefinition":
					return 20525;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "DataSelector":
					return 20507;
				case "Events":
					return 20513;
				case "Event":
					return 20516;
				case "Actions":
					return 20544;
				case "Action":
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Parameters":
				case "InOutParameters":
					return 20505;
				case "Parameter":
				case "InOutParameter":
					return 20506;
				case "Variable":
					return 20006;
				case "Orders":
					return 20002;
				case "Order":
					return 20011;
				case "OrderAttribute":
					return 20056;
				case "AdvancedFilters":
					return 20593;
				case "PopOver":
					return 21604;
				case "Modes":
					return 20576;
				// Any name not listed falls through to -1, which disables the command.
				default:
					return -1;
			}
		}
	}
}
