/*
 * Offers a help command for pattern editor nodes: the node's specification name maps to a page id,
 * Query enables the command only when an id exists, and Exec opens the link built from it.
 */
using System.Diagnostics;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string	Text  => Resources.Messages.CmdGetNodeHelp;
		public override Image	Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int result = GetNodePageId(this.BaseElement);
			// Any name without a page id yields -1, so the command is disabled for such nodes.
			status.State = result != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId;

			pageId = GetNodePageId(this.BaseElement);
			// Exec recomputes the id rather than relying on Query, so a call on an unmapped node
			// does nothing.
			if (pageId != -1)
			{
				string link = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				Process.Start(link);
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string elementName = baseElement.Specification.Name;

			switch(elementName)
			{
				case "WebObject":
					return 20406;
				// Instance breaks to the shared -1 return, just like an unlisted name.
				case "Instance":
					break;
				case "SubMenu":
					return 20405;
				case "Menu":
					return 20411;
				case "IncludedMenu":
					return 20804;
				case "Argument":
					return 20430;
				case "Arguments":
					return 20414;
				default:
					break;
			}

			return -1;
		}
	}
}
