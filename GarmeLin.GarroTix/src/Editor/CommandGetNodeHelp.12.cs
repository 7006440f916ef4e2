/*
 * Adds an editor command that opens a help link for the selected pattern node. Query and Exec both
 * map the element's Type string to a numeric page id through GetNodePageId. Query enables the
 * command only when a mapping exists. Exec turns that id into a link with
 * WikiLinks.GetLinkForPageId and starts it. Nothing is cached, so the mapping is recomputed on
 * each call.
 */
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common;
using System.Drawing;
using System.Diagnostics;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		/// <summary>
		/// GetNodePageId returns this for types with no page; Query and Exec both compare against
		/// it, so no real page id may be -1.
		/// </summary>
		private const int PageNotFoundId = -1;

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
				// A new bitmap is built from the icon on every read of this property.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// For example, a node of Type "Rule" maps to 20511, so the command is enabled; an
			// unlisted Type falls to default, gives -1 and disables it.
			status.State = (pageId != PageNotFoundId) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);

			// The id is checked again here rather than trusting that Query ran and disabled the
			// command.
			if (pageId != PageNotFoundId)
			{
				// The link string is handed to Process.Start as the thing to start.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Matching is exact and case-sensitive; stacked case labels let several types share an
			// id, e.g. "Tab" and "TabFilter" both give 19978.
			switch (baseElement.Type)
			{
				case "Instance":
					return 20477;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Action":
					return 20556;
				case "ActionGroup":
					return 20557;
				case "Actions":
					return 20544;
				case "Attribute":
					// The parent's Type picks between two ids, 20007 under an "Attributes" parent
					// and 19988 elsewhere; it reads this.BaseElement, which is the node both
					// callers pass in.
					if (this.BaseElement.Parent.Type != "Attributes")
						return 19988;
					return 20007;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "PromptInItem":
					return 20481;
				case "Group":
				case "GroupFilters":
					return 19922;
				case "Tabs":
				case "TabsFilters":
					return 19924;
				case "Tab":
				case "TabFilter":
					return 19978;
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				case "Column":
				case "ColumnFilter":
					return 19990;
				case "FixedData":
					return 20485;
				case "Link":
					return 20492;
				case "Modes":
					return 21984;
				case "TabularModes":
					return 20500;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "OrderAttribute":
					return 20056;
				case "Parameter":
					return 20506;
				case "Parameters":
					return 20505;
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
				case "WorkWith":
					return 20446;
				case "SubWorkWith":
					return 20479;
				case "DataSelector":
					return 20507;
				case "General":
					return 20480;
				case "ParalelTransaction":
					return 20501;
				case "UserDefined":
					return 20541;
				case "Components":
					return 20540;
				case "Transaction":
					return 20435;
				case "EntityManager":
					return 20448;
				case "Variable":
					return 20006;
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
				case "LayoutAttributes":
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;
				case "GeneXus90ErrorToFixInConversion":
				case "GeneXus90WaringInConversion":
					return 20504;
				case "AdvancedFilters":
					return 20593;
				case "SimpleOrder":
					return 21037;
				case "LayoutContent":
					return 20896;
				case "LayoutVariable":
					return 20899;
				case "BusinessAnalysisView":
					return 21393;
				case "QueryObject":
					return 21394;
				case "PopOver":
					return 21604;
				case "EntitySummary":
					return 21605;
				// Any Type not listed ends here, which leaves the command disabled for that node.
				default:
					return PageNotFoundId;
			}
		}
	}
}
