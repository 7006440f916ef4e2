/*
 * Maps the selected pattern element's type name to a help page id and offers that as an editor
 * command. Query enables the command only when a page id exists, and Exec opens the link built
 * from that same id. Both run the same lookup on BaseElement, so whether the command is enabled
 * matches whether it can act.
 */
using System;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;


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


		/// <summary>
		/// Refreshes the command's state. The cast assumes BaseElement is a PatternInstanceElement
		/// and throws InvalidCastException for any other element kind.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement patternElement = (PatternInstanceElement)BaseElement;

			int nodePageId = GetNodePageId(patternElement);
			// -1 is the lookup's "no help page" result, so element types missing from the switch
			// leave the command disabled.
			status.State = nodePageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}
		public override void Exec(CommandData cmdData)
		{
			int nodePageId = GetNodePageId((PatternInstanceElement)BaseElement);
			// The id is looked up and checked again here, so Exec does not depend on Query having
			// run first.
			if (nodePageId != -1)
			{
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}

		}


		/// <summary>
		/// Matches the element type by exact, case-sensitive string comparison. Several types share
		/// an id: both "Tab" and "TabFilter" give 19978, and both "Columns" and "ColumnsFilters"
		/// give 19923.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string type = baseElement.Type;

			switch (type)
			{
				case "Modes":
				{
					return 21985;
				}
				case "LineSeparator":
				{
					return 19917;
				}
				case "Column":
				{
					return 19990;
				}
				case "Attributes":
				{
					return 20551;
				}
				// This is the only case whose id depends on the parent. An Attribute whose
				// parent's specification is named "Attributes" gives 20007, and any other parent
				// gives 19988. A null parent makes the Specification access throw
				// NullReferenceException.
				case "Attribute":
				{
					PatternInstanceElement parentElement = (PatternInstanceElement)((PatternInstanceElement)BaseElement).Parent;
					if (parentElement.Specification.Name == "Attributes")
					{
						return 20007;
					}
					return 19988;
				}
				case "OrderAttribute":
				{
					return 20056;
				}
				case "ActionGroup":
				{
					return 20557;
				}
				case "TabFilter":
				{
					return 19978;
				}
				case "Tab":
				{
					return 19978;
				}
				case "Tabs":
				{
					return 19924;
				}
				case "Actions":
				{
					return 20544;
				}
				case "Group":
				{
					return 19922;
				}
				case "Action":
				{
					return 20556;
				}
				case "SimpleOrder":
				{
					return 21037;
				}
				case "InOutParameters":
				{
					return 20505;
				}
				case "Argument":
				{
					return 20430;
				}
				case "Arguments":
				{
					return 20414;
				}
				case "InOutParameter":
				{
					return 20506;
				}
				case "Link":
				{
					return 20492;
				}
				case "LineSeparatorFilters":
				{
					return 19917;
				}
				case "FilterAttribute":
				{
					return 20008;
				}
				case "Filter":
				{
					return 20000;
				}
				case "Rules":
				{
					return 20510;
				}
				case "Rule":
				{
					return 20511;
				}
				case "Events":
				{
					return 20513;
				}
				case "PromptInItem":
				{
					return 20481;
				}
				case "Prompt":
				{
					return 20487;
				}
				case "Instance":
				{
					return 20569;
				}
				case "WebComponent":
				{
					return 20530;
				}
				case "Columns":
				{
					return 19923;
				}
				case "ColumnsFilters":
				{
					return 19923;
				}
				case "Event":
				{
					return 20516;
				}
				case "VariablesDefinition":
				{
					return 20520;
				}
				case "VariableDefinition":
				{
					return 20522;
				}
				case "ControlInfo":
				{
					return 20028;
				}
				case "SDTItemDefinition":
				{
					return 20526;
				}
				case "SDTDefinition":
				{
					return 20525;
				}
				case "BusinessComponentDefinition":
				{
					return 20524;
				}
				case "DataSelector":
				{
					return 20507;
				}
				case "Orders":
				{
					return 20002;
				}
				case "Order":
				{
					return 20011;
				}
				case "GroupFilters":
				{
					return 19922;
				}
				case "Transaction":
				{
					return 20570;
				}
				case "VariableInFormSection":
				{
					return 19986;
				}
				case "Variable":
				{
					return 20006;
				}
				case "PopOver":
				{
					return 21604;
				}
				case "AdvancedFilters":
				{
					return 20593;
				}
				case "AttributesSection":
				{
					return 20582;
				}
				case "FormSection":
				{
					return 20527;
				}
				case "FixedData":
				{
					return 20485;
				}
				case "AttributesInFormSection":
				{
					return 19925;
				}
			}

			// Sentinel for any type not listed, including a null type, since a null string matches
			// none of the cases.
			return -1;
		}

	}
}
