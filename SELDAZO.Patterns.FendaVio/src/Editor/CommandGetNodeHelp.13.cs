/*
 * Adds a help command to the pattern editor that maps the selected element's specification name to
 * a page id and opens the link built from that id. Query and Exec both call GetNodePageId on
 * BaseElement, so the command is enabled exactly when Exec would open a page.
 */
using System.Drawing;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Common;
using System.Diagnostics;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdGetNodeHelp;
			}
		}

		public override Image Image
		{
			get	{ return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(BaseElement);


			// -1 means there is no help page, so for example an "Instance" element leaves the
			// command disabled.
			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;

		}

		public override void Exec(CommandData cmdData)
        {
			int pageId = GetNodePageId(BaseElement);

            if (pageId != -1)
            {
				//Show WIKI page
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
		}

		private int GetNodePageId(PatternInstanceElement baseElement)
		{
            switch (baseElement.Specification.Name)
            {
                case "Menu":
					return 20411;
				case "SubMenu":
					return 20405;
				case "Instance":
					return -1;
				case "WebObject":
					return 20406;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
                case "IncludedMenu":
					return 20804;
				
            }

			// Specification names not listed in the switch also fall back to -1.
			return -1;
		}
	}


}
