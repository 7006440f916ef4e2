/*
 * Provides an editor command that opens a help page for the selected pattern node. Query and Exec
 * each derive a page id from the node's specification name through GetNodePageId. A result of -1
 * means there is no page: Query then leaves the command visible but not enabled, and Exec does
 * nothing.
 */
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using System.Diagnostics;
using SELDAZO.Patterns.FendaVio.Resources;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.Objects;
using System.ComponentModel;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			PatternInstanceElement el = this.BaseElement;

			int pageId = GetNodePageId(el);

			if (pageId != -1)
				status.State = CommandState.Enabled;
			else
				status.State = CommandState.Visible;
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement el = this.BaseElement;

			int pageId = GetNodePageId(el);

			if (pageId != -1)
			{
				// The page id is turned into a link by GetLinkForPageId, and Process.Start hands
				// that link to the system to open.
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
		
			string partName = baseElement.Specification.Name;

			// For example, a node whose specification is named "Argument" yields 20430, while
			// "Instance" and any unlisted name yield -1.
			switch (partName)
			{
				case "Menu": return 20411;
				case "SubMenu": return 20405;
				case "WebObject": return 20406;
				case "Instance": return -1;
				case "Arguments": return 20414;
				case "Argument": return 20430;
				case "IncludedMenu": return 20804;
				default: return -1;
			}
		}
	}
}
