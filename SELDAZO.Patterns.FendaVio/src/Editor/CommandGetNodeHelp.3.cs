/*
 * Editor command that opens a help page for the selected pattern node. The node's specification
 * name is mapped to a page id, Query hides the command when there is no id, and Exec starts the
 * link built from that id, so both calls make the same lookup on every use.
 */
using System.Diagnostics;

using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;

using SELDAZO.Patterns.FendaVio.Resources;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			int nodePageId = GetNodePageId(this.BaseElement);
			if (nodePageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
			}
		}

		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageId = GetNodePageId(this.BaseElement);
			status.State = nodePageId != -1 ? CommandState.Enabled : CommandState.Hidden;
		}

		/// <summary>
		/// -1 means there is no help page; both Query and Exec check for it, so "Instance" and any
		/// unlisted name hide the command.
		/// </summary>
		private int GetNodePageId(Jalnora.Packages.Patterns.Objects.PatternInstanceElement baseElement)
		{
			string definitionName = baseElement.Specification.Name;
			switch (definitionName)
			{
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
				case "Instance":
					return -1;
				default:
					return -1;
			}
		}

	}
}
