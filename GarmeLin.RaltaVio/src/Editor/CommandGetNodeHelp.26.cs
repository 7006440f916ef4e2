/*
 * Adds a pattern-editor command that opens a help page for the selected node. Query and Exec both
 * call GetNodePageId, which maps the element's specification name to a numeric page id. A result
 * of -1 means there is no page: Query then disables the command and Exec does nothing. Otherwise
 * Exec builds a link from the id with GetLinkForPageId and passes it to Process.Start.
 */
using Artech.Common.Framework.Commands;
using System;
using System.Diagnostics;
using System.Drawing;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Img = System.Drawing.Image;

using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	/// <summary>
	/// Acts on the element held in the inherited BaseElement property and keeps no state of its
	/// own.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;
		/// <summary>
		/// Converts the icon to a new bitmap on every read of the property.
		/// </summary>
		public override Img Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageID = GetNodePageId(BaseElement);
			// The command starts out enabled and is switched off only when no page id is found.
			status.State = CommandState.Enabled;

			if (nodePageID == -1)
				status.State = CommandState.Disabled;

		}

		public override void Exec(CommandData cmdData)
		{

			// Exec looks up the id again instead of relying on Query, so an element without a page
			// opens nothing.
			int nodePageID = GetNodePageId(BaseElement);

			if (nodePageID != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageID));
			}

		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Get current node's type name (Ex: "Column", "Attribute", etc)
			string nodeTypeName = baseElement.Specification.Name;
			// Names must match exactly, including case. Several names share one id: "Column" and
			// "ColumnFilters" both return 19990.
			switch (nodeTypeName)
			{
				case "Instance": return 20569;
				case "Transaction": return 20570;
				case "Prompt": return 20487;
				case "Modes": return 21985;
				case "FixedData": return 20485;
				case "AttributesInFormSection": return 19925;
				case "VariableInFormSection": return 19986;
				case "LineSeparator":
				case "LineSeparatorFilters": return 19917;
				case "Group":
				case "GroupFilters": return 19922;
				case "Columns":
				case "ColumnsFilters": return 19923;
				case "Column":
				case "ColumnFilters": return 19990;
				case "Tabs":
				case "TabsFilter": return 19924;
				case "Tab":
				case "TabFilter": return 19978;
				case "Link": return 20492;
				case "PromptInItem": return 20481;
				case "VariablesDefinition": return 20520;
				case "SDTItemDefinition": return 20526;
				case "BusinessComponentDefinition": return 20524;
				case "VariableDefinition": return 20522;
				case "SDTDefinition": return 20525;
				case "InOutParameter":
				case "Parameter": return 20506;
				case "InOutParameters":
				case "Parameters": return 20505;
				case "Rule": return 20511;
				case "Rules": return 20510;
				case "Event": return 20516;
				case "Events": return 20513;
				case "FormSection": return 20527;
				case "WebComponent": return 20530;
				case "AttributesSection": return 20582;
				case "Attributes": return 20551;
				case "Attribute":
					// An attribute inside an 'Attributes' list has its own page
					if (BaseElement.Parent.Specification.Name != "Attributes") return 19988;
					// Reached only when the parent's specification is named "Attributes". This
					// check reads the command's BaseElement, not the parameter.
					return 20007;
				case "Variable": return 20006;
				case "Filter": return 20000;
				case "FilterAttribute": return 20008;
				case "ControlInfo": return 20028;
				// Both ControlInfoValues and ControlInfoValue map to -1, so the command is
				// disabled on these nodes.
				case "ControlInfoValues": return -1;
				case "ControlInfoValue": return -1;
				case "Order": return 20011;
				case "Orders": return 20002;
				case "OrderAttribute": return 20056;
				case "Action":
				case "ActionInCombo": return 20556;
				case "ComboAction": return 20557;
				case "Actions": return 20544;
				case "Arguments": return 20414;
				case "Argument": return 20430;
				case "DataSelector": return 20507;
				case "AdvancedFilters": return 20593;
				case "SimpleOrder": return 21037;
				case "PopOver": return 21604;
			}
			// Any name not listed also yields -1.
			return -1;
		}
	}
}
