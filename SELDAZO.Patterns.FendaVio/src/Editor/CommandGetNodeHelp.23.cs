/*
 * Maps the selected pattern element's specification name to a page id, which both enables this
 * editor command and picks the page it opens. Query and Exec each recompute the id from
 * BaseElement, and -1 means no page.
 */
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structures;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Patterns.FendaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using System.Drawing;
using Jalnora.SELDAZO.Common;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; } //Help title on GetNodeHelp
		}
		public override Image Image
		{
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int webPanelPageId = GetNodePageId(BaseElement);

			// Instance, and any name not listed in GetNodePageId, yields -1 and so disables the
			// command.
			status.State = ( webPanelPageId != -1 )
				? CommandState.Enabled
				: CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int webPanelPageId = GetNodePageId(BaseElement);
			if (webPanelPageId != -1)
			{
				string webPage = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(webPanelPageId);
				// Process.Start hands the link string to the shell to open with its default
				// handler.
				Process.Start(webPage);
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
				case "Instance":
					return -1;
				case "Menu":
					return 20411;
				case "SubMenu":
					return 20405;
				case "WebObject":
					return 20406;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "IncludedMenu":
					return 20804;
			}
			return -1;
		}
	}
}
