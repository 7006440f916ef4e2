/*
 * Adds an editor command that opens a help page for the selected pattern node. Query and Exec both
 * map the specification name of BaseElement to a page id through GetNodePageId, where -1 means
 * there is no page. Query disables the command on -1. When the id is valid, Exec turns it into a
 * string through WikiLinks.GetLinkForPageId and passes that string to Process.Start.
 */
using System.Diagnostics;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;
		public override Image Image => global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// Query runs the same lookup as Exec, so the command is enabled only for nodes that
			// Exec would act on.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);

			// This guard keeps Exec from requesting a page for an id of -1, even if Exec runs
			// while the command is disabled.
			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Returns a fixed page id for the node's specification name. Several names share an id,
		/// such as Tab and TabFilter, which both give 19978. Any name not listed falls through to
		/// -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string specType = baseElement.Specification.Name;

			switch (specType)
			{
				case "AdvancedFilters": return 20593;
				case "Order": return 20011;
				case "Orders": return 20002;
				case "OrderAttribute": return 20056;
				case "Prompt": return 20487;
				// Attribute is the only case that also reads the parent: under a node whose
				// specification name is Attributes it gives 20007, and anywhere else it gives
				// 19988.
				case "Attribute": return BaseElement.Parent.Specification.Name == "Attributes" ? 20007 : 19988;
				case "ControlInfo": return 20028;
				// These two names are listed with -1, so they leave the command disabled, just as
				// any unlisted name does.
				case "ControlInfoValues": return -1;
				case "ControlInfoValue": return -1;
				case "FixedData": return 20485;
				case "Modes": return 20576;
				case "Transaction": return 20570;
				case "Instance": return 20569;
				case "Event": return 20516;
				case "Events": return 20513;
				case "VariableDefinition": return 20522;
				case "Columns": return 19923;
				case "Tabs": return 19924;
				case "Tab": return 19978;
				case "Filter": return 20000;
				case "FilterAttribute": return 20008;
				case "TabFilter": return 19978;
				case "TabsFilter": return 19924;
				case "Group": return 19922;
				case "GroupFilters": return 19922;
				case "Column": return 19990;
				case "Link": return 20492;
				case "Attributes": return 20551;
				case "LineSeparator": return 19917;
				case "LineSeparatorFilters": return 19917;
				case "Rule": return 20511;
				case "Rules": return 20510;
				case "Variable": return 20006;
				case "SimpleOrder": return 21037;
				case "AttributesInFormSection": return 19925;
				case "AttributesSection": return 20582;
				case "FormSection": return 20527;
				case "WebComponent": return 20530;
				case "SDTDefinition": return 20525;
				case "SDTItemDefinition": return 20526;
				case "VariablesDefinition": return 20520;
				case "Parameter": return 20506;
				case "Parameters": return 20505;
				case "InOutParameter": return 20506;
				case "InOutParameters": return 20505;
				case "VariableInFormSection": return 19986;
				case "BusinessComponentDefinition": return 20524;
				case "Argument": return 20430;
				case "Arguments": return 20414;
				case "ActionInCombo": return 20556;
				case "ComboAction": return 20557;
				case "Action": return 20556;
				case "Actions": return 20544;
				case "PopOver": return 21604;
				case "PromptInItem": return 20481;
				case "ColumnFilters": return 19990;
				case "ColumnsFilters": return 19923;
				case "DataSelector": return 20507;
			}

			return -1;
		}
	}
}
