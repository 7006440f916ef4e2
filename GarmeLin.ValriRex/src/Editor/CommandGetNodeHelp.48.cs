/*
 * Offers a help command for a pattern editor node. The node's specification name picks a numeric
 * page id, which enables the command in Query and, in Exec, is turned into a link by
 * GetLinkForPageId and opened with Process.Start. The value -1 marks nodes without a page, so the
 * command stays disabled for them and Exec does nothing.
 */
using System.Diagnostics;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);
			// Query and Exec do the same lookup, so any node enabled here is one that Exec will
			// open.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Unlisted names, including the two ControlInfoValue cases, fall to -1; for example a
			// node named "Tab" yields 19978, so the command is enabled.
			switch (baseElement.Specification.Name)
			{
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
				case "PromptInItem":
					return 20481;
				case "Attributes":
					return 20551;
				case "Attribute":
					// Attribute is the one name whose id also depends on the parent node: under
					// Attributes it gives 20007, elsewhere 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
						return 20007;
					return 19988;
				case "Variable":
					return 20006;
				case "BCVariable":
					return 21163;
				case "ControlInfo":
					return 20028;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Link":
					return 20492;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "Group":
					return 19922;
				case "TrnWebComponent":
					return 19926;
				case "PopOver":
					return 21604;
				case "VariableInFormSection":
					return 19986;
				case "AttributesInFormSection":
					return 19925;
				case "LineSeparator":
					return 19917;
				case "UserRegion":
					return 19931;
				case "ControlInfoValue":
				case "ControlInfoValues":
				default:
					return -1;
			}
		}
	}
}
