/*
 * Opens a help page for the selected pattern node. The node's specification name is mapped to a
 * numeric page id, and the command is enabled only when an id exists. On execution it launches the
 * link built from that id. Query and Exec each recompute the id from BaseElement, so they agree
 * without any shared state.
 */
using Artech.Common.Framework.Commands;
using System.Diagnostics;
using SELDAZO.Patterns.FendaVio.Resources;
using System.Drawing;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;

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
            int pageId = this.GetNodePageId(this.BaseElement);
            // -1 means no help page. For example, "Instance" or any unlisted name gives -1 and
            // greys out the command.
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = this.GetNodePageId(this.BaseElement);
            // The same check as in Query, repeated so Exec does nothing if it is invoked while no
            // page applies.
            if (pageId != -1)
            {
                // The link string is handed to the operating system to open with its default
                // handler.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive on Specification.Name: "Menu" gives 20411, while
        /// "menu" falls to the default and gives -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            var nodeName = baseElement.Specification.Name;

            switch (nodeName)
            {
                case "Instance":
                    {
                        return -1;
                    }
                case "SubMenu":
                    {
                        return 20405;
                    }
                case "WebObject":
                    {
                        return 20406;
                    }
                case "Arguments":
                    {
                        return 20414;
                    }
                case "Argument":
                    {
                        return 20430;
                    }
                case "IncludedMenu":
                    {
                        return 20804;
                    }
                case "Menu":
                    {
                        return 20411;
                    }
                default:
                    break;
            }

            return -1;
        }
    }
}
