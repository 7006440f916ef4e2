/*
 * An editor command that opens a help page for the selected pattern instance node. Query and Exec
 * both pass the node's Type through GetNodePageId to get a page id. A result of -1 means the node
 * has no help page: Query then disables the command and Exec does nothing. For any other id, Exec
 * passes the link from LanviRaPatternsConstants.WikiLinks.GetLinkForPageId to Process.Start, which
 * hands it to the system's default handler. No state is kept between calls, and the id is
 * recomputed from BaseElement each time.
 */
using System;
using Artech.Common.Framework.Commands;
using CommonResources = Jalnora.SELDAZO.Common.Resources;
using System.Drawing;
using GarmeLin.GarroTix.Resources;
using System.Diagnostics;
using Artech.Packages.Patterns.Forms;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			// Converts the shared icon to a new Bitmap on every get.
			get { return CommonResources.HelpIcon.ToBitmap(); }
		}

		/// <summary>
		/// Uses the same lookup as Exec, so the command is enabled exactly for the node types that
		/// Exec can open.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = GetNodePageId(this.BaseElement);

			if (nodePageId != -1)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int nodePageId = GetNodePageId(this.BaseElement);
			// This repeats Query's test so that a node without a page id never reaches
			// Process.Start.
			if (nodePageId != -1)
			{
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}

		}

		/// <summary>
		/// Matches Type by exact, case-sensitive string comparison. A null or unlisted Type falls
		/// to the default case. Some types share an id: for example, "Group" and "GroupFilters"
		/// both give 19922, and "Column" and "ColumnFilter" both give 19990.
		/// </summary>
		int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Type;

			switch (nodeType)
			{
				case "VariableInFormSection":
                    return 19986;
				case "AttributesSection":
					return 20582;
				case "FormSection":
					return 20527;
				case "AttributesInFormSection":
					return 19925;
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "Components":
					return 20540;
				case "UserDefined":
					return 20541;
				case "EntityManager":
					return 20448;
				case "Transaction":
					return 20435;
				case "Tabs":
                    return 19924;
				case "Parameter":
					return 20506;
				case "Parameters":
					return 20505;
				case "VariablesDefinition":
					return 20520;
				case "AdvancedFilters":
					return 20593;
				case "ControlInfo":
					return 20028;
				case "Variable":
					return 20006;
				case "ParalelTransaction":
					return 20501;
				case "DataSelector":
					return 20507;
				case "WorkWith":
					return 20446;
				case "SubWorkWith":
					return 20479;
				case "General":
					return 20480;
				case "GroupFilters":
				    return 19922;
				case "Group":
					return 19922;
				case "ActionGroup":
					return 20557;
				case "PromptInItem":
					return 20481;
				case "Column":
					return 19990;
				case "Columns":
					return 19923;
				case "ColumnFilter":
                    return 19990;
				case "Tab":
					return 19978;
				case "TabFilter":
					return 19978;
				case "TabsFilters":
					return 19924;
				case "ColumnsFilters":
					return 19923;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
			    case "Attribute":
			        // Attribute is the only case that also reads the parent, so Parent must be
			        // non-null here. Under a parent of Type "Attributes" it returns 20007; under
			        // any other parent, such as "FormSection", it returns 19988.
			        var parentType = (baseElement.Parent).Type;
			        if (parentType == "Attributes")
			            return 20007;
			        else
			            return 19988;
				case "Attributes":
					return 20551;
				case "TabularModes":
					return 20500;
				case "Modes":
					return 21984;
				case "Link":
					return 20492;
				case "FixedData":
					return 20485;
				case "FilterAttribute":
					return 20008;
				case "Filter":
					return 20000;
				case "Instance":
					return 20477;
				case "SDTDefinition":
					return 20525;
				case "BusinessComponentDefinition":
					return 20524;
				case "VariableDefinition":
					return 20522;
				case "LayoutVariable":
					return 20899;
				case "BusinessAnalysisView":
					return 21393;
				case "QueryObject":
					return 21394;
				case "PopOver":
					return 21604;
				case "EntitySummary":
					return 21605;
				case "Action":
					return 20556;
				case "Actions":
					return 20544;
                case "OrderAttribute":
			        return 20056;
			    case "Arguments":
			        return 20414;
                case "Argument":
			        return 20430;
                case "SimpleOrder":
			        return 21037;
                case "Order":
			        return 20011;
                case "Orders":
			        return 20002;
                // This case and the one below it return the same id, 20504.
                case "GeneXus90WaringInConversion":
			        return 20504;
			    case "GeneXus90ErrorToFixInConversion":
			        return 20504;

                case "LayoutContent":
			        return 20896;
			    case "LayoutAttributes":
			        return 19925;
			    case "SDTItemDefinition":
			        return 20526;
                case "Rules":
			        return 20510;
                case "Rule":
			        return 20511;
                case "WebComponent":
			        return 20530;

				// -1 is the sentinel that both Query and Exec test for.
				default:
					return -1;
			}
		}
	}
}
