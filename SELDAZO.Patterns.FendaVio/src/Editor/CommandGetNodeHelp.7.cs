/*
 * Adds a help command to the pattern editor. The selected element's specification name picks a
 * fixed numeric page id, which WikiLinks.GetLinkForPageId turns into a link. Query greys the
 * command out when no id exists, and Exec recomputes the same id and opens its link.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;
using GarmeLin.RaltaVio;
using System.Drawing;
using Artech.Architecture.UI.Framework.Services;
using SELDAZO.Patterns.FendaVio.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdGetNodeHelp; } }
		public override System.Drawing.Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }
		/// <summary>
		/// Query and Exec each call GetNodePageId on the current element, so the enabled state and
		/// what Exec does stay in step. A result of -1 is the only case that disables the command.
		/// </summary>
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
				// Process.Start with a single string hands it to the shell, so the link opens in
				// whatever program the system associates with it.
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}
		private int GetNodePageId(Jalnora.Packages.Patterns.Objects.PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
				// "Instance" is listed explicitly but returns -1 just like the default case, so
				// the command stays disabled for it.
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
				default:
					return -1;
			}

		}
	}
}
