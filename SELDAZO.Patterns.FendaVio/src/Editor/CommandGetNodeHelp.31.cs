/*
 * Offers a help command for the selected pattern node, keyed on the name of the node's
 * specification. GetNodePageId maps that name to a page id, with -1 meaning no help exists. Query
 * uses the id to enable or disable the command. Exec looks it up again from BaseElement, turns it
 * into a link through WikiLinks and starts it.
 */
using SELDAZO.Patterns.FendaVio.Resources;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.ComponentModel;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdGetNodeHelp;
            }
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

            int pageId = GetNodePageId(BaseElement);
            // For example, a node named "Menu" yields 20411 and the command is enabled, while an
            // unlisted name yields -1 and the command is disabled.
            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(BaseElement);
            // The break after Process.Start ends the loop, so its body runs at most once.
            while (pageId != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
                break;
            }
        }

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            String name = baseElement.Specification.Name;
            // The match is exact and case-sensitive. Any other name, including a null one, falls
            // to default and returns -1.
            switch (name)
            {
                case "Argument":
                    return 20430;
                case "SubMenu":
                    return 20405;
                case "Menu":
                    return 20411;
                case "WebObject":
                    return 20406;
                case "Arguments":
                    return 20414;
                case "IncludedMenu":
                    return 20804;
                default:
                    break;
            }
            return -1;
        }
    }
}
