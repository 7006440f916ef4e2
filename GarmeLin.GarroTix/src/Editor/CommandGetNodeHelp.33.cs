/*
 * Offers a context help command in the pattern editor: it maps the selected element's Type string
 * to a numeric help page id and opens the link built from that id. Query and Exec each redo the
 * lookup on BaseElement, so the command is enabled, and acts, only when the id is not -1.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System.Diagnostics;
using Art = GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Art.Messages.CmdGetNodeHelp;
			}
		}
		public override System.Drawing.Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		/// <summary>
		/// Enables the command only when the element's type has a page; an element of type
		/// "ControlInfoValue", for example, yields -1 and leaves it disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Exec repeats the lookup and the -1 check, so an unmapped type opens nothing even if
			// Exec runs without a prior Query.
			int pageId = GetNodePageId(BaseElement);

			if (pageId != -1)
			{
				// Nothing here catches exceptions thrown by Process.Start, so they leave Exec.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Returns -1 as the sentinel for "no help page", both for types listed with -1 and for any
		/// unlisted or null Type, since a null string matches no case. Several related type names
		/// share one page id.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string objectType = baseElement.Type;
			switch (objectType)
			{
				case "Instance":
					return 20477;

				case "Arguments":
					return 20414;

				case "Argument":
					return 20430;

				case "Action":
				case "ActionInCombo":
					return 20556;

				case "ComboAction":
					return 20557;

				case "Actions":
					return 20544;

				case "Attribute":
					// Attribute is the one type whose page depends on context: it reads the parent
					// of BaseElement, which both callers pass in, and picks 20007 under an
					// "Attributes" parent and 19988 otherwise.
					return BaseElement.Parent.Type == "Attributes" ? 20007 : 19988;

				case "Attributes":
					return 20551;

				case "ControlInfo":
					return 20028;

				case "ControlInfoValues":
				// These types are listed but give -1, so the command stays disabled for them as
				// for an unknown type.
				case "ControlInfoValue":
					return -1;

				case "Filter":
					return 20000;

				case "FilterAttribute":
					return 20008;

				case "PromptInItem":
					return 20481;

				case "GroupFilters":
				case "Group":
					return 19922;

				case "Tabs":
				case "TabsFilters":
					return 19924;

				case "Tab":
				case "TabFilter":
					return 19978;

				case "Columns":
				case "ColumnsFilters":
					return 19923;

				case "Column":
				case "ColumnFilter":
					return 19990;

				case "FixedData":
					return 20485;

				case "Link":
					return 20492;

				case "Modes":
					return 20496;

				case "TabularModes":
					return 20500;

				case "Order":
					return 20011;

				case "Orders":
					return 20002;

				case "OrderAttribute":
					return 20056;

				case "Parameter":
					return 20506;

				case "Parameters":
					return 20505;

				case "VariablesDefinition":
					return 20520;

				case "SDTItemDefinition":
					return 20526;

				case "BusinessComponentDefinition":
					return 20524;

				case "VariableDefinition":
					return 20522;

				case "SDTDefinition":
					return 20525;

				case "WorkWith":
					return 20446;

				case "SubWorkWith":
					return 20479;

				case "DataSelector":
					return 20507;

				case "General":
					return 20480;

				case "ParalelTransaction":
					return 20501;

				case "UserDefined":
					return 20541;

				case "Components":
					return 20540;

				case "Transaction":
					return 20435;

				case "EntityManager":
					return 20448;

				case "Variable":
					return 20006;

				case "Rule":
					return 20511;

				case "Rules":
					return 20510;

				case "Event":
					return 20516;

				case "Events":
					return 20513;

				case "FormSection":
					return 20527;

				case "WebComponent":
					return 20530;

				case "AttributesSection":
					return 20582;

				case "LayoutAttributes":
				case "AttributesInFormSection":
					return 19925;

				case "VariableInFormSection":
					return 19986;

				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;

				case "GeneXus90ErrorToFixInConversion":
				case "GeneXus90WaringInConversion":
					return 20504;

				case "AdvancedFilters":
					return 20593;

				case "SimpleOrder":
					return 21037;

				case "LayoutContent":
					return 20896;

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
			}

			// Reached for any type not matched above.
			return -1;
		}

	}
}
