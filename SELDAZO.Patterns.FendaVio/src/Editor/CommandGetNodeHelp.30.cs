/*
 * Adds a help command to the pattern editor that opens a help page for the selected node. Query
 * and Exec both get a page id from GetNodePageId, which maps the node's specification name to it.
 * A result of -1 disables the command in Query and skips the launch in Exec, so the menu state and
 * the action always agree.
 */
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Patterns.FendaVio.Resources;
using System.Drawing;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}
		public override Image Image
		{
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{

			int pageId = GetNodePageId(this.BaseElement);
			status.State = (pageId == -1) ? CommandState.Disabled : CommandState.Enabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			if (pageId != -1)
			{
				// The page id is turned into a link, and Process.Start hands it to the shell to
				// open.
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Specification.Name;
			// "Instance" and any name not listed both return -1, so the command is disabled for
			// those nodes.
			switch (nodeType)
			{
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				case "IncludedMenu":
					return 20804;
				case "Instance":
					return -1;
				case "Menu":
					return 20411;
				case "SubMenu":
					return 20405;
				case "WebObject":
					return 20406;
				default:
					return -1;
			}
		}
	}
}
