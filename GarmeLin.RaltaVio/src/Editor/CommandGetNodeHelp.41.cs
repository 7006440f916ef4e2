/*
 * Finds a help page for the selected pattern-editor node and opens it from the editor's command
 * menu. GetNodePageId turns the node's specification name into a numeric page id, and -1 means
 * there is no page. Query uses that id to enable or disable the command, and Exec looks it up
 * again before opening the link built from it.
 */
using System.Drawing;

namespace GarmeLin.RaltaVio.Editor
{
	using System;
	using Artech.Common.Framework.Commands;
	using Artech.Packages.Patterns.Custom;
	using Artech.Common.Packages;
	using Jalnora.SELDAZO.Common;

	using PatternResources = GarmeLin.RaltaVio.Resources;
	using Artech.Packages.Patterns.Objects;
	using Artech.Packages.Patterns.Specification;
	using Jalnora.SELDAZO.Common.Helpers;

	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return PatternResources.Messages.CmdGetNodeHelp;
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
		/// The command is enabled only when the lookup finds a page. Unlisted specification names
		/// and names mapped to -1 leave it disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int helpPage = GetNodePageId(this.BaseElement);
			status.State = (helpPage != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Exec looks up the id again instead of relying on the state Query set. The -1 check
			// keeps Process.Start from being called when there is no page.
			int helpPage = GetNodePageId(this.BaseElement);
			if (helpPage != -1)
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpPage));
		}

		/// <summary>
		/// The match is an exact, case-sensitive comparison against the node's specification name.
		/// Several names share an id: for example, Parameter and InOutParameter both return 20506,
		/// and Tabs and TabsFilter both return 19924.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string baseElementSpecificationType = baseElement.Specification.Name;
			switch (baseElementSpecificationType)
			{
				case "BusinessComponentDefinition":
					return 20524;
				case "SDTDefinition":
					return 20525;
				case "SDTItemDefinition":
					return 20526;
				case "VariableDefinition":
					return 20522;
				case "VariablesDefinition":
					return 20520;
				case "InOutParameter":
					return 20506;
				case "Parameter":
					return 20506;
				case "Parameters":
					return 20505;
				case "Rule":
					return 20511;
				case "Rules":
					return 20510;
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "FormSection":
					return 20527;
				case "WebComponent":
					return 20530;
				case "FilterAttribute":
					return 20008;
				case "FixedData":
					return 20485;
				case "ControlInfo":
					return 20028;
				// These two names return -1 on purpose, so the command is disabled for them just
				// as it is for an unlisted name.
				case "ControlInfoValue":
					return -1;
				case "ControlInfoValues":
					return -1;
				case "AttributesSection":
					return 20582;
				case "Attributes":
					return 20551;
				// Attribute is the one case that also reads the parent node. Under a parent whose
				// specification is "Attributes" it returns 20007, and under any other parent it
				// returns 19988.
				case "Attribute":
					if (baseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "Variable":
					return 20006;
				case "Action":
					return 20556;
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
				case "Filter":
					return 20000;
				case "Orders":
					return 20002;
				case "Order":
					return 20011;
				case "OrderAttribute":
					return 20056;
				case "SimpleOrder":
					return 21037;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "LineSeparator":
					return 19917;
				case "GroupFilters":
					return 19922;
				case "ColumnsFilters":
					return 19923;
				case "ColumnFilters":
					return 19990;
				case "LineSeparatorFilters":
					return 19917;
				case "TabsFilter":
					return 19924;
				case "TabFilter":
					return 19978;
				case "PromptInItem":
					return 20481;
				case "PopOver":
					return 21604;
				case "Modes":
					return 20576;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "Group":
					return 19922;
				case "Transaction":
					return 20570;
				case "Instance":
					return 20569;
				case "InOutParameters":
					return 20505;
				case "Prompt":
					return 20487;
				case "Link":
					return 20492;
			}
			// Any name not listed above ends up here.
			return -1;
		}
	}
}
