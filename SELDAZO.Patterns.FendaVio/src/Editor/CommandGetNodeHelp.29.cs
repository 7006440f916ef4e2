/*
 * Provides a pattern-editor command that opens a help page for the selected instance node. Query
 * and Exec both turn the node's specification name into a page id through GetNodePageId, where -1
 * means no help page. Query enables the command only when an id exists, and Exec opens the link
 * built from that id with Process.Start.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Specializations;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using SELDAZO.Patterns.FendaVio.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override String Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int helpId = GetNodePageId(BaseElement);
			status.State =  helpId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int helpId = -1;
			helpId = GetNodePageId(BaseElement);
			if (helpId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpId));
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive on the specification name. For example, "Menu"
		/// gives 20411, while "Instance" and any unlisted name give -1, which disables the command.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeDeclarationType = (String)baseElement.Specification.Name;
			switch (nodeDeclarationType)
			{
			case "SubMenu":
				return 20405;
			case "Instance":
				return -1;
			case "Menu":
				return 20411;
			case "WebObject":
				return 20406;
			case "Arguments":
				return 20414;
			case "IncludedMenu":
				return 20804;
			case "Argument":
				return 20430;
			}
			return -1;
		}
	}
}
