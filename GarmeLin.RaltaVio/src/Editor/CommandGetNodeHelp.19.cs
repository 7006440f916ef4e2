/*
 * Offers a help page for the selected pattern node in the editor. Query and Exec each map the
 * node's Type string to a page id through GetNodePageId. Query enables the command only when an id
 * exists. Exec turns that id into a link with the wiki-link helper and passes it to Process.Start.
 * A result of -1 means no page: the command is disabled and Exec does nothing.
 */
using System.Drawing;

using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.RaltaVio.Common;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.RaltaVio.Resources;
using System;
using System.Diagnostics;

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

		public override Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The id is recomputed on every query, so the state follows whichever node is current,
			// and any type missing from the map leaves the command disabled.
			int nodePage = GetNodePageId(this.BaseElement);

			if (nodePage != -1)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int nodePage = -1;

			nodePage = GetNodePageId(this.BaseElement);
			// Exec repeats the lookup rather than relying on the last Query, so a node without a
			// page is ignored even if Exec is reached directly.
			if (nodePage != -1)
			{
				string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePage);
				Process.Start(url); 
			}
		}
       
        /// <summary>
        /// Matching is exact and case-sensitive on the node's Type; for example "Tab" and
        /// "TabFilter" both give 19978, while "tab" falls through to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
		{
            string type = baseElement.Type;
            switch (type)
            {
                case "Prompt": return 20487;
                case "Arguments": return 20414;
                case "Argument": return 20430;
                case "Column": return 19990;
                case "Transaction": return 20570;
                case "ControlInfo": return 20028;
                case "Filter": return 20000;
                case "Events": return 20513;
                // Listed explicitly with -1, which has the same effect as an unlisted type.
                case "ControlInfoValues": return -1;
                case "FilterAttribute": return 20008;
                case "AttributesInFormSection": return 19925;
                case "SimpleOrder": return 21037;
                case "AdvancedFilters": return 20593;
                case "Tabs": return 19924;
                case "LineSeparatorFilters": return 19917;
                case "Actions": return 20544;
                case "OrderAttribute": return 20056;
                case "Orders": return 20002;
                case "GroupFilters": return 19922;
                case "Columns": return 19923;
                case "ControlInfoValue": return -1;
                case "ActionGroup": return 20557;
                case "SDTDefinition": return 20525;
                case "BusinessComponentDefinition": return 20524;
                case "VariableDefinition": return 20522;
                case "Order": return 20011;
                case "Action": return 20556;
                case "VariablesDefinition": return 20520;
                case "Rule": return 20511;
                case "Attribute":
                    // Attribute nodes share one type name, so the parent's specification name
                    // picks the page: under a parent named Attributes the result is 20007,
                    // elsewhere 19988. This reads this.BaseElement, which both callers pass in.
                    if (this.BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "Attributes": return 20551;
                case "LineSeparator": return 19917;
                case "SDTItemDefinition": return 20526;
                case "ColumnsFilters": return 19923;
                case "Modes": return 21985;
                case "Link": return 20492;
                case "Group": return 19922;
                case "PopOver": return 21604;
                case "AttributesSection": return 20582;
                case "FormSection": return 20527;
                case "WebComponent": return 20530;
                case "Instance": return 20569;
                case "InOutParameter": return 20506;
                case "InOutParameters": return 20505;
                case "Event": return 20516;
                case "PromptInItem": return 20481;
                case "Rules": return 20510;
                case "Tab": return 19978;
                case "TabFilter": return 19978;
                case "Variable": return 20006;
                case "VariableInFormSection": return 19986;
                case "DataSelector": return 20507;
                case "FixedData": return 20485;
            }
            // Reached for every Type without a case, meaning no help page exists.
            return -1;
		}
	}
}
