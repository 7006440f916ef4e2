/*
 * Opens a help page for the selected pattern node. Query and Exec each map the node's type string
 * to a page id through GetNodePageId, where -1 means no help. With -1 the command is disabled and
 * Exec does nothing. Otherwise Exec turns the id into a link with WikiLinks.GetLinkForPageId and
 * hands it to Process.Start.
 */
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using GarmeLin.RaltaVio.Resources;
using System;
using System.Drawing;
using System.Diagnostics;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;

		public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The id is recomputed on every status query, so the command is enabled only while the
			// current element's type has a mapping.
			int pageId = GetNodePageId(BaseElement);
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Exec repeats the lookup and the -1 check itself, so it does not rely on Query having
			// run first.
			int pageId = GetNodePageId(BaseElement); 
			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Matches the type name exactly and is case-sensitive. Some types share a page, for
		/// example Group and GroupFilters both give 19922, and Tab and TabFilter both give 19978.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string elementType = baseElement.Type;

			switch (elementType)
			{
				case "Order":
					return 20011;
				case "Link":
					return 20492;
				case "VariableDefinition":
					return 20522;
				case "Filter":
					return 20000;
				case "OrderAttribute":
					return 20056;
				case "Column":
					return 19990;
				case "Modes":
					return 21985;
				case "DataSelector":
					return 20507;
				case "VariableInFormSection":
					return 19986;
				case "PromptInItem":
					return 20481;
				case "Attributes":
					return 20551;
				case "AttributesInFormSection":
					return 19925;
				case "SimpleOrder":
					return 21037;
				case "TabFilter":
					return 19978;
				case "ColumnsFilters":
					return 19923;
				case "Arguments":
					return 20414;
				case "WebComponent":
					return 20530;
				case "LineSeparatorFilters":
					return 19917;
				case "AdvancedFilters":
					return 20593;
				case "GroupFilters":
					return 19922;
				case "InOutParameters":
					return 20505;
				case "BusinessComponentDefinition":
					return 20524;
				case "Actions":
					return 20544;
				case "Variable":
					return 20006;
				case "Transaction":
					return 20570;
				case "VariablesDefinition":
					return 20520;
				case "Events":
					return 20513;
				case "Group":
					return 19922;
				case "AttributesSection":
					return 20582;
				case "ControlInfo":
					return 20028;
				case "SDTItemDefinition":
					return 20526;
				case "Tab":
					return 19978;
				case "Argument":
					return 20430;
				case "FixedData":
					return 20485;
				case "Orders":
					return 20002;
				case "Instance":
					return 20569;
				case "Event":
					return 20516;
				case "FormSection":
					return 20527;
				case "InOutParameter":
					return 20506;
				case "Prompt":
					return 20487;
				// This is the only case that looks beyond the type name. An Attribute whose
				// parent's specification is named "Attributes" gives 20007; under any other parent
				// it gives 19988.
				case "Attribute":
					if (BaseElement.Parent.Specification.Name != "Attributes")
						return 19988;
					return 20007;
				case "Columns":
					return 19923;
				case "FilterAttribute":
					return 20008;
				case "Action":
					return 20556;
				case "Tabs":
					return 19924;
				case "Rules":
					return 20510;
				case "LineSeparator":
					return 19917;
				case "ActionGroup":
					return 20557;
				case "SDTDefinition":
					return 20525;
				case "Rule":
					return 20511;
				case "PopOver":
					return 21604;
				// Any type not listed falls here, and both callers treat -1 as "no help
				// available".
				default:
					return -1;
			}
		}
	}
}
