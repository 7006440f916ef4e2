/*
 * Adds an editor command that opens a help page for the selected pattern instance node. Query and
 * Exec both turn the node's Type string into a page id through GetNodePageId, and -1 means there
 * is no page for that node. For any other id, the link built by the constants helper is passed to
 * Process.Start.
 */
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Diagnostics;
using System.Drawing;

namespace GarmeLin.GarroTix.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			// A new bitmap is produced from the help icon every time this property is read.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Hidden rather than Disabled, so nodes with no page show no help entry at all.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Hidden;
		}

		public override void Exec(CommandData cmdData)
		{			
			// The id is worked out again here instead of reusing the one from Query, so it always
			// matches the current BaseElement.
			int pageId = GetNodePageId(this.BaseElement);
			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Matches the node type exactly, case included, against the labels below. Stacked labels
		/// share one page id, and any type not listed falls through to -1.
		/// </summary>
		int GetNodePageId(PatternInstanceElement baseElement)
		{
			string elementType = baseElement.Type;
			switch (elementType)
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
					// This is the only case that also looks at the parent node. An Attribute whose
					// parent's type is "Attributes" gets 20007, and any other Attribute gets
					// 19988.
					if (this.BaseElement.Parent.Type == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
				// These types are listed only to return -1 explicitly, which hides the command for
				// them just as for unknown types.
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
			// Reached for any type with no case above, including a null Type, since a string
			// switch with no null case matches nothing.
			return -1;
		}
	}
}
