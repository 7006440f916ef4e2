/*
 * Provides a pattern editor command that opens the help page for the selected node. The node's
 * specification name is mapped to a page id, which decides whether the command is enabled and,
 * when it runs, builds the link that Process.Start opens.
 */
using Artech.Common.Framework.Commands;
using AN = Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using System.Diagnostics;
using System.Drawing;
using Jalnora.SELDAZO.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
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
			int pageId = GetNodePageId(this.BaseElement);            			                              				
			// Query and Exec repeat the same lookup, so a name missing from the switch yields -1:
			// the command stays disabled and Exec does nothing.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			if (pageId != -1)
			{
				Process.Start(AN.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Matching is exact and case-sensitive: "Menu" gives 20411, but "menu" falls to
			// default.
			switch((string)baseElement.Specification.Name)
			{
				case "SubMenu":
					return 20405;
				case "Menu":
					return 20411;
				case "WebObject":
					return 20406;
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				case "IncludedMenu":
					return 20804;
				default:
					return -1;
			}
		}
	}
}
