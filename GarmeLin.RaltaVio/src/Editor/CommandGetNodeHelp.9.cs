/*
 * Opens a help page for the selected pattern instance node. The node's Type string is mapped to a
 * numeric page id. Query and Exec both compute that id from the current BaseElement: Query enables
 * the command only when an id exists, and Exec turns the id into a link with
 * WikiLinks.GetLinkForPageId and hands it to Process.Start. The value -1 means the node type has
 * no help page.
 */
using System;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using GarmeLin.RaltaVio.Resources;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Resources;
using System.Drawing;
using GarmeLin.RaltaVio.Overrides;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Framework;
using GarmeLin.RaltaVio.Helpers;
using Artech.Common.Framework.Specification;
using Artech.Common;
using GarmeLin.WorkWithDevices.UseCases.Navigation.FormSection;
using Artech.Common.UI;
using Artech.Common.UI.Shortcuts;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Factories;
using Artech.Architecture.Common;
using GarmeLin.RaltaVio.Plugin;
using Jalnora.SELDAZO.Packages.Editors.UI.PatternInstances;
using Artech.Architecture.UI.Framework.Designers.PatternInstances;
using GarmeLin.K2B.Common;
using Artech.Architecture.UI.Framework.Clipboard;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	/// <summary>
	/// Pattern editor command that acts on the node held in BaseElement, which it inherits from
	/// PatternEditorCommand.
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
			get { return K2BResources.HelpIcon.ToBitmap(); }
		}

		/// <summary>
		/// The command is disabled exactly when GetNodePageId returns -1, so node types without a
		/// page show it greyed out.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			status.State = (GetNodePageId(this.BaseElement) == -1) ? CommandState.Disabled : CommandState.Enabled;
		}

		/// <summary>
		/// Exec computes the id again instead of relying on Query, and the -1 check stops a link
		/// from being built for a node type that has no page.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);

			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Looks up the page id with an exact, case-sensitive match on the type name. Several types
		/// share a page, for example "Group" and "GroupFilters" both give 19922.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// If Type holds a non-string value, this cast throws InvalidCastException. A null Type
			// matches no case and reaches the default branch.
			string type = (string)baseElement.Type;

			switch (type)
			{
				case "Instance":
					return 20569;
				case "Transaction":
					return 20570;
				case "Prompt":
					return 20487;
				case "Modes":
					return 21985;
				case "FixedData":
					return 20485;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "LineSeparator":
				case "LineSeparatorFilters":
					return 19917;
				case "Group":
				case "GroupFilters":
					return 19922;
				case "Columns":
				case "ColumnsFilters":
					return 19923;
				case "Column":
					return 19990;
				case "Tabs":
					return 19924;
				case "Tab":
				case "TabFilter":
					return 19978;
				case "Link":
					return 20492;
				case "PromptInItem":
					return 20481;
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
				case "InOutParameter":
					return 20506;
				case "InOutParameters":
					return 20505;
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
				case "Attributes":
					return 20551;
				// This case reads the parent of this.BaseElement rather than the baseElement
				// argument. An Attribute whose parent specification is named "Attributes" gives
				// 20007, and any other parent gives 19988.
				case "Attribute":
					if (this.BaseElement.Parent.Specification.Name == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Variable":
					return 20006;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "ControlInfo":
					return 20028;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "OrderAttribute":
					return 20056;
				case "Action":
					return 20556;
				case "ActionGroup":
					return 20557;
				case "Actions":
					return 20544;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "DataSelector":
					return 20507;
				case "AdvancedFilters":
					return 20593;
				case "SimpleOrder":
					return 21037;
				case "PopOver":
					return 21604;
				// Any type not listed here falls to this branch, and its -1 is the value Query and
				// Exec test for.
				default:
					return -1;
			}
		}
	}
}
