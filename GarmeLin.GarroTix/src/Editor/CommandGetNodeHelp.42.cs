/*
 * Maps the type of the selected pattern instance element to a numeric help page id, and offers a
 * command that opens the link built from that id. Query and Exec each call GetNodePageId on
 * BaseElement. Both treat -1 as meaning there is no help page, so for such nodes the command is
 * disabled and does nothing. Text and Image supply the command's caption and icon.
 */
using System;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;

using System.Diagnostics;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;

using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix;
using System.Drawing;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Framework.Options;

namespace GarmeLin.GarroTix.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		public override Image Image
		{
			get
			{
				// ToBitmap builds a new Bitmap from the shared icon resource each time this
				// property is read.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The enabled state follows the same -1 test that Exec applies, so the command is
			// disabled exactly on the nodes Exec would skip.
			int wikiPageId = GetNodePageId(this.BaseElement);
			status.State = (wikiPageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int wikiPageId = GetNodePageId(this.BaseElement);
			// The id is computed again here rather than carried over from Query, and this check
			// stops Exec from opening a link for a node that has no page.
			if (wikiPageId != -1)
			{
				// The link string is built from the page id and passed to Process.Start.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiPageId));
			}
		}

		/// <summary>
		/// Returns -1 for any type not listed. Several types share one id, such as Tabs and
		/// TabsFilters, or Action and ActionInCombo.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Matching is by exact, case-sensitive string comparison, so a type spelled any other
			// way falls through to the default.
			switch (baseElement.Type)
			{
				case "Instance":
					return 20477;
				case "Attributes":
					return 20551;
				case "Actions":
					return 20544;
				case "Action":
					return 20556;
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				case "ComboAction":
					return 20557;
				case "UserDefined":
					return 20541;
				case "DataSelector":
					return 20507;
				case "General":
					return 20480;
				case "WorkWith":
					return 20446;
				case "SubWorkWith":
					return 20479;
				case "ActionInCombo":
					return 20556;
				case "Components":
					return 20540;
				case "Events":
					return 20513;
				case "Event":
					return 20516;
				case "Transaction":
					return 20435;
				case "ParalelTransaction":
					return 20501;
				case "BusinessComponentDefinition":
					return 20524;
				case "SDTDefinition":
					return 20525;
				case "SDTItemDefinition":
					return 20526;
				case "VariableDefinition":
					return 20522;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "Variable":
					return 20006;
				case "EntityManager":
					return 20448;
				case "Orders":
					return 20002;
				case "Tabs":
					return 19924;
				case "TabsFilters":
					return 19924;
				case "GroupFilters":
					return 19922;
				case "Group":
					return 19922;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "WebComponent":
					return 20530;
				case "FormSection":
					return 20527;
				case "VariableInFormSection":
					return 19986;
				case "BusinessAnalysisView":
					return 21393;
				case "QueryObject":
					return 21394;
				case "PopOver":
					return 21604;
				case "EntitySummary":
					return 21605;
				case "AttributesSection":
					return 20582;
				case "TabularModes":
					return 20500;
				case "Modes":
					return 20496;
				case "LayoutContent":
					return 20896;
				case "LayoutVariable":
					return 20899;
				case "LayoutAttributes":
					return 19925;
				case "Parameter":
					return 20506;
				case "Parameters":
					return 20505;
				case "VariablesDefinition":
					return 20520;
				// These two types are listed but still yield -1, the same as the default, so the
				// command stays disabled on them.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				// Here the id depends on the parent element. An Attribute whose parent has type
				// Attributes gets 20007, and one under any other parent, such as Columns, gets
				// 19988. The parent is read from this.BaseElement.
				case "Attribute":
					if (((PatternInstanceElement)this.BaseElement.Parent).Type == "Attributes")
						return 20007;
					return 19988;
				case "ControlInfo":
					return 20028;
				case "Order":
					return 20011;
				case "OrderAttribute":
					return 20056;
				case "Link":
					return 20492;
				case "FixedData":
					return 20485;
				case "Column":
					return 19990;
				case "ColumnFilter":
					return 19990;
				case "Columns":
					return 19923;
				case "ColumnsFilters":
					return 19923;
				case "SimpleOrder":
					return 21037;
				case "AdvancedFilters":
					return 20593;
				case "TabFilter":
					return 19978;
				case "Tab":
					return 19978;
				case "PromptInItem":
					return 20481;
				case "GeneXus90WaringInConversion":
					return 20504;
				case "GeneXus90ErrorToFixInConversion":
					return 20504;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "AttributesInFormSection":
					return 19925;
				// An unmatched type returns -1, which both Query and Exec treat as having no help
				// page.
				default:
					return -1;
			}
		}
	}
}
