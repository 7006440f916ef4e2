/*
 * Maps the selected pattern node's specification name to a fixed help page id, then uses that id
 * both to decide whether the command is enabled and to open the link built from it. Query and Exec
 * each recompute the id from BaseElement, so the enabled state and the action always agree.
 */
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Artech.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
        {
			get { return Resources.Messages.CmdGetNodeHelp; }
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
            int helpNodeLink = GetNodePageId(this.BaseElement);
            // A result of -1 means there is no help page, so Instance nodes and any unlisted name
            // leave the command disabled.
            status.State = (helpNodeLink != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
            int helpNodeLink;
            helpNodeLink = GetNodePageId(this.BaseElement);
            if (helpNodeLink != -1)
            {
                // Process.Start passes the link built from the page id to the operating system to
                // open.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpNodeLink));
            }
		}

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nodeName = baseElement.Specification.Name;

            // The match is exact and case-sensitive on the specification name. For example,
            // "SubMenu" gives 20405, while "submenu" falls to default and yields -1.
            switch (nodeName)
            {
                case "Menu":
                    return 20411;
                case "Instance":
                    return -1;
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
                    break;
            }

            return -1;
        }
	}
}
