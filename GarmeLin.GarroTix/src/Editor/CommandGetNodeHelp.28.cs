/*
 * Adds an editor command that opens a help page for the selected pattern node. Query and Exec both
 * call GetNodePageId on the current BaseElement. That method maps the node's Type string to a
 * numeric page id, or to -1 when no page applies. Query disables the command when the id is -1.
 * Exec turns a valid id into a link through LanviRaPatternsConstants.WikiLinks and hands it to
 * Process.Start.
 */
using System;

using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			// Each read of this property calls ToBitmap, so every get returns a newly created
			// bitmap.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		/// <summary>
		/// The id is computed again on each query and never cached, so the enabled state always
		/// follows the currently selected node.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int helpPageId = GetNodePageId(this.BaseElement);

			status.State = helpPageId == -1 ? CommandState.Disabled : CommandState.Enabled;
		}

		/// <summary>
		/// The -1 check repeats the Query rule, so Exec does nothing if it is invoked for an
		/// unmapped node despite the disabled state.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			int helpPageId = GetNodePageId(this.BaseElement);

			if (helpPageId != -1)
			{
				string wikiLink = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpPageId);

				System.Diagnostics.Process.Start(wikiLink);
			}
		}

		/// <summary>
		/// The lookup is an exact, case-sensitive match on the Type string. Several types share one
		/// id; for example, "Group" and "GroupFilters" both return 19922.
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
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Actions":
					return 20544;
				case "Attribute":
					// The page for an Attribute depends on its parent. A parent of Type
					// "Attributes" gives 20007, and any other parent gives 19988. This line reads
					// this.BaseElement rather than the baseElement parameter. The two coincide
					// because both callers pass BaseElement.
					if (this.BaseElement.Parent.Type != "Attributes")
					{
						return 19988;
					}
					return 20007;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
				// These two value node types are matched explicitly but return -1, so the command
				// is disabled for them just as for unknown types.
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
				// Any unlisted type returns -1, the same value Query and Exec treat as "no help
				// page".
				default:
					return -1;
			}
		}
	}
}
