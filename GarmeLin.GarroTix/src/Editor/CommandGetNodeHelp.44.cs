/*
 * An editor command that opens a help page for the selected pattern element. The element's Type
 * string is mapped to a numeric page id by GetNodePageId. Query and Exec each call that lookup on
 * the current BaseElement. A result of -1 means no page, which disables the command in Query and
 * makes Exec do nothing. Otherwise Exec turns the id into a link and hands it to Process.Start.
 */
namespace GarmeLin.GarroTix.Editor
{
	using System;
	using System.Drawing;
	using Artech.Common.Framework.Commands;
	using Artech.Packages.Patterns.Objects;
	using Artech.Packages.Patterns.Custom;
	using GarmeLin.GarroTix.Resources;
	using Jalnora.SELDAZO.Common;
	using Artech.Common.Diagnostics;
	using System.Diagnostics;

	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			// A new bitmap is created from the icon on every read of this property.
			get { return Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = GetNodePageId(this.BaseElement);
			// The command is enabled only when the lookup finds a page. For example, a
			// "ControlInfoValue" element gives -1 and the command appears disabled.
			status.State = nodePageId == -1 ? CommandState.Disabled : CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// The id is looked up again rather than kept from Query, so it always matches the
			// element selected when the command runs.
			int nodePageId = GetNodePageId(this.BaseElement);

			if (nodePageId != -1)
			{
				// The link is built by GetLinkForPageId from the id alone, then passed to
				// Process.Start.
				Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}

		/// <summary>
		/// This is a case-sensitive exact match on the element's Type, and several types share one
		/// page id. Any type not listed falls through to -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Type;
			switch (nodeType)
			{
				case "AdvancedFilters":
					return 20593;
				case "Tab":
				case "TabFilter":
					return 19978;
				case "Rule":
					return 20511;
				case "SubWorkWith":
					return 20479;
				case "ColumnFilter":
				case "Column":
					return 19990;
				case "OrderAttribute":
					return 20056;
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "Attribute":
					// An "Attribute" directly under an "Attributes" parent gives 20007, and one
					// under any other parent gives 19988. This check reads this.BaseElement, not
					// the parameter.
					return this.BaseElement.Parent.Type == "Attributes" ? 20007 : 19988;
				case "Instance":
					return 20477;
				case "Attributes":
					return 20551;
				case "Parameters":
					return 20505;
				case "UserDefined":
					return 20541;
				case "Variable":
					return 20006;
				case "EntityManager":
					return 20448;
				case "VariablesDefinition":
					return 20520;
				case "TabularModes":
					return 20500;
				case "Action":
				case "ActionInCombo":
					return 20556;
				case "Actions":
					return 20544;
				case "Components":
					return 20540;
				case "FixedData":
					return 20485;
				case "Link":
					return 20492;
				case "Modes":
					return 20496;
				case "PromptInItem":
					return 20481;
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "SimpleOrder":
					return 21037;
				case "SDTItemDefinition":
					return 20526;
				case "SDTDefinition":
					return 20525;
				case "BusinessComponentDefinition":
					return 20524;
				case "VariableDefinition":
					return 20522;
				case "AttributesSection":
					return 20582;
				case "AttributesInFormSection":
				case "LayoutAttributes":
					return 19925;
				case "Parameter":
					return 20506;
				case "ControlInfoValue":
					// This is listed explicitly but returns the same -1 as the default, so the
					// command stays disabled for this type.
					return -1;
				case "BusinessAnalysisView":
					return 21393;
				case "QueryObject":
					return 21394;
				case "WebComponent":
					return 20530;
				case "ControlInfo":
					return 20028;
				case "LayoutVariable":
					return 20899;
				case "Rules":
					return 20510;
				case "FormSection":
					return 20527;
				case "LayoutContent":
					return 20896;
				case "VariableInFormSection":
					return 19986;
				case "ControlInfoValues":
					return -1;
				case "General":
					return 20480;
				case "PopOver":
					return 21604;
				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;
				case "GeneXus90ErrorToFixInConversion":
				case "GeneXus90WaringInConversion":
					return 20504;
				case "ComboAction":
					return 20557;
				case "DataSelector":
					return 20507;
				case "WorkWith":
					return 20446;
				case "Transaction":
					return 20435;
				case "ParalelTransaction":
					return 20501;
				case "Tabs":
				case "TabsFilters":
					return 19924;
				case "Group":
				case "GroupFilters":
					return 19922;
				case "EntitySummary":
					return 21605;
			}

			// Returned for every type the switch does not match, which both callers treat as
			// having no help page.
			return -1;
		}
	}
}
