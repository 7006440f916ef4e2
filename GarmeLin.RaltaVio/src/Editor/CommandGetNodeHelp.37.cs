/*
 * Adds an editor command that opens a help page for the selected pattern node. Query and Exec both
 * call GetNodePageId on BaseElement, so the command is disabled exactly when Exec would do
 * nothing. A known page id is turned into a link by
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and handed to Process.Start. No state is
 * kept between Query and Exec; each call reads the current element again.
 */
using System.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;
using GarmeLin.RaltaVio.Resources;
using CommonResources = Jalnora.SELDAZO.Common.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp: PatternEditorCommand
	{
		#region Overrides of Command

		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				// Icon.ToBitmap builds a new Bitmap on every access of this property.
				return CommonResources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// -1 is the sentinel for a node with no help page, and it turns the command off.
			status.State = pageId == -1? CommandState.Disabled: CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			// Re-checks the id because Exec can be reached without a prior Query for the same
			// element.
			if (pageId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}

		#endregion

		/// <summary>
		/// Gets the node page id.
		/// </summary>
		/// <param name="baseElement">The base element.</param>
		/// <returns>The page Id. -1 if none.</returns>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			var specificationType = baseElement.Specification.Name;
			// The switch compares the specification name case-sensitively, and several names share
			// one page. For example, "Group" and "GroupFilters" both return 19922.
			switch (specificationType)
			{
				case "Group":
				case "GroupFilters":
					return 19922;
				case "Column":
				case "ColumnFilters":
					return 19990;
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				case "Tab":
				case "TabFilter":
					return 19978;
				case "Tabs":
				case "TabsFilter":
					return 19924;
				case "SimpleOrder":
					return 21037;
				case "Action":
				case "ActionInCombo":
					return 20556;
				case "Actions":
					return 20544;
				case "ComboAction":
					return 20557;
				case "DataSelector":
					return 20507;
				case "Instance":
					return 20569;
				case "Transaction":
					return 20570;
				case "Prompt":
					return 20487;
				case "PopOver":
					return 21604;
				case "Modes":
					return 20576;
				case "FixedData":
					return 20485;
				case "Link":
					return 20492;
				case "Parameter":
				case "InOutParameter":
					return 20506;
				case "Argument":
					return 20430;
				case "Parameters":
				case "InOutParameters":
					return 20505;
				case "Arguments":
					return 20414;
				case "Variable":
					return 20006;
				case "VariablesDefinition":
					return 20520;
				case "VariableDefinition":
					return 20522;
				case "BusinessComponentDefinition":
					return 20524;
				case "SDTDefinition":
					return 20525;
				case "SDTItemDefinition":
					return 20526;
				case "LineSeparatorFilters":
				case "LineSeparator":
					return 19917;
				case "ControlInfo":
					return 20028;
				case "WebComponent":
					return 20530;
				case "Event":
					return 20516;
				case "Events":
					return 20513;
				case "PromptInItem":
					return 20481;
				case "OrderAttribute":
					return 20056;
				case "ControlInfoValues":
				case "ControlInfoValue":
					// These names return the same sentinel as unknown names, so the command is
					// disabled for them.
					return -1;	// Not documented yet.
				case "Rule":
					return 20511;
				case "Rules":
					return 20510;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "AdvancedFilters":
					return 20593;
				// The page for an Attribute node depends on its container. The container's name is
				// read from the parent of BaseElement rather than from the baseElement argument.
				case "Attribute":
				{
					//Need to get the parent specification
					string parentSpecification = BaseElement.Parent.Specification.Name;
					switch(parentSpecification)
					{
						// An Attribute whose parent is "Attributes" gets 20007; under any other
						// parent, such as "AttributesInFormSection", it gets 19988.
						case "Attributes":
							return 20007;
						default:
							return 19988;
					}
				}
				case "Attributes":
					return 20551;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "AttributesSection":
					return 20582;
				case "FormSection":
					return 20527;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				// Any specification name not listed here gets -1, which leaves the command
				// disabled.
				default:
					return -1;
			}
		}
	}
}
