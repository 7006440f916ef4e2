/*
 * Maps the selected pattern element's type name to a help page id, then uses that id both to
 * decide whether the help command is visible and to open the matching link. Query and Exec each
 * call GetNodePageId on BaseElement, so visibility and action follow the same table. The value -1
 * means no page: the command is hidden, and nothing is opened.
 */
using System;
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.RaltaVio.Resources;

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

		public override System.Drawing.Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}
				
		/// <summary>
		/// The command is shown only when the element's type has a page id, so Exec is normally
		/// reached only for mapped types.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement baseElement = this.BaseElement;
			int id = GetNodePageId(baseElement);
			if (id == -1)
				status.State = CommandState.Hidden;
			else
				status.State = CommandState.Available;
		}

		/// <summary>
		/// The id is looked up again here rather than carried over from Query, and -1 is checked
		/// again, so an unmapped type opens nothing.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			int pageId;
			PatternInstanceElement baseElement = this.BaseElement;
			pageId = GetNodePageId(baseElement);
			if (pageId != -1)
			{
				// The link is built from the page id alone, so two types that share an id open the
				// same page.
				var url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				System.Diagnostics.Process.Start(url);
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive on the type name: "column" does not match "Column",
		/// and it returns -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string TypeName;
			TypeName = (string)baseElement.Type;
			switch (TypeName)
			{
				case "Instance":
					{
						return 20569;
					}

				case "Transaction":
					{
						return 20570;
					}

				case "Prompt":
					{
						return 20487;
					}

				case "PopOver":
					{
						return 21604;
					}

				case "Modes":
					{
						return 21985;
					}

				case "FixedData":
					{
						return 20485;
					}

				case "AttributesInFormSection":
					{
						return 19925;
					}

				case "VariableInFormSection":
					{
						return 19986;
					}

				// Stacked labels share one id, so "LineSeparatorFilters" returns the same page as
				// "LineSeparator"; the Group, Columns and Tab pairs below work the same way.
				case "LineSeparator":
				case "LineSeparatorFilters":
					{
						return 19917;
					}

				case "Group":
				case "GroupFilters":
					{
						return 19922;
					}

				case "Columns":
				case "ColumnsFilters":
					{
						return 19923;
					}

				case "Column":
					{
						return 19990;
					}

				case "Tabs":
					{
						return 19924;
					}

				case "Tab":
				case "TabFilter":
					{
						return 19978;
					}

				case "Link":
					{
						return 20492;
					}

				case "PromptInItem":
					{
						return 20481;
					}

				case "VariablesDefinition":
					{
						return 20520;
					}

				case "SDTItemDefinition":
					{
						return 20526;
					}

				case "BusinessComponentDefinition":
					{
						return 20524;
					}

				case "VariableDefinition":
					{
						return 20522;
					}

				case "SDTDefinition":
					{
						return 20525;
					}

				case "InOutParameter":
					{
						return 20506;
					}

				case "InOutParameters":
					{
						return 20505;
					}

				case "Rule":
					{
						return 20511;
					}

				case "Rules":
					{
						return 20510;
					}

				case "Event":
					{
						return 20516;
					}

				case "Events":
					{
						return 20513;
					}

				case "FormSection":
					{
						return 20527;
					}

				case "WebComponent":
					{
						return 20530;
					}

				case "AttributesSection":
					{
						return 20582;
					}

				case "Attributes":
					{
						return 20551;
					}

				case "Attribute":
					{
						// Attribute is the one type whose id depends on context: under a parent
						// whose specification is named "Attributes" it gives 20007, and anywhere
						// else 19988. It reads this.BaseElement, which both callers also pass in
						// as the argument.
						if (this.BaseElement.Parent.Specification.Name == "Attributes")
							return 20007;
						return 19988;
					}

				case "Variable":
					{
						return 20006;
					}

				case "Filter":
					{
						return 20000;
					}

				case "FilterAttribute":
					{
						return 20008;
					}

				case "ControlInfo":
					{
						return 20028;
					}

				// These two types return -1 explicitly, so the command is hidden for them just as
				// it is for unlisted types.
				case "ControlInfoValues":
					{
						return -1;
					}

				case "ControlInfoValue":
					{
						return -1;
					}

				case "Order":
					{
						return 20011;
					}

				case "Orders":
					{
						return 20002;
					}

				case "OrderAttribute":
					{
						return 20056;
					}

				case "Action":
					{
						return 20556;
					}

				case "ActionGroup":
					{
						return 20557;
					}

				case "Actions":
					{
						return 20544;
					}

				case "Arguments":
					{
						return 20414;
					}

				case "Argument":
					{
						return 20430;
					}

				case "DataSelector":
					{
						return 20507;
					}

				case "AdvancedFilters":
					{
						return 20593;
					}

				case "SimpleOrder":
					{
						return 21037;
					}
			}

			// Any type name not listed above falls through to here.
			return -1;
		}
	}


}
