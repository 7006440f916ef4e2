/*
 * Provides a help command for pattern editor elements. Query and Exec both map the element's
 * specification name to a page id through GetNodePageId, where -1 means there is no help. Exec
 * passes the link built from that id to Process.Start.
 */
using System.Diagnostics;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Jalnora.SELDAZO.Common.Helpers;

using SELDAZO.Patterns.FendaVio.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodeId = GetNodePageId(BaseElement);

			// Query and Exec share the same lookup, so the enabled state matches whether Exec does
			// anything.
			status.State = (nodeId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int nodeId = GetNodePageId(BaseElement);
			if (nodeId != -1)
			{
				System.Diagnostics.Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodeId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string typeName = baseElement.Specification.Name;
			if (typeName != null)
			{
				// Matching is exact and case-sensitive: "Menu" gives 20411, while "menu",
				// "Instance" or any unlisted name ends at -1.
				switch (typeName)
				{

					case "Menu":
						return 20411;

					case "Instance":
						return -1;

					case "Argument":
						return 20430;

					case "SubMenu":
						return 20405;

					case "IncludedMenu":
						return 20804;

					case "Arguments":
						return 20414;

					case "WebObject":
						return 20406;

				}
			}
			return -1;
		}
	}
}
