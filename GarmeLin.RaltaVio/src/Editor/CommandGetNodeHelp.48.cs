/*
 * Adds a pattern-editor command that opens a help page for the selected node. Query and Exec each
 * call GetNodePageId on BaseElement to turn the node's specification name into a numeric page id.
 * An id of -1 means there is no page: Query then disables the command, and Exec does nothing. For
 * any other id, Exec hands the link built from that id to Process.Start.
 */
namespace GarmeLin.RaltaVio.Editor
{
	using System.Diagnostics;
	using Jalnora.Packages.Patterns.Custom;
	using Jalnora.Packages.Patterns.Objects;
	using Jalnora.Common.Framework.Commands;
	using System.Drawing;
	using GarmeLin.RaltaVio.Resources;
	using Jalnora.SELDAZO.Common.Helpers;

	internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => Messages.CmdGetNodeHelp;

        /// <summary>
        /// Being expression-bodied, this calls ToBitmap again on every read of Image instead of
        /// returning one stored bitmap.
        /// </summary>
        public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// The id is recomputed on each query rather than cached, so the enabled state always
			// follows the current BaseElement.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			// Exec checks the id again itself rather than relying on Query having disabled the
			// command beforehand.
			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Matches the specification name exactly, since a C# string switch is ordinal and
		/// case-sensitive. Several names share one id, for example Parameter and InOutParameter
		/// both give 20506.
		/// </summary>
		int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
				case "Attribute":
					// The same Attribute name gives 20007 when its parent node is named
					// Attributes, and 19988 under any other parent.
					if(baseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;

				case "Attributes":
					return 20551;

				case "AttributesSection":
					return 20582;

				case "Column":
				case "ColumnFilters":
					return 19990;

				case "ControlInfo":
					return 20028;

				case "ControlInfoValues":
				case "ControlInfoValue":
					// These names return -1 explicitly, so they get the same disabled result as
					// names that are not listed at all.
					return -1;

				case "DataSelector":
					return 20507;

				case "Event":
					return 20516;

				case "Events":
					return 20513;

				case "FilterAttribute":
					return 20008;

				case "Filter":
					return 20000;

				case "AdvancedFilters":
					return 20593;

				case "Group":
				case "GroupFilters":
					return 19922;

				case "PromptInItem":
					return 20481;

				case "InOutParameter":
					return 20506;

				case "InOutParameters":
					return 20505;

				case "Link":
					return 20492;

				case "Modes":
					return 20576;

				case "OrderAttribute":
					return 20056;

				case "Orders":
					return 20002;

				case "Order":
					return 20011;

				case "SimpleOrder":
					return 21037;

				case "PopOver":
					return 21604;

				case "Rule":
					return 20511;

				case "Rules":
					return 20510;

				case "FixedData":
					return 20485;

				case "SDTItemDefinition":
					return 20526;

				case "BusinessComponentDefinition":
					return 20524;

				case "SDTDefinition":
					return 20525;

				case "VariableDefinition":
					return 20522;

				case "Parameter":
					return 20506;

				case "Parameters":
					return 20505;

				case "WebComponent":
					return 20530;

				case "Action":
					return 20556;

				case "Actions":
					return 20544;

				case "ComboAction":
					return 20557;

				case "ActionInCombo":
					return 20556;

				case "Argument":
					return 20430;

				case "Arguments":
					return 20414;

				case "Instance":
					return 20569;

				case "Transaction":
					return 20570;

				case "Prompt":
					return 20487;

				case "Variable":
					return 20006;

				case "Tabs":
				case "TabsFilter":
					return 19924;

				case "Tab":
				case "TabFilter":
					return 19978;

				case "Columns":
					return 19923;

				case "ColumnsFilters":
					return 19923;

				case "LineSeparatorFilters":
				case "LineSeparator":
					return 19917;

				case "AttributesInFormSection":
					return 19925;

				case "VariableInFormSection":
					return 19986;

				case "FormSection":
					return 20527;

				case "VariablesDefinition":
					return 20520;
			};
			// Reached by every name that has no case above.
			return -1;
		}
	}
}
