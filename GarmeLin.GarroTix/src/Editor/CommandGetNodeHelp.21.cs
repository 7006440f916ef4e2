/*
 * Provides an editor command that opens help for the selected pattern element. Query and Exec both
 * map the element's Type string to a numeric page id through GetNodePageId, where -1 means there
 * is no help page. Query enables or disables the command from that result. Exec builds a link from
 * a valid id and hands it to Process.Start. The id is recomputed on every call, so it always
 * follows whatever BaseElement holds at that moment.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text =>Messages.CmdGetNodeHelp;
		public override System.Drawing.Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		/// <summary>
		/// The command is enabled only when the element's type has a page id. Unknown types and the
		/// explicit ControlInfoValue types both give -1, so the command is disabled for them.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);

			// Exec repeats the -1 check on its own, so nothing is started for an unmapped type
			// even if Exec runs without a prior Query.
			if (pageId != -1)
			{
				// The page id is the only input to the link builder, and the resulting string goes
				// straight to Process.Start.
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// This is a pure lookup on the type string and is case-sensitive, because C# string
		/// switches compare ordinally. Several types share one id through stacked case labels.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string type = baseElement.Type;

			switch (type)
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
				// Only this case looks beyond the element's own type. An Attribute directly under
				// an "Attributes" parent gets 20007, and any other Attribute gets 19988. It reads
				// this.BaseElement rather than the parameter, and the two are the same in both
				// callers.
				case "Attribute":
					if (this.BaseElement.Parent.Type == "Attributes")
						return 20007;
					return 19988;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
				// These two types are mapped to -1 on purpose, so the command is disabled for them
				// just as for an unmatched type.
				case "ControlInfoValues":
				case "ControlInfoValue":
					return -1;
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
				case "TabFilter":
				case "Tab":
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
			}
			// Any type string not listed above falls through to here, including a misspelled one,
			// and gets the same -1 that disables the command.
			return -1;
		}
	}
}
