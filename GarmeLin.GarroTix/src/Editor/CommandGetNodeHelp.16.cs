/*
 * Opens a wiki help page for the pattern element selected in the editor. Query and Exec each call
 * GetNodePageId on BaseElement, which maps the element's type name to a numeric page id, with -1
 * meaning there is no page. Query enables the command only when an id is found. Exec turns the id
 * into a link and starts it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.GarroTix.Resources;


namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// The lookup always uses BaseElement, which comes from the base command, so Query and Exec
	/// agree as long as the element does not change between the two calls.
	/// </summary>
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
				// ToBitmap builds a new Bitmap from the icon on every read of this property.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
		{
			// -1 is the only value treated as "no page"; every other id enables the command.
			int helpPageId = GetNodePageId(BaseElement);

			if (helpPageId != -1)
				status.State = Jalnora.Common.Framework.Commands.CommandState.Enabled;
			else
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			int helpPageId = GetNodePageId(BaseElement);

			// The check is repeated here, so an Exec on an element without a page does nothing.
			if (helpPageId != -1)
			{
				// The constants helper turns the page id into a link, which is then passed to
				// Process.Start.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpPageId));
			}
		}

		/// <summary>
		/// Get the wiki help pageId by the element type
		/// </summary>
		/// <param name="baseElement"></param>
		/// <returns></returns>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// The element's Type is cast to a string and matched exactly and case-sensitively
			// against the names below. A null type matches no case and falls through to -1.
			string elementType = (string)baseElement.Type;

			switch (elementType)
			{
				// For "Attribute" the answer depends on the parent. Under an "Attributes" parent
				// it returns 20007, and under any other parent 19988. This case expects the
				// element to have a Parent.
				case "Attribute":
					string temp = (string)baseElement.Parent.Type;
					if (!(temp == "Attributes"))
						return 19988;
					else
						return 20007;
				case "Attributes":
					return 20551;
				case "ControlInfo":
					return 20028;
				// These two types are listed but return -1, so the command stays disabled for
				// them, as for an unlisted type.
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
				// Several pairs share one page. For example, "Group" and "GroupFilters" both
				// return 19922, and the same holds for the Tabs, Columns and LineSeparator pairs.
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
				case "LayoutAttributes":
					return 19925;
				case "AttributesInFormSection":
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
			}
			// Any type name not listed above ends here, and Query then disables the command.
			return -1;

		}

	}
}
