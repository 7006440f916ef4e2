/*
 * Adds a help command to the pattern editor. Query and Exec both look up a help page id for the
 * selected element's specification name through GetNodePageId. Query enables the command only when
 * an id exists, and Exec opens the link built from that id.
 */
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Patterns.FendaVio.Resources;
using System.Diagnostics;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdGetNodeHelp; } }
		public override System.Drawing.Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodeHelpPageId = GetNodePageId(this.BaseElement);
			// -1 means there is no help page, so an unlisted name or an Instance node leaves the
			// command disabled.
			status.State = (nodeHelpPageId != -1 ? CommandState.Enabled : CommandState.Disabled);
		}


		public override void Exec(CommandData cmdData)
		{
			int nodeHelpPageId = GetNodePageId(this.BaseElement);
			if (nodeHelpPageId != -1) 
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeHelpPageId));
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so a Menu node yields 20411, while Instance and
		/// any name not in the switch yield -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string specName = baseElement.Specification.Name;
			switch (specName)
			{
				case "Menu":
					return 20411;
				case "SubMenu":
					return 20405;
				case "WebObject":
					return 20406;
				case "Instance":
					return -1;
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
