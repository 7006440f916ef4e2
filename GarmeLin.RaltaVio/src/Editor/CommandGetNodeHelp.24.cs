/*
 * Opens a help page for the selected node of a pattern instance in the editor. GetNodePageId maps
 * the node's Type string to a numeric page id, with -1 meaning there is no page. Query uses that
 * id to enable or disable the command. Exec computes the id again and passes the link built from
 * it to Process.Start.
 */
using System;
using GarmeLin.RaltaVio.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using System.Drawing;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}
		
		public override Image Image
		{
			// A new bitmap is built from the icon on every read of this property.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The cast assumes BaseElement is a PatternInstanceElement; any other element type
			// throws InvalidCastException here.
			PatternInstanceElement baseElement = (PatternInstanceElement)BaseElement;
			
			int nodePageId = GetNodePageId(baseElement);
			// Any node type without a page, including unlisted ones, leaves the command disabled.
			status.State = (nodePageId == -1) ? CommandState.Disabled : CommandState.Enabled;
		}
		
		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement baseElement = (PatternInstanceElement)BaseElement;
			
			int nodePageID = GetNodePageId(baseElement);
			// The id is checked again here, so an unmapped type never starts a process.
			if (nodePageID != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageID));
			}
		}
		
		/// <summary>
		/// Matches the exact, case-sensitive type name. Several types share one id; for example,
		/// "Group" and "GroupFilters" both return 19922.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Type;
			
			switch (nodeType)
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
					// The same "Attribute" type maps to two pages. It gives 20007 under a parent
					// whose specification is named "Attributes", and 19988 otherwise. This reads
					// Parent without a null check.
					if (baseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "Variable":
					return 20006;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
				case "ControlInfoValue":
					// These two types return -1 explicitly, which gives the same result as falling
					// through to the default.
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
			
			// Any type not matched above, or a null type, ends here.
			return -1;
		}
	}
}
