/*
 * Opens a help page for the pattern node selected in the editor. Query enables the command only
 * when the node's specification name maps to a page id. Exec looks up the same id and starts a
 * process on the link that LanviRaPatternsConstants.WikiLinks.GetLinkForPageId builds from it. The
 * page id lookup is a switch over specification names, where -1 stands for "no page".
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;


namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{

		public override string Text
		{
			get{ return Messages.CmdGetNodeHelp;}
		}

		public override Image Image
		{
			get{ return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();}
		}
    
		/// <summary>
		/// A result of -1 disables the command, so nodes without a mapped page show it greyed out.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = this.GetNodePageId(this.BaseElement);
			status.State= pageId!=-1 ? CommandState.Enabled : CommandState.Disabled ;
		}

		/// <summary>
		/// Looks the id up again instead of depending on an earlier Query, and does nothing when
		/// the result is -1.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			int pageId = this.GetNodePageId(this.BaseElement);
			if (pageId!=-1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));

		}
		/// <summary>
		/// Several names share one id, so both members of a list/item or filter/non-filter pair
		/// lead to the same page; for example, Parameters and InOutParameters both give 20505, and
		/// Tab and TabFilter both give 19978. Any name not listed falls to default and gives -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
				#region Elements
				case "Prompt":
					return 20487;
				case "Transaction":
					return 20570;
				case "Group":
					return 19922;
				case "AttributesSection":
					return 20582;
				case "AttributesInFormSection":
					return 19925;
				case "ColumnsFilters":
					return 19923;
				case "Column":
					return 19990;
				case "ColumnFilters":
					return 19990;
				case "Events":
					return 20513;
				case "Event":
					return 20516;
				case "Actions":
					return 20544;
				case "Action":
					return 20556;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "Parameters":
					return 20505;
				case "InOutParameters":
					return 20505;
				case "Parameter":
					return 20506;
				case "InOutParameter":
					return 20506;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Modes":
					return 20576;
				case "VariablesDefinition":
					return 20520;
				case "VariableDefinition":
					return 20522;
				case "VariableInFormSection":
					return 19986;
				case "FixedData":
					return 20485;
				case "Link":
					return 20492;
				case "PromptInItem":
					return 20481;
				case "SDTDefinition":
					return 20525;
				case "Attributes":
					return 20551;
				// This is the only case that depends on context: a parent named Attributes gives
				// 20007, and any other parent gives 19988. It reads the parent of
				// this.BaseElement, which is what both callers pass in.
				case "Attribute":
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "TabFilter":
					return 19978;
				case "TabsFilter":
					return 19924;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "GroupFilters":
					return 19922;
				case "Tab":
					return 19978;
				case "Tabs":
					return 19924;
				case "Orders":
					return 20002;
				case "Order":
					return 20011;
				case "OrderAttribute":
					return 20056;
				case "Instance":
					return 20569;
				case "FormSection":
					return 20527;
				case "WebComponent":
					return 20530;
				case "SimpleOrder":
					return 21037;
				case "ComboAction":
					return 20557;
				case "ActionInCombo":
					return 20556;
				case "BusinessComponentDefinition":
					return 20524;
				case "SDTItemDefinition":
					return 20526;
				case "DataSelector":
					return 20507;
				case "AdvancedFilters":
					return 20593;
				case "Columns":
					return 19923;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "Variable":
					return 20006;
				case "ControlInfo":
					return 20028;
				// These names are matched on purpose but still give -1, so the command stays
				// disabled on them, the same as for unlisted names.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "PopOver":
					return 21604;
				#endregion Elements
				default:
					return -1;
			}
		}
	}
}
