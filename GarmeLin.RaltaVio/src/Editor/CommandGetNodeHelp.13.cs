/*
 * Editor command that opens a help page for the selected pattern instance node. Query and Exec
 * each map the node's Type string to a page id through GetNodePageId. An id of -1 disables the
 * command and makes Exec do nothing. Any other id is turned into a link and opened. No state is
 * kept between calls, so the id is recomputed every time.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			// A new bitmap is created from the shared icon on every read of this property.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int helpId = GetNodePageId(BaseElement);
			// Only nodes whose type has a mapped page enable the command, so unmapped nodes show
			// it greyed out.
			status.State = helpId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Exec repeats the lookup rather than relying on Query, so running it on an unmapped
			// node does nothing.
			int helpId = GetNodePageId(BaseElement);

			if (helpId != -1)
			{
				string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpId);
				// Process.Start with a single string asks the operating system to open it, so the
				// link goes to the default handler for that link.
				Process.Start(url);
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive, and a null or unknown type falls through to -1.
		/// Several types share an id, for example both Columns and ColumnsFilters give 19923.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string type = baseElement.Type;
			switch (type)
			{
				case "Prompt":
					return 20487;
				case "Variable":
					return 20006;
				case "Attribute":
					// This checks the parent of the command's current BaseElement. An attribute
					// under a node whose specification is named "Attributes" gets 20007, and any
					// other attribute gets 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "DataSelector":
					return 20507;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "Column":
					return 19990;
				case "FilterAttribute":
					return 20008;
				case "Filter":
					return 20000;
				case "InOutParameter":
					return 20506;
				case "FixedData":
					return 20485;
				case "ColumnsFilters":
					return 19923;
				case "InOutParameters":
					return 20505;
				case "BusinessComponentDefinition":
					return 20524;
				case "SimpleOrder":
					return 21037;
				case "Rule":
					return 20511;
				case "ActionGroup":
					return 20557;
				case "AdvancedFilters":
					return 20593;
				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;
				case "Event":
					return 20516;
				case "WebComponent":
					return 20530;
				case "Columns":
					return 19923;
				case "Events":
					return 20513;
				case "VariableInFormSection":
					return 19986;
				case "Group":
					return 19922;
				case "GroupFilters":
					return 19922;
				case "AttributesInFormSection":
					return 19925;
				case "VariablesDefinition":
					return 20520;
				case "Tabs":
					return 19924;
				case "Tab":
				case "TabFilter":
					return 19978;
				case "OrderAttribute":
					return 20056;
				case "Arguments":
					return 20414;
				case "SDTItemDefinition":
					return 20526;
				case "SDTDefinition":
					return 20525;
				case "PromptInItem":
					return 20481;
				case "Transaction":
					return 20570;
				case "VariableDefinition":
					return 20522;
				case "Argument":
					return 20430;
				case "AttributesSection":
					return 20582;
				case "Attributes":
					return 20551;
				case "Action":
					return 20556;
				case "Actions":
					return 20544;
				case "FormSection":
					return 20527;
				case "Rules":
					return 20510;
				case "ControlInfo":
					return 20028;
				case "Modes":
					return 21985;
				case "Instance":
					return 20569;
				case "Link":
					return 20492;
				case "PopOver":
					return 21604;
			}

			// Query and Exec both test for this -1 value.
			return -1;
		}
	}
}
