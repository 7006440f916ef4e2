/*
 * Adds an editor command that opens a help page for the selected pattern node. Query and Exec both
 * pass the current BaseElement through GetNodePageId. The command is therefore enabled exactly
 * when a page id exists, and Exec builds a link from that id and starts it. The mapping is a fixed
 * table keyed by the node's specification name, and names outside the table yield -1.
 */
using System;
using System.Drawing;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using System.Diagnostics;
using Artech.Packages.Patterns.Specification;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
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
			int wikiPageId = GetNodePageId(BaseElement);
			// A node with no mapped page disables the command, including ControlInfoValue and
			// ControlInfoValues, which map to -1 explicitly.
			status.State = (wikiPageId != -1)
				? CommandState.Enabled
				: CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int wikiPageId = GetNodePageId(BaseElement);

			// The break makes the body run at most once, so the loop works as a guard and nothing
			// is opened when the id is -1.
			while (wikiPageId != -1)
			{
				// LanviRaPatternsConstants.WikiLinks turns the page id into the link string that
				// Process.Start receives on the next line.
				string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiPageId);
				Process.Start(url);
				break;
			}
		}

		// Esta funcion devuelve el nro de pagina en base al nodo.
		// Valores con error -1.
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Only the node's specification name picks the page, so nodes of the same kind share a
			// page, and some names share an id, such as Action and ActionInCombo.
			string nodeType = baseElement.Specification.Name;

			switch (nodeType)
			{
				case "Prompt": return 20487;
				case "Transaction": return 20570;
				case "VariablesDefinition": return 20520;
				case "Variable": return 20006;
				case "WebComponent": return 20530;
				case "Parameters": return 20505;
				case "Parameter": return 20506;
				case "Rules": return 20510;
				case "Rule": return 20511;
				case "Orders": return 20002;
				case "Order": return 20011;
				case "Actions": return 20544;
				case "Action": return 20556;
				case "ActionInCombo": return 20556;
				case "ComboAction": return 20557;
				case "Attribute":
					// Attribute is the only case that also reads the parent node: under a parent
					// named Attributes it returns 20007, and under any other parent 19988.
					string contextNode = baseElement.Parent.Specification.Name;
					if (contextNode != "Attributes") return 19988;
					return 20007;
				case "Attributes": return 20551;
				case "AttributesSection": return 20582;
				case "LineSeparatorFilters": return 19917;
				case "LineSeparator": return 19917;
				case "TabsFilter": return 19924;
				case "Tabs": return 19924;
				case "Events": return 20513;
				case "Event": return 20516;
				case "FixedData": return 20485;
				case "Column": return 19990;
				case "Columns": return 19923;
				case "ColumnsFilters": return 19923;
				case "ColumnFilters": return 19990;
				case "TabFilter": return 19978;
				case "Tab": return 19978;
				case "GroupFilters": return 19922;
				case "Group": return 19922;
				case "AttributesInFormSection": return 19925;
				case "VariableInFormSection": return 19986;
				case "FormSection": return 20527;
				case "FilterAttribute": return 20008;
				case "DataSelector": return 20507;
				case "Filter": return 20000;
				case "OrderAttribute": return 20056;
				case "Argument": return 20430;
				case "Arguments": return 20414;
				case "Link": return 20492;
				case "SimpleOrder": return 21037;
				case "AdvancedFilters": return 20593;
				case "Instance": return 20569;
				case "PromptInItem": return 20481;
				case "SDTDefinition": return 20525;
				case "BusinessComponentDefinition": return 20524;
				case "ControlInfoValue": return -1;
				case "PopOver": return 21604;
				case "SDTItemDefinition": return 20526;
				case "InOutParameters": return 20505;
				case "InOutParameter": return 20506;
				case "ControlInfo": return 20028;
				case "Modes": return 20576;
				case "ControlInfoValues": return -1;
				case "VariableDefinition": return 20522;

				default:
					break;
			}

			// Names not listed fall through the default branch to this -1, the same value Query
			// treats as disabled.
			return -1;
		}
	}
}
