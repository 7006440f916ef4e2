/*
 * Offers an editor command that opens a help page for the selected pattern node. Query and Exec
 * each map the base element's type name to a page id through GetNodePageId, where -1 means no
 * page. A -1 disables the command and makes Exec do nothing. Otherwise Exec turns the id into a
 * link and starts it.
 */
using System;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	using System.Drawing;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Common.Helpers;
	using Jalnora.SELDAZO.Common;
	using GarmeLin.GarroTix.Resources;

	/// <summary>
	/// Only Text, Image, Query and Exec are overridden, and the node the command acts on comes from
	/// the inherited BaseElement.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;

		/// <summary>
		/// Icon.ToBitmap creates a new bitmap each time this property is read.
		/// </summary>
		public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		/// <summary>
		/// The page id is recomputed on every status query, so the enabled state follows whichever
		/// node is current at that moment.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = this.GetNodePageId(this.BaseElement);
			status.State = nodePageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int nodePageId = this.GetNodePageId(this.BaseElement);
			if (nodePageId != -1)
			{
				string link = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId);
				// The link is passed as the thing to start, and the returned process is neither
				// kept nor checked.
				System.Diagnostics.Process.Start(link);
			}
		}

		/// <summary>
		/// Matching is an exact, case-sensitive comparison against fixed names, and any name not
		/// listed yields -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// The node's Type is cast to string so it can drive the switch below.
			string type = (string)(baseElement.Type);

			switch (type)
			{
				case "Instance":
					return 20477;

				case "Arguments":
					return 20414;

				case "Argument":
					return 20430;

				// Cases that share a label open one page, for example "Tab" and "TabFilter" both
				// return the same id.
				case "Action":
				case "ActionInCombo":
					return 20556;

				case "ComboAction":
					return 20557;

				case "Actions":
					return 20544;

				case "Attribute":
					// An Attribute's page depends on its parent: a parent of type "Attributes"
					// selects one id, and any other parent selects the second. This reads
					// BaseElement rather than the parameter, which matches because both callers in
					// this class pass BaseElement.
					return this.BaseElement.Parent.Type == "Attributes" ? 20007 : 19988;

				case "Attributes":
					return 20551;

				case "ControlInfo":
					return 20028;

				// These two types are named but return -1 like the default, so the command stays
				// disabled for them.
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
					return 20496;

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
				case "LayoutAttributes":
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

				// A null type also lands here, since no case matches null.
				default:
					return -1;
			}
		}
	}
}
