/*
 * Adds a help entry to the pattern editor for the selected node. Query and Exec both pass the node
 * to GetNodePageId, which maps the node's Type string to a wiki page id, or to -1 when the type
 * has no page. Query hides the command for -1 and enables it otherwise. Exec repeats the lookup
 * and only builds and opens the link when an id is found.
 */
using System;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers.Threading;
using Jalnora.SELDAZO.Common;
using System.Diagnostics;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.RaltaVio.Resources.Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			// The icon is converted to a new bitmap on every read of this property.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			// For example, a node of type "Rule" yields 20511, so the command is enabled. An
			// unrecognised type yields -1, so the command is hidden rather than shown disabled.
			int wikiPageId = GetNodePageId(this.BaseElement);

			if (wikiPageId != -1)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Invisible;
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			int wikiPageId;

			wikiPageId = GetNodePageId(this.BaseElement);

			// Exec does its own lookup instead of relying on Query, so -1 never reaches the link
			// builder.
			if (wikiPageId != -1)
			{
				// The link string is passed to Process.Start, which leaves it to the operating
				// system to open it.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiPageId));
			}
		}

		/// <summary>
		/// Matching is an exact, case-sensitive comparison on Type, and any type not listed falls
		/// through to -1. Several filter nodes share their base node's page: "TabFilter" and "Tab"
		/// both give 19978, and "ColumnsFilters" and "Columns" both give 19923.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Type;
			switch (nodeType)
			{
				#region Top Level Nodes

				case "Instance":
					return 20569;
				case "Prompt":
					return 20487;
				case "Modes":
					return 21985;
				case "WebComponent":
					return 20530;
				case "Attributes":
					return 20551;
				case "VariablesDefinition":
					return 20520;
				case "VariableDefinition":
					return 20522;
				case "Variable":
					return 20006;
				case "SDTDefinition":
					return 20525;
				case "SDTItemDefinition":
					return 20526;
				case "BusinessComponentDefinition":
					return 20524;
				case "DataSelector":
					return 20507;
				case "InOutParameters":
					return 20505;
				case "InOutParameter":
					return 20506;
				case "PromptInItem":
					return 20481;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				#endregion

				#region EventsAndRules Nodes
				//Events and Rules
				case "Events":
					return 20513;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "Event":
					return 20516;
				#endregion

				#region ActionsAndTransactions Nodes
				//Actions
				case "Actions":
					return 20544;
				case "Action":
					return 20556;

				//Transaction
				case "Transaction":
					return 20570;
				#endregion

				#region Filter and Ordering Nodes
				case "FixedData":
					return 20485;
				case "Orders":
					return 20002;
				case "Order":
					return 20011;
				case "SimpleOrder":
					return 21037;
				case "OrderAttribute":
					return 20056;
				#endregion

				#region Attributes Nodes
				case "AttributesInFormSection":
					return 19925;
				case "Attribute":
					// The "Attribute" type gets a different page depending on its parent. Under a
					// parent whose specification is named "Attributes" it returns 20007, and
					// anywhere else it returns 19988.
					if (this.BaseElement.Parent.Specification.Name != "Attributes")
						return 19988;
					return 20007;
				case "VariableInFormSection":
					return 19986;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "ColumnsFilters":
					return 19923;
				#endregion

				#region Form Design
				//Form Design Nodes
				case "AttributesSection":
					return 20582;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "FormSection":
					return 20527;
				case "Group":
					return 19922;
				case "ControlInfo":
					return 20028;

				//Tab Filters
				case "TabFilter":
					return 19978;

				//Line Separator Filters
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;

				//Group Filters
				case "GroupFilters":
					return 19922;

				//Link
				case "Link":
					return 20492;

				//Advanced Filters
				case "AdvancedFilters":
					return 20593;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;

				//Pop Over
				case "PopOver":
					return 21604;

				//Action Groups
				case "ActionGroup":
					return 20557;

				#endregion
			}

			// This is the "no page" value that both Query and Exec test for.
			return -1;
		}
	}
}
