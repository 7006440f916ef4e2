/*
 * Maps the selected pattern element's Type string to a numeric help page id and, when a mapping
 * exists, opens the link built from that id. Query and Exec run the same lookup, with -1 meaning
 * no help page, so the command is enabled only for node types listed in the switch and Exec does
 * nothing for any other type.
 */
using System;
using System.Windows.Forms;

using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.GarroTix.Resources;



namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		/// <summary>
		/// The enabled state is recomputed from the current BaseElement each time the command
		/// status is queried, and a type missing from the switch yields -1 and disables the
		/// command.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			bool isHelp = (GetNodePageId(this.BaseElement) != -1);
			status.State = isHelp ? CommandState.Enabled : CommandState.Disabled;
		}

		// Recibe en el BaseElement el nodo seleccionado y apunta al help del nudo.
		public override void Exec(CommandData cmdData)
		{
			int nPageId;

			nPageId = GetNodePageId(this.BaseElement);
			// Exec repeats the -1 check instead of relying on Query, so a direct call for an
			// unmapped type starts no process.
			if (nPageId != -1)
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nPageId));

		}

		/// <summary>
		/// The lookup matches the exact, case-sensitive Type string: "WorkWith" returns 20446,
		/// while an unknown or differently cased type falls through to default.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string type = baseElement.Type;
			switch (type)
			{
				case "Instance": return 20477;

				case "WorkWith":
					return 20446;

				case "SubWorkWith":
					return 20479;

				case "Event": return 20516;

				case "QueryObject": return 21394;

				case "Actions":
					return 20544;
				case "Action":
					return 20556;
				case "ActionGroup":
					return 20557;

				case "Order": return 20011;
				case "OrderAttribute": return 20056;


				//Filters
				case "TabsFilters":
				// Stacked case labels share one page id, so "TabsFilters" and "Tabs" both return
				// 19924.
				case "Tabs":
					return 19924;


				case "Tab":
				case "TabFilter":
					return 19978;

				case "LayoutContent":
					return 20896;

				case "AttributesInFormSection":
				case "LayoutAttributes":
					return 19925;

				case "AttributesSection":
				 return 20582;

				case "FormSection":
					return 20527;

				case "VariableInFormSection":
					return 19986;

				case "Attribute":

					// Only "Attribute" depends on context. It reads the parent of this.BaseElement
					// rather than of the parameter, which is the same element for both callers
					// here, and returns 20007 under an "Attributes" parent and 19988 otherwise.
					PatternInstanceElement parent = this.BaseElement.Parent as PatternInstanceElement;
					if (parent.Type == "Attributes")
						return 20007;
					else
						return 19988;

				case "ControlInfo":
					return 20028;

				case "Rules":
					return 20510;

				case "Rule":
					return 20511;

				// SDT
				case "SDTDefinition":
					return 20525;
				case "General":
					return 20480;

				case "VariablesDefinition":
					return 20520;

				case "VariableDefinition":
					return 20522;

				case "Variable":
					return 20006;


				case "Link":
					return 20492;
				case "Columns":
				case "ColumnsFilters":
					return 19923;

				case "Column":
				case "ColumnFilter":
					return 19990;

				case "BusinessComponentDefinition":
					return 20524;

				case "Modes":
					return 21984;

				case "Components":
					return 20540;

				case "GroupFilters":
				case "Group":
					return 19922;


				case "FilterAttribute":
					return 20008;
				case "Filter":
					return 20000;


				case "WebComponent":
					return 20530;

				
				case "Parameters":
					return 20505;
				case "Parameter":
					return 20506;
				case "PromptInItem":
					return 20481;


				// Arguments
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;

				// Events
				case "Events":
					return 20513;

				// TabularModes
				case "TabularModes":
					return 20500;

				// Orders
				case "Orders":
					return 20002;

				// LineSeparator
				case "LineSeparatorFilters":
				case "LineSeparator":
					return 19917;

				// FixedData
				case "FixedData":
					return 20485;

				case "DataSelector":
				return 20507;

				// Transaction
				case "Transaction":
					return 20435;

				// UserDefined
				case "UserDefined":
					return 20541;

				case "Attributes":
					return 20551;

				case "ParalelTransaction":
					return 20501;

				case "GeneXus90ErrorToFixInConversion":
				case "GeneXus90WaringInConversion":
					return 20504;

				case "EntityManager":
					return 20448;

				case "SDTItemDefinition":
					return 20526;

				case "AdvancedFilters":
					return 20593;

				case "SimpleOrder":
					return 21037;

				case "LayoutVariable":
					return 20899;
				case "BusinessAnalysisView":
					return 21393;
				case "PopOver":
				return 21604;
				case "EntitySummary":
					return 21605;

				case "CalendarView":
					return 22535;
                case "Calendar":
                    return 22536;



                // Both callers test for -1, so a mapped type cannot return it without disabling
                // its command.
                default:
					return -1;

			}

		}
	}


}
