/*
 * Adds an editor command that opens a help page for the selected pattern node. Query and Exec each
 * map the node's specification name to a page id through GetNodePageId, where -1 means the node
 * has no page. Query disables the command for -1, and Exec launches the link only for other ids.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text => Patterns.ValriRex.Resources.Messages.CmdGetNodeHelp;


		public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int id = GetNodePageId(BaseElement);
			// The -1 result greys out the command for unmatched nodes and for the explicit
			// ControlInfoValues and ControlInfoValue cases.
			status.State = id != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int id = GetNodePageId(BaseElement);
			// The id is computed again here, independently of Query, so Exec keeps its own guard.
			if (id != -1)
			{
				// The page id becomes a link, which Process.Start opens.
				Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(id));
			}
		}

		/// <summary>
		/// Unmatched specification names fall through the switch and return -1, the same value as
		/// the two ControlInfo value cases.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string s = baseElement.Specification.Name;
			switch (s)
			{
				case "TrnForm":
					return 20584;
				case "Instance":
					return 20583;
				case "TrnWebComponent":
					return 19926;
				case "Variable":
					return 20006;
				case "PopOver":
					return 21604;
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
				case "LevelFreeStyle":
					return 20589;
				case "LevelGrid":
					return 20587;
				case "TrnFormAction":
					return 20590;
				case "ControlInfo":
					return 20028;
				case "VariableInFormSection":
					return 19986;
				case "AttributesInFormSection":
					return 19925;
				case "Arguments":
					return 20414;
				case "Attribute":
					// The same "Attribute" name resolves to two pages depending on its parent:
					// under an "Attributes" node it returns 20007, anywhere else 19988.
					if (BaseElement.Parent.Specification.Name == "Attributes")
					{
						return 20007;
					}
					return 19988;
				case "Argument":
					return 20430;
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "BCVariable":
					return 21163;
				case "Attributes":
					return 20551;
				case "LineSeparator":
					return 19917;
				case "PromptInItem":
					return 20481;
				case "Link":
					return 20492;
			}
			return -1;
		}

	}
}
