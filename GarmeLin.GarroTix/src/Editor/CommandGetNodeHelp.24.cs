/*
 * Provides an editor command that maps the selected pattern element's type name to a numeric page
 * id and, when one exists, passes the string built from that id to Process.Start. Query and Exec
 * both derive the id from BaseElement through GetNodePageId, so the command is disabled exactly
 * when Exec would do nothing. The value -1 means no page is mapped for the element.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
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
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			// The id is recomputed on every query rather than cached, so the enabled state follows
			// whatever element is currently selected.
			int pageId = this.GetNodePageId(this.BaseElement);
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			int helpId = this.GetNodePageId(this.BaseElement);
			// Repeats the -1 check so Process.Start is never called for an element that has no
			// mapping.
			if (helpId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpId));
			}
		}

		/// <summary>
		/// Matching is an exact, case-sensitive comparison of the element's Type string. Any type
		/// not listed, including a null Type, falls out of the switch to the final -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string elementName = baseElement.Type;
			switch (elementName)
			{
				case "Instance":
					return 20477;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Action":
					return 20556;
				case "ActionGroup":
					return 20557;
				case "Actions":
					return 20544;
				case "Attribute":
					// The id for an Attribute depends on its parent's Type: a parent of type
					// "Attributes" yields 20007, any other parent yields 19988. This reads
					// this.BaseElement, which is the same object both callers pass in, and it
					// requires the element to have a parent.
					return (this.BaseElement.Parent.Type != "Attributes") ? 19988 : 20007;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
				// These two types are listed yet return -1, so they get a disabled command just
				// like unlisted types.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "PromptInItem":
					return 20481;
				// Several entries share one id (Group and GroupFilters, Tab and TabFilter, and so
				// on), so each of these pairs opens the same page.
				case "Group":
					return 19922;
				case "GroupFilters":
					return 19922;
				case "Tabs":
					return 19924;
				case "TabsFilters":
					return 19924;
				case "Tab":
					return 19978;
				case "TabFilter":
					return 19978;
				case "Columns":
					return 19923;
				case "ColumnsFilters":
					return 19923;
				case "Column":
					return 19990;
				case "ColumnFilter":
					return 19990;
				case "FixedData":
					return 20485;
				case "Link":
					return 20492;
				case "Modes":
					return 21984;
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
				case "AttributesInFormSection":
					return 19925;
				case "LayoutAttributes":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "GeneXus90ErrorToFixInConversion":
					return 20504;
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

			// Reached for every type without a case, keeping the command disabled.
			return -1;
		}
	}
}
