/*
 * Adds a pattern editor command that opens a help page for the selected node. Query and Exec both
 * call GetNodePageId on the current BaseElement, which maps the node's specification name to a
 * page id or -1. Query enables the command only when an id exists, and Exec passes the id to the
 * wiki link builder and launches the result with Process.Start.
 */
using System.Diagnostics;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using SELDAZO.Patterns.FendaVio.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Specification;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; }
        }

        public override Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int helpId = GetNodePageId(this.BaseElement);
            // The value -1 means the node has no help page, so the command is shown disabled for
            // nodes such as "Instance".
            status.State = helpId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
			 int helpId = GetNodePageId(this.BaseElement);
            // The break makes the loop body run at most once, so a page opens only when the node
            // has a help id.
            while (helpId != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpId));
                break;
            }
        }

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // The match is on the exact specification name, and any name not listed here falls
            // through to -1.
            switch (baseElement.Specification.Name)
            {
                case "Instance": return -1;
                case "Menu": return 20411;
                case "SubMenu": return 20405;
                case "WebObject": return 20406;
                case "Arguments": return 20414;
                case "Argument": return 20430;
                case "IncludedMenu": return 20804;
            }

            return -1;

        }
    }
}
