/*
 * Adds a pattern editor command that opens a wiki help page for the selected node. Query and Exec
 * both get a page id from GetNodePageId, where -1 means the node has no page. Query disables the
 * command for -1, and Exec opens a link only for other ids, so the two agree.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.UI;
using Artech.Common.Framework.Commands;

using SELDAZO.Patterns.FendaVio.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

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
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int id = GetNodePageId(this.BaseElement);
            status.State = id != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int id = GetNodePageId(this.BaseElement);
            if (id != -1)
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(id));
        }

        /// <summary>
        /// The match is exact and case-sensitive. "Instance" and any name not listed both return
        /// -1. For example, "Menu" gives 20411, but "menu" gives -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string type = baseElement.Specification.Name;
            switch (type)
            {
                case "Argument":
                    return 20430;
                case "Arguments":
                    return 20414;
                case "Instance":
                    return -1;
                case "Menu":
                    return 20411;
                case "SubMenu":
                    return 20405;
                case "WebObject":
                    return 20406;

                case "IncludedMenu":
                    return 20804;
            }

            return -1;
        }
    }
}
