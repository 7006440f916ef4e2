/*
 * Adds a pattern-editor command that opens a help page for the selected node. Query and Exec both
 * call GetNodePageId on BaseElement, which maps the node's Type string to a page id, or -1 when no
 * page applies. Query disables the command on -1. Exec turns the id into a link with
 * GetLinkForPageId and starts it. No state is kept, so the id is looked up again on each call.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return GarroTix.Resources.Messages.CmdGetNodeHelp;
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Query only decides enablement; -1 is the sentinel for a node with no help page.
			int pageId = GetNodePageId(this.BaseElement);
			if(pageId == -1)
			{
				status.State = CommandState.Disabled;
			}
			else
			{
				status.State = CommandState.Enabled;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Exec repeats the lookup instead of relying on Query, so an unmapped node opens
			// nothing.
			if(pageId != -1)
			{
				string uriTarget = Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);

				// The link string goes straight to Process.Start, which launches whatever the
				// system associates with it.
				System.Diagnostics.Process.Start(uriTarget);
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Matching is exact and case-sensitive, so any Type not listed falls through to -1.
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
				// Several types share an id; Action and ActionInCombo both give 20556.
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Actions":
					return 20544;
				case "Attribute":
					// An Attribute whose parent's Type is "Attributes" gives 20007, any other
					// parent gives 19988. This reads this.BaseElement rather than the parameter,
					// which is the same element in both callers.
					if (this.BaseElement.Parent.Type == "Attributes")
						return 20007;
					else
						return 19988;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
				// These two types return -1 on purpose, so the command is disabled for them just
				// as for unlisted types.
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
				// Stacked labels share one page, e.g. Group and GroupFilters both give 19922.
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
				case "LayoutAttributes":
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "LineSeparator":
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

			// Fallback for every Type not matched above.
			return -1;

		}
	}
}
