/*
 * Maps the selected pattern element's specification name to a help page id, then enables the
 * command only when a page exists and opens that page's link when it runs. Query and Exec both
 * call GetNodePageId, so the enabled state and the page opened come from the same lookup, with -1
 * meaning no page.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.ValriRex.Resources;
using System;
using System.Diagnostics;

namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Messages.CmdGetNodeHelp;

		public override System.Drawing.Image Image => global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = GetNodePageId(BaseElement);

			// Disabling on -1 keeps the command inactive for elements such as ControlInfoValue,
			// and for unlisted names, that have no page.
			status.State = (nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}
		public override void Exec(CommandData cmdData)
		{
			int nodeHelpId = GetNodePageId(BaseElement);

			// This repeats Query's test, so Exec starts nothing when it is run for an element
			// without a page.
			if (nodeHelpId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeHelpId));
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string elementName = baseElement.Specification.Name;

			// Matching is exact and case-sensitive on the specification name, and any name not
			// listed falls to default and yields -1.
			switch (elementName)
			{
				case "Tabs":
					return 19924;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValue":
					return -1;
				case "ControlInfoValues":
                    return -1;
                case "Tab":
					return 19978;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "Group":
					return 19922;
				case "Attribute":
					// Attribute is the one case that depends on context: the parent of the
					// command's current element is checked, so an Attribute under Attributes gets
					// 20007 and any other Attribute gets 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007; // Attribute inside attributes
					return 19988;
				case "Attributes":
					return 20551;
				case "LineSeparator":
					return 19917;
				case "UserRegion":
					return 19931;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "BCVariable":
					return 21163;
				case "LevelGrid":
					return 20587;
				case "LevelFreeStyle":
					return 20589;
				case "Link":
					return 20492;
				case "PromptInItem":
					return 20481;
				case "TrnWebComponent":
					return 19926;
				case "AttributesInFormSection":
					return 19925;
				case "Variable":
					return 20006;
				case "VariableInFormSection":
					return 19986;
				case "Instance":
					return 20583; //BC Instance
				case "TrnForm":
					return 20584; //Form Instance
				case "TrnFormAction":
					return 20590; //Action Instance
				case "PopOver":
					return 21604; //PopOver Instance
				default:
					return -1;
			}
		}
	}
}
