/*
 * Opens a help page for the node selected in a pattern editor. Query and Exec both call
 * GetNodePageId on BaseElement, and -1 means the node has no help page. Query uses that value to
 * enable or disable the command. Exec turns a valid id into a link through
 * WikiLinks.GetLinkForPageId and starts it.
 */
using System;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			// The menu text comes from the Messages resources, not from a literal.
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get
			{
				// A new bitmap is made from the shared help icon each time this property is read.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// This uses the same -1 check as Exec, so the command is disabled exactly when Exec
			// would do nothing. For example, a "ControlInfoValue" node gives -1, so the command is
			// Disabled.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId;

            // The id is worked out again here rather than carried over from Query.
            pageId = GetNodePageId(this.BaseElement);
            // The link string goes to Process.Start, which starts it as a file name or URL.
            if (pageId != -1)
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		/// <summary>
		/// Maps the element's Type string to a page id by exact, case-sensitive string match.
		/// Several types share one id, such as "Group" and "GroupFilters", which both give 19922.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string	currentNodeType = baseElement.Type;
			switch (currentNodeType)
			{
				case "Instance":
					return 20477;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Action":
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Actions":
					return 20544;
				case "Attribute":
					// An Attribute's page depends on its parent's type. Under "Attributes" it
					// gives 20007, and anywhere else it gives 19988.
					if (this.BaseElement.Parent.Type == "Attributes")
						return 20007;
					return 19988;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
				// These types are listed on purpose but give -1, just like the default case.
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
				default:
					// Any type not listed, including a null Type string, ends up here and gives
					// -1.
					return -1;
			}
		}
	}
}
