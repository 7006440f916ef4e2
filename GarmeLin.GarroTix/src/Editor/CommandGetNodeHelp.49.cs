/*
 * Adds a pattern-editor command that maps the selected pattern node's Type string to a fixed
 * numeric page id and, when one exists, opens the link built from that id. Query and Exec both use
 * GetNodePageId, with -1 meaning "no help page". Query enables the command only for mapped types.
 * Exec repeats the lookup instead of trusting the enabled state.
 */
using System;
using System.Diagnostics;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common;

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
			get
			{
				// Icon.ToBitmap creates a new Bitmap on every read of this property.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		/// <summary>
		/// Query the status for this command.
		/// </summary>
		/// <param name="cmdData">General command data.</param>
		/// <param name="status">Command status to modify.</param>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The cast throws InvalidCastException if BaseElement is not a PatternInstanceElement.
			// The same cast appears in Exec.
			int pageId = GetNodePageId((PatternInstanceElement)this.BaseElement);
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="cmdData">General command data.</param>
		public override void Exec(CommandData cmdData)
		{
			// The id is recomputed here rather than cached from Query, so the -1 check below still
			// guards a direct call.
			int pageId = GetNodePageId((PatternInstanceElement)this.BaseElement);

			if (pageId != -1)
			{
				// GetLinkForPageId turns the id into a string, which is handed to Process.Start.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Matching is exact and case-sensitive on Type, and several types share an id. For
			// example, "Tabs" and "TabsFilters" both give 19924, and "Action" and "ActionInCombo"
			// both give 20556.
			switch (baseElement.Type)
			{
				case "TabsFilters":
				case "Tabs":
					return 19924;
				case "Attributes":
					return 20551;
				case "ControlInfoValues":
					// These two explicit -1 cases give the same result as an unlisted type, so the
					// command is disabled for them.
					return -1;
				case "SimpleOrder":
					return 21037;
				case "LayoutVariable":
					return 20899;
				case "ControlInfoValue":
					return -1;
				case "ColumnsFilters":
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "Tab":
					return 19978;
				case "WebComponent":
					return 20530;
				case "Parameters":
					return 20505;
				case "VariableDefinition":
					return 20522;
				case "SubWorkWith":
					return 20479;
				case "General":
					return 20480;
				case "ParalelTransaction":
					return 20501;
				case "LayoutContent":
					return 20896;
				case "Components":
					return 20540;
				case "GeneXus90WaringInConversion":
					return 20504;
				case "ControlInfo":
					return 20028;
				case "Events":
					return 20513;
				case "Variable":
					return 20006;
				case "EntityManager":
					return 20448;
				case "SDTItemDefinition":
					return 20526;
				case "AdvancedFilters":
					return 20593;
				case "Rule":
					return 20511;
				case "ActionInCombo":
					return 20556;
				case "GroupFilters":
					return 19922;
				case "VariableInFormSection":
					return 19986;
				case "Event":
					return 20516;
				case "UserDefined":
					return 20541;
				case "BusinessAnalysisView":
					return 21393;
				case "OrderAttribute":
					return 20056;
				case "Modes":
					return 20496;
				case "Action":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Actions":
					return 20544;
				case "Attribute":
					// This reads this.BaseElement rather than the parameter, and both callers pass
					// that same element. An Attribute whose parent Type is "Attributes" gets
					// 20007, and an Attribute under any other parent, such as a Columns node, gets
					// 19988.
					return this.BaseElement.Parent.Type == "Attributes" ? 20007 : 19988;
				case "Group":
					return 19922;
				case "LineSeparator":
					return 19917;
				case "Arguments":
					return 20414;
				case "FilterAttribute":
					return 20008;
				case "PromptInItem":
					return 20481;
				case "Transaction":
					return 20435;
				case "DataSelector":
					return 20507;
				case "WorkWith":
					return 20446;
				case "PopOver":
					return 21604;
				case "SDTDefinition":
					return 20525;
				case "BusinessComponentDefinition":
					return 20524;
				case "EntitySummary":
					return 21605;
				case "Rules":
					return 20510;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "FormSection":
					return 20527;
				case "QueryObject":
					return 21394;
				case "Instance":
					return 20477;
				case "VariablesDefinition":
					return 20520;
				case "TabFilter":
					return 19978;
				case "ColumnFilter":
					return 19990;
				case "Argument":
					return 20430;
				case "AttributesInFormSection":
					return 19925;
				case "Link":
					return 20492;
				case "Parameter":
					return 20506;
				case "TabularModes":
					return 20500;
				case "GeneXus90ErrorToFixInConversion":
					return 20504;
				case "Filter":
					return 20000;
				case "LineSeparatorFilters":
					return 19917;
				case "FixedData":
					return 20485;
				case "AttributesSection":
					return 20582;
				case "LayoutAttributes":
					return 19925;
			}
			// Any Type not listed above, including null, reaches this line. The -1 it returns
			// disables the command and makes Exec do nothing.
			return -1;
		}
	}
}
