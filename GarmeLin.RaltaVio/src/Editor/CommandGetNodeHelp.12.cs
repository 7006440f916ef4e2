/*
 * Offers a help command for the selected pattern element, which opens a link for that element's
 * kind. Query and Exec both call GetNodePageId on BaseElement, which maps the element's Type
 * string to a page id. The value -1 means no page: Query then disables the command and Exec does
 * nothing. Otherwise Exec passes the link from LanviRaPatternsConstants.WikiLinks.GetLinkForPageId
 * to Process.Start.
 */
using System;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Specification;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.CommonInfo;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get 
			{
				return global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// The command is enabled only when the element's type has a page id.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// The id is worked out again here rather than cached from Query, and checked again, so
			// Exec uses the element it is run on.
			int pageId = GetNodePageId(BaseElement);
			if (pageId != -1)
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string type = baseElement.Type;
			// Matching is an exact, case-sensitive string comparison, and any type not listed
			// falls to the default case.
			switch (type)
			{
				//Instance nodes
				case "Instance": return 20569;
				case "Transaction": return 20570;
				case "Prompt": return 20487;
				case "Modes": return 21985;
				case "FixedData": return 20485;
				//Form nodes
				case "FormSection": return 20527;
				case "AttributesInFormSection": return 19925;
				case "VariableInFormSection": return 19986;
				//Attribute nodes
				case "AttributesSection": return 20582;
				case "Attributes": return 20551;
				case "Attribute":
					{
						// This reads the BaseElement property rather than the parameter, and needs
						// the element to have a parent with a specification. A parent whose
						// specification is named "Attributes" gives 20007, and any other name
						// gives 19988.
						string specType = BaseElement.Parent.Specification.Name;
						if (specType == "Attributes")
							return 20007;
						else
							return 19988;
					}
				case "FilterAttribute": return 20008;
				case "ControlInfo": return 20028;
				//Group nodes
				case "Group":
				// Cases with no body fall through, so "Group" and "GroupFilters" share one page,
				// as do the pairs grouped the same way below.
				case "GroupFilters": return 19922;
				case "LineSeparator":
				case "LineSeparatorFilters": return 19917;
				//Tab nodes
				case "Tabs": return 19924;
				case "Tab":
				case "TabFilter": return 19978;
				//Variable nodes
				case "Variable": return 20006;
				//Column nodes
				case "Columns":
				case "ColumnsFilters": return 19923;
				case "Column": return 19990;
				//Link node
				case "Link": return 20492;
				//Order nodes
				case "Orders": return 20002;
				case "Order": return 20011;
				case "OrderAttribute": return 20056;
				//Filter nodes
				case "Filter": return 20000;
				case "AdvancedFilters": return 20593;
				case "SimpleOrder": return 21037;
				//Action nodes
				case "Action": return 20556;
				case "ActionGroup": return 20557;
				case "Actions": return 20544;
				case "PopOver": return 21604;
				//Argument nodes
				case "Arguments": return 20414;
				case "Argument": return 20430;
				//InOutParameter nodes
				case "InOutParameters": return 20505;
				case "InOutParameter": return 20506;
				//Rules node
				case "Rules": return 20510;
				case "Rule": return 20511;
				//Event node
				case "Event": return 20516;
				case "Events": return 20513;
				//PromptInItem node
				case "PromptInItem": return 20481;
				//WebComponent
				case "WebComponent": return 20530;
				//Data selector
				case "DataSelector": return 20507;
				//For local SDT variables
				case "VariablesDefinition": return 20520;
				case "VariableDefinition": return 20522;			
				case "SDTDefinition": return 20525;
				case "BusinessComponentDefinition": return 20524;
				case "SDTItemDefinition": return 20526;

				// -1 is the sentinel for no page that both Query and Exec test for.
				default: return -1;
			}
		}
	}
}
