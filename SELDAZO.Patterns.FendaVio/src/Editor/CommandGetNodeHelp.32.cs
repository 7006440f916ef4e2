/*
 * A pattern editor command that opens a help page for the selected pattern node. Query and Exec
 * both map the selected element's specification name to a page id through GetNodePageId. An id of
 * -1 disables the command in Query and makes Exec do nothing. Any other id is turned into a link
 * by GetLinkForPageId, and that link is started as a process.
 */
namespace SELDAZO.Patterns.FendaVio.Editor
{
	using System.Drawing;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Helpers;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Helpers.Actions;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Model.Components;
	using Artech.Packages.Patterns.Objects;
	using Artech.Packages.Patterns.Specification;
	using GarmeLin.RaltaVio.api;
	using Resources = SELDAZO.Patterns.FendaVio.Resources;
	using LanviRa.Utils;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using System.Diagnostics;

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
			int wikiPageId = GetNodePageId(BaseElement);
			// An unmapped node, such as "Instance", gives -1, so the command shows as disabled.
			status.State = wikiPageId != -1 ? Jalnora.Common.Framework.Commands.CommandState.Enabled : Jalnora.Common.Framework.Commands.CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int wikiPageId = GetNodePageId(BaseElement);
			// Exec checks the id again, so calling it on an unmapped node does nothing.
			if (wikiPageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiPageId));
			}
		}
		/// <summary>
		/// The switch matches the exact, case-sensitive specification name. "Instance" and any name
		/// not listed return -1. For example, "SubMenu" returns 20405, which enables the command.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
				case "Menu":
					return 20411;
				case "Argument":
					return 20430;
				case "IncludedMenu":
					return 20804;
				case "Arguments":
					return 20414;
				case "Instance":
					return -1;
				case "SubMenu":
					return 20405;
				case "WebObject":
					return 20406;
			}
			return -1;
		}
	}
}
