/*
 * Editor command that opens a help page for the selected pattern instance node. Both Query and
 * Exec map the node's Type string to a numeric page id through GetNodePageId, using -1 to mean no
 * page exists. Query enables the command only when an id is found, and Exec builds a link from
 * that id and starts it. Image and Text supply the icon and label the editor shows.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Clipboard;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Diagnostics;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Options;
using Artech.Common.Helpers.QArea;
using GarmeLin.K2B.Common.Options;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		// Methods
		public override void Exec(CommandData cmdData)
		{
			// Exec repeats the lookup instead of relying on Query's result, so a -1 here simply
			// makes the command do nothing.
			int pageId = this.GetNodePageId(this.BaseElement);
			if(pageId != -1)
			{
				// The page id becomes a link through the shared WikiLinks helper, and
				// Process.Start receives that link string.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}
		
		/// <summary>
		/// Resolves the id with a single switch on the element's Type; any type not listed falls
		/// through to the -1 at the end.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch(baseElement.Type)
			{
				case "Instance":
					return 20569;
				
				case "Transaction":
					return 20570;
				
				case "Prompt":
					return 20487;
				
				case "Modes":
					return 21985;
				
				case "FixedData":
					return 20485;
				
				case "AttributesInFormSection":
					return 19925;
				
				case "VariableInFormSection":
					return 19986;
				
				// Stacked labels share one page, so LineSeparator and LineSeparatorFilters both
				// give 19917.
				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;
				
				case "Group":
				case "GroupFilters":
					return 19922;
				
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				
				case "Column":
					return 19990;
				
				case "Tabs":
					return 19924;
				
				case "Tab":
				case "TabFilter":
					return 19978;
				
				case "Link":
					return 20492;
				
				case "PromptInItem":
					return 20481;
				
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
				
				case "InOutParameter":
					return 20506;
				
				case "InOutParameters":
					return 20505;
				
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
				
				case "Attributes":
					return 20551;
				
				case "Attribute":
					// Depends on the parent's specification name: an Attribute whose parent is
					// "Attributes" gets 20007, and one under any other parent gets 19988.
					if (this.BaseElement.Parent.Specification.Name != "Attributes")
						return 19988;
					return 20007;
				
				case "Variable":
					return 20006;
				
				case "Filter":
					return 20000;
				
				case "FilterAttribute":
					return 20008;
				
				case "ControlInfo":
					return 20028;
				
				// These two types are listed but return -1, so they are treated the same as
				// unknown types and the command stays disabled.
				case "ControlInfoValues":
					return -1;
				
				case "ControlInfoValue":
					return -1;
				
				case "Order":
					return 20011;
				
				case "Orders":
					return 20002;
				
				case "OrderAttribute":
					return 20056;
				
				case "Action":
					return 20556;
				
				case "ActionGroup":
					return 20557;
				
				case "Actions":
					return 20544;
				
				case "Arguments":
					return 20414;
				
				case "Argument":
					return 20430;
				
				case "DataSelector":
					return 20507;
				
				case "AdvancedFilters":
					return 20593;
				
				case "SimpleOrder":
					return 21037;
				
				case "PopOver":
					return 21604;
			}
			
			return -1;
		}
		
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = this.GetNodePageId(this.BaseElement);
			// Uses the same -1 test as Exec, which keeps the menu state consistent with what Exec
			// would do.
			status.State = (nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		// Properties
		public override Image Image
		{
			get
			{
				// Icon.ToBitmap creates a new Bitmap on every read of this property.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}
		
		public override string Text
		{
			get
			{
				return GarmeLin.RaltaVio.Resources.Messages.CmdGetNodeHelp;
			}
		}
	}
}
