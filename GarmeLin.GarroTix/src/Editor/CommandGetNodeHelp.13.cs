/*
 * Adds a help command to the pattern editor that opens a documentation page for the selected
 * pattern node. Query and Exec both resolve the node's type through GetNodePageId, so a node type
 * the switch does not list gets a disabled command and Exec does nothing for it. Text and Image
 * supply the caption from the message resources and a help icon converted to a bitmap.
 */
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Works on the inherited BaseElement, so the command's state and action follow whichever
	/// element the editor has set there.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		public override Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Icon.ToBitmap builds a new Bitmap on each call, so every read of Image returns a
				// separate object.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = GetNodePageId(BaseElement);
			// -1 is the value GetNodePageId returns for unmapped types; for example a node of type
			// "Rule" gets 20511 and the command is enabled, while an unlisted type gets -1 and it
			// is disabled.
			status.State = ((nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			int nodePageId = this.GetNodePageId(this.BaseElement);
			// The same -1 guard as in Query, so Exec launches nothing for an unmapped type even if
			// it is invoked.
			bool flag = nodePageId != -1;
			if (flag)
			{
				// The page id is turned into a link by the wiki link helper, and the resulting
				// string is handed to Process.Start.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string text = baseElement.Type;
			switch (text)
			{
				case "Link":
					return 20492;
				case "Transaction":
					return 20435;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "LayoutAttributes":
				case "AttributesInFormSection":
					return 19925;
				case "Instance":
					return 20477;
				case "Action":
					return 20556;
				case "Actions":
					return 20544;
				case "ActionGroup":
					return 20557;
				case "FixedData":
					return 20485;
				case "VariableInFormSection":
					return 19986;
				case "Attribute":
					// Reads the parent of the BaseElement property: an "Attribute" whose parent
					// type is "Attributes" gets 20007, any other parent gives 19988, and a null
					// parent would throw.
					if (this.BaseElement.Parent.Type == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Attributes":
					return 20551;
				case "AttributesSection":
					return 20582;
				case "Variable":
					return 20006;
				case "VariableDefinition":
					return 20522;
				case "VariablesDefinition":
					return 20520;
				case "GeneXus90WaringInConversion":
				case "GeneXus90ErrorToFixInConversion":
					return 20504;
				case "Tab":
				case "TabFilter":
					return 19978;
				case "Tabs":
				case "TabsFilters":
					return 19924;
				case "DataSelector":
					return 20507;
				case "FilterAttribute":
					return 20008;
				case "Filter":
					return 20000;
				case "AdvancedFilters":
					return 20593;
				case "PopOver":
					return 21604;
				case "OrderAttribute":
					return 20056;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "SimpleOrder":
					return 21037;
				case "Column":
				case "ColumnFilter":
					return 19990;
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				case "Modes":
					return 21984;
				case "TabularModes":
					return 20500;
				case "LayoutContent":
					return 20896;
				case "LayoutVariable":
					return 20899;
				case "WorkWith":
					return 20446;
				case "SubWorkWith":
					return 20479;
				case "FormSection":
					return 20527;
				case "Components":
					return 20540;
				case "BusinessAnalysisView":
					return 21393;
				case "QueryObject":
					return 21394;
				case "SDTItemDefinition":
					return 20526;
				case "SDTDefinition":
					return 20525;
				case "BusinessComponentDefinition":
					return 20524;
				case "General":
					return 20480;
				case "EntityManager":
					return 20448;
				case "EntitySummary":
					return 21605;
				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;
				case "Parameter":
					return 20506;
				case "Parameters":
					return 20505;
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				case "Group":
				case "GroupFilters":
					return 19922;
				case "ParalelTransaction":
					return 20501;
				case "WebComponent":
					return 20530;
				case "ControlInfo":
					return 20028;
				case "UserDefined":
					return 20541;
				case "PromptInItem":
					return 20481;
				// Unlisted types, including a null Type, land here; -1 is the value that Query and
				// Exec test for.
				default:
					return -1;
			}
		}
	}
}
