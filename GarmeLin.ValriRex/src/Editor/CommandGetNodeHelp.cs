/*
 * Opens a help page for the selected pattern node. GetNodePageId maps the node type to a page id,
 * and -1 means there is no page. Query enables the command only for ids other than -1. Exec turns
 * the id into a link through LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and starts it
 * with Process.Start.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	public class CommandGetNodeHelp : PatternEditorCommand
	{
		public CommandGetNodeHelp(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
			get
			{
				return Resources.Messages.CmdGetNodeHelp;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodeId = GetNodePageId(BaseElement);

			status.State = nodeId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int nodeId = GetNodePageId(BaseElement);

			// Exec rechecks the id on its own, so running it on an unmapped type starts nothing
			// even if Query was skipped.
			if (nodeId != -1)
			{
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Type)
			{
				case "UserRegion":
					return 19931;
				case "Group":
					return 19922;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
					// ControlInfoValues and ControlInfoValue are listed explicitly but behave like
					// unknown types: the command is disabled for them.
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Link":
					return 20492;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "PromptInItem":
					return 20481;
				case "AttributesInFormSection":
					return 19925;
				case "LineSeparator":
					return 19917;
				case "TrnWebComponent":
					return 19926;
				case "Attributes":
					return 20551;
				case "Variable":
					return 20006;
				case "Attribute":
					// "Attribute" nodes get one page when their parent's specification is named
					// "Attributes" and a different page otherwise.
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					else
						return 19988;
				case "VariableInFormSection":
					return 19986;
				case "Instance":
					return 20583;
				case "TrnForm":
					return 20584;
				case "TrnFormAction":
					return 20590;
				case "LevelFreeStyle":
					return 20589;
				case "LevelGrid":
					return 20587;
				case "BCVariable":
					return 21163;
				case "PopOver":
					return 21604;
				default:
					return -1;
			}
		}
	}
}
