/*
 * Adds an editor command that opens a help page for the selected pattern node. Query and Exec each
 * map the current element's specification name to a numeric page id through GetNodePageId, which
 * returns -1 for names it does not list. Query disables the command on -1. Exec checks for -1
 * again, then builds a link from the id and starts a process with it, so one mapping decides both
 * availability and action.
 */
using System;
using System.Drawing;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	/// <summary>
	/// Pattern editor command that acts on the inherited BaseElement.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.RaltaVio.Resources.Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			get
			{
				// Builds a new bitmap from the shared help icon on every read.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			int kwbHelpPageId = GetNodePageId(this.BaseElement);
			// A node whose name is not listed, such as "Foo", yields -1 and stays disabled.
			status.State = (kwbHelpPageId == -1) ? CommandState.Disabled : CommandState.Enabled;
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			int kwbHelpPageId;
			// The id is computed again rather than reused from Query, and the -1 guard stops an
			// unmapped node from producing a link.
			kwbHelpPageId = GetNodePageId(this.BaseElement);
			if (kwbHelpPageId != -1)
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(kwbHelpPageId));
		}

		/// <summary>
		/// Case-sensitive exact match on the specification name; several names share a page, e.g.
		/// "Tabs" and "TabsFilter" both return 19924.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string elementNodeName = (string) baseElement.Specification.Name ;
			switch (elementNodeName)
			{
				case "DataSelector":
					return 20507;
				case "TabsFilter":
					return 19924;
				case "AdvancedFilters":
					return 20593;
				case "VariableInFormSection":
					return 19986;
				case "AttributesInFormSection":
					return 19925;
				case "LineSeparator":
					return 19917;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "Prompt":
					return 20487;
				case "PromptInItem":
					return 20481;
				case "FixedData":
					return 20485;
				case "Variable":
					return 20006;
				case "ColumnFilters":
					return 19990;
				case "ColumnsFilters":
					return 19923;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "VariablesDefinition":
					return 20520;
				case "WebComponent":
					return 20530;
				case "Instance":
					return 20569;
				case "GroupFilters":
					return 19922;
				case "Group":
					return 19922;
				case "LineSeparatorFilters":
					return 19917;
				case "Parameter":
					return 20506;
				case "InOutParameter":
					return 20506;
				case "Parameters":
					return 20505;
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Link":
					return 20492;
				case "SimpleOrder":
					return 21037;
				case "OrderAttribute":
					return 20056;
				case "TabFilter":
					return 19978;
				case "Filter":
					return 20000;
				case "InOutParameters":
					return 20505;
				case "Attributes":
					return 20551;
				// Only this name depends on context: under a parent named "Attributes" it returns
				// 20007, and anywhere else 19988.
				case "Attribute":
					if ((string)BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "Rule":
					return 20511;
				case "Rules":
					return 20510;
				case "FilterAttribute":
					return 20008;
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "SDTItemDefinition":
					return 20526;
				case "FormSection":
					return 20527;
				case "Transaction":
					return 20570;
				case "BusinessComponentDefinition":
					return 20524;
				case "AttributesSection":
					return 20582;
				case "Action":
					return 20556;
				case "Actions":
					return 20544;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "VariableDefinition":
					return 20522;
				case "SDTDefinition":
					return 20525;
				case "ControlInfo":
					return 20028;
				case "Modes":
					return 20576;
				case "PopOver":
					return 21604;
			}
			// Every unlisted name falls through to -1, which callers treat as no help page.
			return -1;
		}
	}
}
