/*
 * A pattern editor command that looks up a numeric help page id for the selected element and opens
 * the link built from that id. Query and Exec both call GetNodePageId on BaseElement, so the
 * command is enabled exactly when Exec would find a page to open. GetNodePageId turns the
 * element's Type string into an id through one large switch, and -1 means no page. Text and Image
 * supply the caption and icon shown for the command.
 */
using System;
using System.Windows.Forms;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		#region PatternCommand Overrides
		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdGetNodeHelp;
			}
		}

		public override System.Drawing.Image Image
		{
			get 
			{ 
				// The icon is converted with ToBitmap on every read of this property instead of
				// being stored once.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); 
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Every type the switch does not map to a page gives -1 and so leaves the command
			// disabled. For example, an element whose Type is "Argument" gives 20430 and is
			// enabled.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{			
			int pageId;
			// The loop body runs exactly once. The break is the only early exit, and it skips
			// starting a process when no page id exists.
			do
			{
				// The id is computed again here rather than carried over from Query, so Exec gets
				// the same answer even when it is called on its own.
				pageId = GetNodePageId(this.BaseElement);
				if (pageId == -1)
					break;
				else
					System.Diagnostics.Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			} while (false);

		} 

		#endregion PatternCommand Overrides

		/// <summary>
		/// The switch compares baseElement.Type with each case label as an exact, case-sensitive
		/// string match. baseElement must not be null, because Type is read before anything else.
		/// Several types share one id. For example, Column and ColumnFilter both give 19990, and
		/// Tabs and TabsFilters both give 19924.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{

			string baseElementType = baseElement.Type;
			int id = -1;
			switch (baseElementType)
			{
				case GarmeLin.GarroTix.Constants.NodeActions:
					id = 20544;
					break;
				case GarmeLin.GarroTix.Constants.NodeAction:
					id = 20556;
					break;
                case GarmeLin.GarroTix.Constants.NodeActionGroup:
                    id = 20557;
                    break;
				// Some labels are string literals instead of Constants fields. They still have to
				// match the Type string exactly, or the element falls through to the default case.
				case "AdvancedFilters":
					id = 20593;
					break;
				case "Argument":
					id = 20430;
					break;
				case "Arguments":
					id = 20414;
					break;
				case GarmeLin.GarroTix.Constants.NodeAttribute:
					// This is the only case that reads the parent as well. baseElement.Parent must
					// be non-null here. An Attribute whose parent's Type equals
					// Constants.NodeAttributes gives 20007, and any other parent gives 19988.
					id = (baseElement.Parent.Type == Constants.NodeAttributes) ? 20007 : 19988;
					break;
				case GarmeLin.GarroTix.Constants.NodeAttributes:
					id = 20551;
					break;
				case "AttributesInFormSection":
					id = 19925;
					break;
				case GarmeLin.GarroTix.Constants.NodeAttributesSection:
					id = 20582;
					break;
				case GarmeLin.GarroTix.Constants.NodeBusinessAnalysisView:
					id = 21393;
					break;
                case GarmeLin.GarroTix.Constants.NodeBusinessComponentDefinition:
                    id = 20524;
                    break;
                case GarmeLin.GarroTix.Constants.NodeColumn:
					id = 19990;
					break;
				case GarmeLin.GarroTix.Constants.NodeColumnFilter:
					id = 19990;
					break;
				case GarmeLin.GarroTix.Constants.NodeColumns:
					id = 19923;
					break;
				case GarmeLin.GarroTix.Constants.NodeColumnsFilters:
					id = 19923;
					break;
				case GarmeLin.GarroTix.Constants.NodeComponents:
					id = 20540;
					break;
				case GarmeLin.GarroTix.Constants.NodeControlInfo:
					id = 20028;
					break;
				// ControlInfoValues and ControlInfoValue are listed but mapped to -1, so they
				// behave like unknown types: Query disables the command for them and Exec opens
				// nothing.
				case GarmeLin.GarroTix.Constants.NodeControlInfoValues:
					id = -1;
					break;
				case GarmeLin.GarroTix.Constants.NodeControlInfoValue:
					id = -1;
					break;
				case GarmeLin.GarroTix.Constants.NodeDataSelector:
					id = 20507;
					break;
				case GarmeLin.GarroTix.Constants.NodeEntityManager:
					id = 20448;
					break;
				case GarmeLin.GarroTix.Constants.NodeEntitySummary:
					id = 21605;
					break;
				case GarmeLin.GarroTix.Constants.NodeEvent:
					id = 20516;
					break;
				case "Events":
					id = 20513;
					break;
                case GarmeLin.GarroTix.Constants.NodeFilter:
					id = 20000;
					break;
				case GarmeLin.GarroTix.Constants.NodeFilterAttribute:
					id = 20008;
					break;
				case GarmeLin.GarroTix.Constants.NodeFixedData:
					id = 20485;
					break;
				case GarmeLin.GarroTix.Constants.NodeFormSection:
					id = 20527;
					break;
				case GarmeLin.GarroTix.Constants.NodeGeneral:
					id = 20480;
					break;
                case GarmeLin.GarroTix.Constants.NodeGeneXus90ErrorToFixInConversion:
                    id = 20504;
                    break;
                case GarmeLin.GarroTix.Constants.NodeGeneXus90WaringInConversion:
                    id = 20504;
                    break;
                case GarmeLin.GarroTix.Constants.NodeGroup:
					id = 19922;
					break;
				case GarmeLin.GarroTix.Constants.NodeGroupFilters:
					id = 19922;
					break;
				case GarmeLin.GarroTix.Constants.NodeInstance:
					id = 20477;
					break;
				case GarmeLin.GarroTix.Constants.NodeLayoutAttributes:
					id = 19925;
					break;
				case GarmeLin.GarroTix.Constants.NodeLayoutContent:
					id = 20896;
					break;
				case GarmeLin.GarroTix.Constants.NodeLayoutVariable:
					id = 20899;
					break;
				case GarmeLin.GarroTix.Constants.NodeLineSeparator:
					id = 19917;
					break;
				case GarmeLin.GarroTix.Constants.NodeLineSeparatorFilters:
					id = 19917;
					break;
				case GarmeLin.GarroTix.Constants.NodeLink:
					id = 20492;
					break;
				case GarmeLin.GarroTix.Constants.NodeModes:
					id = 21984;
					break;
				case GarmeLin.GarroTix.Constants.NodeOrder:
					id = 20011;
					break;
				case GarmeLin.GarroTix.Constants.NodeOrders:
					id = 20002;
					break;
				case GarmeLin.GarroTix.Constants.NodeOrderAttribute:
					id = 20056;
					break;
				case GarmeLin.GarroTix.Constants.NodeParameter:
					id = 20506;
					break;
				case GarmeLin.GarroTix.Constants.NodeParameters:
					id = 20505;
					break;
				case GarmeLin.GarroTix.Constants.NodeParalelTransaction:
					id = 20501;
					break;
				case "PopOver":
					id = 21604;
					break;
				case GarmeLin.GarroTix.Constants.NodePromptInItem:
					id = 20481;
					break;
				case GarmeLin.GarroTix.Constants.NodeQueryObject:
					id = 21394;
					break;
				case GarmeLin.GarroTix.Constants.NodeRule:
					id = 20511;
					break;
				case GarmeLin.GarroTix.Constants.NodeRules:
					id = 20510;
					break;
				case GarmeLin.GarroTix.Constants.NodeSDTDefinition:
					id = 20525;
					break;
				case GarmeLin.GarroTix.Constants.NodeSDTItemDefinition:
					id = 20526;
					break;
				case GarmeLin.GarroTix.Constants.NodeSimpleOrder:
					id = 21037;
					break;
				case GarmeLin.GarroTix.Constants.NodeSubWorkWith:
					id = 20479;
					break;
				case GarmeLin.GarroTix.Constants.NodeTab:
					id = 19978;
					break;
				case GarmeLin.GarroTix.Constants.NodeTabFilter:
					id = 19978;
					break;
				case GarmeLin.GarroTix.Constants.NodeTabs:
					id = 19924;
					break;
				case GarmeLin.GarroTix.Constants.NodeTabsFilters:
					id = 19924;
					break;
				case "TabularModes":
					id = 20500;
					break;
				case GarmeLin.GarroTix.Constants.NodeTransaction:
					id = 20435;
					break;
				case GarmeLin.GarroTix.Constants.NodeUserDefined:
					id = 20541;
					break;
				case GarmeLin.GarroTix.Constants.NodeVariable:
					id = 20006;
					break;
				case GarmeLin.GarroTix.Constants.NodeVariableInFormSection:
					id = 19986;
					break;
				case GarmeLin.GarroTix.Constants.NodeVariableDefinition:
					id = 20522;
					break;
				case GarmeLin.GarroTix.Constants.NodeVariablesDefinition:
					id = 20520;
					break;
				case GarmeLin.GarroTix.Constants.NodeWorkWith:
					id = 20446;
					break;
                case GarmeLin.GarroTix.Constants.NodeWebComponent:
                    id = 20530;
                    break;

                // Any Type not listed above lands here. A new node type stays without help until a
                // case is added for it.
                default:
					id = -1;
					break;
			}
			// The result is either a page id from the table or -1. Query and Exec both treat -1 as
			// the single value meaning no help page.
			return id;
		}
	}
}
