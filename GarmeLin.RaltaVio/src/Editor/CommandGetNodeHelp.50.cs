/*
 * Opens a help page for the node selected in the pattern editor. GetNodePageId maps the selected
 * element's specification name to a page id, with -1 meaning no help. Query uses that id to enable
 * or disable the command, and Exec computes it again and starts a process with the link built from
 * it.
 */
using System;
using Artech.Packages.Patterns.Custom;
using GarmeLin.RaltaVio.Resources;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using System.Drawing;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdGetNodeHelp; } }
		/// <summary>
		/// Each read of Image converts the icon to a new bitmap.
		/// </summary>
		public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// Query and Exec each read BaseElement on their own, so they agree only while the
			// selection stays the same.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			
			// Exec checks for -1 again because it does not rely on Query having run first.
			if (pageId != -1)
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Names must match exactly, including case, and any name not listed falls through to
			// -1.
			switch (baseElement.Specification.Name)
			{
				case "Instance": return 20569;
				case "Attributes": return 20551;
				case "Attribute":
					// An Attribute gives 20007 when its parent is an "Attributes" node and 19988
					// under any other parent.
					if(baseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					else
						return 19988;
				case "Variable": return 20006;
				case "Filter": return 20000;
				case "FilterAttribute": return 20008;
				case "ControlInfo": return 20028;
				// These two names return -1 on purpose, just like unlisted names, so the command
				// is disabled for them.
				case "ControlInfoValues": return -1;
				case "ControlInfoValue": return -1;
				case "Order": return 20011;
				case "OrderAttribute": return 20056;
				case "Orders": return 20002;
				case "Action": return 20556;
				// Several names share an id, so Action and ActionInCombo both give 20556 and open
				// the same page.
				case "ActionInCombo": return 20556;
				case "ComboAction": return 20557;
				case "Actions": return 20544;
				case "Argument": return 20430;
				case "Arguments": return 20414;
				case "Prompt": return 20487;
				case "Modes": return 20576;
				case "FixedData": return 20485;
				case "AttributesInFormSection": return 19925;
				case "LineSeparator": return 19917;
				case "LineSeparatorFilters": return 19917;
				case "Group": return 19922;
				case "GroupFilters": return 19922;
				case "Columns": return 19923;
				case "ColumnsFilters": return 19923;
				case "Column": return 19990;
				case "ColumnFilters": return 19990;
				case "Tabs": return 19924;
				case "Tab": return 19978;
				case "TabsFilter": return 19924;
				case "Link": return 20492;
				case "Event": return 20516;
				case "PromptInItem": return 20481;
				case "VariablesDefinition": return 20520;
				case "SDTItemDefinition": return 20526;
				case "BusinessComponentDefinition": return 20524;
				case "VariableDefinition": return 20522;
				case "SDTDefinition": return 20525;
				case "InOutParameter": return 20506;
				case "Parameters": return 20505;
				case "Rule": return 20511;
				case "Rules": return 20510;
				case "Events": return 20513;
				case "VariableInFormSection": return 19986;
				case "FormSection": return 20527;
				case "Transaction": return 20570;
				case "WebComponent": return 20530;
				case "InOutParameters": return 20505;
				case "Parameter": return 20506;
				case "TabFilter": return 19978;
				case "AdvancedFilters": return 20593;
				case "DataSelector": return 20507;
				case "AttributesSection": return 20582;
				case "PopOver": return 21604;
				case "SimpleOrder": return 21037;
			}
			return -1;
		}
	}
}
