/*
 * Adds a help command to the pattern editor: it maps the selected instance element's node type to
 * a numeric page id and opens the link built from that id. Query and Exec each recompute the id
 * through GetNodePageId, so the command is enabled exactly when Exec would open something. The
 * value -1 means there is no help page. The mapping keeps no state between calls and reads only
 * the element's type and, for attributes, its parent's type.
 */
namespace GarmeLin.GarroTix.Editor
{
	using System.Diagnostics;
	using System.Drawing;

	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Artech.Common.Framework.Commands;
	using GarmeLin.GarroTix.Resources;

	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		#region Command metadata

		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get { return Resources.HelpIcon.ToBitmap(); }
		}

		/// <summary>
		/// Runs before the command is offered. Any node type without a mapped page, including
		/// unknown types, leaves the command disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePage = this.GetNodePageId(this.BaseElement);
			status.State = nodePage != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// The id is looked up again rather than carried over from Query, so Exec does nothing
			// when it gets -1.
			int nodePage = this.GetNodePageId(this.BaseElement);
			if (nodePage != -1)
			{
				// Passes the link built from the page id straight to Process.Start.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePage));
			}
		}
		#endregion

		/// <summary>
		/// Matches on the exact, case-sensitive Type string. Several related types share one page,
		/// such as Tab and TabFilter or Group and GroupFilters, while ControlInfoValues and
		/// ControlInfoValue return -1 like unlisted types.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string node = baseElement.Type;
			switch (node)
			{
				case "Instance":
					return 20477;

				case "Arguments":
					return 20414;

				case "Argument":
					return 20430;

				case "Action":
					return 20556;

				case "ActionInCombo":
					return 20556;

				case "ComboAction":
					return 20557;

				case "Actions":
					return 20544;

				case "Attribute":
					// The same Attribute type gets one of two pages depending on where it sits:
					// under an Attributes parent it returns the second id, and anywhere else the
					// first. The parent is read from this.BaseElement, not from the baseElement
					// argument.
					if (!(this.BaseElement.Parent.Type == "Attributes"))
					{
						return 19988;
					}
					return 20007;

				case "Attributes":
					return 20551;

				case "ControlInfo":
					return 20028;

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

				case "LayoutAttributes":
					return 19925;

				case "AttributesInFormSection":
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

				// Any type not named above has no help page, which keeps the command disabled.
				default:
					return -1;
			}
		}
	}
}
