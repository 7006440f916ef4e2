/*
 * Provides an editor command that opens a help page for the selected pattern node. Query and Exec
 * each map the current BaseElement to a page id through GetNodePageId, which switches on the
 * element's specification name and returns -1 when there is no page. Query enables the command
 * only when an id exists. Exec turns the id into a link with WikiLinks.GetLinkForPageId and passes
 * it to Process.Start.
 */
using System;
using Jalnora.Architecture.Common.Errors;
using Jalnora.Common;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;
using Resources = GarmeLin.RaltaVio.Resources.Messages;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{

		public override string Text { get { return Resources.CmdGetNodeHelp; } }
		/// <summary>
		/// A new bitmap is made from the shared help icon on every read of this property.
		/// </summary>
		public override System.Drawing.Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

		#region Query / Exec

		/// <summary>
		/// Recomputes the id on each query rather than caching it, so the command state follows
		/// whichever element is current.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int topicId = GetNodePageId(BaseElement);
			status.State = topicId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int topicId = GetNodePageId(BaseElement);
			// The same -1 check as Query, so Exec does nothing for an unmapped node even if it is
			// called while the command is disabled.
			if (topicId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(topicId));

		}

		/// <summary>
		/// Gets the node page identifier.
		/// </summary>
		/// <param name="baseElement">The base element.</param>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Matching is exact and case-sensitive on the specification name, so a name not listed
			// here falls to the default and yields -1.
			string nodeName = baseElement.Specification.Name;
			switch (nodeName)
			{
				case "Instance": return 20569;
				case "Transaction": return 20570;
				case "Prompt": return 20487;
				case "Modes": return 20576;
				case "FixedData": return 20485;
				case "AttributesInFormSection": return 19925;
				case "VariableInFormSection": return 19986;
				// Filter and non-filter node pairs, and both action variants, share one page id.
				case "LineSeparatorFilters": return 19917;
				case "LineSeparator": return 19917;
				case "GroupFilters": return 19922;
				case "Group": return 19922;
				case "ColumnsFilters": return 19923;
				case "Columns": return 19923;
				case "ColumnFilters": return 19990;
				case "Column": return 19990;
				case "TabsFilter": return 19924;
				case "Tabs": return 19924;
				case "TabFilter": return 19978;
				case "Tab": return 19978;
				case "Link": return 20492;
				case "PromptInItem": return 20481;
				case "VariablesDefinition": return 20520;
				case "SDTItemDefinition": return 20526;
				case "BusinessComponentDefinition": return 20524;
				case "VariableDefinition": return 20522;
				case "SDTDefinition": return 20525;
				case "InOutParameter": return 20506;
				case "Parameter": return 20506;
				case "InOutParameters": return 20505;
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
				{
					// Attribute is the only name whose id depends on context: under a parent named
					// "Attributes" it returns 20007, anywhere else 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes") return 20007;
					return 19988;
				}
				case "Variable": return 20006;
				case "Filter": return 20000;
				case "FilterAttribute": return 20008;
				case "ControlInfo": return 20028;
				// Listed explicitly, but it returns the same -1 as the default, so these nodes
				// leave the command disabled.
				case "ControlInfoValues": return -1;
				case "ControlInfoValue": return -1;
				case "Order": return 20011;
				case "Orders": return 20002;
				case "OrderAttribute": return 20056;
				case "Action": return 20556;
				case "ActionInCombo": return 20556;
				case "ComboAction": return 20557;
				case "Actions": return 20544;
				case "Arguments": return 20414;
				case "Argument": return 20430;
				case "DataSelector": return 20507;
				case "AdvancedFilters": return 20593;
				case "SimpleOrder": return 21037;
				case "PopOver": return 21604;
				default: return -1;
			}
		}


		#endregion

	}
}
