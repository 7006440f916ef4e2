/*
 * Maps the selected pattern node's specification name to a numeric page id and opens the link
 * built from that id. Query and Exec both call GetNodePageId on BaseElement. An id of -1 disables
 * the command in Query and makes Exec do nothing.
 */
using System;
using System.Diagnostics;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp: PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdGetNodeHelp; } }
		public override System.Drawing.Image Image
		{
            get	{ return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

        /// <summary>
        /// Recomputes the id on every status query instead of caching it, so the enabled state
        /// follows whichever element is current.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
			int topicId = GetNodePageId(BaseElement);

			status.State = (topicId != -1) 
					? CommandState.Enabled 
					: CommandState.Disabled;
        }

		public override void Exec(CommandData cmdData)
        {
			int topicId = GetNodePageId(BaseElement);
            // Repeats the -1 guard so Exec does nothing even if it is called while the command
            // would be disabled.
            if (topicId != -1)
            {
                // The id becomes a link string that Process.Start opens; for example, a node named
                // "Rule" yields 20511 and the link for that id.
                string pageURL = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(topicId);
                Process.Start(pageURL);
            }
        }

		/// <summary>
		/// Lookup is by exact, case-sensitive name match. Several names share an id: "Columns" and
		/// "ColumnsFilters" both give 19923, and "Parameter" and "InOutParameter" both give 20506.
		/// A null name matches no case and yields -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
            string nodeName = baseElement.Specification.Name;

			switch (nodeName)
			{
				// Xml Nodes
				case "Actions":
					return 20544;
				case "Action":
					return 20556;
				case "Events":
					return 20513;
				case "Event":
					return 20516;
				case "InOutParameters":
					return 20505;
				case "InOutParameter":
					return 20506;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "ColumnsFilters":
					return 19923;
				case "ColumnFilters":
					return 19990;
				case "Modes":
					return 20576;
				case "Transaction":
					return 20570;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "Link":
					return 20492;
				case "Group":
					return 19922;
				case "GroupFilters":
					return 19922;
				case "TabsFilter":
					return 19924;
				case "TabFilter":
					return 19978;
				case "LineSeparatorFilters":
					return 19917;
				case "LineSeparator":
					return 19917;
				case "FormSection":
					return 20527;
				case "WebComponent":
					return 20530;
				case "SDTDefinition":
					return 20525;
				case "SDTItemDefinition":
					return 20526;
				case "BusinessComponentDefinition":
					return 20524;
				case "Attributes":
					return 20551;
				case "AttributesSection":
					return 20582;
				case "Attribute":
					// Attribute is the only name resolved by context. It reads the parent of the
					// BaseElement property, not of the baseElement argument, giving 20007 under
					// "Attributes" and 19988 under any other parent.
					if (BaseElement.Parent.Specification.Name == "Attributes")
					{
						//attribute directly under the attributes node
						return 20007;
					}
					else { return 19988; }             
				case "VariablesDefinition":
					return 20520;
				case "VariableDefinition":
					return 20522;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "ControlInfo":
					return 20028;
				case "Instance":
					return 20569;
				case "PromptInItem":
					return 20481;
				case "Prompt":
					return 20487;
				case "Variable":
					return 20006;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "FixedData":
					return 20485;
				// These two names are listed yet return -1, the same as an unlisted name, so the
				// command stays disabled for them.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Orders":
					return 20002;
				case "Order":
					return 20011;
				case "OrderAttribute":
					return 20056;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Parameter":
					return 20506;
				case "Parameters":
					return 20505;
				case "Filter":
					//node filter node
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "DataSelector":
					return 20507;
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "AdvancedFilters":
					return 20593;
				case "SimpleOrder":
					return 21037;
				case "PopOver":
					return 21604;
			}
			// Any unmatched name lands here, which Query treats as having no page.
			return -1;
		}

	}
}
