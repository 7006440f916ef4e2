/*
 * Provides a pattern editor command that opens a help page for the selected node. Both Query and
 * Exec call GetNodePageId on BaseElement, which maps the node's type to a numeric page id, with -1
 * meaning no help exists. Query enables the command only for mapped types, and Exec passes the id
 * to LanviRaPatternsConstants.WikiLinks to build the link it starts.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		/// <summary>
		/// A new bitmap is created from the shared help icon on every read of this property.
		/// </summary>
		public override System.Drawing.Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = GetNodePageId(BaseElement);
			// Evaluating the id on each query greys the command out for any node type without a
			// help page.
			status.State = (nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Exec repeats the lookup instead of trusting Query, so calling it on an unmapped node
			// does nothing.
			int nodePageId = GetNodePageId(BaseElement);
			if (nodePageId != -1)
			{
				// Opens the wiki page related with the node in a browser
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive on the type string. Several types share one page;
		/// for example, both LineSeparator and LineSeparatorFilters yield 19917.
		/// </summary>
		private int GetNodePageId(Packages.Patterns.Objects.PatternInstanceElement baseElement)
		{			
			string nodeType = baseElement.Type;

			switch (nodeType)
			{
				case "Instance":
					return 20569;
				case "Transaction":
					return 20570;
				case "Prompt":
					return 20487;
				case "Modes":
					return 21985;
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
					return 19990;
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
				case "InOutParameter":
					return 20506;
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
					// The page for an Attribute depends on its parent: under a node whose
					// specification is named "Attributes" it yields 20007, and anywhere else it
					// yields 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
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
				// These two types are matched explicitly but return -1, so they are treated like
				// unlisted types.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "OrderAttribute":
					return 20056;
				case "Action":
					return 20556;
				case "ActionGroup":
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

			// Any type not listed above gets -1, which disables the command.
			return -1;
		}
	}
}
