/*
 * Offers a help command for the selected pattern instance node in the pattern editor. The node's
 * type string is mapped to a numeric page id, and the value -1 means the node has no help page.
 * Query uses that id to hide or enable the command. Exec repeats the same lookup on the current
 * BaseElement and passes the link from WikiLinks.GetLinkForPageId to Process.Start.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.GarroTix.Resources;
using System.Diagnostics;
using System.Drawing;

namespace GarmeLin.GarroTix.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			// A new bitmap is converted from the icon on every read of this property.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// A result of -1 hides the command entirely rather than greying it out, so nodes
			// without a page show no help entry.
			int pageId = GetNodePageId(this.BaseElement as PatternInstanceElement);
			status.State = (pageId == -1) ? CommandState.Hidden : CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId;

			// The id is looked up again here instead of being taken from Query, and the -1 check
			// is repeated, so Exec does nothing for a node with no page.
			pageId = GetNodePageId(this.BaseElement as PatternInstanceElement);
			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Maps the node's Type string to a page id through an exact, case-sensitive switch.
		/// Several types share an id; for example, Action and ActionInCombo both give 20556, and
		/// Tab and TabFilter both give 19978.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch ((baseElement.Type as string))
			{
				case "Action":
					return 20556;
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Actions":
					return 20544;
				case "AdvancedFilters":
					return 20593;
				case "AttributesSection":
					return 20582;
				case "BusinessAnalysisView":
					return 21393;
				case "Column":
					return 19990;
				case "Columns":
				// Columns falls through to ColumnsFilters, so both return 19923.
				case "ColumnsFilters":
					return 19923;
				case "ColumnFilter":
					return 19990;
				case "ControlInfo":
					return 20028;
				case "Orders":
					return 20002;
				case "Order":
					return 20011;
				case "OrderAttribute":
					return 20056;
				case "Tab":
					return 19978;
				case "Tabs":
					return 19924;
				case "Link":
					return 20492;
				case "Modes":
					return 20496;
				case "TabularModes":
					return 20500;
				case "GroupFilters":
					return 19922;
				case "TabFilter":
					return 19978;
				case "LineSeparatorFilters":
					return 19917;
				case "TabsFilters":
					return 19924;
				case "LineSeparator":
					return 19917;
				case "FormSection":
					return 20527;
				case "Parameters":
					return 20505;
				case "Parameter":
					return 20506;
				case "Rule":
					return 20511;
				case "Rules":
					return 20510;
				case "Variable":
					return 20006;
				case "VariableDefinition":
					return 20522;
				case "VariablesDefinition":				
					return 20520;
				case "SDTItemDefinition":
					return 20526;
				case "SDTDefinition":
					return 20525;
				case "BusinessComponentDefinition":
					return 20524;
				case "WorkWith":
					return 20446;
				case "SubWorkWith":
					return 20479;
				case "EntityManager":
					return 20448;
				case "Transaction":
					return 20435;
				case "FixedData":
					return 20485;
				case "QueryObject":
					return 21394;
				case "DataSelector":
					return 20507;
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				case "Attribute":
					// This is the only type whose result depends on its parent. An Attribute under
					// a node of type Attributes gives 20007, and an Attribute under any other
					// parent gives 19988. The parent is read through this.BaseElement, which is
					// the same object that both callers pass in as baseElement.
					if (((this.BaseElement as PatternInstanceElement).Parent.Type as string) == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Attributes":
					return 20551;
				case "ControlInfoValue":
				// These two types are listed explicitly with -1, so the command is hidden for them
				// just as it is for unlisted types.
				case "ControlInfoValues":
					return -1;
				case "GeneXus90WaringInConversion":
				case "GeneXus90ErrorToFixInConversion":
					return 20504;
				case "VariableInFormSection":
					return 19986;
				case "UserDefined":
					return 20541;
				case "LayoutVariable":
					return 20899;
				case "LayoutContent":
					return 20896;
				case "LayoutAttributes":
					return 19925;
				case "AttributesInFormSection":
					return 19925;
				case "PromptInItem":
					return 20481;
				case "ParalelTransaction":
					return 20501;
				case "Event":
					return 20516;
				case "Group":
					return 19922;
				case "FilterAttribute":
					return 20008;
				case "Filter":
					return 20000;
				case "Instance":
					return 20477;
				case "Events":
					return 20513;
				case "Components":
					return 20540;
				case "SimpleOrder":
					return 21037;
				case "General":
					return 20480;
				case "WebComponent":
					return 20530;
				// Any type not named above, including a Type that is not a string, returns -1.
				default: 
					return -1;
			}
		}
	}
}
