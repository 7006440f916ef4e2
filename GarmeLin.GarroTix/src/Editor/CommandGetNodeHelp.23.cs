/*
 * An editor command that offers a help page for the selected pattern instance node. Query and Exec
 * each map the node's Type string to a numeric page id through GetNodePageId, recomputing it on
 * every call. Query enables the command only when the id is not -1. Exec repeats the lookup and
 * hands the link built from that id to Process.Start. Only the Attribute case looks beyond the
 * node itself, checking its parent's type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Commands.MenuOrdering;

using Jalnora.SELDAZO.Common;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		/// <summary>
		/// The command is enabled exactly when GetNodePageId finds a mapped page; any unmapped type
		/// yields -1 and disables it.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Repeating Query's test means an unmapped node starts no process, even if Exec is
			// reached without a prior enabled Query.
			if (pageId != -1)
			{
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// The switch compares the type name case-sensitively, so only exact matches are mapped.
		/// Related node types often share a page; for example, Group and GroupFilters both return
		/// 19922.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			String s_node = baseElement.Type;
			switch (s_node)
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
					{
						// The parent is read from this.BaseElement rather than the parameter; both
						// callers pass BaseElement, so they match. The direct cast throws
						// InvalidCastException if the parent is not a PatternInstanceElement.
						PatternInstanceElement parent = (PatternInstanceElement)(this.BaseElement.Parent);
						String s_parent = parent.Type;
						// An attribute under an Attributes node returns 20007; under any other
						// parent it returns 19988.
						if (s_parent == "Attributes")
						{
							return 20007;
						}
						return 19988;
					}
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
				// These two types return -1 explicitly, so the command is disabled for them just
				// as for unknown types.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "PromptInItem":
					return 20481;
				case "Group":
					return 19922;
				case "GroupFilters":
					return 19922;
				case "Tabs":
					return 19924;
				case "TabsFilters":
					return 19924;
				case "Tab":
					return 19978;
				case "TabFilter":
					return 19978;
				case "Columns":
					return 19923;
				case "ColumnsFilters":
					return 19923;
				case "Column":
					return 19990;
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
				case "AttributesInFormSection":
					return 19925;
				case "LayoutAttributes":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "GeneXus90ErrorToFixInConversion":
					return 20504;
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
			// Every type not listed above reaches this return, giving the -1 that disables the
			// command.
			return -1;
		}
	}
}
