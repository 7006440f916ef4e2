/*
 * Provides an editor command that opens help for the selected pattern node. GetNodePageId maps the
 * node's type name to a numeric page id, with -1 meaning no help page. Query uses that id to
 * enable or disable the command, and Exec turns it into a link and starts it. Both recompute the
 * id from BaseElement, so adding or removing help for a node type only needs a change in the
 * switch.
 */
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System;
using System.Drawing;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;
		public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		/// <summary>
		/// The command is enabled exactly when the node type maps to a page id other than -1; for
		/// example, a "ControlInfoValue" node maps to -1, so the command is disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			#region Workaround
			int pageId = GetNodePageId(this.BaseElement);
			status.State = pageId!=-1 ? CommandState.Enabled : CommandState.Disabled;
			#endregion
		}

		/// <summary>
		/// Exec checks for -1 again instead of relying on Query having run, so an unmapped type
		/// never reaches Process.Start.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			#region Workaround
			int pageId = GetNodePageId(this.BaseElement);
			if (pageId != -1)
			{
                // The helper converts the page id into a link string, and Process.Start is called
                // with that string.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
			#endregion

		}

		/// <summary>
		/// Matching is exact and case-sensitive on the type name, and any name not listed falls to
		/// the default of -1. Several types share a page id, such as "Action" and "ActionInCombo",
		/// which both give 20556.
		/// </summary>
		int GetNodePageId(PatternInstanceElement baseElement)
		{
			// A Type that is not a string throws InvalidCastException here, while a null string
			// skips every case and lands on the default.
			string type = (string)baseElement.Type;

			switch (type)
			{
				case "Order":
					return 20011;
				case "Argument":
					return 20430;
				case "Actions":
					return 20544;
				case "OrderAttribute":
					return 20056;
				case "Arguments":
					return 20414;
				case "Filter":
					return 20000;
				case "Instance":
					return 20477;
				case "Orders":
					return 20002;
				case "Action":
					return 20556;
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "ColumnFilter":
					return 19990;
				case "FilterAttribute":
					return 20008;
				case "Link":
					return 20492;
				case "Modes":
					return 20496;
				case "TabularModes":
					return 20500;
				case "Parameters":
					return 20505;
				case "Parameter":
					return 20506;
				case "SDTItemDefinition":
					return 20526;
				case "SDTDefinition":
					return 20525;
				case "Variable":
					return 20006;
				// Explicit -1 entries make these types behave the same as unlisted ones, leaving
				// the command disabled.
				case "ControlInfoValue":
					return -1;
				case "ControlInfoValues":
					return -1;
				case "ControlInfo":
					return 20028;
				case "PromptInItem":
					return 20481;
				case "Group":
					return 19922;
				case "ColumnsFilters":
					return 19923;
				case "Tabs":
					return 19924;
				case "Attributes":
					return 20551;
				case "AttributesInFormSection":
					return 19925;
				case "FormSection":
					return 20527;
				case "Column":
					return 19990;
				case "UserDefined":
					return 20541;
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "TabsFilters":
					return 19924;
				case "Tab":
					return 19978;
				case "TabFilter":
					return 19978;
				case "Rule":
					return 20511;
				case "Rules":
					return 20510;
				case "Transaction":
					return 20435;
				case "Components":
					return 20540;
				case "ParalelTransaction":
					return 20501;
				case "DataSelector":
					return 20507;
				case "WebComponent":
					return 20530;
				case "General":
					return 20480;
				case "SubWorkWith":
					return 20479;
				case "EntityManager":
					return 20448;
				case "FixedData":
					return 20485;
				case "GroupFilters":
					return 19922;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "VariableInFormSection":
					return 19986;
				// This case reads this.BaseElement rather than the parameter, which is the same
				// element at both call sites. An "Attribute" whose parent type is "Attributes"
				// gives 20007, and any other parent gives 19988.
				case "Attribute":
					if ((string)this.BaseElement.Parent.Type == "Attributes")
						return 20007;
					return 19988;
				case "QueryObject":
					return 21394;
				case "BusinessAnalysisView":
					return 21393;
				case "SimpleOrder":
					return 21037;
				case "WorkWith":
					return 20446;
				case "VariableDefinition":
					return 20522;
				case "VariablesDefinition":
					return 20520;
				case "BusinessComponentDefinition":
					return 20524;
				case "LayoutAttributes":
					return 19925;
				case "Columns":
					return 19923;
				case "AttributesSection":
					return 20582;
				case "LayoutContent":
					return 20896;
				case "LayoutVariable":
					return 20899;
				case "GeneXus90WaringInConversion":
					return 20504;
				case "GeneXus90ErrorToFixInConversion":
					return 20504;
				case "AdvancedFilters":
					return 20593;
				case "PopOver":
					return 21604;
				case "EntitySummary":
					return 21605;
				default:
					return -1;
			}
		}
    }
}
